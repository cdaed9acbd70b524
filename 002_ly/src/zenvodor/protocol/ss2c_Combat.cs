/*
 * Decodes server-to-client combat, skill, aura, pet inhesion and PVE-stage messages from a
 * ByteArray into plain field holders nested in ss2c. Each message class has a FromBin that first
 * calls the base FromBin and then reads its own fields in a fixed order with bin.Get_ or a nested
 * type's FromBin, so the order of reads is the wire layout and must match the sender byte for
 * byte. Variable-length lists read a count first and then that many entries. Several classes keep
 * a preallocated array and replace it only when the count exceeds its length, so the count field,
 * not the array length, tells how many entries are valid.
 */
using System;
using zenvodor.app;
using zenvodor.app.unit;
using zenvodor.app.item;
using zenvodor.app.team;
using zenvodor.app.quest;
using Net;


namespace zenvodor.protocol
{
    public partial class ss2c
    {
        public partial class UnitEnterAOI : PackBaseSTC
        {
            /// <summary>
            /// Appearance and status of a player-type unit carried in UnitEnterAOI. The array
            /// lengths set in its constructor decide how many title and badge values FromBin reads.
            /// </summary>
            public class _Player
            {
                public uint type_idx;
                public string name;
                public uint hp;
                public uint hp_max;
                public short level;
                public byte vip_level;
                public uint weapon_idx;
                public uint loricae_idx;
                public uint clothing_idx;
                public byte weapon_face_level;
                public uint[] titles;
                public uint pet_avatar_idx;
                public uint[] team_bagdes;

                public _Player()
                    : base()
                {
                    name = "";
                    // The 10 titles and 6 team badge slots are fixed wire counts. FromBin loops
                    // over these lengths, so resizing either array shifts every later field of the
                    // message.
                    titles = new uint[10];
                    team_bagdes = new uint[6];
                }
            }

            /// <summary>
            /// Reduced record used for any unit that is not a player or digger: only type, name and
            /// hit points are read for it.
            /// </summary>
            public class _Monster
            {
                public uint type_idx;
                public string name;
                public uint hp;
                public uint hp_max;

                public _Monster()
                    : base()
                {
                    name = "";
                }
            }


            /// <summary>
            /// Reads the shared unit header, then a type-dependent body, then movement fields. The
            /// branch depends on unit_idx.type, so that id must be decoded before the body. Only
            /// one of player or monster is assigned per call, and the other keeps whatever it held
            /// before.
            /// </summary>
            public void FromBin(ByteArray bin)
            {
                base.FromBin(bin);
                unit_idx.FromBin(bin);
                pos.FromBin(bin);
                bin.Get_(out dir);

                // Players and diggers share the long layout. Every other type value, including
                // ones not listed in UNIT_TYPES, falls to the monster layout, so such a unit is
                // parsed as a monster rather than rejected.
                if ((unit_idx.type == (uint)UNIT_TYPES.PLAYER) || (unit_idx.type == (uint)UNIT_TYPES.DIGGER))
                {
                    player = new _Player();
                    bin.Get_(out player.type_idx);
                    // Both branches read the name through GetStringData with the same argument 25,
                    // so the two layouts agree on how the name is read.
                    player.name = bin.GetStringData(25);
                    bin.Get_(out player.hp);
                    bin.Get_(out player.hp_max);
                    bin.Get_(out player.level);
                    bin.Get_(out player.vip_level);
                    bin.Get_(out player.weapon_idx);
                    bin.Get_(out player.loricae_idx);
                    bin.Get_(out player.clothing_idx);
                    bin.Get_(out player.weapon_face_level);
                    // Titles are read into a temporary and then copied, while badges below are
                    // read straight into the array; both give the same values.
                    for (int i = 0; i < player.titles.Length; ++i)
                    {
                        uint data = 0;
                        bin.Get_(out data);
                        player.titles[i] = data;
                    }
                    bin.Get_(out player.pet_avatar_idx);
                    for (int i = 0; i < player.team_bagdes.Length; ++i)
                    {
                        bin.Get_(out player.team_bagdes[i]);
                    }
                }
                else
                {
                    monster = new _Monster();
                    bin.Get_(out monster.type_idx);
                    monster.name = bin.GetStringData(25);
                    bin.Get_(out monster.hp);
                    bin.Get_(out monster.hp_max);
                }

                // These movement fields follow the body in both branches. They are only read
                // correctly if the chosen branch consumed exactly its own layout.
                bin.Get_(out is_moving);
                bin.Get_(out startTime);
                bin.Get_(out dst_pos.x);
                bin.Get_(out dst_pos.y);
            }
        }

        /// <summary>
        /// Carries only the id of a unit, read part by part.
        /// </summary>
        public class UnitLeaveAOI : PackBaseSTC
        {
            public UnitID unit_idx;

            public UnitLeaveAOI() : base()
            {
                unit_idx = new UnitID();
            }

            public void FromBin(ByteArray bin)
            {
                base.FromBin(bin);
                // The id is read in the order type, serial_idx, obj_idx instead of through
                // unit_idx.FromBin, so this order is the wire layout for this message.
                bin.Get_(out unit_idx.type);
                bin.Get_(out unit_idx.serial_idx);
                bin.Get_(out unit_idx.obj_idx);
            }
        }

        //////////////////////////////////////
        //--------------技能相关------------------
        //////////////////////////////////////

        public class RepSkillStartNotify : PackBaseSTC
        {
            public UnitID unit_idx;
            public uint skill_idx;
            public ushort emitter_obj_idx;
            /// <summary>
            /// Declared as a signed byte here, while RepPVEAddMonster reads dir as an unsigned
            /// byte; both take one byte from the stream.
            /// </summary>
            public sbyte dir;
            public Position position;

            public RepSkillStartNotify()
                : base()
            {
                unit_idx = new UnitID();
                position = new Position();
            }

            public void FromBin(ByteArray bin)
            {
                base.FromBin(bin);
                unit_idx.FromBin(bin);
                bin.Get_(out skill_idx);
                bin.Get_(out emitter_obj_idx);
                bin.Get_(out dir);
                position.FromBin(bin);
            }
        }

        public class RepSkillWalkNotify : PackBaseSTC
        {
            public UnitID unit_idx;
            public short speed;
            /// <summary>
            /// Direction and Position are allocated once in the constructor and reused by every
            /// decode of this instance.
            /// </summary>
            public Direction direction;
            public Position position;

            public RepSkillWalkNotify()
                : base()
            {
                unit_idx = new UnitID();
                direction = new Direction();
                position = new Position();
            }

            public void FromBin(ByteArray bin)
            {
                base.FromBin(bin);
                unit_idx.FromBin(bin);
                bin.Get_(out speed);
                direction.FromBin(bin);
                position.FromBin(bin);
            }
        }

        public class RepSkillWalkStopNotify : PackBaseSTC
        {
            public UnitID unit_idx;
            public Direction direction;
            public Position position;

            public RepSkillWalkStopNotify()
                : base()
            {
                unit_idx = new UnitID();
                direction = new Direction();
                position = new Position();
            }

            public void FromBin(ByteArray bin)
            {
                base.FromBin(bin);
                unit_idx.FromBin(bin);
                direction.FromBin(bin);
                position.FromBin(bin);
            }
        }

        public class RepUnderAttackNotify : PackBaseSTC
        {
            /// <summary>
            /// Shared instance that callers can decode into repeatedly. Each FromBin on it
            /// overwrites the previous message, so its data is valid only until the next decode.
            /// </summary>
            public static RepUnderAttackNotify SInstance = new RepUnderAttackNotify();

            public UnitID src_attack;
            public uint bullet_idx;
            public float bullet_x;
            public float bullet_y;
            public float bullet_z;
            public ushort under_attack_count;
            /// <summary>
            /// Holds at least under_attack_count entries. Slots past the count may still hold
            /// entries from an earlier, larger message and must be ignored.
            /// </summary>
            public UnderAttackerInfo[] under_attack_infos;

            public void FromBin(ByteArray bin)
            {
                base.FromBin(bin);
                src_attack.FromBin(bin);
                bin.Get_(out bullet_idx);
                bin.Get_(out bullet_x);
                bin.Get_(out bullet_y);
                bin.Get_(out bullet_z);
                bin.Get_(out under_attack_count);
                // The array only grows. With the default 15 slots, a count of 20 replaces it with
                // 20 slots; a later count of 3 reuses those 20, overwriting slots 0 to 2 and
                // leaving 3 to 19 as they were.
                if (under_attack_infos.Length < under_attack_count)
                {
                    under_attack_infos = new UnderAttackerInfo[under_attack_count];
                }

                for (int i = 0; i < under_attack_count; ++i)
                {
                    // A new entry object is created for each target, so entries from a previous
                    // decode are replaced in the array rather than changed.
                    UnderAttackerInfo info = new UnderAttackerInfo();
                    info.FromBin(bin);
                    under_attack_infos[i] = info;
                }
            }

            public RepUnderAttackNotify()
            {
                src_attack = new UnitID();
                // Default capacity of 15 targets; a larger count makes FromBin allocate a bigger
                // array.
                under_attack_infos = new UnderAttackerInfo[15];
            }
        }

        /// <summary>
        /// Carries one bullet id, which stays zero until the first decode.
        /// </summary>
        public class RepBulletClearNotify : PackBaseSTC
        {
            public uint bullet_id;

            public RepBulletClearNotify()
            {
                bullet_id = 0;
            }

            public void FromBin(ByteArray bin)
            {
                base.FromBin(bin);
                bin.Get_(out bullet_id);
            }
        }

        public class NotifySkillList : PackBaseSTC
        {
            public UnitID dst_unit_idx;
            public byte skill_count;
            public uint[] skills;

            public NotifySkillList()
                : base()
            {
                dst_unit_idx = new UnitID();
                // 64 slots are preallocated. Because skill_count is a byte, counts from 65 to 255
                // make FromBin allocate an array of exactly that size.
                skills = new uint[64];
            }

            public void FromBin(ByteArray bin)
            {
                base.FromBin(bin);
                dst_unit_idx.FromBin(bin);
                bin.Get_(out skill_count);
                // Uses the same grow-only reuse as the attack list. A list of 10 skills after one
                // of 12 leaves slots 10 and 11 holding the old values.
                if (skills.Length < skill_count)
                {
                    skills = new uint[skill_count];
                }
                for (int i = 0; i < skill_count; ++i)
                {
                    bin.Get_(out skills[i]);
                }
            }

        }

        /// <summary>
        /// A refresh counter comes first, then the inhesion list in the count-then-values,
        /// grow-only pattern with six preallocated slots.
        /// </summary>
        public class NotifyPetRefreshInhesionList : PackBaseSTC
        {
            public uint refresh_inhesion_count;
            public byte inhesion_count;
            public uint[] inhesions;

            public void FromBin(ByteArray bin)
            {
                base.FromBin(bin);
                bin.Get_(out refresh_inhesion_count);
                bin.Get_(out inhesion_count);
                if (inhesions.Length < inhesion_count)
                {
                    inhesions = new uint[inhesion_count];
                }
                for (int i = 0; i < inhesion_count; ++i)
                {
                    bin.Get_(out inhesions[i]);
                }
            }

            public NotifyPetRefreshInhesionList()
                : base()
            {
                inhesions = new uint[6];
            }
        }

        /// <summary>
        /// Same list layout as NotifyPetRefreshInhesionList, without the leading uint counter.
        /// </summary>
        public class NotifyPetInhesionList : PackBaseSTC
        {
            public byte inhesion_count;
            public uint[] inhesions;

            public void FromBin(ByteArray bin)
            {
                base.FromBin(bin);

                bin.Get_(out inhesion_count);
                if (inhesions.Length < inhesion_count)
                {
                    inhesions = new uint[inhesion_count];
                }
                for (int i = 0; i < inhesion_count; ++i)
                {
                    bin.Get_(out inhesions[i]);
                }
            }

            public NotifyPetInhesionList()
                : base()
            {
                inhesions = new uint[6];
            }
        }

        /// <summary>
        /// Three slots are preallocated. A larger byte count replaces the array, and a smaller one
        /// leaves the trailing slots from the previous message.
        /// </summary>
        public class NotifySkillSlotData : PackBaseSTC
        {
            public byte skill_slot_count;
            public uint[] skill_slots;

            public NotifySkillSlotData()
                : base()
            {
                skill_slots = new uint[3];
            }

            public void FromBin(ByteArray bin)
            {
                base.FromBin(bin);
                bin.Get_(out skill_slot_count);
                if (skill_slots.Length < skill_slot_count)
                {
                    skill_slots = new uint[skill_slot_count];
                }
                for (int i = 0; i < skill_slot_count; ++i)
                {
                    bin.Get_(out skill_slots[i]);
                }
            }
        }

        public class NotifyAddAura : PackBaseSTC
        {
            public UnitID actor_idx;
            public uint aura_idx;

            public NotifyAddAura()
                : base()
            {
            }

            public void FromBin(ByteArray bin)
            {
                base.FromBin(bin);
                // A fresh UnitID is created on every decode instead of in the constructor.
                // actor_idx is therefore null until FromBin runs, and references taken from an
                // earlier decode are left unchanged.
                actor_idx = new UnitID();
                actor_idx.FromBin(bin);
                bin.Get_(out aura_idx);
            }
        }

        public class NotifyDeleteAura : PackBaseSTC
        {
            public UnitID actor_idx;
            public uint aura_idx;

            public NotifyDeleteAura()
                : base()
            {
            }

            /// <summary>
            /// Same layout as NotifyAddAura: actor id first, then aura index, with a new UnitID on
            /// each decode.
            /// </summary>
            public void FromBin(ByteArray bin)
            {
                base.FromBin(bin);
                actor_idx = new UnitID();
                actor_idx.FromBin(bin);
                bin.Get_(out aura_idx);
            }
        }

        /// <summary>
        /// The slot index comes first, then the skill placed in that slot. The index is one byte,
        /// as in RepRemoveSkillFromSlot.
        /// </summary>
        public class RepAddSkillToSlot : PackBaseSTC
        {
            public byte slot_index;
            public uint skill_idx;

            public RepAddSkillToSlot()
                : base()
            {
            }

            public void FromBin(ByteArray bin)
            {
                base.FromBin(bin);
                bin.Get_(out slot_index);
                bin.Get_(out skill_idx);
            }
        }

        /// <summary>
        /// Carries two skill indices for one unit, both read after the unit id, old before new.
        /// </summary>
        public class RepSkillUp : PackBaseSTC
        {
            public UnitID unit_id;
            public uint old_skill_idx;
            public uint new_skill_idx;

            public void FromBin(ByteArray bin)
            {
                base.FromBin(bin);
                unit_id.FromBin(bin);
                bin.Get_(out old_skill_idx);
                bin.Get_(out new_skill_idx);
            }

            public RepSkillUp()
                : base()
            {
                unit_id = new UnitID();
            }
        }

        /// <summary>
        /// Only a one-byte count is read after the base fields.
        /// </summary>
        public class RepUnlockSkillSlot : PackBaseSTC
        {
            public byte unlock_slot_count;

            public void FromBin(ByteArray bin)
            {
                base.FromBin(bin);
                bin.Get_(out unlock_slot_count);
            }

            public RepUnlockSkillSlot()
                : base()
            {
            }
        }

        public class RepRemoveSkillFromSlot : PackBaseSTC
        {
            public byte slot_index;

            public void FromBin(ByteArray bin)
            {
                base.FromBin(bin);
                bin.Get_(out slot_index);
            }

            public RepRemoveSkillFromSlot()
                : base()
            {
            }
        }

        /// <summary>
        /// change_flag is read as a raw 32-bit value and is_effect as one byte after it; neither is
        /// interpreted here.
        /// </summary>
        public class NotifyBattleStatusChanged : PackBaseSTC
        {
            public UnitID unit_idx;
            public uint change_flag;
            public byte is_effect;

            public void FromBin(ByteArray bin)
            {
                base.FromBin(bin);
                unit_idx.FromBin(bin);
                bin.Get_(out change_flag);
                bin.Get_(out is_effect);
            }

            public NotifyBattleStatusChanged()
                : base()
            {
                unit_idx = new UnitID();
            }
        }

        public class RepNotifyHpMpChanged : PackBaseSTC
        {
            public UnitID unit_idx;
            public byte mod_type;
            /// <summary>
            /// Signed 32-bit, so negative changes can be represented.
            /// </summary>
            public Int32 change_value;

            /// <summary>
            /// Unlike the other messages, the constructor takes the buffer and decodes at once.
            /// There is no parameterless form, so every instance is built from a buffer.
            /// </summary>
            public RepNotifyHpMpChanged(ByteArray bin)
                : base()
            {
                unit_idx = new UnitID();
                FromBin(bin);
            }

            public void FromBin(ByteArray bin)
            {
                base.FromBin(bin);
                unit_idx.FromBin(bin);
                bin.Get_(out mod_type);
                bin.Get_(out change_value);
            }
        }

        //-------PVE----------
        public class RepPVEGameStart : PackBaseSTC
        {
            public byte level_idx;
            public sbyte section_idx;
            public byte player_count;
            public PlayerAttr[] players;

            public RepPVEGameStart()
                : base()
            {
                // The header id is assigned after base() runs, so an instance carries its message
                // id before any decode.
                header = kMSGIDX_REP_PVE_GAME_START;
            }

            public void FromBin(ByteArray bin)
            {
                base.FromBin(bin);
                bin.Get_(out level_idx);
                bin.Get_(out section_idx);
                bin.Get_(out player_count);
                // players starts null, so the first decode always allocates. Later decodes reuse
                // the array when it is large enough.
                if (null == players || players.Length < player_count)
                {
                    players = new PlayerAttr[player_count];
                }
                for (int i = 0; i < player_count; ++i)
                {
                    // Slots are filled only when empty, so PlayerAttr objects left by an earlier,
                    // larger message are refilled in place rather than reallocated.
                    if (null == players[i])
                    {
                        players[i] = new PlayerAttr();
                    }
                    players[i].FromBin(bin);
                }
            }
        }

        /// <summary>
        /// Carries one unit id, allocated once in the constructor and refilled on each decode.
        /// </summary>
        public class RepPVEGameSceneMainAI : PackBaseSTC
        {
            public UnitID unit_idx;

            public RepPVEGameSceneMainAI()
                : base()
            {
                unit_idx = new UnitID();
                header = kMSGIDX_REP_PVE_GAME_SCENE_MAIN_AI;
            }

            public void FromBin(ByteArray bin)
            {
                base.FromBin(bin);
                unit_idx.FromBin(bin);
            }
        }

        public class RepNotifySystemControlerChange : PackBaseSTC
        {
            public UnitID unit_idx;
            public uint controler_idx;
            /// <summary>
            /// A signed byte read after the controller index.
            /// </summary>
            public sbyte is_controler_online;

            public RepNotifySystemControlerChange()
                : base()
            {
                unit_idx = new UnitID();
                header = kMSGIDX_NOTIFY_SYSTEM_CONTROLER_CHANGE;
            }

            public void FromBin(ByteArray bin)
            {
                base.FromBin(bin);
                unit_idx.FromBin(bin);
                bin.Get_(out controler_idx);
                bin.Get_(out is_controler_online);
            }
        }

        public class RepNotifySceneUnitInfoListBase : PackBaseSTC
        {
            public sbyte level_idx;
            public sbyte section_idx;
            public sbyte game_state;
            /// <summary>
            /// The count is 16-bit here, versus a byte in RepPVEGameStart, so up to 65535 entries
            /// can be requested.
            /// </summary>
            public ushort player_count;

            public PlayerAttr[] players;

            public RepNotifySceneUnitInfoListBase()
                : base()
            {
                header = kMSGIDX_REP_NOTIFY_SCENE_UNIT_INFO_LIST;
            }

            public void FromBin(ByteArray bin)
            {
                base.FromBin(bin);
                bin.Get_(out level_idx);
                bin.Get_(out section_idx);
                bin.Get_(out game_state);
                bin.Get_(out player_count);
                if (null == players || players.Length < player_count)
                {
                    players = new PlayerAttr[player_count];
                }
                // A UInt16 index is enough because the count is itself a ushort: the loop stops
                // when i reaches the count, at most 65535.
                for (UInt16 i = 0; i < player_count; ++i)
                {
                    if (null == players[i])
                    {
                        players[i] = new PlayerAttr();
                    }
                    players[i].FromBin(bin);
                }
            }
        }

        /// <summary>
        /// Message with no fields of its own: FromBin reads nothing beyond the base. Its
        /// constructor is private, so only code inside this class can create an instance.
        /// </summary>
        public class RepPVEGameSceneLoaded : PackBaseSTC
        {
            private RepPVEGameSceneLoaded()
                : base()
            {
                header = kMSGIDX_REP_PVE_GAME_SCENE_LOADED;
            }

            public void FromBin(ByteArray bin)
            {
                base.FromBin(bin);
            }
        }

        /// <summary>
        /// section_idx is unsigned here, while RepPVEGameStart and the scene list read it as a
        /// signed byte.
        /// </summary>
        public class RepPVEGo : PackBaseSTC
        {
            public byte section_idx;

            public RepPVEGo()
                : base()
            {
                header = kMSGIDX_REP_PVE_GO;
            }

            public void FromBin(ByteArray bin)
            {
                base.FromBin(bin);
                bin.Get_(out section_idx);
            }
        }

        public class RepPVEGameSceneOrder : PackBaseSTC
        {
            public byte section_idx;
            /// <summary>
            /// A uint read after the one-byte section index.
            /// </summary>
            public uint have_second;

            public RepPVEGameSceneOrder()
                : base()
            {
                header = kMSGIDX_REP_PVE_GAME_SCENE_ORDER;
            }

            public void FromBin(ByteArray bin)
            {
                base.FromBin(bin);
                bin.Get_(out section_idx);
                bin.Get_(out have_second);
            }
        }

        /// <summary>
        /// level_idx is a full uint here, wider than the byte or sbyte used by the start and
        /// scene-list messages. The constructor is private, as in RepPVEGameSceneLoaded.
        /// </summary>
        public class RepPVETransferNextLevel : PackBaseSTC
        {
            public uint level_idx;

            private RepPVETransferNextLevel()
                : base()
            {
                header = kMSGIDX_REP_PVE_TRANSFER_NEXT_LEVEL;
            }

            public void FromBin(ByteArray bin)
            {
                base.FromBin(bin);
                bin.Get_(out level_idx);
            }
        }

        public class RepGameEnd : PackBaseSTC
        {
            public byte is_team_level_result;
            public byte result;
            public uint time;
            public Int32 level_star;
            public Int32 combo_count;
            public Int32 under_attack_count;
            public Int32 player_exp;
            public Int32 pet_exp;
            public Int32 silver;
            public Int32 honor;
            public Int32 stuff;
            public Int32 team_exp;
            public Int32 honor_point;
            public Int32 star_stone;
            public byte is_lottery;
            public byte drop_count;
            public DropItem[] drop_items;

            public RepGameEnd()
                : base(kMSGIDX_REP_GAME_END)
            {
                // Starts as an empty array, so drop_items is never null, even before a decode.
                drop_items = new DropItem[0];
            }

            public void FromBin(ByteArray bin)
            {
                base.FromBin(bin);
                bin.Get_(out is_team_level_result);
                bin.Get_(out result);
                // After two flag bytes come one uint time and eleven signed 32-bit totals in a
                // fixed order. Swapping any two reads would mislabel values without any error.
                bin.Get_(out time);
                bin.Get_(out level_star);
                bin.Get_(out combo_count);
                bin.Get_(out under_attack_count);
                bin.Get_(out player_exp);
                bin.Get_(out pet_exp);
                bin.Get_(out silver);
                bin.Get_(out honor);
                bin.Get_(out stuff);
                bin.Get_(out team_exp);
                bin.Get_(out honor_point);
                bin.Get_(out star_stone);
                bin.Get_(out is_lottery);
                bin.Get_(out drop_count);
                // Unlike the grow-only buffers elsewhere, this array is rebuilt at exactly
                // drop_count entries on every decode. Its Length always equals the count, and zero
                // drops give an empty array.
                drop_items = new DropItem[drop_count];
                for (int i = 0; i < drop_count; ++i)
                {
                    drop_items[i] = new DropItem();
                    drop_items[i].FromBin(bin);
                }
            }
        }

        /// <summary>
        /// hole_idx and dir are single bytes between 32-bit fields, so their widths fix the offset
        /// of every field after them.
        /// </summary>
        public class RepPVEAddMonster : PackBaseSTC
        {
            public UnitID unit_id;
            public uint type_id;
            public byte hole_idx;
            public uint order_id;
            public byte dir;
            public Position position;

            public RepPVEAddMonster()
                : base()
            {
                unit_id = new UnitID();
                position = new Position();
                header = kMSGIDX_REP_PVE_ADD_MONSTER;
            }

            public void FromBin(ByteArray bin)
            {
                base.FromBin(bin);
                unit_id.FromBin(bin);
                bin.Get_(out type_id);
                bin.Get_(out hole_idx);
                bin.Get_(out order_id);
                bin.Get_(out dir);
                position.FromBin(bin);
            }
        }

        public class NotifyClearCross : PackBaseSTC
        {
            public uint cross_idx;

            /// <summary>
            /// Same single-uint layout as NotifyCrossBroken; only the id passed to the base
            /// constructor differs.
            /// </summary>
            public NotifyClearCross()
                : base(kMSGIDX_NOTIFY_CLEAR_CROSS)
            {
            }

            public void FromBin(ByteArray bin)
            {
                base.FromBin(bin);
                bin.Get_(out cross_idx);
            }
        }

        public class NotifyCrossBroken : PackBaseSTC
        {
            public uint cross_idx;

            /// <summary>
            /// The id given to the base constructor is the only difference from NotifyClearCross.
            /// </summary>
            public NotifyCrossBroken()
                : base(kMSGIDX_NOTIFY_CROSS_BROKEN)
            {
            }

            public void FromBin(ByteArray bin)
            {
                base.FromBin(bin);
                bin.Get_(out cross_idx);
            }
        }

        public class RepPlayerRelive : PackBaseSTC
        {
            public UnitID unit_idx;
            public byte is_success;
            public uint add_time;
            public Position pos;

            public RepPlayerRelive()
                : base(kMSGIDX_REP_PLAYER_RELIVE)
            {
            }

            public void FromBin(ByteArray bin)
            {
                base.FromBin(bin);
                // unit_idx and pos are reallocated on each decode. They are null before the first
                // one, and references taken earlier keep the old values.
                unit_idx = new UnitID();
                unit_idx.FromBin(bin);
                bin.Get_(out is_success);
                bin.Get_(out add_time);
                pos = new Position();
                pos.FromBin(bin);
            }
        }

        /// <summary>
        /// is_success and add_time use the same order and widths as in RepPlayerRelive, where they
        /// sit between the unit id and the position.
        /// </summary>
        public class RepBuyTime : PackBaseSTC
        {
            public byte is_success;
            public uint add_time;

            public RepBuyTime()
                : base(kMSGIDX_REP_BUY_TIME)
            {
            }

            public void FromBin(ByteArray bin)
            {
                base.FromBin(bin);
                bin.Get_(out is_success);
                bin.Get_(out add_time);
            }
        }

        public partial class NotifyTimeOver : PackBaseSTC
        {
            /// <summary>
            /// Only passes the header id to the base constructor; no fields are declared in this
            /// part of the class.
            /// </summary>
            public NotifyTimeOver()
                : base(kMSGIDX_NOTIFY_TIME_OVER)
            {
            }
        }
    }
}
