/*
 * Keeps the client's copy of the local player's character data and the actor configuration table,
 * and routes four server notifications into that data. RegisterAllMessage subscribes the static
 * HandleServerData, which finds the DBActor through DBManager and dispatches by protocol id. A
 * full character record replaces the shared static LocalActorInfo, a modification batch patches
 * single fields through SetLocalActorInfoValue, HP/MP changes go to whichever actor they name, and
 * level-ups update any actor that is found. Each local patch is mirrored into the local Actor's
 * ActorAttribute and ActorAttributeOriginal, and then callbacks and a CE_ACTOR_BASEINFO_UPDATE
 * event notify listeners. The rest is lookups: the csv actor table loaded from text or binary,
 * index-based name tables, animation wrap modes and attribute sums of actor plus pet.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using csv;
using Net;
using static zenvodor.protocol.ss2c;
using ly.ui;
using zenvodor.app.unit;

namespace ly
{
    /// <summary>
    /// Resource database for actors. The constructor stores the newest instance in the static
    /// mkInstance that GetInstance returns, while HandleServerData reaches its instance through
    /// DBManager.GetInstance().GetDB&lt;DBActor&gt;() instead. Most player state lives in static
    /// fields, so it is shared by every instance.
    /// </summary>
    public class DBActor : DBTextResource
    {
        /// <summary>
        /// The values run 0 to 4 in declaration order because each member is defined as the
        /// previous one plus one. Inserting a member in the middle renumbers every member after it,
        /// which changes any value that has been stored or sent as a number.
        /// </summary>
        public enum EFreezeTimeType
        {
            EFTT_APPEND = 0,
            EFTT_MAXMUM = EFTT_APPEND + 1,
            EFTT_MINIMUM = EFTT_MAXMUM + 1,
            EFTT_NEW = EFTT_MINIMUM + 1,
            EFTT_CUR = EFTT_NEW + 1,

        };

        public static int MAX_SECWAIT_COUNT = 6;
        public static string SECWAIT_NAME = "secwait";
        public static string VICEWAIT_NAME = "vicewait";
        public static string NO_PLAYER_IMAGE = "question";

        /// <summary>
        /// Maps an animation clip name to its Unity WrapMode. InitAnimationWrapMode fills it, and
        /// the keys are compared with the default ordinal, case-sensitive string comparer, so a
        /// lookup must use the exact clip name.
        /// </summary>
        public Dictionary<string, WrapMode> AnimationWrapMode;

        /// <summary>
        /// These are public static fields, not constants, so any code can change them at runtime
        /// and every reader sees the new value at once.
        /// </summary>
        public static float SpeedUpMinDis = 0.5f;
        public static float SpeedUpMaxDis = 15.0f;
        public static float Gravity = 15;
        public static float MinimumAngle = 2f;
        public static float MinimumDistance = 0.05f;
        public static float MinDisToGround = 0.0001f;

        /// <summary>
        /// Indexed directly by VIP level, so entry n belongs to level n. The array has 11 entries,
        /// which makes 10 the highest level with its own icon.
        /// </summary>
        public static string[] VipIcons = { "", "vip1", "vip2", "vip3", "vip4", "vip5", "vip6", "vip7", "vip8", "vip9", "vip10" };
        /// <summary>
        /// Checks only the upper bound, so the caller must pass a non-negative level. For example,
        /// level 3 returns "vip3", and any level of 11 or more returns an empty string instead of
        /// throwing.
        /// </summary>
        public static string GetVipIcon(int level)
        {
            if (level >= VipIcons.Length)
            {
                return "";
            }
            return VipIcons[level];
        }

        /// <summary>
        /// The one shared record of the local player's character data. ProcessCharacterInfo sets
        /// it, SetLocalActorInfoValue patches it field by field, and Clear and DoUnload set it back
        /// to null. While it is null, every modification batch is dropped.
        /// </summary>
        public static zenvodor.app.unit.ActorInfo LocalActorInfo = null;
        public static bool ShowOfflineExp = false;

        /// <summary>
        /// Resets only the shared character record; DoUnload resets that and more.
        /// </summary>
        public void Clear()
        {
            DBActor.LocalActorInfo = null;
        }

        public const float PI = 3.14159265f;
        /// <summary>
        /// Used to convert between degrees and radians. For example, 90 times ANGLE_TO_RADIAN is
        /// about 1.5708, and RADIAN_TO_ANGLE is about 57.2958 degrees per radian.
        /// </summary>
        public const float ANGLE_TO_RADIAN = PI / 180.0f;
        public const float RADIAN_TO_ANGLE = 1 / ANGLE_TO_RADIAN;
        /// <summary>
        /// Update flags are single bits so they can be combined with | and tested with &amp;.
        /// UF_ALL sets all 32 bits, so it matches every flag at once.
        /// </summary>
        public const uint UF_NONE = 0x00;		// 无数据更新
        public const uint UF_ALL = 0xffffffff;	// 全数据更新

		/// <summary>
		/// Each flag uses its own bit. For example, UF_MOVE | UF_ATTACK is 0x0C, and testing that
		/// value with &amp; UF_ATTACK gives a non-zero result.
		/// </summary>
		public const uint UF_ACTION = 1 << 0;	// 动作发生变化
		public const uint UF_ANIMATION = 1 << 1;// 动画状态发生变化
		public const uint UF_MOVE = 1 << 2;	// 移动状态发生变化
		public const uint UF_ATTACK = 1 << 3;	// 攻击状态发生变化
		public const uint UF_BEATTACK = 1 << 4;	// 被打状态发生变化
		public const uint UF_SKILL = 1 << 5;	// 技能数据发生变化
		public const uint UF_AI = 1 << 6;	    // AI数据发生变化
        public const uint UF_AURA = 1 << 7;	// 光环数据发生变化
        public const uint UF_BATTLESTATE = 1 << 8; //战斗状态发生变化

       /// <summary>
       /// The actor configuration table, keyed by type id as a string. ParseData fills it from text
       /// and ParseBinaryMemoryStream fills it from binary; GetModelNameByID and GetIconByVocation
       /// read from it.
       /// </summary>
       private csv.Table mActorTable;

		/// <summary>
		/// Looked up by the vocation byte's position. Index 0 is a placeholder, so the four
		/// vocations take indices 1 to 4 and their order must match the vocation numbers.
		/// </summary>
		private static string[] mVocationNames = 
		{
			"无",
			"巨斧",		// UNIT_VOCATION_CORSAIR		巨斧
			"剑士",		// UNIT_VOCATION_SWORDMAN		剑士
			"法师",		// UNIT_VOCATION_MAGE			法师
			"游侠"		// UNIT_VOCATION_ARCHER			游侠
		};

        /// <summary>
        /// Looked up by the aura byte's position, with an empty placeholder at index 0. There are
        /// 17 entries, so aura values of 17 or more fall outside the table.
        /// </summary>
        private static string[] mAuraNames = 
		{
            "",
			"力量",			// 力量光环
			"智力",			// 智力光环
			"绝技",			// 绝技光环
			"暴击",			// 暴击光环
			"韧性",			// 韧性光环
			"格挡",			// 格挡光环
			"破甲",			// 破甲光环
			"闪避",			// 闪避光环
			"命中",			// 命中光环
            "物攻",         // 物攻
            "物防",         // 物防
            "法攻",         // 法攻
            "法防",         // 法防
			"绝攻",			// 绝攻光环
			"绝防",			// 绝防光环
			"生命",			// 生命光环
		};

        /// <summary>
        /// Names are found purely by position in GetUnitModTypeName. The order must therefore
        /// follow the numeric mod type values, and inserting or removing one entry shifts every
        /// name after it onto the wrong type. Some slots hold empty strings.
        /// </summary>
        static string[] mUnitModTypeName = 
		{
			"", //invalid
			"", //vocation_type
            "", //vocation_type
			"等级", 
			"经验", 	
			"生命值", 
			"生命上限",
			"体力",
			"战功",
			"金币",
			"绑定金币",
			"银币",
			"力量",
			"智力",
			"绝技",
			"力量",
			"智力",
			"绝技",
			"物攻",
			"物防",
			"法攻",
			"法防",
			"绝攻",
			"绝防",
			"暴击",
			"韧性",
			"格挡",
			"破甲",
			"闪避",
			"命中",

			"竞技场排名",			//UMT_rank
			"竞技场连胜次数",		//UMT_continue_win
			"竞技胜利次数",			//UMT_win_count
			"竞技场战斗次数",       //UMT_battle_count
			"竞技场付费挑战次数",	//UMT_pay_challenge_times
			"竞技场挑战次数",		//UMT_challenge_times
			"今天还可以刷新日常任务次数",	//UMT_tach_can_refresh_times
            "新手指引", "优惠礼包", "标记", "在线时长",
            "魂石", "摇钱次数", "魔力上限", "魔力", "今天还可以完成日常任务次数"
		    , "", "", "", "", "", "", "星石"
		};

        #region ProcessMessage
        /// <summary>
        /// The static callback runs after every full character-info message, even when no local
        /// player exists yet. The two instance callbacks run on a modification batch and on a level
        /// entry within one.
        /// </summary>
        public delegate void deleOnPlayerInfo();
        public static deleOnPlayerInfo OnPlayerInfoCallback = null;
        public deleOnPlayerInfoModify OnPlayerInfoModifyCallback = null;
        public deleOnPlayerInfoModify OnLevelUpCallback = null;
        public delegate void deleOnPlayerInfoModify();

        /// <summary>
        /// Guards RegisterAllMessage and UnRegisterAllMessage so each runs its subscriptions only
        /// once per state change. DoUnload sets this flag to false directly, after which
        /// RegisterAllMessage subscribes again.
        /// </summary>
        bool mbRegisterAllMessage = false;

        /// <summary>
        /// Public slots that other code fills and reads. DoUnload resets LastInstanceID to 0 and
        /// leaves LastBattleResult as it is.
        /// </summary>
        public zenvodor.protocol.ss2c.RepGameEnd LastBattleResult = null;
        public uint LastInstanceID = 0;

        #endregion

        /// <summary>
        /// The dictionary must exist before InitAnimationWrapMode fills it, and the table is
        /// created empty so lookups work before any data is parsed.
        /// </summary>
        public DBActor(string strName, string strPath)
            : base(strName, strPath)
        {
            AnimationWrapMode = new Dictionary<string, WrapMode>();
            mActorTable = new csv.Table();
            InitAnimationWrapMode();
            mkInstance = this;
        }

        /// <summary>
        /// Routes all four message ids to the same static HandleServerData, which tells them apart
        /// by protocol id. A second call does nothing while the flag is set.
        /// </summary>
        public void RegisterAllMessage()
        {
            if (mbRegisterAllMessage)
            {
                return;
            }
            mbRegisterAllMessage = true;
            Game.GetInstance().SubscribeNetNotify(kMSGIDX_CHARACTER_INFO, new Game.DataReplyDelegate(HandleServerData));
            Game.GetInstance().SubscribeNetNotify(kMSGIDX_NOTIFY_CHAR_MODIFICATION, new Game.DataReplyDelegate(HandleServerData));
            Game.GetInstance().SubscribeNetNotify(kMSGIDX_NOTIFY_HPMP_CHANGED, new Game.DataReplyDelegate(HandleServerData));
            Game.GetInstance().SubscribeNetNotify(kMSGIDX_NOTIFY_LEVEL_UP, new Game.DataReplyDelegate(HandleServerData));
        }

        /// <summary>
        /// Removes the same four subscriptions, passing new delegates that wrap the same static
        /// method.
        /// </summary>
        public void UnRegisterAllMessage()
        {
            if (!mbRegisterAllMessage)
            {
                return;
            }
            mbRegisterAllMessage = false;
            Game.GetInstance().UnsubscribeNetNotify(kMSGIDX_CHARACTER_INFO, new Game.DataReplyDelegate(HandleServerData));
            Game.GetInstance().UnsubscribeNetNotify(kMSGIDX_NOTIFY_CHAR_MODIFICATION, new Game.DataReplyDelegate(HandleServerData));
            Game.GetInstance().UnsubscribeNetNotify(kMSGIDX_NOTIFY_HPMP_CHANGED, new Game.DataReplyDelegate(HandleServerData));
            Game.GetInstance().UnsubscribeNetNotify(kMSGIDX_NOTIFY_LEVEL_UP, new Game.DataReplyDelegate(HandleServerData));
        }

        /// <summary>
        /// The single entry point for the four subscribed messages. It fetches the DBActor from
        /// DBManager rather than using mkInstance. Protocol ids it does not list fall through the
        /// switch and are ignored.
        /// </summary>
        public static void HandleServerData(ushort protocol, byte[] data)
        {
            DBActor db = DBManager.GetInstance().GetDB<DBActor>();

            // Each call wraps the payload in a fresh ByteArray, which the chosen handler then
            // reads from the start.
            ByteArray bin = new ByteArray(data);

            switch (protocol)
            {
                case kMSGIDX_CHARACTER_INFO:
                    db.ProcessCharacterInfo(bin);
                    break;
                case kMSGIDX_NOTIFY_CHAR_MODIFICATION:
                    {
                        db.ProcessNotifyCharModification(bin);
                        break;
                    }
                case kMSGIDX_NOTIFY_HPMP_CHANGED:
                    {
                        // The HP/MP change needs no DBActor instance; it is parsed and applied to
                        // the actor it names.
                        HandleHPMPChanged(new RepNotifyHpMpChanged(bin));
                        break;
                    }
                case kMSGIDX_NOTIFY_LEVEL_UP:
                    {
                        db.ProcessLevelup(bin);
                        break;
                    }
            }
        }

        /// <summary>
        /// Looks up the actor named by unit_idx, through the main interface rather than only the
        /// local player. Nothing happens if that actor is not found or the mod type is neither hp
        /// nor mp.
        /// </summary>
        static void HandleHPMPChanged(RepNotifyHpMpChanged kMsg)
        {
            Actor actor = Game.GetInstance().MainInterface.GetActor(kMsg.unit_idx);
            if (null != actor)
            {
                UnitModType modtype = (UnitModType)kMsg.mod_type;
                switch (modtype)
                {
                    case UnitModType.UMT_hp:
                        {
                            // An HP change is passed on as damage of change_value; the meaning of
                            // its sign is decided inside Actor.DoDamage.
                            actor.DoDamage(kMsg.change_value, 0);
                            break;
                        }
                    case UnitModType.UMT_mp:
                        {
                            actor.DoMPReduce(kMsg.change_value);
                            
                            // The log shows the value and the unit's obj_idx and type written next
                            // to each other with no separator.
                            Debug.Log("dev RepNotifyHpMpChanged MP: "+kMsg.change_value + "uid:"+kMsg.unit_idx.obj_idx+kMsg.unit_idx.type);
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Parses a full character record, replacing the shared LocalActorInfo and pushing it into
        /// the local player. It then runs the static callback and finally raises the base-info
        /// event.
        /// </summary>
        public void ProcessCharacterInfo(ByteArray bin)
        {
            zenvodor.protocol.ss2c.RepCharacterInfo kMsg = new zenvodor.protocol.ss2c.RepCharacterInfo();
            kMsg.FromBin(bin);

            // If the decoded header is not the expected id, the message is logged and dropped,
            // leaving LocalActorInfo as it was.
            if (kMSGIDX_CHARACTER_INFO != kMsg.header)
            {
                Debug.LogError(string.Format("ProcessCharacterInfo Error header:[{0}] Need:[{1}]", kMsg.header, kMSGIDX_CHARACTER_INFO));
                return;
            }

            // The record is assigned before the callbacks run, so OnPlayerInfoCallback and event
            // listeners read the new data. This also makes later modification batches possible.
            LocalActorInfo = kMsg.character_info;

            Actor local = Game.GetInstance().GetLocalPlayer();
            if (null != local)
            {
                local.SetActorAttribute(kMsg.character_info);
            }
            // The callback runs whether or not a local player exists, but the event below needs
            // one, because its arguments carry that actor.
            if (OnPlayerInfoCallback != null)
            {
                OnPlayerInfoCallback();
            }

            if (null != local)
            {
                ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_ACTOR_BASEINFO_UPDATE, new CEventActorArgs(local));
            }
        }

        /// <summary>
        /// Applies a batch of single-field changes to the local player. The batch is dropped if the
        /// header is wrong, if it targets any unit other than LocalPlayerID, or if it carries no
        /// entries.
        /// </summary>
        public void ProcessNotifyCharModification(ByteArray bin)
        {
            zenvodor.protocol.ss2c.NotifyCharModification kMsg = new zenvodor.protocol.ss2c.NotifyCharModification();
            kMsg.FromBin(bin);

            if (kMSGIDX_NOTIFY_CHAR_MODIFICATION != kMsg.header)
            {
                Debug.LogError(string.Format("ProcessNotifyCharModification Error header:[{0}] Need:[{1}]", kMsg.header, kMSGIDX_NOTIFY_CHAR_MODIFICATION));
                return;
            }

            // Changes for other units are ignored here; only the local player's record is kept in
            // LocalActorInfo.
            if (!kMsg.unitID.Equals(Game.GetInstance().LocalPlayerID))
            {
                return;
            }
            if (kMsg.mod_count == 0)
                return;

            //一个NotifyCharModification协议内包含多个角色属性修改信息
            ByteArray rdArray = new ByteArray(kMsg.buffer);
            // Each entry is a ushort type, then a byte length, then that many payload bytes. The
            // starting values are placeholders that every iteration overwrites.
            ushort mod_type = 255;
            byte mod_data_size = 0;
            byte[] raw = null;
            // Example: with mod_count 2, a 4-byte entry and a 1-byte entry take 2+1+4 and then
            // 2+1+1 bytes, 11 in all. Because the loop always skips exactly the stated length,
            // entries of unknown type do not knock later ones out of alignment.
            for (int i = 0; i < kMsg.mod_count; i++)
            {
                rdArray.Get_(out mod_type);
                rdArray.Get_(out mod_data_size);
                // The slice holds exactly mod_data_size bytes. SetLocalActorInfoValue then reads a
                // type-specific width from its start, so a slice shorter than that width makes
                // BitConverter throw.
                raw = rdArray.GetByteArray_(mod_data_size);
                SetLocalActorInfoValue((UnitModType)mod_type, raw);
            }

            // Runs once after the whole batch, so listeners see every change together instead of
            // one entry at a time.
            Actor local = Game.GetInstance().GetLocalPlayer();
            if (null != local)
            {
                //展区在InstanceZhanQu中单独处理了，因为服务器发的是0，如果设置就歇菜了
                if (!Game.GetInstance().IsInInstance())
                {
                    local.SetActorAttribute(LocalActorInfo);
                }
                if (OnPlayerInfoModifyCallback != null)
                {
                    OnPlayerInfoModifyCallback();
                }
                // Raised only when a local player exists, after the modify callback.
                ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_ACTOR_BASEINFO_UPDATE, new CEventActorArgs(local));
            }
        }

        /// <summary>
        /// Sets the level on any actor the message names, not only the local player. Unlike the
        /// other processors it does not check the header. An actor that is not found is skipped
        /// silently.
        /// </summary>
        public void ProcessLevelup(ByteArray bin)
        {
            NotifyLevelUpInfo kMsg = new NotifyLevelUpInfo();
            kMsg.FromBin(bin);

            Actor target = Game.GetInstance().MainInterface.GetActor(kMsg.unitID);
            if (null != target)
            {
                target.ActorAttribute.level = kMsg.level;
                target.ActorAttributeOriginal.level = kMsg.level;
                // The name text is rebuilt after the level is written, so the displayed name can
                // use the new level.
                target._setActorTextName();
            }
        }

        public csv.Table Table
        {
            get { return mActorTable; }
        }

        /// <summary>
        /// Overwrites mDBBinaryFileName, because FileMode.Create truncates any file already there,
        /// and writes the table as UTF-8 through BinaryWriter.
        /// </summary>
        public override void SaveToBinaryFile()
        {
            FileStream fileStream = new FileStream(mDBBinaryFileName, FileMode.Create, FileAccess.Write, FileShare.None);
            BinaryWriter writer = new BinaryWriter(fileStream, Encoding.UTF8);

            mActorTable.WriteDataToWritter(ref writer);
            fileStream.Close();
            writer.Close();
        }

        public override void ParseBinaryFile(string binaryFileName)
        {

        }

        /// <summary>
        /// Replaces the table's contents with data read from a memory stream. The table is created
        /// if it is null and cleared before reading, so rows from an earlier load do not remain.
        /// </summary>
        public override void ParseBinaryMemoryStream(MemoryStream memStream)
        {
            if (mActorTable == null)
            {
                mActorTable = new csv.Table();
            }

            mActorTable.Clear();
            BinaryReader reader = new BinaryReader(memStream, Encoding.UTF8);

            mActorTable.ReadDataFromReader(ref reader);
            // Closes the stream it was given, so the caller must not use that stream afterwards.
            memStream.Close();
        }

        /// <summary>
        /// The text path: hands the whole file contents to the table's own parser.
        /// </summary>
        protected override void ParseData(string strData)
        {
            mActorTable.InitFromString(strData);
        }

        /// <summary>
        /// Returns the resource to its unloaded state: empties the table, drops the shared
        /// character record, clears ShowOfflineExp, marks messages as unregistered without
        /// unsubscribing them, and zeroes LastInstanceID.
        /// </summary>
        public override void DoUnload()
        {
            mActorTable.Clear();
            LocalActorInfo = null;
            ShowOfflineExp = false;
            mbRegisterAllMessage = false;
            LastInstanceID = 0;
        }

        /// <summary>
        /// A byte can never be negative, so the upper-bound check alone covers every input. Values
        /// of 5 or more return an empty string.
        /// </summary>
        public static string GetVocationName(byte vocation)
		{
			if ((int)vocation >= mVocationNames.Length)
			{
				return "";
			}

			return mVocationNames[(int)vocation];
		}

        public static string GetAuraName(byte aura)
        {
            if ((int)aura >= mAuraNames.Length)
            {
                return "";
            }

            return mAuraNames[(int)aura];
        }

        /// <summary>
        /// Example: a mod byte beyond the array length returns an empty string. Any in-range slot
        /// that holds an empty placeholder also returns one.
        /// </summary>
        public static string GetUnitModTypeName(byte mod)
        {
            if ((int)mod >= mUnitModTypeName.Length)
            {
                return "";
            }
            return mUnitModTypeName[(int)mod];
        }

        /// <summary>
        /// Builds the row key as vocation * 100 + 1, so vocation 2 reads the "icon" column of row
        /// "201". Unlike GetModelNameByID it does not check RecordExist first, so a missing row
        /// gives whatever Table.Select returns.
        /// </summary>
        public string GetIconByVocation(byte vocation)
        {
            int vocationID = vocation * 100 + 1;
            string strName = Table.Select(vocationID.ToString(), "icon");
            return strName;
        }

        /// <summary>
        /// Clears the map first, because Dictionary.Add throws on a duplicate key and this method
        /// may run again on the same instance. Idle and movement clips loop, while one-shot actions
        /// play once.
        /// </summary>
        public void InitAnimationWrapMode()
        {
            AnimationWrapMode.Clear();
            AnimationWrapMode.Add("wait", WrapMode.Loop);
            AnimationWrapMode.Add("walk", WrapMode.Loop);
            AnimationWrapMode.Add("run", WrapMode.Loop);

            AnimationWrapMode.Add("jump", WrapMode.Once);
            AnimationWrapMode.Add("attack01", WrapMode.Once);
            AnimationWrapMode.Add("attack02", WrapMode.Once);
            AnimationWrapMode.Add("attack03", WrapMode.Once);
            AnimationWrapMode.Add("castspell", WrapMode.Once);
            AnimationWrapMode.Add("thestrike", WrapMode.Once);

            AnimationWrapMode.Add("floating", WrapMode.Once);
            // The airborne falling clips use WrapMode.Default, so each clip's own setting decides
            // how it repeats.
            AnimationWrapMode.Add("falling", WrapMode.Default);//未设置过空中播放的次数，改为默认值

            AnimationWrapMode.Add("falldown", WrapMode.Once);
            AnimationWrapMode.Add("standup", WrapMode.Once);

            AnimationWrapMode.Add("normalfalling", WrapMode.Default);//未设置过空中播放的次数，改为默认值
            AnimationWrapMode.Add("normalgrounded", WrapMode.Once);

            AnimationWrapMode.Add("jumpattack", WrapMode.Once);
            AnimationWrapMode.Add("runattack", WrapMode.Once);


            AnimationWrapMode.Add("death", WrapMode.Once);

            AnimationWrapMode.Add("vicewait1", WrapMode.Loop);
        }
        

        /// <summary>
        /// Writes one int into the given actor's ActorAttribute only, leaving
        /// ActorAttributeOriginal unchanged. A null actor or UMT_INVALID returns at once, and types
        /// without a case here, such as UMT_flags, fall to default and are ignored.
        /// </summary>
        public void SetActorInfoValue(Actor actor, UnitModType type, int value)
        {
            if (null == actor)
            {
                return;
            }


            if (UnitModType.UMT_INVALID == type)
            {
                return;
            }

            switch (type)
            {
                case UnitModType.UMT_vocation_type:
                    actor.ActorAttribute.vocation_type = value;
                    break;
                case UnitModType.UMT_level:
                    actor.ActorAttribute.level = value;
                    break;
                case UnitModType.UMT_exp:
                    actor.ActorAttribute.exp = value;
                    break;
                case UnitModType.UMT_hp:
                    actor.ActorAttribute.hp = value;
                    break;
                case UnitModType.UMT_hp_max:
                    actor.ActorAttribute.hp_max = value;
                    break;
                case UnitModType.UMT_vp:
                    actor.ActorAttribute.vp = value;
                    break;
                case UnitModType.UMT_vp_buy_times:
                    actor.ActorAttribute.vp_buy_times = value;
                    break;
                case UnitModType.UMT_account_charge_flag:
                    actor.ActorAttribute.account_charge_flag = value;
                    break;
                case UnitModType.UMT_mp:
                    actor.ActorAttribute.mp = value;
                    break;
                case UnitModType.UMT_mp_max:
                    actor.ActorAttribute.mp_max = value;
                    break;
                case UnitModType.UMT_honor:
                    actor.ActorAttribute.honor = value;
                    break;
                case UnitModType.UMT_vip_level:
                    actor.ActorAttribute.vip_level = value;
                    break;
                case UnitModType.UMT_total_charge_gold:
                    actor.ActorAttribute.total_charge_gold = value;
                    break;
                case UnitModType.UMT_gold:
                    actor.ActorAttribute.gold = value;
                    break;
                case UnitModType.UMT_bind_gold:
                    actor.ActorAttribute.bind_gold = value;
                    break;
                case UnitModType.UMT_silver:
                    actor.ActorAttribute.silver = value;
                    break;
                case UnitModType.UMT_strength:
                    actor.ActorAttribute.strength = value;
                    break;
                case UnitModType.UMT_intelligence:
                    actor.ActorAttribute.intelligence = value;
                    break;
                case UnitModType.UMT_stunt:
                    actor.ActorAttribute.stunt = value;
                    break;
                case UnitModType.UMT_physics_attack:
                    actor.ActorAttribute.physics_attack = value;
                    break;
                case UnitModType.UMT_physics_defence:
                    actor.ActorAttribute.physics_defence = value;
                    break;
                case UnitModType.UMT_magic_attack:
                    actor.ActorAttribute.magic_attack = value;
                    break;
                case UnitModType.UMT_magic_defence:
                    actor.ActorAttribute.magic_defence = value;
                    break;
                case UnitModType.UMT_stunt_attack:
                    actor.ActorAttribute.stunt_attack = value;
                    break;
                case UnitModType.UMT_stunt_defence:
                    actor.ActorAttribute.stunt_defence = value;
                    break;
                case UnitModType.UMT_critical:
                    actor.ActorAttribute.critical = value;
                    break;
                case UnitModType.UMT_tenacity:
                    actor.ActorAttribute.tenacity = value;
                    break;
                case UnitModType.UMT_block:
                    actor.ActorAttribute.block = value;
                    break;
                case UnitModType.UMT_brokenarmour:
                    actor.ActorAttribute.brokenarmour = value;
                    break;
                case UnitModType.UMT_dodge:
                    actor.ActorAttribute.dodge = value;
                    break;
                case UnitModType.UMT_hit:
                    actor.ActorAttribute.hit = value;
                    break;
                case UnitModType.UMT_stuff:
                    actor.ActorAttribute.stuff = value;
                    break;
                case UnitModType.UMT_money_tree_times:
                    actor.ActorAttribute.money_tree_times = value;
                    break;
                case UnitModType.UMT_tach_can_finish_times:
                    actor.ActorAttribute.tach_can_finish_times = value;
                    break;
                case UnitModType.UMT_gvg_1v1_challenge_times:
                    actor.ActorAttribute.gvg_1v1_challenge_times = value;
                    break;
                case UnitModType.UMT_gvg_2v2_challenge_times:
                    actor.ActorAttribute.gvg_2v2_challenge_times = value;
                    break;
                case UnitModType.UMT_gvg_3v3_challenge_times:
                    actor.ActorAttribute.gvg_3v3_challenge_times = value;
                    break;
                case UnitModType.UMT_gve_reward_times:
                    actor.ActorAttribute.gve_reward_times = value;
                    break;
                case UnitModType.UMT_tach_can_refresh_times:
                    actor.ActorAttribute.tach_can_refresh_times = value;
                    break;
                case UnitModType.UMT_rank:
                    actor.ActorAttribute.rank = value;
                    break;
                case UnitModType.UMT_continue_win:
                    actor.ActorAttribute.continue_win = value;
                    break;
                case UnitModType.UMT_win_count:
                    actor.ActorAttribute.win_count = value;
                    break;
                case UnitModType.UMT_battle_count:
                    actor.ActorAttribute.battle_count = value;
                    break;
                case UnitModType.UMT_pay_challenge_times:
                    actor.ActorAttribute.pay_challenge_times = value;
                    break;
                case UnitModType.UMT_challenge_times:
                    actor.ActorAttribute.challenge_times = value;
                    break;
                case UnitModType.UMT_power_value:
                    actor.ActorAttribute.power_value = value;
                    break;
                case UnitModType.UMT_star_stone:
                    actor.ActorAttribute.star_stone = value;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Decodes one raw payload by its type and stores it both in the shared LocalActorInfo and
        /// in the local actor's ActorAttribute and ActorAttributeOriginal. It needs LocalActorInfo
        /// to be set first; otherwise the entry is discarded. If there is no local player, only
        /// LocalActorInfo is updated.
        /// </summary>
        public void SetLocalActorInfoValue(UnitModType type, byte[] raw)
        {
            if (DBActor.LocalActorInfo == null)
            {
                return;
            }

            if (UnitModType.UMT_INVALID == type)
            {
                return;
            }

            Actor local = Game.GetInstance().GetLocalPlayer();

            // Each type reads its own width: UInt32 and Int32 read 4 bytes, Int16 and UInt16 read
            // 2, and raw[0] reads 1. BitConverter uses the host byte order, so on a little-endian
            // host the payload bytes 0A 00 for level decode to 10.
            switch (type)
            {
                case UnitModType.UMT_vocation_type:
                    DBActor.LocalActorInfo.vocation_type = BitConverter.ToUInt32(raw, 0);
                    if (null != local)
                    {
                        local.ActorAttribute.vocation_type = (int)DBActor.LocalActorInfo.vocation_type;
                        local.ActorAttributeOriginal.vocation_type = (int)DBActor.LocalActorInfo.vocation_type;
                    }

                    break;
                case UnitModType.UMT_level:
                    // The level case also runs OnLevelUpCallback and shows message 54. Both happen
                    // whenever a level entry arrives, even if the value matches the old one.
                    DBActor.LocalActorInfo.level = BitConverter.ToInt16(raw, 0);
                    if (null != local)
                    {
                        local.ActorAttribute.level = (int)DBActor.LocalActorInfo.level;
                        local.ActorAttributeOriginal.level = (int)DBActor.LocalActorInfo.level;
                    }
                    if (OnLevelUpCallback != null)
                    {
                        OnLevelUpCallback();
                    }
                    UINotifyMessageManager.GetInstance().ShowMessage(54);
                    break;
                case UnitModType.UMT_exp:
                    DBActor.LocalActorInfo.exp = BitConverter.ToInt32(raw, 0);
                    if (null != local)
                    {
                        local.ActorAttribute.exp = DBActor.LocalActorInfo.exp;
                        local.ActorAttributeOriginal.exp = DBActor.LocalActorInfo.exp;
                    }
                    break;
                case UnitModType.UMT_hp:
                    DBActor.LocalActorInfo.hp = BitConverter.ToInt32(raw, 0);
                    if (null != local)
                    {
                        local.ActorAttribute.hp = DBActor.LocalActorInfo.hp;
                        local.ActorAttributeOriginal.hp = DBActor.LocalActorInfo.hp;
                    }
                    break;
                case UnitModType.UMT_hp_max:
                    DBActor.LocalActorInfo.hp_max = BitConverter.ToInt32(raw, 0);
                    if (null != local)
                    {
                        local.ActorAttribute.hp_max = DBActor.LocalActorInfo.hp_max;
                        local.ActorAttributeOriginal.hp_max = DBActor.LocalActorInfo.hp_max;
                    }
                    break;
                case UnitModType.UMT_vp:
                    DBActor.LocalActorInfo.vp = BitConverter.ToInt16(raw, 0);
                    if (null != local)
                    {
                        local.ActorAttribute.vp = (int)DBActor.LocalActorInfo.vp;
                        local.ActorAttributeOriginal.vp = (int)DBActor.LocalActorInfo.vp;
                    }
                    break;
                case UnitModType.UMT_vp_buy_times:
                    DBActor.LocalActorInfo.vp_buy_times = BitConverter.ToInt16(raw, 0);
                    if (null != local)
                    {
                        local.ActorAttribute.vp_buy_times = (int)DBActor.LocalActorInfo.vp_buy_times;
                        local.ActorAttributeOriginal.vp_buy_times = (int)DBActor.LocalActorInfo.vp_buy_times;
                    }
                    break;
                case UnitModType.UMT_account_charge_flag:
                    DBActor.LocalActorInfo.account_charge_flag = BitConverter.ToUInt32(raw, 0);
                    if (null != local)
                    {
                        local.ActorAttribute.account_charge_flag = (int)DBActor.LocalActorInfo.account_charge_flag;
                        local.ActorAttributeOriginal.account_charge_flag = (int)DBActor.LocalActorInfo.account_charge_flag;
                    }
                    break;
                case UnitModType.UMT_mp:
                    DBActor.LocalActorInfo.mp = BitConverter.ToInt32(raw, 0);
                    if (null != local)
                    {
                        local.ActorAttribute.mp = DBActor.LocalActorInfo.mp;
                        local.ActorAttributeOriginal.mp = DBActor.LocalActorInfo.mp;
                    }
                    break;
                case UnitModType.UMT_mp_max:
                    DBActor.LocalActorInfo.mp_max = BitConverter.ToInt32(raw, 0);
                    if (null != local)
                    {
                        local.ActorAttribute.mp_max = DBActor.LocalActorInfo.mp_max;
                        local.ActorAttributeOriginal.mp_max = DBActor.LocalActorInfo.mp_max;
                    }
                    break;
                case UnitModType.UMT_lucly_raffle_times:
                    DBActor.LocalActorInfo.lucly_raffle_times = BitConverter.ToInt32(raw, 0);
                    if (null != local)
                    {
                        local.ActorAttribute.lucly_raffle_times = DBActor.LocalActorInfo.lucly_raffle_times;
                        local.ActorAttributeOriginal.lucly_raffle_times = DBActor.LocalActorInfo.lucly_raffle_times;
                    }
                    break;
                case UnitModType.UMT_high_raffle_times:
                    DBActor.LocalActorInfo.high_raffle_times = BitConverter.ToInt32(raw, 0);
                    if (null != local)
                    {
                        local.ActorAttribute.high_raffle_times = DBActor.LocalActorInfo.high_raffle_times;
                        local.ActorAttributeOriginal.high_raffle_times = DBActor.LocalActorInfo.high_raffle_times;
                    }
                    break;
                case UnitModType.UMT_honor:
                    DBActor.LocalActorInfo.honor = BitConverter.ToInt32(raw, 0);
                    if (null != local)
                    {
                        local.ActorAttribute.honor = DBActor.LocalActorInfo.honor;
                        local.ActorAttributeOriginal.honor = DBActor.LocalActorInfo.honor;
                    }
                    break;
                case UnitModType.UMT_vip_level:
                    // VIP level is read as a single byte, so it ranges from 0 to 255, and any
                    // extra payload bytes are ignored.
                    DBActor.LocalActorInfo.vip_level = raw[0];
                    if (null != local)
                    {
                        local.ActorAttribute.vip_level = DBActor.LocalActorInfo.vip_level;
                        local.ActorAttributeOriginal.vip_level = DBActor.LocalActorInfo.vip_level;
                    }
                    break;
                case UnitModType.UMT_total_charge_gold:
                    DBActor.LocalActorInfo.total_charge_gold = BitConverter.ToInt32(raw, 0);
                    if (null != local)
                    {
                        local.ActorAttribute.total_charge_gold = DBActor.LocalActorInfo.total_charge_gold;
                        local.ActorAttributeOriginal.total_charge_gold = DBActor.LocalActorInfo.total_charge_gold;
                    }
                    break;
                case UnitModType.UMT_gold:
                    DBActor.LocalActorInfo.gold = BitConverter.ToInt32(raw, 0);
                    if (null != local)
                    {
                        local.ActorAttribute.gold = DBActor.LocalActorInfo.gold;
                        local.ActorAttributeOriginal.gold = DBActor.LocalActorInfo.gold;
                    }
                    break;
                case UnitModType.UMT_bind_gold:
                    DBActor.LocalActorInfo.bind_gold = BitConverter.ToInt32(raw, 0);
                    if (null != local)
                    {
                        local.ActorAttribute.bind_gold = DBActor.LocalActorInfo.bind_gold;
                        local.ActorAttributeOriginal.bind_gold = DBActor.LocalActorInfo.bind_gold;
                    }
                    break;
                case UnitModType.UMT_silver:
                    DBActor.LocalActorInfo.silver = BitConverter.ToInt32(raw, 0);
                    if (null != local)
                    {
                        local.ActorAttribute.silver = DBActor.LocalActorInfo.silver;
                        local.ActorAttributeOriginal.silver = DBActor.LocalActorInfo.silver;
                    }
                    break;
                case UnitModType.UMT_strength:
                    DBActor.LocalActorInfo.strength = BitConverter.ToInt32(raw, 0);
                    if (null != local)
                    {
                        local.ActorAttribute.strength = DBActor.LocalActorInfo.strength;
                        local.ActorAttributeOriginal.strength = DBActor.LocalActorInfo.strength;
                    }
                    break;
                case UnitModType.UMT_intelligence:
                    DBActor.LocalActorInfo.intelligence = BitConverter.ToInt32(raw, 0);
                    if (null != local)
                    {
                        local.ActorAttribute.intelligence = DBActor.LocalActorInfo.intelligence;
                        local.ActorAttributeOriginal.intelligence = DBActor.LocalActorInfo.intelligence;
                    }
                    break;
                case UnitModType.UMT_stunt:
                    DBActor.LocalActorInfo.stunt = BitConverter.ToInt32(raw, 0);
                    if (null != local)
                    {
                        local.ActorAttribute.stunt = DBActor.LocalActorInfo.stunt;
                        local.ActorAttributeOriginal.stunt = DBActor.LocalActorInfo.stunt;
                    }
                    break;
                case UnitModType.UMT_physics_attack:
                    DBActor.LocalActorInfo.physics_attack = BitConverter.ToInt32(raw, 0);
                    if (null != local)
                    {
                        local.ActorAttribute.physics_attack = DBActor.LocalActorInfo.physics_attack;
                        local.ActorAttributeOriginal.physics_attack = DBActor.LocalActorInfo.physics_attack;
                    }
                    break;
                case UnitModType.UMT_physics_defence:
                    DBActor.LocalActorInfo.physics_defence = BitConverter.ToInt32(raw, 0);
                    if (null != local)
                    {
                        local.ActorAttribute.physics_defence = DBActor.LocalActorInfo.physics_defence;
                        local.ActorAttributeOriginal.physics_defence = DBActor.LocalActorInfo.physics_defence;
                    }
                    break;
                case UnitModType.UMT_magic_attack:
                    DBActor.LocalActorInfo.magic_attack = BitConverter.ToInt32(raw, 0);
                    if (null != local)
                    {
                        local.ActorAttribute.magic_attack = DBActor.LocalActorInfo.magic_attack;
                        local.ActorAttributeOriginal.magic_attack = DBActor.LocalActorInfo.magic_attack;
                    }
                    break;
                case UnitModType.UMT_magic_defence:
                    DBActor.LocalActorInfo.magic_defence = BitConverter.ToInt32(raw, 0);
                    if (null != local)
                    {
                        local.ActorAttribute.magic_defence = DBActor.LocalActorInfo.magic_defence;
                        local.ActorAttributeOriginal.magic_defence = DBActor.LocalActorInfo.magic_defence;
                    }
                    break;
                case UnitModType.UMT_stunt_attack:
                    DBActor.LocalActorInfo.stunt_attack = BitConverter.ToInt32(raw, 0);
                    if (null != local)
                    {
                        local.ActorAttribute.stunt_attack = DBActor.LocalActorInfo.stunt_attack;
                        local.ActorAttributeOriginal.stunt_attack = DBActor.LocalActorInfo.stunt_attack;
                    }
                    break;
                case UnitModType.UMT_stunt_defence:
                    DBActor.LocalActorInfo.stunt_defence = BitConverter.ToInt32(raw, 0);
                    if (null != local)
                    {
                        local.ActorAttribute.stunt_defence = DBActor.LocalActorInfo.stunt_defence;
                        local.ActorAttributeOriginal.stunt_defence = DBActor.LocalActorInfo.stunt_defence;
                    }
                    break;
                case UnitModType.UMT_critical:
                    DBActor.LocalActorInfo.critical = BitConverter.ToInt32(raw, 0);
                    if (null != local)
                    {
                        local.ActorAttribute.critical = DBActor.LocalActorInfo.critical;
                        local.ActorAttributeOriginal.critical = DBActor.LocalActorInfo.critical;
                    }
                    break;
                case UnitModType.UMT_tenacity:
                    DBActor.LocalActorInfo.tenacity = BitConverter.ToInt32(raw, 0);
                    if (null != local)
                    {
                        local.ActorAttribute.tenacity = DBActor.LocalActorInfo.tenacity;
                        local.ActorAttributeOriginal.tenacity = DBActor.LocalActorInfo.tenacity;
                    }
                    break;
                case UnitModType.UMT_block:
                    DBActor.LocalActorInfo.block = BitConverter.ToInt32(raw, 0);
                    if (null != local)
                    {
                        local.ActorAttribute.block = DBActor.LocalActorInfo.block;
                        local.ActorAttributeOriginal.block = DBActor.LocalActorInfo.block;
                    }
                    break;
                case UnitModType.UMT_brokenarmour:
                    DBActor.LocalActorInfo.brokenarmour = BitConverter.ToInt32(raw, 0);
                    if (null != local)
                    {
                        local.ActorAttribute.brokenarmour = DBActor.LocalActorInfo.brokenarmour;
                        local.ActorAttributeOriginal.brokenarmour = DBActor.LocalActorInfo.brokenarmour;
                    }
                    break;
                case UnitModType.UMT_dodge:
                    DBActor.LocalActorInfo.dodge = BitConverter.ToInt32(raw, 0);
                    if (null != local)
                    {
                        local.ActorAttribute.dodge = DBActor.LocalActorInfo.dodge;
                        local.ActorAttributeOriginal.dodge = DBActor.LocalActorInfo.dodge;
                    }
                    break;
                case UnitModType.UMT_hit:
                    DBActor.LocalActorInfo.hit = BitConverter.ToInt32(raw, 0);
                    if (null != local)
                    {
                        local.ActorAttribute.hit = DBActor.LocalActorInfo.hit;
                        local.ActorAttributeOriginal.hit = DBActor.LocalActorInfo.hit;
                    }
                    break;
                case UnitModType.UMT_stuff:
                    DBActor.LocalActorInfo.stuff = BitConverter.ToInt32(raw, 0);
                    if (null != local)
                    {
                        local.ActorAttribute.stuff = DBActor.LocalActorInfo.stuff;
                        local.ActorAttributeOriginal.stuff = DBActor.LocalActorInfo.stuff;
                    }
                    break;
                case UnitModType.UMT_money_tree_times:
                    DBActor.LocalActorInfo.money_tree_times = BitConverter.ToInt16(raw, 0);
                    if (null != local)
                    {
                        local.ActorAttribute.money_tree_times = (int)DBActor.LocalActorInfo.money_tree_times;
                        local.ActorAttributeOriginal.money_tree_times = (int)DBActor.LocalActorInfo.money_tree_times;
                    }
                    break;
                case UnitModType.UMT_tach_can_finish_times:
                    DBActor.LocalActorInfo.tach_can_finish_times = raw[0] ;
                    if (null != local)
                    {
                        local.ActorAttribute.tach_can_finish_times = (int)DBActor.LocalActorInfo.tach_can_finish_times;
                        local.ActorAttributeOriginal.tach_can_finish_times = (int)DBActor.LocalActorInfo.tach_can_finish_times;
                    }
                    break;
                case UnitModType.UMT_tach_can_refresh_times:
                    DBActor.LocalActorInfo.tach_can_refresh_times = raw[0];
                    if (null != local)
                    {
                        local.ActorAttribute.tach_can_refresh_times = (int)DBActor.LocalActorInfo.tach_can_refresh_times;
                        local.ActorAttributeOriginal.tach_can_refresh_times = (int)DBActor.LocalActorInfo.tach_can_refresh_times;
                    }
                    break;
                case UnitModType.UMT_gvg_1v1_challenge_times:
                    DBActor.LocalActorInfo.gvg_1v1_challenge_times = raw[0];
                    if (null != local)
                    {
                        local.ActorAttribute.gvg_1v1_challenge_times = (int)DBActor.LocalActorInfo.gvg_1v1_challenge_times;
                        local.ActorAttributeOriginal.gvg_1v1_challenge_times = (int)DBActor.LocalActorInfo.gvg_1v1_challenge_times;
                    }
                    break;
                case UnitModType.UMT_gvg_2v2_challenge_times:
                    DBActor.LocalActorInfo.gvg_2v2_challenge_times = raw[0];
                    if (null != local)
                    {
                        local.ActorAttribute.gvg_2v2_challenge_times = (int)DBActor.LocalActorInfo.gvg_2v2_challenge_times;
                        local.ActorAttributeOriginal.gvg_2v2_challenge_times = (int)DBActor.LocalActorInfo.gvg_2v2_challenge_times;
                    }
                    break;
                case UnitModType.UMT_gvg_3v3_challenge_times:
                    DBActor.LocalActorInfo.gvg_3v3_challenge_times = raw[0];
                    if (null != local)
                    {
                        local.ActorAttribute.gvg_3v3_challenge_times = (int)DBActor.LocalActorInfo.gvg_3v3_challenge_times;
                        local.ActorAttributeOriginal.gvg_3v3_challenge_times = (int)DBActor.LocalActorInfo.gvg_3v3_challenge_times;
                    }
                    break;
                case UnitModType.UMT_gve_reward_times:
                    DBActor.LocalActorInfo.gve_reward_times = raw[0];
                    if (null != local)
                    {
                        local.ActorAttribute.gve_reward_times = (int)DBActor.LocalActorInfo.gve_reward_times;
                        local.ActorAttributeOriginal.gve_reward_times = (int)DBActor.LocalActorInfo.gve_reward_times;
                    }
                    break;
                case UnitModType.UMT_rank:
                    // The unsigned value is cast to int in an unchecked context, so a rank above
                    // int.MaxValue becomes negative on the actor.
                    DBActor.LocalActorInfo.rank = BitConverter.ToUInt32(raw, 0);
                    if (null != local)
                    {
                        local.ActorAttribute.rank = (int)DBActor.LocalActorInfo.rank;
                        local.ActorAttributeOriginal.rank = (int)DBActor.LocalActorInfo.rank;
                    }
                    break;
                case UnitModType.UMT_continue_win:
                    DBActor.LocalActorInfo.continue_win = BitConverter.ToUInt16(raw, 0);
                    if (null != local)
                    {
                        local.ActorAttribute.continue_win = (int)DBActor.LocalActorInfo.continue_win;
                        local.ActorAttributeOriginal.continue_win = (int)DBActor.LocalActorInfo.continue_win;
                    }
                    break;
                case UnitModType.UMT_win_count:
                    DBActor.LocalActorInfo.win_count = BitConverter.ToUInt16(raw, 0);
                    if (null != local)
                    {
                        local.ActorAttribute.win_count = (int)DBActor.LocalActorInfo.win_count;
                        local.ActorAttributeOriginal.win_count = (int)DBActor.LocalActorInfo.win_count;
                    }
                    break;
                case UnitModType.UMT_battle_count:
                    DBActor.LocalActorInfo.battle_count = BitConverter.ToUInt16(raw, 0);
                    if (null != local)
                    {
                        local.ActorAttribute.battle_count = (int)DBActor.LocalActorInfo.battle_count;
                        local.ActorAttributeOriginal.battle_count = (int)DBActor.LocalActorInfo.battle_count;
                    }
                    break;
                case UnitModType.UMT_pay_challenge_times:
                    DBActor.LocalActorInfo.pay_challenge_times = raw[0];
                    if (null != local)
                    {
                        local.ActorAttribute.pay_challenge_times = (int)DBActor.LocalActorInfo.pay_challenge_times;
                        local.ActorAttributeOriginal.pay_challenge_times = (int)DBActor.LocalActorInfo.pay_challenge_times;
                    }
                    break;
                case UnitModType.UMT_challenge_times:
                    DBActor.LocalActorInfo.challenge_times = raw[0];
                    if (null != local)
                    {
                        local.ActorAttribute.challenge_times = (int)DBActor.LocalActorInfo.challenge_times;
                        local.ActorAttributeOriginal.challenge_times = (int)DBActor.LocalActorInfo.challenge_times;
                    }
                    break;
                // The record field is named flags, while the actor attribute is named flag; both
                // receive the same 32-bit value.
                case UnitModType.UMT_flags:
                    DBActor.LocalActorInfo.flags = BitConverter.ToUInt32(raw, 0);
                    if (null != local)
                    {
                        local.ActorAttribute.flag = (int)DBActor.LocalActorInfo.flags;
                        local.ActorAttributeOriginal.flag = (int)DBActor.LocalActorInfo.flags;
                    }
                    break;
                case UnitModType.UMT_power_value:
                    DBActor.LocalActorInfo.power_value = BitConverter.ToInt32(raw, 0);
                    if (null != local)
                    {
                        local.ActorAttribute.power_value = (int)DBActor.LocalActorInfo.power_value;
                        local.ActorAttributeOriginal.power_value = (int)DBActor.LocalActorInfo.power_value;
                    }
                    break;
                case UnitModType.UMT_star_stone:
                    DBActor.LocalActorInfo.star_stone = BitConverter.ToInt32(raw, 0);
                    if (null != local)
                    {
                        local.ActorAttribute.star_stone = (int)DBActor.LocalActorInfo.star_stone;
                        local.ActorAttributeOriginal.star_stone = (int)DBActor.LocalActorInfo.star_stone;
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Holds the DBActor most recently constructed; GetInstance returns null before any DBActor
        /// is created.
        /// </summary>
        static DBActor mkInstance = null;
        public static DBActor GetInstance()
        {
            return mkInstance;
        }

        /// <summary>
        /// Adds the pet's value to the actor's. A null argument contributes 0, so two nulls give 0,
        /// and for example 120 plus a pet's 30 gives 150. The two other helpers below follow the
        /// same rule for intelligence and stunt.
        /// </summary>
        public static int GetStrengthValue(zenvodor.app.unit.ActorInfo kActorInfo, zenvodor.app.unit.PetInfoForClient kPetInfo)
        {
            int iStrengthValue = 0;

            if (null != kActorInfo)
            {
                iStrengthValue = kActorInfo.strength;
            }
            if (null != kPetInfo)
            {
                iStrengthValue += kPetInfo.strength;
            }
            return iStrengthValue;
        }

        public static int GetIntelligenceValue(zenvodor.app.unit.ActorInfo kActorInfo, zenvodor.app.unit.PetInfoForClient kPetInfo)
        {
            int iIntelligenceValue = 0;
            if (null != kActorInfo)
            {
                iIntelligenceValue = kActorInfo.intelligence;
            }
            if (null != kPetInfo)
            {
                iIntelligenceValue += kPetInfo.intelligence;
            }
            return iIntelligenceValue;
        }

        public static int GetStuntValue(zenvodor.app.unit.ActorInfo kActorInfo, zenvodor.app.unit.PetInfoForClient kPetInfo)
        {
            int iStuntValue = 0;
            if (null != kActorInfo)
            {
                iStuntValue = kActorInfo.stunt;
            }
            if (null != kPetInfo)
            {
                iStuntValue += kPetInfo.stunt;
            }
            return iStuntValue;
        }

        /// <summary>
        /// Returns an empty string when the table is null, the id has no row (an error is also
        /// logged), or the ModelName cell is empty. Otherwise it returns the cleaned path.
        /// </summary>
        public string GetModelNameByID(string strTypeID)
        {
            if (mActorTable == null)
            {
                return string.Empty;
            }
            if (!mActorTable.RecordExist(strTypeID))
            {
                Debug.LogError(string.Format("GetPreFabName Id:[{0}] don't exist", strTypeID));
                return string.Empty;
            }
            string strModelName = mActorTable.Select(strTypeID, "ModelName");
            if (strModelName.Length == 0)
            {
                return string.Empty;
            }
            // Every double quote becomes a slash, and then one leading slash is removed. For
            // example, "\"models\"hero01" becomes "/models/hero01" and then "models/hero01".
            strModelName = strModelName.Replace("\"", "/");
            if (strModelName[0] == '/')
            {
                strModelName = strModelName.Substring(1);
            }
            return strModelName;
        }
    }
}
