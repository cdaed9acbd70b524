/*
 * Builds the byte form of every client-to-server request: a table of ushort message ids, then one
 * nested class per request, each derived from PackBaseCTS. A caller creates a request, fills its
 * public fields, and calls ToBin. ToBin starts a fresh ByteArray, puts the bytes of
 * PackBaseCTS.ToBin first, then appends the payload fields in a fixed order and returns GetData().
 * Variable-length payloads write a count field and then that many elements; fixed-size byte arrays
 * are written whole. Each ToBin hides the base method with new rather than overriding it, so the
 * static type at the call site decides which version runs. ReqUnderAttackNotify and ReqDeathNotify
 * keep shared static instances, and ReqDeathNotify reads the BeattackCounter singleton each time
 * it serializes.
 */
using System;
using System.Text;
using Net;
using zenvodor.app.unit;
using zenvodor.app.chat;
using zenvodor.data;
using zenvodor.app;
namespace zenvodor.protocol
{
    public partial class c2ss
    {
        /////////////////////////////////////////////    
        public const ushort kMSGIDX_SCENE_RES_LOADED = 5001;
        /// <summary>
        /// Each constant is the id that one request class stores in header. Changing a value
        /// changes what every class that uses it sends. The ids are grouped by feature, and the
        /// groups are not listed in numeric order.
        /// </summary>
        public const ushort kMSGIDX_DEBUG_COMMAND = 5002;
        public const ushort kMSGIDX_REQ_LOST_POINT = 5003;

        /// <summary>
        /// Ping and transfer ids. ReqPingTime and ReqPingTimeChangeNotify use the first two, and
        /// ReqTransfer uses the third.
        /// </summary>
        public const ushort kMSGIDX_REQ_PING_TIME = 5009;
        public const ushort kMSGIDX_REQ_PING_TIME_CHANGE = 5010;
        public const ushort kMSGIDX_REQ_TRANSFER = 5011;

        /// <summary>
        /// Movement ids, used by ReqMove, ReqWalk and ReqWalkStop. Each sends a unit id plus
        /// position data.
        /// </summary>
        public const ushort kMSGIDX_REQ_MOVE = 5021;
        public const ushort kMSGIDX_REQ_WALK = 5022;
        public const ushort kMSGIDX_REQ_WALK_STOP = 5023;

        /// <summary>
        /// Combat notification ids. ReqUnderAttackNotify and ReqDeathNotify, which use two of them,
        /// are the only requests here with static shared instances.
        /// </summary>
        public const ushort kMSGIDX_REQ_ATTACK_START_NOTIFY = 5031;
        public const ushort kMSGIDX_REQ_SKILL_START_NOTIFY = 5034;
        public const ushort kMSGIDX_REQ_SKILL_WALK_NOTIFY = 5035;
        public const ushort kMSGIDX_REQ_SKILL_WALK_STOP_NOTIFY = 5036;
        public const ushort kMSGIDX_REQ_UNDER_ATTACK_NOTIFY = 5037;
        public const ushort kMSGIDX_REQ_SKILL_MOVE_NOTIFY = 5038;
        public const ushort kMSGIDX_REQ_UNDER_ATTACK_INTERMISSION_NOTIFY = 5040;
        public const ushort kMSGIDX_REQ_DEATH_NOTIFY = 5041;
        public const ushort kMSGIDX_REQ_RESTORE_ACTION_NORMAL = 5042;
        public const ushort kMSGIDX_REQ_BULLET_CLEAR_NOTIFY = 5043;
        public const ushort kMSGIDX_REQ_COMBINE_TIMES_CHANGE = 5045;
        public const ushort kMSGIDX_REQ_COMBO_LEVEL_CHANGE = 5046;

        /// <summary>
        /// Skill slot ids in the 5293-5296 range. They sit after the combat block in the source but
        /// are numbered well above it.
        /// </summary>
        public const ushort kMSGIDX_REQ_SKILL_UP = 5293;
        public const ushort kMSGIDX_REQ_UNLOCK_SKILL_SLOT = 5294;
        public const ushort kMSGIDX_REQ_ADD_SKILL_TO_SLOT = 5295;
        public const ushort kMSGIDX_REQ_REMOVE_SKILL_FROM_SLOT = 5296;

        /// <summary>
        /// Group and room ids for the GVE/PVP lobby, covering create, join, seat, ready, leave and
        /// start.
        /// </summary>
        public const ushort kMSGIDX_REQ_GVE_GROUP_CREATE = 5051;
        public const ushort kMSGIDX_REQ_GVE_GROUP_UPDATE_SEAT_STATUS = 5052;
        public const ushort kMSGIDX_REQ_GVE_GROUP_JOIN = 5053;
        public const ushort kMSGIDX_REQ_GVE_ROOM_GROUP_LIST = 5054;
        public const ushort kMSGIDX_REQ_GVE_GROUP_UPDATE_READY_STATUS = 5055;
        public const ushort kMSGIDX_REQ_GVE_GROUP_REMOVE_MEMBER = 5056;
        public const ushort kMSGIDX_REQ_PVP_UPDATE_NEARBY_STATUS = 5058;
        public const ushort kMSGIDX_REQ_PVP_GROUP_JOIN = 5059;
        public const ushort kMSGIDX_REQ_GROUP_LEAVE = 5060;
        public const ushort kMSGIDX_REQ_GROUP_START_GAME = 5061;
        public const ushort kMSGIDX_REQ_GVE_GROUP_HELP = 5062;

        /// <summary>
        /// Arena and PVE instance ids, used by the requests from ReqArenaCharList through
        /// ReqExitInstance.
        /// </summary>
        public const ushort kMSGIDX_REQ_ARENA_CHAR_LIST = 5101;
        public const ushort kMSGIDX_REQ_ARENA_BATTLE_START = 5102;
        public const ushort kMSGIDX_REQ_PVP_REPORT_NOTICE_LIST = 5103;
        public const ushort kMSGIDX_REQ_OPEN_BOX = 5106;
        public const ushort kMSGIDX_REQ_PVE_BESIDES_BATTLE = 5110;
        public const ushort kMSGIDX_REQ_PVE_GAME_SCENE_LOADED = 5111;
        public const ushort kMSGIDX_REQ_PVE_GO = 5112;
        public const ushort kMSGIDX_REQ_PVE_GAME_SCENE_ORDER = 5113;
        public const ushort kMSGIDX_REQ_PLAYER_OVER = 5119;
        public const ushort kMSGIDX_REQ_PVE_ADD_MONSTER = 5121;
        public const ushort kMSGIDX_REQ_CROSS_BROKEN = 5122;
        public const ushort kMSGIDX_REQ_PICKUP_CROSS = 5123;
        public const ushort kMSGIDX_REQ_PLAYER_RELIVE = 5124;
        public const ushort kMSGIDX_REQ_BUY_TIME = 5125;
        public const ushort kMSGIDX_REQ_HANDLE_INSTANCE_REWARD = 5126;
        public const ushort kMSGIDX_REQ_EXIT_INSTANCE = 5130;

        /// <summary>
        /// Chat id, used only by ReqChat, whose payload carries caller-supplied byte arrays.
        /// </summary>
        public const ushort kMSGIDX_REQ_CHAT = 5201;

       
        /// <summary>
        /// Mail ids. ReqTakeMail, ReqDeleteMail and ReqReadMail each send one UInt64 mail index
        /// under these.
        /// </summary>
        public const ushort kMSGIDX_REQ_TAKE_MAIL = 5211;
        public const ushort kMSGIDX_REQ_DELETE_MAIL = 5212;
        public const ushort kMSGIDX_REQ_SIGN_READ_MAIL = 5213;

        /// <summary>
        /// Quest ids. Accept, commit, abandon and auto-finish send a UInt16 quest index; the
        /// scenario broadcast sends a UInt32.
        /// </summary>
        public const ushort kMSGIDX_REQ_QUEST_ACCEPT = 5331;
        public const ushort kMSGIDX_REQ_QUEST_COMMIT = 5332;
        public const ushort kMSGIDX_REQ_QUEST_ABANDON = 5333;
        public const ushort kMSGIDX_REQ_QUEST_TACH_REFRESH = 5334;
        public const ushort kMSGIDX_REQ_QUEST_TACH_AUTO_FINISH = 5335;
        public const ushort kMSGIDX_REQ_QUEST_BOARDCAST_SCENARIO = 5339;

        /// <summary>
        /// Item ids for bag and equipment operations. Slots are addressed by group and index fields
        /// in the matching classes.
        /// </summary>
        public const ushort kMSGIDX_REQ_ITEM_USE = 5500;
        public const ushort kMSGIDX_REQ_ITEM_MOVE = 5501;
        public const ushort kMSGIDX_REQ_ITEM_EQUIP = 5502;
        public const ushort kMSGIDX_REQ_ITEM_UNEQUIP = 5503;
        public const ushort kMSGIDX_REQ_ITEM_QUERYITEMINFO_BY_POS = 5504;
        public const ushort kMSGIDX_REQ_ITEM_QUERYITEMINFO_BY_ID = 5505;
        public const ushort kMSGIDX_REQ_ITEM_BUY_ITEMS = 5507;
        public const ushort kMSGIDX_REQ_ITEM_SELL_ITEM = 5508;
        public const ushort kMSGIDX_REQ_ITEM_STRENGTHEN_UP = 5510;
        public const ushort kMSGIDX_REQ_ITEM_UNLOCK_BAGSLOT = 5511;
        public const ushort kMSGIDX_REQ_ITEM_EQUIP_HOLE = 5513;
        public const ushort kMSGIDX_REQ_ITEM_EQUIP_ENCHASE = 5514;
        public const ushort kMSGIDX_REQ_ITEM_EQUIP_UNENCHASE = 5515;
        public const ushort kMSGIDX_REQ_ITEM_COMPOUND = 5516;
        public const ushort kMSGIDX_REQ_ITEM_RAFFLE = 5521;
        public const ushort kMSGIDX_REQ_DRAWING_EXCHANGE = 5522;

        /// <summary>
        /// Relation ids for list, add, auto add and remove.
        /// </summary>
        public const ushort kMSGIDX_REQ_RELATION_LIST = 5371;
        public const ushort kMSGIDX_REQ_RELATION_ADD = 5372;
        public const ushort kMSGIDX_REQ_AUTO_ADD_FRIEND = 5373;
        public const ushort kMSGIDX_REQ_RELATION_REMOVE = 5374;

        public const ushort kMSGIDX_REQ_OTHER_PLAYER_INFO = 5401;
        public const ushort kMSGIDX_REQ_RANKING_INFO = 5351;

        /// <summary>
        /// City and money tree ids. ReqDrawPolisIncome, ReqLevelupBuilding, ReqPolisInfo and
        /// ReqShakeMoneyTree use the ones needed here.
        /// </summary>
        public const ushort kMSGIDX_REQ_NAME_POLIS = 5161;
        public const ushort kMSGIDX_REQ_DRAW_POLIS_INCOME = 5162;
        public const ushort kMSGIDX_REQ_LEVELUP_BUILDING = 5163;
        public const ushort kMSGIDX_REQ_POLIS_INFO = 5164;
        public const ushort kMSGIDX_REQ_SHAKE_MONEY_TREE = 5440;

        /// <summary>
        /// Godhood ids. Most matching classes send byte-sized group and slot indexes.
        /// </summary>
        public const ushort kMSGIDX_REQ_PARY_GODHOOD = 5141;
        public const ushort kMSGIDX_REQ_FAST_PARY_GODHOOD = 5142;
        public const ushort kMSGIDX_REQ_PICKUP_GODHOOD = 5143;
        public const ushort kMSGIDX_REQ_PICKUP_ALL_GODHOOD = 5144;
        public const ushort kMSGIDX_REQ_GODHOOD_SUMMON = 5145;
        public const ushort kMSGIDX_REQ_GODHOOD_MOVE = 5146;
        public const ushort kMSGIDX_REQ_GODHOOD_EQUIP = 5147;
        public const ushort kMSGIDX_REQ_GODHOOD_UNEQUIP = 5148;
        public const ushort kMSGIDX_REQ_GODHOOD_AMALGAMATE = 5149;
        public const ushort kMSGIDX_REQ_GODHOOD_ALL_AMALGAMATE = 5150;
        public const ushort kMSGIDX_REQ_GODHOOD_SELL = 5151;
        public const ushort kMSGIDX_REQ_GODHOOD_USE_XP = 5152;
        public const ushort kMSGIDX_REQ_UNLOCK_GODHOOD_BAG = 5153;
        public const ushort kMSGIDX_REQ_CHIP_EXCHANGE_GODHOOD = 5154;
        public const ushort kMSGIDX_REQ_CHIP_FOSTER_GODHOOD = 5155;
        public const ushort kMSGIDX_REQ_GOD_STATUS_LIST = 5156;
        public const ushort kMSGIDX_REQ_PRAY_ZONE_GODHOOD_LIST = 5157;
        public const ushort kMSGIDX_REQ_GODHOOD_INFO = 5158;
        public const ushort kMSGIDX_REQ_LOCK_GODHOOD = 5159;

        /// <summary>
        /// Online list and pet ids. The pet ids run consecutively from 5251 to 5257, matching the
        /// number comments above the pet classes.
        /// </summary>
        public const ushort kMSGIDX_REQ_ONLINE_CHAR_LIST = 5200;
        public const ushort kMSGIDX_REQ_ADD_PET = 5251;
        public const ushort kMSGIDX_REQ_CLEAR_PET_FEED_CD = 5252;
        public const ushort kMSGIDX_REQ_STAR_UP_PET = 5253;
        public const ushort kMSGIDX_REQ_FOSTER_PET = 5254;
        public const ushort kMSGIDX_REQ_FOSTER_MAKE_SURE = 5255;
        public const ushort kMSGIDX_REQ_LEVELUP_PET_INHESION = 5256;
        public const ushort kMSGIDX_REQ_PET_AVATARS_LIST = 5257;

        /// <summary>
        /// Guild, gift, redeem and settings ids. ReqSaveClientSetting passes its id through the
        /// base constructor instead of assigning header.
        /// </summary>
        public const ushort kMSGIDX_REQ_GUILD_APPLY = 5390;
        public const ushort kMSGIDX_REQ_GUILD_CREATE = 5391;
        public const ushort kMSGIDX_REQ_GUILD_LIST = 5392;
        public const ushort kMSGIDX_REQ_GUILD_MEMBER_LIST = 5393;
        public const ushort kMSGIDX_REQ_GUILD_CONTRIBUTE = 5394;
        public const ushort kMSGIDX_REQ_GUILD_SKILL_LIST = 5395;
        public const ushort kMSGIDX_REQ_GUILD_SKILL_UP = 5396;
        public const ushort kMSGIDX_REQ_ADD_BIND_ACCOUNT_GIFT = 5449;
        public const ushort kMSGIDX_REQ_DRAW_GIFT_PACKAGE= 5450;
        public const ushort kMSGIDX_REQ_REDEEM_CODE = 5451;
        public const ushort kMSGIDX_REQ_SAVE_CLIENT_SETTING = 5453;
        public const ushort kMSGIDX_REQ_BUY_WARE = 5507;

        /// <summary>
        /// Instance hook ids, for start, stop and speed-up.
        /// </summary>
        public const ushort kMSGIDX_REQ_START_INSTANCE_HOOK = 5601;
        public const ushort kMSGIDX_REQ_STOP_INSTANCE_HOOK = 5602;
        public const ushort kMSGIDX_REQ_INSTANCE_HOOK_SPEED_UP = 5603;

        /// <summary>
        /// Activity, tarot card and monster invasion ids. The tarot ids sit in the 5850s while the
        /// others are in the 5460s.
        /// </summary>
        public const ushort kMSGIDX_REQ_JOIN_ACTIVITY = 5460;
        public const ushort kMSGIDX_REQ_RESET_TAROT_CARD = 5851;
        public const ushort kMSGIDX_REQ_AWARD_TAROT_CARD = 5852;
        public const ushort kMSGIDX_REQ_MONSTER_INVASION_BATTLE = 5461;

        /// <summary>
        /// Camp war ids. Each matching class carries a single byte payload.
        /// </summary>
        public const ushort kMSGIDX_REQ_CAMP_WAR_JOIN_OR_LEAVE_COMBAT = 5462;
        public const ushort kMSGIDX_REQ_CAMP_WAR_CURE_BLOOD = 5463;

        /// <summary>
        /// Vitality purchase, share and cross-server war ids. Most cross-war classes pass their id
        /// through the base constructor.
        /// </summary>
        public const ushort kMSGIDX_REQ_BUY_VP = 5202;
        public const ushort kMSGIDX_REQ_SHARE_GIFT = 5452;
        public const ushort kMSGIDX_REQ_CROSS_WAR_WORSHIP_WINNER = 5701;
        public const ushort kMSGIDX_REQ_CROSS_WAR_MATCH_PLAYER = 5702;
        public const ushort kMSGIDX_REQ_CROSS_WAR_ADD_CHALLENGE_TIMES = 5703;
        public const ushort kMSGIDX_REQ_CROSS_WAR_ENCOURAGE = 5704;
        public const ushort kMSGIDX_REQ_CROSS_WAR_GUESS_WIN_CAMP = 5705;
        public const ushort kMSGIDX_REQ_CROSS_WAR_GUESS_LIST = 5706;
        public const ushort kMSGIDX_REQ_CROSS_WAR_OPEN_BOX = 5707;
        public const ushort kMSGIDX_REQ_CROSS_INFO_UPDATE = 5708;

        public const ushort kMSGIDX_REQ_CROSS_WAR_GUESS_WIN_PLAYER = 5711;
        public const ushort kMSGIDX_REQ_CROSS_WAR_ENTER_ROOM = 5712;
        public const ushort kMSGIDX_REQ_CROSS_WAR_LEAVE_ROOM = 5713;
        public const ushort kMSGIDX_REQ_CROSS_WAR_PLAYER_DETAIL_INFO = 5714;

        /// <summary>
        /// Team ids in the contiguous range 5620-5632, one per team request class near the end of
        /// the file.
        /// </summary>
        public const ushort kMSGIDX_REQ_TEAM_CREATE = 5620;
        public const ushort kMSGIDX_REQ_TEAM_APPLY = 5621;
        public const ushort kMSGIDX_REQ_TEAM_LIST = 5622;
        public const ushort kMSGIDX_REQ_TEAM_MEMBER_LIST = 5623;
        public const ushort kMSGIDX_REQ_TEAM_APPLY_MEMBER_LIST = 5624;
        public const ushort kMSGIDX_REQ_TEAM_STAR_LEVELUP = 5625;
        public const ushort kMSGIDX_REQ_TEAM_BADGE_LEVELUP = 5626;
        public const ushort kMSGIDX_REQ_TEAM_SEQUENCE_BATTLE = 5627;
        public const ushort kMSGIDX_REQ_TEAM_RESET_SEQUENCE_PROCESS = 5628;
        public const ushort kMSGIDX_REQ_TEAM_CHALLENGE_MATCH = 5629;
        public const ushort kMSGIDX_REQ_TEAM_CHALLENGE_BATTLE = 5630;
        public const ushort kMSGIDX_REQ_CHAR_TEAM_DATA = 5631;
        public const ushort kMSGIDX_REQ_BUY_TEAM_CHALLENGE_TIME = 5632;

        /// <summary>
        /// Goal reward id, used by ReqDrawGoalReward.
        /// </summary>
        public const ushort kMSGIDX_REQ_DRAW_GOAL_REWARD = 5454;

        /// <summary>
        /// Guild war ids. All six matching classes send the same single UInt32 fief_idx payload and
        /// differ only in this header.
        /// </summary>
        public const ushort kMSGIDX_REQ_GUILD_WAR_FIEF_INFO = 5471;
        public const ushort kMSGIDX_REQ_GUILD_WAR_BIDUP = 5472;
        public const ushort kMSGIDX_REQ_GUILD_WAR_JOIN_INVASION = 5473;
        public const ushort kMSGIDX_REQ_GUILD_WAR_START_INVASION_BATTLE = 5474;
        public const ushort kMSGIDX_REQ_GUILD_WAR_LEAVE_COMBAT = 5475;
        public const ushort kMSGIDX_REQ_GUILD_WAR_SUPPLY_HP = 5476;
        public const ushort kMSGIDX_REQ_GUILD_WAR_DRAW_REWARD = 5477;

        /////////////////////////////////////////////

        // -------------------------
        public class ReqLostPoint : PackBaseCTS
        {
            /// <summary>
            /// The only payload. Its UInt32 type picks the ByteArray.Put overload, so changing the
            /// type changes the size of the message.
            /// </summary>
            public UInt32 point_idx;
            /// <summary>
            /// Assigns the id to header after the base constructor has run. Other classes here pass
            /// the id to the PackBaseCTS constructor instead.
            /// </summary>
            public ReqLostPoint()
            {
                this.header = c2ss.kMSGIDX_REQ_LOST_POINT;
            }
            /// <summary>
            /// Declared with new, so it hides PackBaseCTS.ToBin instead of overriding it. A call
            /// through a PackBaseCTS-typed variable runs the base version and leaves point_idx out.
            /// The same holds for every ToBin in this class.
            /// </summary>
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                // The base bytes always go first and the payload follows. Every request ToBin in
                // this class keeps that order, so the receiver can read the base part before the
                // payload.
                arrayResult.Put(base.ToBin());
                arrayResult.Put(point_idx);
                return arrayResult.GetData();
            }
        }

        // -------------------------
        public class ReqOnlineCharList : PackBaseCTS
        {
            /// <summary>
            /// Page number for the online character list, sent as the only field after the base
            /// bytes.
            /// </summary>
            public UInt32 page_index;
            public ReqOnlineCharList()
            {
                this.header = c2ss.kMSGIDX_REQ_ONLINE_CHAR_LIST;
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(page_index);
                return arrayResult.GetData();
            }
        }

        // -------------------------
        public class ReqPingTime : PackBaseCTS
        {
            /// <summary>
            /// A request with no payload: the message is the base bytes alone.
            /// </summary>
            public ReqPingTime()
            {
                this.header = c2ss.kMSGIDX_REQ_PING_TIME;
            }
            /// <summary>
            /// Copies base.ToBin() into a new ByteArray and returns GetData(). The result has the
            /// same content as the base bytes, under this class's header.
            /// </summary>
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                return arrayResult.GetData();
            }
        }

        // -------------------------
        public class ReqPingTimeChangeNotify : PackBaseCTS
        {
            /// <summary>
            /// Passed through with no range check; any UInt32 the caller sets is written.
            /// </summary>
            public UInt32 ping_val;

            public ReqPingTimeChangeNotify()
            {
                this.header = c2ss.kMSGIDX_REQ_PING_TIME_CHANGE;
            }
            /// <summary>
            /// Layout is the base bytes, then ping_val.
            /// </summary>
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(ping_val);
                return arrayResult.GetData();
            }
        }

        // -------------------------
        public class ReqTransfer : PackBaseCTS   //this msg is online frame request
        {
            /// <summary>
            /// Destination scene type, written first. The two UInt16 hole indexes follow, in
            /// source-then-destination order.
            /// </summary>
            public UInt32           dst_scene_type_idx;
            public UInt16           src_hole_idx;
            public UInt16           dst_hole_idx;
            
            public ReqTransfer()
            {
                this.header = c2ss.kMSGIDX_REQ_TRANSFER;
            }
            /// <summary>
            /// Field order on the wire is dst_scene_type_idx, src_hole_idx, dst_hole_idx. It
            /// differs from the meaning order (source before destination), so keep it as is when
            /// editing.
            /// </summary>
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(dst_scene_type_idx);
                arrayResult.Put(src_hole_idx);
                arrayResult.Put(dst_hole_idx);
                return arrayResult.GetData();
            }
        }
		// -------------------------
        public class ReqPveBesidesBattle : PackBaseCTS   //this msg is online frame request
        {
            /// <summary>
            /// Two single bytes followed by a UInt16. Byte-typed map and slot values cap at 255.
            /// </summary>
            public byte           map_idx;
            public byte           slot_idx;
            public UInt16           src_hole_idx;
            
            /// <summary>
            /// Passes the id to the base constructor instead of assigning header in the body.
            /// </summary>
            public ReqPveBesidesBattle()
                :base(c2ss.kMSGIDX_REQ_PVE_BESIDES_BATTLE)
            {
            }
            /// <summary>
            /// Layout is the base bytes, map_idx, slot_idx, src_hole_idx.
            /// </summary>
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(map_idx);
                arrayResult.Put(slot_idx);
                arrayResult.Put(src_hole_idx);
                return arrayResult.GetData();
            }
        }

        // -------------------------
        public class ReqMove : PackBaseCTS //玩家掉帧了, 收到了, NPC/怪物/玩家开始移动 同步位置, 于是发了这个包给服务器
        {
            /// <summary>
            /// The constructor allocates uid and both positions, so ToBin can call their ToBin at
            /// once. Callers fill those objects or replace them with their own.
            /// </summary>
            public UnitID   uid;
            /// <summary>
            /// Signed speed, written between the unit id and the source position.
            /// </summary>
            public Int16    speed;
            public Position src_pos;
            public Position dst_pos;

            public ReqMove()
            {
                this.header = c2ss.kMSGIDX_REQ_MOVE;
                uid         = new UnitID();
                src_pos     = new Position();
                dst_pos     = new Position();
            }
            /// <summary>
            /// Writes the unit id, the speed, then the two positions, each through its own ToBin.
            /// Swapping src_pos and dst_pos would swap their meaning on the receiving side with no
            /// error.
            /// </summary>
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(uid.ToBin()); 
                arrayResult.Put(speed); 
                arrayResult.Put(src_pos.ToBin());
                arrayResult.Put(dst_pos.ToBin());
                return arrayResult.GetData();
            }
        }

        //----------------------------
        public class ReqWalk : PackBaseCTS //玩家掉帧了, 收到了, NPC/怪物/玩家开始移动 同步位置, 于是发了这个包给服务器
        {
            /// <summary>
            /// Nested objects are allocated in the constructor; type, speed and up_speed start at 0
            /// until the caller sets them.
            /// </summary>
            public UnitID    uid;
            public byte      type;
            public Position  src_pos;
            public Direction dir;
            /// <summary>
            /// Speed is signed here while up_speed is unsigned, so each picks a different Put
            /// overload.
            /// </summary>
            public Int16     speed;
            public UInt16      up_speed;

            public ReqWalk()
            {
                this.header = c2ss.kMSGIDX_REQ_WALK;
                uid         = new UnitID();
                src_pos     = new Position();
                dir         = new Direction();
            }
            /// <summary>
            /// Order is uid, type, src_pos, dir, speed, up_speed. Unlike ReqMove, speed comes after
            /// the position and direction here.
            /// </summary>
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(uid.ToBin()); 
                arrayResult.Put(type); 
                arrayResult.Put(src_pos.ToBin());
                arrayResult.Put(dir.ToBin());
                arrayResult.Put(speed); 
                arrayResult.Put(up_speed);
                return arrayResult.GetData();
            }
        }

        //----------------------------
        public class ReqWalkStop : PackBaseCTS //停止移动
        {
            /// <summary>
            /// Stop position and facing, both allocated in the constructor. The caller overwrites
            /// them before sending.
            /// </summary>
            public UnitID    uid;
            public Position  stop_pos;
            public Direction dir;

            public ReqWalkStop()
            {
                this.header = c2ss.kMSGIDX_REQ_WALK_STOP;
                uid         = new UnitID();
                stop_pos    = new Position();
                dir         = new Direction();
            }
            /// <summary>
            /// Layout is the base bytes, the unit id, the stop position, then the direction. There
            /// is no speed field, unlike ReqWalk.
            /// </summary>
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(uid.ToBin()); 
                arrayResult.Put(stop_pos.ToBin());
                arrayResult.Put(dir.ToBin());
                return arrayResult.GetData();
            }
        }

        /// <summary>
        /// Announces a skill cast. dir is a single signed byte here, while the walk messages send a
        /// Direction object.
        /// </summary>
        public class ReqSkillStartNotify : PackBaseCTS
        {
            public UnitID unit_idx;
            public UInt32 skill_idx;
            public UInt16 emitter_obj_idx;
            public SByte  dir;
            public Position position;
            public byte   use_way;

            /// <summary>
            /// Allocates unit_idx and position only. The scalar fields stay at their default of 0
            /// until set.
            /// </summary>
            public ReqSkillStartNotify()
            {
                this.header = c2ss.kMSGIDX_REQ_SKILL_START_NOTIFY;
                unit_idx    = new UnitID();
                position    = new Position();
            }
            /// <summary>
            /// Order is unit id, skill_idx, emitter_obj_idx, dir, position, use_way. use_way is the
            /// last byte of the message.
            /// </summary>
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(unit_idx.ToBin());
                arrayResult.Put(skill_idx);
                arrayResult.Put(emitter_obj_idx);
                arrayResult.Put(dir);
                arrayResult.Put(position.ToBin());
                arrayResult.Put(use_way);
                return arrayResult.GetData();
            }
        }

        /// <summary>
        /// Walk during a skill. It carries the same kinds of fields as ReqWalk plus a trailing
        /// is_boardcast byte flag.
        /// </summary>
        public class ReqSkillWalkNotify : PackBaseCTS
        {
            public UnitID unit_idx;
            public Int16 speed;
            public Direction direction;
            public Position position;
            public byte is_boardcast;
            
            public ReqSkillWalkNotify()
            {
                this.header = c2ss.kMSGIDX_REQ_SKILL_WALK_NOTIFY;
                unit_idx    = new UnitID();
                direction   = new Direction();
                position    = new Position();
            }
            /// <summary>
            /// Layout is the unit id, speed, direction, position, is_boardcast. Speed precedes
            /// direction here, the reverse of its place in ReqWalk.
            /// </summary>
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(unit_idx.ToBin());
                arrayResult.Put(speed);
                arrayResult.Put(direction.ToBin());
                arrayResult.Put(position.ToBin());
                arrayResult.Put(is_boardcast);
                return arrayResult.GetData();
            }
        }

        /// <summary>
        /// Same fields as ReqSkillWalkNotify without speed. The constructor allocates all three
        /// nested objects.
        /// </summary>
        public class ReqSkillWalkStopNotify : PackBaseCTS
        {
            public UnitID unit_idx;
            public Direction direction;
            public Position position;
            public byte is_boardcast;
            
            public ReqSkillWalkStopNotify()
            {
                this.header = c2ss.kMSGIDX_REQ_SKILL_WALK_STOP_NOTIFY;
                unit_idx    = new UnitID();
                direction   = new Direction();
                position    = new Position();
            }
            /// <summary>
            /// Layout is the unit id, direction, position, then is_boardcast.
            /// </summary>
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(unit_idx.ToBin());
                arrayResult.Put(direction.ToBin());
                arrayResult.Put(position.ToBin());
                arrayResult.Put(is_boardcast);
                return arrayResult.GetData();
            }
        }

        /// <summary>
        /// Reports a hit from one attacker on up to 15 units. The payload ends with a count and
        /// that many UnderAttackerInfo entries.
        /// </summary>
        public class ReqUnderAttackNotify : PackBaseCTS
        {
            /// <summary>
            /// A single shared instance reachable from anywhere. Values from the previous use stay
            /// in it, so code reusing it must set every field, under_attack_count included, before
            /// each ToBin.
            /// </summary>
            public static ReqUnderAttackNotify SInstance = new ReqUnderAttackNotify();
            public UnitID src_attack;
            public UInt32 bullet_idx;
            public byte   damage_count;
            public UInt32 skill_idx;
            /// <summary>
            /// Three floats for the bullet position, written in x, y, z order.
            /// </summary>
            public float bullet_x,bullet_y,bullet_z;
            public byte is_first;


            /// <summary>
            /// Written as given. Unlike under_attack_count, it does not control how many entries
            /// follow.
            /// </summary>
            public UInt16 owner_under_attack_count;
            /// <summary>
            /// Number of under_attack_infos entries that ToBin writes. It must not exceed 15, and
            /// each slot below it must hold an object.
            /// </summary>
            public UInt16 under_attack_count;
            /// <summary>
            /// Fixed capacity of 15. Every slot starts null, and only the first under_attack_count
            /// slots are read.
            /// </summary>
            public UnderAttackerInfo[] under_attack_infos= new UnderAttackerInfo[15];

            public ReqUnderAttackNotify()
            {
                this.header = c2ss.kMSGIDX_REQ_UNDER_ATTACK_NOTIFY;
                src_attack  = new UnitID();
            }
            /// <summary>
            /// Example: with under_attack_count set to 3, ToBin writes the scalar fields, then the
            /// count 3, then the bytes of infos[0], infos[1] and infos[2]. Slots 3 to 14 are
            /// ignored whatever they hold.
            /// </summary>
            public new byte[] ToBin()
            {
                ByteArray arrayResult   = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(src_attack.ToBin());
                arrayResult.Put(bullet_idx);
                arrayResult.Put(damage_count);
                arrayResult.Put(skill_idx);
                arrayResult.Put(bullet_x);
                arrayResult.Put(bullet_y);
                arrayResult.Put(bullet_z);
                arrayResult.Put(is_first);
                
                arrayResult.Put(owner_under_attack_count);
                
                arrayResult.Put(under_attack_count); // count of mebers' under attack number

                // A count above 15 throws IndexOutOfRangeException at i = 15. A null slot below
                // the count throws NullReferenceException.
                for (int i=0; i<under_attack_count; i++)
                {
                    arrayResult.Put(under_attack_infos[i].ToBin());  // members under attack info
                }
                return arrayResult.GetData();
            }
        }

        /// <summary>
        /// Sends a unit's new direction and position during a skill. dir is a signed byte, as in
        /// ReqSkillStartNotify.
        /// </summary>
        public class ReqSkillMoveNotify : PackBaseCTS
        {
            public UnitID unit_idx;
            public SByte  dir;
            public Position position;

            public ReqSkillMoveNotify()
            {
                this.header     = c2ss.kMSGIDX_REQ_SKILL_MOVE_NOTIFY;
                position        = new Position();
            }
            /// <summary>
            /// Layout is the unit id, dir, then position.
            /// </summary>
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(unit_idx.ToBin());
                arrayResult.Put(dir);
                arrayResult.Put(position.ToBin());
                return arrayResult.GetData();
            }
        }

        public class ReqUnderAttackIntermissionNotify : PackBaseCTS
        {
            /// <summary>
            /// Unit whose under-attack intermission is reported, allocated in the constructor. time
            /// is the UInt32 that follows it.
            /// </summary>
            public UnitID unit_idx;
            public UInt32 time;
            public ReqUnderAttackIntermissionNotify()
            {
                this.header = c2ss.kMSGIDX_REQ_UNDER_ATTACK_INTERMISSION_NOTIFY;
                unit_idx    = new UnitID();
            }
            /// <summary>
            /// Layout is the base bytes, the unit id, then time.
            /// </summary>
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(unit_idx.ToBin());
                arrayResult.Put(time);
                return arrayResult.GetData();
            }
        }

        /// <summary>
        /// Reports a death, with attacker and victim ids, the stop position and the damage that
        /// caused it.
        /// </summary>
        public class ReqDeathNotify : PackBaseCTS
        {
            /// <summary>
            /// A shared static instance, like the one in ReqUnderAttackNotify. Fields set for one
            /// death stay until the next caller overwrites them.
            /// </summary>
            public static ReqDeathNotify SInstance = new ReqDeathNotify();
            public UnitID src_attack;
            public UnitID dst_attack;
            public UInt32 dead_type_id;
            public SByte attack_dir;
            public Position stop_pos;
            /// <summary>
            /// Private and refreshed inside ToBin from BeattackCounter, so callers cannot set it
            /// and any earlier value is replaced.
            /// </summary>
            UInt16 owner_under_attack_count;
            /// <summary>
            /// Both values are written last, skill_idx before hurt.
            /// </summary>
            public UInt32 skill_idx,hurt;  

            public ReqDeathNotify()
            {
                src_attack          = new UnitID();
                dst_attack          = new UnitID();
                stop_pos            = new Position();
                this.header         = c2ss.kMSGIDX_REQ_DEATH_NOTIFY;
            }
            /// <summary>
            /// Layout is src_attack, dst_attack, dead_type_id, attack_dir, stop_pos, the counter
            /// value, skill_idx, then hurt. The counter is read when ToBin runs, not when the
            /// fields are set.
            /// </summary>
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(src_attack.ToBin());
                arrayResult.Put(dst_attack.ToBin());
                arrayResult.Put(dead_type_id);
                arrayResult.Put(attack_dir);
                arrayResult.Put(stop_pos.ToBin());
                
                // The cast keeps the low 16 bits in an unchecked context; for example, a Count of
                // 65537 is sent as 1.
                owner_under_attack_count = (UInt16)ly.BeattackCounter.GetInstance().Count;
                arrayResult.Put(owner_under_attack_count );
                arrayResult.Put(skill_idx );
				arrayResult.Put(hurt);
                return arrayResult.GetData();
            }
        }

        public class ReqRestoreActionNormal : PackBaseCTS
        {
            /// <summary>
            /// Unit and position sent when the unit's action returns to normal. The constructor
            /// allocates both.
            /// </summary>
            public UnitID unit_idx;
            public Position pos;
            public ReqRestoreActionNormal()
            {
                this.header = c2ss.kMSGIDX_REQ_RESTORE_ACTION_NORMAL;
                unit_idx    = new UnitID();
                pos = new Position();
            }
            /// <summary>
            /// Layout is the base bytes, the unit id, then the position.
            /// </summary>
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(unit_idx.ToBin());
                arrayResult.Put(pos.ToBin());
                return arrayResult.GetData();
            }
        }

        //-------------------------------
        public class ReqBulletClearNotify : PackBaseCTS
        {
            /// <summary>
            /// Bullet to clear. The constructor sets it to 0 explicitly, the same value a field
            /// default would give.
            /// </summary>
            public UInt32 bullet_id;
            public ReqBulletClearNotify()
            {
                this.header = c2ss.kMSGIDX_REQ_BULLET_CLEAR_NOTIFY;
                bullet_id = 0;
            }
            /// <summary>
            /// Layout is the base bytes followed by bullet_id.
            /// </summary>
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(bullet_id);
                return arrayResult.GetData();
            }
        }

        //-------------------------------
        public class ReqCombineTimesChange : PackBaseCTS
        {
            public UInt32 combine_times;
            /// <summary>
            /// The only constructor takes the count, so every instance starts with a caller-chosen
            /// combine_times and needs no later assignment.
            /// </summary>
            public ReqCombineTimesChange(UInt32 uiCount)
            {
                this.header     = c2ss.kMSGIDX_REQ_COMBINE_TIMES_CHANGE;
            	combine_times = uiCount;
            }
            /// <summary>
            /// Layout is the base bytes, then combine_times.
            /// </summary>
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(combine_times);
                return arrayResult.GetData();
            }            
        }

        public class ReqSkillUp : PackBaseCTS
        {
            /// <summary>
            /// Unit whose skill is raised, written through its ToBin before skill_idx.
            /// </summary>
            public UnitID unit_idx;
            public UInt32 skill_idx;
            public ReqSkillUp()
            {
                header = c2ss.kMSGIDX_REQ_SKILL_UP;
            }
            /// <summary>
            /// Layout is the unit id, then skill_idx.
            /// </summary>
            public new byte[] ToBin()
            {
                ByteArray arrayResult   = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(unit_idx.ToBin());
                arrayResult.Put(skill_idx);
                return arrayResult.GetData();
            }
        }

        public class ReqAddSkillToSlot: PackBaseCTS
        {
            /// <summary>
            /// Skill to place, written before the one-byte target slot.
            /// </summary>
            public UInt32 skill_idx;
            public Byte dst_slot_index;

            public ReqAddSkillToSlot()
            {
                header = c2ss.kMSGIDX_REQ_ADD_SKILL_TO_SLOT;
            }
            /// <summary>
            /// Layout is skill_idx, then dst_slot_index.
            /// </summary>
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(skill_idx);
                arrayResult.Put(dst_slot_index);
                return arrayResult.GetData();
            }
        }
        /// <summary>
        /// Unlocks the next skill slot. The request carries no fields, so the server must decide
        /// which slot.
        /// </summary>
        public class ReqUnlockSkillSlot: PackBaseCTS
        {            
            public ReqUnlockSkillSlot()
            {
                header = c2ss.kMSGIDX_REQ_UNLOCK_SKILL_SLOT;
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                return arrayResult.GetData();
            }
        }
        /// <summary>
        /// A single byte naming the slot to empty.
        /// </summary>
        public class ReqRemoveSkillFromSlot : PackBaseCTS
        {
            public Byte slot_index;

            public ReqRemoveSkillFromSlot()
            {
                header = c2ss.kMSGIDX_REQ_REMOVE_SKILL_FROM_SLOT;
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(slot_index);
                return arrayResult.GetData();
            }
        }

        public class ReqComboLevelChange : PackBaseCTS
        {
            /// <summary>
            /// Sent as the whole payload after the base bytes.
            /// </summary>
            public UInt32 combo_level;
            public ReqComboLevelChange()
            {
                header = c2ss.kMSGIDX_REQ_COMBO_LEVEL_CHANGE;
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(combo_level);
                return arrayResult.GetData();
            }
        }
        /// <summary>
        /// Sends a debug command as a length-prefixed byte string.
        /// </summary>
        public class DebugCommand : PackBaseCTS
        {
            /// <summary>
            /// Number of content bytes that ToBin writes, placed before the bytes themselves.
            /// </summary>
            public UInt16 len;
            /// <summary>
            /// Fixed buffer of 257 entries. Bytes past len are never sent, and len above 257 throws
            /// IndexOutOfRangeException in ToBin.
            /// </summary>
            public byte[] content = new byte[257];

            public DebugCommand()
            {
                this.header = c2ss.kMSGIDX_DEBUG_COMMAND;
            }
            /// <summary>
            /// Example: with len 3, ToBin writes the base bytes, the UInt16 value 3, then
            /// content[0], content[1] and content[2] one byte at a time.
            /// </summary>
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(this.len);

                for (int i = 0; i < len; i++)
                {
                    arrayResult.Put((byte)(this.content[i]));
                }

                return arrayResult.GetData();
            }
        }
		//--------------------------------------------
        public class ReqPVEGameSceneLoaded : PackBaseCTS
        {
            /// <summary>
            /// No payload; the constructor only sets the header.
            /// </summary>
            public ReqPVEGameSceneLoaded()
            {
                this.header = c2ss.kMSGIDX_REQ_PVE_GAME_SCENE_LOADED;
            }
            /// <summary>
            /// Returns the base bytes directly instead of copying them through a ByteArray. The
            /// content is the same as in the other payload-free requests.
            /// </summary>
            public new byte[] ToBin()
            {
                return base.ToBin();
            }
        }
		//--------------------------------------------
        public class ReqPVEGo : PackBaseCTS
        {
            public ReqPVEGo()
            {
                this.header = c2ss.kMSGIDX_REQ_PVE_GO;
            }
            /// <summary>
            /// The same direct return as in ReqPVEGameSceneLoaded.
            /// </summary>
            public new byte[] ToBin()
            {
                return base.ToBin();
            }
        }
        //--------------------------------------------
        public class ReqPVEGameSceneOrder : PackBaseCTS
        {
            /// <summary>
            /// One-byte section index, so sections above 255 cannot be expressed.
            /// </summary>
            public byte section_idx;
            public ReqPVEGameSceneOrder()
            {
                this.header = c2ss.kMSGIDX_REQ_PVE_GAME_SCENE_ORDER;
            }
            /// <summary>
            /// Layout is the base bytes, then section_idx.
            /// </summary>
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(section_idx);
                return arrayResult.GetData();                
            }
        }
        //-----------------------------------------
        public class ReqPickupCross : PackBaseCTS
        {
            /// <summary>
            /// Unit that picks up, sent before the UInt32 cross index.
            /// </summary>
            public UnitID unit_idx;
            public UInt32 cross_idx;
            public ReqPickupCross():base(c2ss.kMSGIDX_REQ_PICKUP_CROSS)
            {
            }
            /// <summary>
            /// Layout is the base bytes, the unit id, then cross_idx.
            /// </summary>
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(unit_idx.ToBin());
                arrayResult.Put(cross_idx);
                return arrayResult.GetData();
            }
        }
        public class ReqPlayerRelive : PackBaseCTS
        {
            /// <summary>
            /// Unit to revive. dir is an unsigned byte here, while several other messages use SByte
            /// for direction.
            /// </summary>
            public UnitID role_id;
            public byte dir;
            public Position position;
            public ReqPlayerRelive():base(c2ss.kMSGIDX_REQ_PLAYER_RELIVE)
            {
            }

            /// <summary>
            /// Layout is role_id, dir, position, each after the base bytes.
            /// </summary>
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(role_id.ToBin());
                arrayResult.Put(dir);
                arrayResult.Put(position.ToBin());
                return arrayResult.GetData();
            }
        }
        //---------------------
        public class ReqBuyTime :PackBaseCTS
        {
            /// <summary>
            /// Payload-free request built through the base constructor.
            /// </summary>
            public ReqBuyTime():base(c2ss.kMSGIDX_REQ_BUY_TIME)
            {
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                return arrayResult.GetData();
            }
        }
        public class ReqHandleInstanceReward : PackBaseCTS
        {
            /// <summary>
            /// One caller-chosen byte. ToBin passes it through without checking it against any set
            /// of values.
            /// </summary>
            public byte handle_type;
            public ReqHandleInstanceReward():base(c2ss.kMSGIDX_REQ_HANDLE_INSTANCE_REWARD)
            {
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(handle_type);
                return arrayResult.GetData();
            }
        }

        public class ReqPlayerOver : PackBaseCTS
        {
            /// <summary>
            /// A UInt32 count here, while ReqUnderAttackNotify uses UInt16 counts, so the two
            /// messages differ in size for this field.
            /// </summary>
            public UInt32 under_attack_count;
            public ReqPlayerOver():base(c2ss.kMSGIDX_REQ_PLAYER_OVER)
            {
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(under_attack_count);
                return arrayResult.GetData();

            }
        }

        //------------------------------
        public class ReqPVEAddMonster : PackBaseCTS
        {
            /// <summary>
            /// Spawn request for a monster. It carries the monster's id, its target, its type, its
            /// order and its placement.
            /// </summary>
            public UnitID unit_id;
            public UnitID target_unit_id;
            public UInt32 type_id;
            /// <summary>
            /// Overwritten in ToBin from unit_id.obj_idx, so a value the caller puts here is never
            /// sent.
            /// </summary>
            public byte   hole_idx;
            public UInt32 order_id;
            public byte   dir;
            public Position position;

            public ReqPVEAddMonster()
            {
                this.header = c2ss.kMSGIDX_REQ_PVE_ADD_MONSTER;
                unit_id = new UnitID();
                target_unit_id = new UnitID();
                position = new Position();
            }
            /// <summary>
            /// Layout is unit_id, target_unit_id, type_id, hole_idx, order_id, dir, position.
            /// </summary>
            public new byte[] ToBin()
            {
                // The byte cast keeps the low 8 bits; for example, an obj_idx of 300 becomes 44.
                hole_idx = (byte)unit_id.obj_idx;
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(unit_id.ToBin());
                arrayResult.Put(target_unit_id.ToBin());
                arrayResult.Put(type_id);
                arrayResult.Put(hole_idx);
                arrayResult.Put(order_id);
                arrayResult.Put(dir);
                arrayResult.Put(position.ToBin());
                return arrayResult.GetData();
            }
        }

        //------------------------------
        public class ReqCrossBroken : PackBaseCTS
        {
            /// <summary>
            /// Cross index reported as broken; the only payload.
            /// </summary>
            public UInt32 cross_idx;
            public ReqCrossBroken()
            {
                this.header = c2ss.kMSGIDX_REQ_CROSS_BROKEN;
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(cross_idx);
                return arrayResult.GetData();

            }
        }
        
        //------------------------------
        public class ReqExitInstance : PackBaseCTS
        {
            /// <summary>
            /// Payload-free exit request built through the base constructor.
            /// </summary>
            public ReqExitInstance():base(c2ss.kMSGIDX_REQ_EXIT_INSTANCE)
            {
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                return arrayResult.GetData();

            }
        }
        //------------------------------
        public class ReqChat : PackBaseCTS
        {
            /// <summary>
            /// Converted to a single byte in ToBin, so only the low 8 bits of the enum value are
            /// sent.
            /// </summary>
            public ChatType chat_type;
            public UInt32   receiver_idx;
            //跨服聊天
            public UInt32   receiver_server_idx;
            /// <summary>
            /// The constructor does not allocate it, so the caller must assign it before ToBin.
            /// ToBin writes no length of its own before it.
            /// </summary>
            public byte[]   receiver_name;
            /// <summary>
            /// Written just before chat_txt, but ToBin does not derive it from chat_txt. The caller
            /// keeps the two consistent.
            /// </summary>
            public UInt16   txt_size;
            /// <summary>
            /// Message body, supplied by the caller and written last.
            /// </summary>
            public byte[]   chat_txt ;
            public ReqChat()
            {
                this.header = c2ss.kMSGIDX_REQ_CHAT;
            }
            /// <summary>
            /// Layout is chat_type as a byte, receiver_idx, receiver_server_idx, receiver_name,
            /// txt_size, then chat_txt.
            /// </summary>
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put((byte)chat_type);
                arrayResult.Put(receiver_idx);
                arrayResult.Put(receiver_server_idx);
                arrayResult.Put(receiver_name);

                arrayResult.Put(txt_size);
                arrayResult.Put( chat_txt);

                 return arrayResult.GetData();
            }
        }
        //--------------------------------
        public class ReqItemQueryItemInfoByPos : PackBaseCTS
        {
            /// <summary>
            /// Bag group byte, slot index, then an amount, all queried by position instead of by
            /// item id.
            /// </summary>
            public byte dst_group;
            public UInt16 dst_index;
            public UInt16 dst_amount;

            public ReqItemQueryItemInfoByPos()
            {
                this.header = c2ss.kMSGIDX_REQ_ITEM_QUERYITEMINFO_BY_POS;
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(dst_group);
                arrayResult.Put(dst_index);
                arrayResult.Put(dst_amount);
                return arrayResult.GetData();
            }
        }

        //--------------------------------
        public class ReqItemUse : PackBaseCTS
        {
            /// <summary>
            /// Slot index and how many items to use from it. Both are UInt16 and are written in
            /// that order.
            /// </summary>
            public UInt16 index;
            public UInt16 item_amount;

            public ReqItemUse()
            {
                this.header = c2ss.kMSGIDX_REQ_ITEM_USE;
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(index);
                arrayResult.Put(item_amount);
                return arrayResult.GetData();
            }
        }
        //----------------------------------
        public class ReqItemMoveElem
        {
            /// <summary>
            /// Element type, not a request: it has no header, and its ToBin emits only the two
            /// indexes so that ReqItemMove can append it.
            /// </summary>
            public UInt16 src_index;
            public UInt16 dst_index;

            public ReqItemMoveElem()
            {
            }
            /// <summary>
            /// Emits src_index then dst_index with no base bytes, unlike the request classes.
            /// </summary>
            public byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(src_index);
                arrayResult.Put(dst_index);
                return arrayResult.GetData();
            }
        }
        //--------------------------------
        public class ReqItemMove : PackBaseCTS
        {
            /// <summary>
            /// Capacity of elems. amount must not exceed it.
            /// </summary>
            public const uint MAX_ELEM_AMOUNT = 96;
            /// <summary>
            /// Number of elems entries that ToBin writes.
            /// </summary>
            public UInt16 amount;
            /// <summary>
            /// Slots start null after construction. The caller assigns the first amount entries
            /// before ToBin.
            /// </summary>
            public ReqItemMoveElem[] elems;

            public ReqItemMove()
            {
                this.elems = new ReqItemMoveElem[MAX_ELEM_AMOUNT];
                this.header = c2ss.kMSGIDX_REQ_ITEM_MOVE;
            }
            /// <summary>
            /// Example: amount 2 writes the base bytes, the value 2, then elems[0] and elems[1],
            /// each as two UInt16 indexes.
            /// </summary>
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(amount);

                // An amount above 96 throws IndexOutOfRangeException, and a null slot below amount
                // throws NullReferenceException.
                for (int i = 0; i < amount; i++)
                {
                    arrayResult.Put(elems[i].ToBin());
                }

                return arrayResult.GetData();
            }
        }
        // -----------------------
        public class ReqItemEquip : PackBaseCTS
        {
            /// <summary>
            /// Source bag slot, then the destination group and slot. On the wire the group byte
            /// sits between the two indexes.
            /// </summary>
            public UInt16 src_index;
            public byte dst_group;
            public UInt16 dst_index;
            public ReqItemEquip()
            {
                this.header = c2ss.kMSGIDX_REQ_ITEM_EQUIP;
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(src_index);
                arrayResult.Put(dst_group);
                arrayResult.Put(dst_index);
                return arrayResult.GetData();
            }
        }
        // -----------------------
        public class ReqItemUnEquip : PackBaseCTS
        {
            /// <summary>
            /// Equipment group and slot to take the item from.
            /// </summary>
            public byte src_group;
            public UInt16 src_index;
            public ReqItemUnEquip()
            {
                this.header = c2ss.kMSGIDX_REQ_ITEM_UNEQUIP;
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(src_group);
                arrayResult.Put(src_index);
                return arrayResult.GetData();
            }
        }
        // ----------------
        public class ReqItemQueryItemInfoByID : PackBaseCTS
        {
            /// <summary>
            /// Item identified by unit id. The constructor allocates it so ToBin can serialize it
            /// at once.
            /// </summary>
            public UnitID item_unit_idx;

            public ReqItemQueryItemInfoByID()
            {
                item_unit_idx = new UnitID();
                this.header = c2ss.kMSGIDX_REQ_ITEM_QUERYITEMINFO_BY_ID;
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(item_unit_idx.ToBin());
                return arrayResult.GetData();
            }
        }
        
        // ----------------
        public class ReqItemUnlockBagSlot : PackBaseCTS
        {
            /// <summary>
            /// Bag group and number of slots to unlock, written in that order.
            /// </summary>
            public byte   dst_group;
            public UInt16 unlock_num;

            public ReqItemUnlockBagSlot()
            {
                this.header = c2ss.kMSGIDX_REQ_ITEM_UNLOCK_BAGSLOT;
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(dst_group);
                arrayResult.Put(unlock_num);
                return arrayResult.GetData();
            }
        }
        //------------
        public class ReqItemRaffle : PackBaseCTS
        {
            /// <summary>
            /// Values a caller may store in the raffle_type byte. ToBin never reads these enums, so
            /// any byte is sent.
            /// </summary>
            public enum RaffleType
            {
                RAFFLE_TYPE_LUCK     = 0,
                RAFFLE_TYPE_HIGH     = 1,
            }
            
            /// <summary>
            /// Starts at 1 instead of 0, so a zeroed byte matches none of its members.
            /// </summary>
            public enum multiple
            {
                MULTIPLE_ONE         = 1,
                MULTIPLE_DOUBLE      = 2,
                MULTIPLE_TREBLE      = 3,
            }
            
            /// <summary>
            /// Single-bit flags that combine with bitwise or; for example, FIRST | THIRD is 0x05.
            /// </summary>
            public enum CritFlags
            {
                CRIT_FLAGS_NONE      = 0,
                CRIT_FLAGS_FIRST     = 0x01,
                CRIT_FLAGS_SECOND    = 0x02,
                CRIT_FLAGS_THIRD     = 0x04,
            }
            
            /// <summary>
            /// Holds a RaffleType cast to byte; for example, RAFFLE_TYPE_HIGH is sent as 1.
            /// </summary>
            public byte raffle_type;
            public byte raffle_index;

            public ReqItemRaffle():base(c2ss.kMSGIDX_REQ_ITEM_RAFFLE)
            {}

            /// <summary>
            /// Layout is raffle_type, then raffle_index.
            /// </summary>
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(this.raffle_type);
                arrayResult.Put(this.raffle_index);
                return arrayResult.GetData();
            }
        }
        //-------------------------
        public class ReqDrawingExchange : PackBaseCTS
        {
            /// <summary>
            /// Exact number of source indexes in every exchange. ToBin writes this many with no
            /// count field.
            /// </summary>
            public const byte DRAWING_EXCHANGE_NEED_AMOUNT = 4;
            public UInt16[] src_indexs;
            public UInt32 dst_type_idx;

            public ReqDrawingExchange()
            {
                // Sized to the constant, so the loop in ToBin always has four entries. Unset
                // entries are sent as 0.
                this.src_indexs = new UInt16[DRAWING_EXCHANGE_NEED_AMOUNT];
                this.header = c2ss.kMSGIDX_REQ_DRAWING_EXCHANGE;
            }
            /// <summary>
            /// Layout is the four source indexes, then dst_type_idx.
            /// </summary>
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                for (byte i = 0; i < DRAWING_EXCHANGE_NEED_AMOUNT; i++)
                {
                    arrayResult.Put(this.src_indexs[i]);
                }
                arrayResult.Put(dst_type_idx);
                return arrayResult.GetData();
            }
        }

        /// <summary>
        /// Element type for ReqItemBuyItems, with no header. Its ToBin writes the shop index, the
        /// count and the pack level.
        /// </summary>
        public class ReqItemBuyItemsElem
        {
            public UInt32 index_in_shop;
            public UInt32 item_count;
            public byte   item_pack_level;
            
            public byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(index_in_shop);
                arrayResult.Put(item_count);
                arrayResult.Put(item_pack_level);
                return arrayResult.GetData();
            }
        }

        // ----------------------------
        public class ReqItemBuyItems : PackBaseCTS
        {
            /// <summary>
            /// Capacity of elems. amount must stay at or below 32.
            /// </summary>
            public const int MAX_ELEMT_COUNT = 32;
            public UInt16 shop_id;
            public UInt16 amount;

            /// <summary>
            /// Null slots after construction; only the first amount entries are read.
            /// </summary>
            public ReqItemBuyItemsElem[] elems;

            public ReqItemBuyItems()
            {
                this.elems  = new ReqItemBuyItemsElem[MAX_ELEMT_COUNT];
                this.header = c2ss.kMSGIDX_REQ_ITEM_BUY_ITEMS;
            }
            /// <summary>
            /// Example: shop_id 7 and amount 1 write the base bytes, then 7, 1 and the bytes of
            /// elems[0]. Entries from index 1 onward are skipped.
            /// </summary>
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(shop_id);
                arrayResult.Put(amount);

                // An amount above 32 throws IndexOutOfRangeException, and a null slot below amount
                // throws NullReferenceException.
                for (int i = 0; i < amount; i++)
                {
                    arrayResult.Put(elems[i].ToBin());
                }

                return arrayResult.GetData();
            }
        }
        // ----------------
        public class ReqItemSellItem : PackBaseCTS
        {
            /// <summary>
            /// Bag slot to sell from; the only payload.
            /// </summary>
            public UInt16 index;
            public ReqItemSellItem()
            {
                this.header = c2ss.kMSGIDX_REQ_ITEM_SELL_ITEM;
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(index);
                return arrayResult.GetData();
            }
        }
        //--------------
        public class ReqItemStrengthenUp : PackBaseCTS
        {
            /// <summary>
            /// Group byte and slot index of the item to strengthen.
            /// </summary>
            public byte   item_group;
            public UInt16 item_index;
            public ReqItemStrengthenUp()
            {
                this.header = c2ss.kMSGIDX_REQ_ITEM_STRENGTHEN_UP;
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(item_group);
                arrayResult.Put(item_index);
                
                return arrayResult.GetData();
            }
        }
        //------------------
        public class ReqItemEquipHole : PackBaseCTS
        {
            /// <summary>
            /// Addresses the item by group and index, then the hole to work on, written in that
            /// order.
            /// </summary>
            public byte    item_group;
            public UInt16  item_index;
            public byte    hole_index;
            public ReqItemEquipHole()
            {
                this.header = c2ss.kMSGIDX_REQ_ITEM_EQUIP_HOLE;
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(this.item_group);
                arrayResult.Put(this.item_index);
                arrayResult.Put(this.hole_index);
                return arrayResult.GetData();
            }
        }

        /// <summary>
        /// Target item position, the gem's bag index, then the enchase slot.
        /// </summary>
        public class ReqItemEquipEnchase : PackBaseCTS
        {
            public byte   dst_group;
            public UInt16 dst_index;
            public UInt16 gem_index;
            public byte   enchase_index;
            public ReqItemEquipEnchase()
            {
                this.header = c2ss.kMSGIDX_REQ_ITEM_EQUIP_ENCHASE;
            }
            /// <summary>
            /// Layout is dst_group, dst_index, gem_index, enchase_index.
            /// </summary>
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(this.dst_group);
                arrayResult.Put(this.dst_index);
                arrayResult.Put(this.gem_index);
                arrayResult.Put(enchase_index);
                return arrayResult.GetData();
            }
        }
        public class ReqItemEquipUnEnchase : PackBaseCTS
        {
            /// <summary>
            /// The same position fields as ReqItemEquipEnchase, without a gem index.
            /// </summary>
            public byte    dst_group;
            public UInt16  dst_index;
            public byte    enchase_index;
            
            public ReqItemEquipUnEnchase()
            {
                this.header = c2ss.kMSGIDX_REQ_ITEM_EQUIP_UNENCHASE;
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(this.dst_group);
                arrayResult.Put(this.dst_index);
                arrayResult.Put(enchase_index);
                return arrayResult.GetData();
            }
        }
        public class ReqItemCompound : PackBaseCTS
        {
            /// <summary>
            /// Recipe index and number of times to compound, written UInt32 then UInt16.
            /// </summary>
            public UInt32               compound_idx;
            public UInt16               compound_amount;

            public ReqItemCompound()
            {
                this.header = c2ss.kMSGIDX_REQ_ITEM_COMPOUND;
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(compound_idx);
                arrayResult.Put(compound_amount);
                return arrayResult.GetData();
            }
        }

        //5.邮件相关-----------------------
        /*--------------------------------*/

        // -------------------------
        
        public class ReqTakeMail : PackBaseCTS
        {
            /// <summary>
            /// A 64-bit mail index, the widest index type in this class.
            /// </summary>
            public UInt64 mail_message_idx;
            public ReqTakeMail()
            {
                // Uses the constant without the c2ss prefix. The nested class sees the outer
                // constants directly, so the value is the same.
                this.header = kMSGIDX_REQ_TAKE_MAIL;
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(mail_message_idx);
                return arrayResult.GetData();

            }
        }

        // -------------------------
        
        public class ReqDeleteMail : PackBaseCTS
        {
            /// <summary>
            /// Mail to delete. It has the same layout as ReqTakeMail under a different header.
            /// </summary>
            public UInt64 mail_message_idx;
            public ReqDeleteMail()
            {
                this.header = kMSGIDX_REQ_DELETE_MAIL;
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(mail_message_idx);
                return arrayResult.GetData();

            }
        }


        // -------------------------

        public class ReqReadMail : PackBaseCTS
        {   
            /// <summary>
            /// Mail to mark as read. It has the same layout as the other mail requests.
            /// </summary>
            public UInt64 mail_message_idx;
            public ReqReadMail()
            {
                this.header = kMSGIDX_REQ_SIGN_READ_MAIL;
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(mail_message_idx);
                return arrayResult.GetData();

            }
        }

        /*--------------------------------*/
        //10.GVE副本相关--------------------          
	    /*--------------------------------*/
        // -------------------------
        public class ReqGVEGroupCreate : PackBaseCTS
        {
            /// <summary>
            /// Instance scene type that the new group is bound to; the only payload.
            /// </summary>
            public UInt32 bind_instance_scene_type_idx;
            public ReqGVEGroupCreate()
            {
                this.header     = c2ss.kMSGIDX_REQ_GVE_GROUP_CREATE;
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(bind_instance_scene_type_idx);
                return arrayResult.GetData();

            }
        }
        public class ReqGVEGroupJoin : PackBaseCTS
        {
            /// <summary>
            /// One byte naming the table to join.
            /// </summary>
            public byte table_number;
            public ReqGVEGroupJoin()
            {
                this.header     = c2ss.kMSGIDX_REQ_GVE_GROUP_JOIN;
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(table_number);

                return arrayResult.GetData();

            }
        }

        //------------------
        public class ReqGVEGroupRoomList : PackBaseCTS
        {
            /// <summary>
            /// Payload-free list request.
            /// </summary>
            public ReqGVEGroupRoomList()
            {
                this.header     = c2ss.kMSGIDX_REQ_GVE_ROOM_GROUP_LIST;
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                return arrayResult.GetData();

            }
        }
        //----------------------
        public class ReqGVEGroupUpdateReadyStatus : PackBaseCTS
        {
            /// <summary>
            /// Sent through the Put overload that takes a bool.
            /// </summary>
            public bool is_ready;
            public ReqGVEGroupUpdateReadyStatus()
            {
                this.header     = c2ss.kMSGIDX_REQ_GVE_GROUP_UPDATE_READY_STATUS;

            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(is_ready);
                return arrayResult.GetData();
            }
        }
        //------------------
        public class ReqGVEGroupUpdateSeatStatus : PackBaseCTS
        {
            /// <summary>
            /// Slot byte followed by a bool that allows or forbids sitting in it.
            /// </summary>
            public byte slot_idx;
            public bool is_allow_sit;

            public ReqGVEGroupUpdateSeatStatus()
            {
                this.header     = c2ss.kMSGIDX_REQ_GVE_GROUP_UPDATE_SEAT_STATUS;
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(slot_idx);
                arrayResult.Put(is_allow_sit);
                return arrayResult.GetData();
            }
        }
        //--------------
        public class ReqGVEGroupRemoveMember : PackBaseCTS
        {
            /// <summary>
            /// Character to remove from the group.
            /// </summary>
            public UInt32 dst_char_idx;
            public ReqGVEGroupRemoveMember()
            {
                this.header = c2ss.kMSGIDX_REQ_GVE_GROUP_REMOVE_MEMBER;
            }
            public new byte[] ToBin()
            {
                // A local with a different name, but the same base-bytes-then-payload pattern.
                ByteArray array_rut = new ByteArray();
                array_rut.Put(base.ToBin());
                array_rut.Put(dst_char_idx);
                return array_rut.GetData();
            }
        }
        /*--------------------------------*/
        //11.PVP副本相关--------------------          
	    /*--------------------------------*/
        //-------------------------
        public class ReqPVPUpdateNearbyStatus : PackBaseCTS
        {
            /// <summary>
            /// Payload-free request built through the base constructor.
            /// </summary>
            public ReqPVPUpdateNearbyStatus():base(c2ss.kMSGIDX_REQ_PVP_UPDATE_NEARBY_STATUS)
            {            	
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                return arrayResult.GetData();
            }   
        }
        //--------------------
        public class ReqPVPGroupJoin : PackBaseCTS
        {
            /// <summary>
            /// One byte selecting the PVP mode to join.
            /// </summary>
            public byte pvp_type;

            public ReqPVPGroupJoin() : base(c2ss.kMSGIDX_REQ_PVP_GROUP_JOIN)
            {
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(pvp_type);
                return arrayResult.GetData();
            }
        }
        /*--------------------------------*/
        //11.GROUP相关--------------------          
	    /*--------------------------------*/
        //--------------------
        public class ReqGroupleave : PackBaseCTS
        {
            /// <summary>
            /// Payload-free; the server identifies the group from the sender.
            /// </summary>
            public ReqGroupleave()
            {
                this.header     = c2ss.kMSGIDX_REQ_GROUP_LEAVE;
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                return arrayResult.GetData();

            }
        }
        //-----------------------
        public class ReqGroupStartGame : PackBaseCTS
        {
            /// <summary>
            /// Payload-free start request.
            /// </summary>
            public ReqGroupStartGame()
            {
                this.header     = c2ss.kMSGIDX_REQ_GROUP_START_GAME;
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                return arrayResult.GetData();
            }
        }

        //------------------------
        public class ReqGveGroupHelp : PackBaseCTS
        {
            /// <summary>
            /// Payload-free help request.
            /// </summary>
            public ReqGveGroupHelp()
            {
                this.header     = c2ss.kMSGIDX_REQ_GVE_GROUP_HELP;
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                return arrayResult.GetData();
            }
        }

        /*--------------------------------*/
        //17.竞技场副本相关--------------------          
	    /*-------------------------------*/

        //---------------------------
        public class ReqArenaCharList : PackBaseCTS
        {
            /// <summary>
            /// Payload-free arena list request.
            /// </summary>
            public ReqArenaCharList():base(c2ss.kMSGIDX_REQ_ARENA_CHAR_LIST)
            {
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                return arrayResult.GetData();
            }
        }
        //---------------------------
        public class ReqArenaBattleStart : PackBaseCTS
        {
            /// <summary>
            /// Position in the arena list to challenge, sent as a UInt16.
            /// </summary>
            public UInt16 char_pos;

            public ReqArenaBattleStart() : base(c2ss.kMSGIDX_REQ_ARENA_BATTLE_START)
            {
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(char_pos);
                return arrayResult.GetData();
            }
        }
        //--------------------
        public class ReqPVPReportList : PackBaseCTS
        {
            /// <summary>
            /// Payload-free report list request.
            /// </summary>
            public ReqPVPReportList() : base(c2ss.kMSGIDX_REQ_PVP_REPORT_NOTICE_LIST)
            {
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                return arrayResult.GetData();
            }

        }
        //-------------------
        public class ReqOpenBox:PackBaseCTS
        {
            /// <summary>
            /// Set to 1 by the constructor, so a caller that never assigns it still sends 1.
            /// </summary>
            public byte loot_type;

            public ReqOpenBox():base(kMSGIDX_REQ_OPEN_BOX)
            {
                this.loot_type = 1;
            }

            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(this.loot_type);
                return arrayResult.GetData();

            }
        }
        //16.任务相关-------------------
        /*-----------------------------*/
        //-----------------
        public class ReqQuestAccept:PackBaseCTS
        {
            /// <summary>
            /// Quest index, a UInt16 shared in form with commit, abandon and auto-finish.
            /// </summary>
            public UInt16 quest_idx;

            public ReqQuestAccept():base(kMSGIDX_REQ_QUEST_ACCEPT)
            {
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(this.quest_idx);
                return arrayResult.GetData();
            }
        }

        //-----------------
        public class ReqQuestCommit:PackBaseCTS
        {
            /// <summary>
            /// Quest to commit, written alone after the base bytes.
            /// </summary>
            public UInt16 quest_idx;
            public ReqQuestCommit():base(kMSGIDX_REQ_QUEST_COMMIT)
            {
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(this.quest_idx);
                return arrayResult.GetData();
            }
        }
        //-----------------
        public class ReqQuestAbandon : PackBaseCTS
        {
            /// <summary>
            /// Quest to abandon; the layout matches ReqQuestAccept.
            /// </summary>
            public UInt16 quest_idx;
            public ReqQuestAbandon()
                : base(kMSGIDX_REQ_QUEST_ABANDON)
            {
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(this.quest_idx);
                return arrayResult.GetData();
            }
        }
        //----------------
        public class ReqQuestTachRefresh : PackBaseCTS
        {
            /// <summary>
            /// Payload-free refresh request.
            /// </summary>
            public ReqQuestTachRefresh()
                : base(kMSGIDX_REQ_QUEST_TACH_REFRESH)
            {
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                return arrayResult.GetData();
            }
        }
        //---------------
        public class ReqQuestBoardcastScenario : PackBaseCTS
        {
            /// <summary>
            /// A UInt32 scenario index, wider than the quest index used by the other quest
            /// requests.
            /// </summary>
            public UInt32 scenario_idx;
            public ReqQuestBoardcastScenario()
                : base(kMSGIDX_REQ_QUEST_BOARDCAST_SCENARIO)
            {
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(this.scenario_idx);
                return arrayResult.GetData();
            }
        }
        //------------
        public class ReqQuestTachAutoFinish : PackBaseCTS
        {
            /// <summary>
            /// Quest to finish automatically, written alone.
            /// </summary>
            public UInt16 quest_idx;

            public ReqQuestTachAutoFinish()
                : base(kMSGIDX_REQ_QUEST_TACH_AUTO_FINISH)
            {
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(quest_idx);
                return arrayResult.GetData();
            }
        }

        //19.关系/生命树-------------------
        /*-----------------------------*/
        //-------------------
        public class ReqRelationList : PackBaseCTS
        {
            /// <summary>
            /// Payload-free list request with the id assigned in the body.
            /// </summary>
            public ReqRelationList()
            {
                this.header = c2ss.kMSGIDX_REQ_RELATION_LIST;
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                return arrayResult.GetData();
            }
        }

        //--------------
        public class ReqRelationAdd : PackBaseCTS
        {
            /// <summary>
            /// Fixed 25-byte name buffer allocated zeroed. Replacing the array with one of another
            /// length changes what ToBin writes.
            /// </summary>
            public byte[] name;
            public UInt32 server_id;
            public UInt16 type;
            public ReqRelationAdd()
            {
                this.header = c2ss.kMSGIDX_REQ_RELATION_ADD;
                name = new byte[25];
            }
            /// <summary>
            /// Layout is the name bytes, server_id, then type.
            /// </summary>
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(name);
                arrayResult.Put(server_id);
                arrayResult.Put(type);
                return arrayResult.GetData();
            }
        }
        //----------------
        public class ReqAutoAddFriend : PackBaseCTS
        {
            /// <summary>
            /// Payload-free request.
            /// </summary>
            public ReqAutoAddFriend()
            {
                this.header = kMSGIDX_REQ_AUTO_ADD_FRIEND;
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                return arrayResult.GetData();
            }
        }
        //------------------
        public class ReqRelationRemove : PackBaseCTS
        {
            /// <summary>
            /// Id of the relation to remove.
            /// </summary>
            public UInt32 obj_id;
            public ReqRelationRemove()
            {
                this.header = c2ss.kMSGIDX_REQ_RELATION_REMOVE;
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(obj_id);
                return arrayResult.GetData();
            }
        }

        //20.信息-------------------
        /*-----------------------------*/
        //--------------
        public class ReqOtherPlayerInfo : PackBaseCTS
        {
            /// <summary>
            /// Fixed 25-byte name buffer, zeroed at construction and written whole.
            /// </summary>
            public byte[] name;
            public ReqOtherPlayerInfo()
            {
                this.header = c2ss.kMSGIDX_REQ_OTHER_PLAYER_INFO;
                name = new byte[25];
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(name);
                return arrayResult.GetData();
            }
        }
        //--------------
        public class ReqRankingInfo : PackBaseCTS
        {
            /// <summary>
            /// Both are bytes, so the ranking type and page each cap at 255.
            /// </summary>
            public byte ranking_type;
            public byte page;
            public ReqRankingInfo()
            {
                this.header = c2ss.kMSGIDX_REQ_RANKING_INFO;
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(ranking_type);
                arrayResult.Put(page);
                return arrayResult.GetData();
            }
        }
        //----------------
        public class ReqDrawPolisIncome : PackBaseCTS
        {
            /// <summary>
            /// Payload-free request.
            /// </summary>
            public ReqDrawPolisIncome()
            {
                this.header = c2ss.kMSGIDX_REQ_DRAW_POLIS_INCOME;
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                return arrayResult.GetData();
            }


        }
        //-----------------
        public class ReqLevelupBuilding : PackBaseCTS
        {
            /// <summary>
            /// Building type to level up; the only payload.
            /// </summary>
            public UInt32 type_idx;
            public ReqLevelupBuilding()
            {
                this.header = c2ss.kMSGIDX_REQ_LEVELUP_BUILDING;
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(type_idx);
                return arrayResult.GetData();
            }

        }
        //--------------
        public class ReqPolisInfo :PackBaseCTS
        {
            /// <summary>
            /// Payload-free request.
            /// </summary>
            public ReqPolisInfo()
            {
                this.header = c2ss.kMSGIDX_REQ_POLIS_INFO;
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                return arrayResult.GetData();
            }
        }
        //------------------
        public class ReqShakeMoneyTree : PackBaseCTS
        {
            /// <summary>
            /// Payload-free request.
            /// </summary>
            public ReqShakeMoneyTree()
            {
                this.header = kMSGIDX_REQ_SHAKE_MONEY_TREE;
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                return arrayResult.GetData();
            }
        }
        //------------------
        public class ReqPrayGodhood : PackBaseCTS
        {
            /// <summary>
            /// One-byte index of the god to pray to.
            /// </summary>
            public byte god_index;

            public ReqPrayGodhood()
            {
                this.header = c2ss.kMSGIDX_REQ_PARY_GODHOOD;
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(god_index);
                return arrayResult.GetData();
            }
        }

        //------------------
        public class ReqPickupGodhood : PackBaseCTS
        {
            /// <summary>
            /// One-byte slot to pick up from.
            /// </summary>
            public byte src_index;
            public ReqPickupGodhood()
            {
                this.header = c2ss.kMSGIDX_REQ_PICKUP_GODHOOD;
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(src_index);
                return arrayResult.GetData();
            }
        }

        //------------------
        public class ReqPickupAllGodhood : PackBaseCTS
        {
            /// <summary>
            /// Payload-free request; it acts on every slot in one message.
            /// </summary>
            public ReqPickupAllGodhood()
            {
                this.header = c2ss.kMSGIDX_REQ_PICKUP_ALL_GODHOOD;
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                return arrayResult.GetData();
            }
        }

        //------------------
        public class ReqGodhoodSummon : PackBaseCTS
        {
            /// <summary>
            /// Payload-free request.
            /// </summary>
            public ReqGodhoodSummon()
            {
                this.header = c2ss.kMSGIDX_REQ_GODHOOD_SUMMON;
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                return arrayResult.GetData();
            }
        }

        //------------------
        public class ReqGodhoodMove : PackBaseCTS
        {
            /// <summary>
            /// Source and destination slot bytes, source first.
            /// </summary>
            public byte src_index;
            public byte dst_index;
            public ReqGodhoodMove()
            {
                this.header = c2ss.kMSGIDX_REQ_GODHOOD_MOVE;
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(src_index);
                arrayResult.Put(dst_index);
                return arrayResult.GetData();
            }
        }

        //------------------
        public class ReqGodhoodEquip : PackBaseCTS
        {
            /// <summary>
            /// Target group and slot, then the source slot.
            /// </summary>
            public byte dst_group;
            public byte dst_index;
            public byte src_index;
            public ReqGodhoodEquip()
            {
                this.header = c2ss.kMSGIDX_REQ_GODHOOD_EQUIP;
            }
            /// <summary>
            /// Destination fields are written before the source index, the opposite of
            /// ReqGodhoodMove's order.
            /// </summary>
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(dst_group);
                arrayResult.Put(dst_index);
                arrayResult.Put(src_index);
                return arrayResult.GetData();
            }
        }

        //------------------
        public class ReqGodhoodUnEquip : PackBaseCTS
        {
            /// <summary>
            /// Source group and slot, then the destination slot.
            /// </summary>
            public byte src_group;
            public byte src_index;
            public byte dst_index;
            public ReqGodhoodUnEquip()
            {
                this.header = c2ss.kMSGIDX_REQ_GODHOOD_UNEQUIP;
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(src_group);
                arrayResult.Put(src_index);
                arrayResult.Put(dst_index);
                return arrayResult.GetData();
            }
        }

        //------------------
        public class ReqGodhoodAmalgamate : PackBaseCTS
        {
            /// <summary>
            /// Two group and index pairs, source pair first.
            /// </summary>
            public byte src_group;
            public byte src_index;
            public byte dst_group;
            public byte dst_index;
            public ReqGodhoodAmalgamate()
            {
                this.header = c2ss.kMSGIDX_REQ_GODHOOD_AMALGAMATE;
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(src_group);
                arrayResult.Put(src_index);
                arrayResult.Put(dst_group);
                arrayResult.Put(dst_index);
                return arrayResult.GetData();
            }
        }

        //------------------
        public class ReqGodhoodAllAmalgamate : PackBaseCTS
        {
            /// <summary>
            /// Payload-free request.
            /// </summary>
            public ReqGodhoodAllAmalgamate()
            {
                this.header = c2ss.kMSGIDX_REQ_GODHOOD_ALL_AMALGAMATE;
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                return arrayResult.GetData();
            }
        }

        //------------------
        public class ReqGodhoodSell : PackBaseCTS
        {
            /// <summary>
            /// One-byte slot to sell.
            /// </summary>
            public byte slot_index;
            public ReqGodhoodSell()
            {
                this.header = c2ss.kMSGIDX_REQ_GODHOOD_SELL;
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(slot_index);
                return arrayResult.GetData();
            }
        }

        //------------------
        public class ReqGodhoodUseXp : PackBaseCTS
        {
            /// <summary>
            /// One-byte index of the experience item to use.
            /// </summary>
            public byte god_xp_index;
            public ReqGodhoodUseXp()
            {
                this.header = c2ss.kMSGIDX_REQ_GODHOOD_USE_XP;
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(god_xp_index);
                return arrayResult.GetData();
            }
        }

        //------------------
        public class ReqUnlockGodhoodBag : PackBaseCTS
        {
            /// <summary>
            /// How many slots to unlock, as a single byte.
            /// </summary>
            public byte unlock_slot_count;

            public ReqUnlockGodhoodBag()
            {
                this.header = c2ss.kMSGIDX_REQ_UNLOCK_GODHOOD_BAG;
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(unlock_slot_count);
                return arrayResult.GetData();
            }
        }

        //------------------
        public class ReqChipExchangeGodhood : PackBaseCTS
        {
            /// <summary>
            /// Type index of the godhood to get in exchange for chips.
            /// </summary>
            public UInt32 godhood_type_idx;

            public ReqChipExchangeGodhood()
            {
                this.header = c2ss.kMSGIDX_REQ_CHIP_EXCHANGE_GODHOOD;
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(godhood_type_idx);
                return arrayResult.GetData();
            }
        }

        //-------------
        public class ReqChipFosterGodhood : PackBaseCTS
        {
            /// <summary>
            /// Target group and slot, then a UInt32 chip count written last.
            /// </summary>
            public byte dst_group;
            public byte dst_index;
            public UInt32 chip_count;

            public ReqChipFosterGodhood()
            {
                this.header = c2ss.kMSGIDX_REQ_CHIP_FOSTER_GODHOOD;
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(dst_group);
                arrayResult.Put(dst_index);
                arrayResult.Put(chip_count);
                return arrayResult.GetData();
            }
        }

        //-------------
        public class ReqGodStatusList : PackBaseCTS
        {
            /// <summary>
            /// Payload-free request.
            /// </summary>
            public ReqGodStatusList()
            {
                this.header = c2ss.kMSGIDX_REQ_GOD_STATUS_LIST;
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                return arrayResult.GetData();
            }
        }

        //-------------
        public class ReqPrayZoneGodhoodList : PackBaseCTS
        {
            /// <summary>
            /// Payload-free request.
            /// </summary>
            public ReqPrayZoneGodhoodList()
            {
                this.header = c2ss.kMSGIDX_REQ_PRAY_ZONE_GODHOOD_LIST;
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                return arrayResult.GetData();
            }
        }

        //----------------------
        public class ReqQueryGodhoodInfo : PackBaseCTS
        {
            // 1. equip group
            // 2. bag group
            public byte godhood_group;

            public ReqQueryGodhoodInfo()
            {
                this.header = c2ss.kMSGIDX_REQ_GODHOOD_INFO;
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(godhood_group);
                return arrayResult.GetData();
            }
        }

        //----------------------
        public class ReqLockGodhood : PackBaseCTS
        {
            /// <summary>
            /// Slot byte, then a byte giving the lock type.
            /// </summary>
            public byte godhood_index;
            public byte lock_type;

            public ReqLockGodhood()
            {
                this.header = c2ss.kMSGIDX_REQ_LOCK_GODHOOD;
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(godhood_index);
                arrayResult.Put(lock_type);
                return arrayResult.GetData();
            }
        }
        //29.宠物相关--------------
        /*--------------------(5251)*/
        public class ReqAddPet:PackBaseCTS
        {
            /// <summary>
            /// Avatar index of the pet to add.
            /// </summary>
            public UInt32 avatar_idx;
            public ReqAddPet()
            {
                this.header = c2ss.kMSGIDX_REQ_ADD_PET;
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(avatar_idx);
                return arrayResult.GetData();
            }
        }
        //-----------------5252
        public class ReqClearPetFeedCd : PackBaseCTS
        {
            /// <summary>
            /// Payload-free request.
            /// </summary>
            public ReqClearPetFeedCd()
            {
                this.header = c2ss.kMSGIDX_REQ_CLEAR_PET_FEED_CD;
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                return arrayResult.GetData();
            }
        }
        //-----------------5253
        public class ReqStarUpPet:PackBaseCTS
        {
            /// <summary>
            /// Payload-free request.
            /// </summary>
            public ReqStarUpPet()
            {
                this.header = c2ss.kMSGIDX_REQ_STAR_UP_PET;
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                return arrayResult.GetData();
            }
        }
        //-----------------5254
        public class ReqFosterPet : PackBaseCTS
        {
            /// <summary>
            /// One byte choosing the foster type.
            /// </summary>
            public byte foster_type;
            public ReqFosterPet()
            {
                this.header = c2ss.kMSGIDX_REQ_FOSTER_PET;
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(foster_type);
                return arrayResult.GetData();
            }
        }
        //------------------5255
        public class ReqFosterMakeSure : PackBaseCTS
        {
            /// <summary>
            /// One byte confirming a foster result.
            /// </summary>
            public byte foster_result;
            public ReqFosterMakeSure()
            {
                this.header = c2ss.kMSGIDX_REQ_FOSTER_MAKE_SURE;
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(foster_result);
                return arrayResult.GetData();
            }
        }
        //--------------------5256
        public class ReqLevelupPetInhesion : PackBaseCTS
        {
            /// <summary>
            /// One-byte index of the module to level up.
            /// </summary>
            public byte mod_idx;
            public ReqLevelupPetInhesion()
            {
                this.header = c2ss.kMSGIDX_REQ_LEVELUP_PET_INHESION;
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(mod_idx);
                return arrayResult.GetData();
            }
        }
        //-----------------------5257
        public class ReqPetAvatarsList : PackBaseCTS
        {
            /// <summary>
            /// Payload-free request.
            /// </summary>
            public ReqPetAvatarsList()
            {
                this.header = c2ss.kMSGIDX_REQ_PET_AVATARS_LIST;
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                return arrayResult.GetData();
            }
        }
        /// <summary>
        /// -----------------------------38系列----------------------------
        /// </summary>
        public class ReqSaveClientSetting : PackBaseCTS
        {
            /// <summary>
            /// Private and set only by the constructor, so the settings to save must be given when
            /// the request is created.
            /// </summary>
            CharacterClientSettings bin_client_settings;
            public ReqSaveClientSetting(CharacterClientSettings kSaveSetting)
                : base(kMSGIDX_REQ_SAVE_CLIENT_SETTING)
            {
                bin_client_settings = kSaveSetting;
            }
            /// <summary>
            /// Appends the settings' own ToBin output, produced when this method runs.
            /// </summary>
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(bin_client_settings.ToBin());
                return arrayResult.GetData();
            }
        }
		//---------------5507--------------
        public class ReqBuyWare : PackBaseCTS
        {
            /// <summary>
            /// uint is the C# alias of UInt32, so both fields go through the same Put overload as
            /// the UInt32 fields elsewhere.
            /// </summary>
            public uint ware_code;
            public uint buy_count;
            public ReqBuyWare()
            {
                this.header =kMSGIDX_REQ_BUY_WARE;
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(ware_code);
                arrayResult.Put(buy_count);
                return arrayResult.GetData();
            }

        }

        //---------------------------34系列-------------------------------
        //-----------//5390
        public class ReqApplyGuild : PackBaseCTS
        {
            /// <summary>
            /// 64-bit guild index, like the mail and team indexes.
            /// </summary>
            public UInt64 guild_idx;
            public ReqApplyGuild()
            {
                this.header = c2ss.kMSGIDX_REQ_GUILD_APPLY;
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(guild_idx);
                return arrayResult.GetData();
            }
        }

        //---------------5392--------------
        public class ReqGuildList : PackBaseCTS
        {
            public ReqGuildList()
            {
                this.header = c2ss.kMSGIDX_REQ_GUILD_LIST;
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                return arrayResult.GetData();
            }
        }

        //------------------5393-------------
        public class ReqGuildMemberList : PackBaseCTS
        {
            /// <summary>
            /// Sets only the header. ToBin calls on this type resolve to PackBaseCTS.ToBin, so only
            /// the base bytes are produced.
            /// </summary>
            public ReqGuildMemberList()
            {
                this.header = c2ss.kMSGIDX_REQ_GUILD_MEMBER_LIST;
            }
        }
        //-------------------5391------------
        public class ReqGuildCreate : PackBaseCTS
        {
            /// <summary>
            /// Fixed 19-byte name buffer, zeroed at construction and written whole.
            /// </summary>
            public byte[] guild_name;
            public ReqGuildCreate()
            {
                this.header = c2ss.kMSGIDX_REQ_GUILD_CREATE;
                this.guild_name = new byte[19];
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();                 
                arrayResult.Put(base.ToBin());
                arrayResult.Put(guild_name);
                return arrayResult.GetData();
            }
        }
        //-----------------5394-----------
        public class ReqGuildContribute : PackBaseCTS
        {
            /// <summary>
            /// Type byte, then a UInt32 amount.
            /// </summary>
            public byte contribute_type;
            public UInt32 contribute_count;

            public ReqGuildContribute()
            {
                this.header = c2ss.kMSGIDX_REQ_GUILD_CONTRIBUTE;
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(contribute_type);
                arrayResult.Put(contribute_count);
                return arrayResult.GetData();
            }
        }
        //------------------5395-------------------
        public class ReqGuildSkillList : PackBaseCTS
        {
            /// <summary>
            /// Payload-free request.
            /// </summary>
            public ReqGuildSkillList()
            {
                this.header = c2ss.kMSGIDX_REQ_GUILD_SKILL_LIST;
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                return arrayResult.GetData();
            }
        }

        //-------------------5396-----------------
        public class ReqGuildSkillUp : PackBaseCTS
        {
            /// <summary>
            /// Guild skill to raise.
            /// </summary>
            public UInt32 skill_idx;

            public ReqGuildSkillUp()
            {
                this.header = c2ss.kMSGIDX_REQ_GUILD_SKILL_UP;
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(skill_idx);
                return arrayResult.GetData();
            }
        }

        /// <summary>
        /// //-----------------------57系列--------------------
        /// </summary>
        //------------5601
        public class ReqStartInstanceHook : PackBaseCTS
        {
            /// <summary>
            /// Instance type, then how many runs to hook, both UInt32.
            /// </summary>
            public UInt32 instance_type_idx;
            public UInt32 hook_count;
            public ReqStartInstanceHook()
            {
                this.header = c2ss.kMSGIDX_REQ_START_INSTANCE_HOOK;
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(instance_type_idx);
                arrayResult.Put(hook_count);
                return arrayResult.GetData();
            }
        }

        //2.结束副本单刷 5602
        public class ReqStopInstanceHook : PackBaseCTS
        {
            /// <summary>
            /// Payload-free request.
            /// </summary>
            public ReqStopInstanceHook()
            {
                this.header = c2ss.kMSGIDX_REQ_STOP_INSTANCE_HOOK;
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                return arrayResult.GetData();
            }
        }
        //3.加速创建次数 
        public class ReqInstanceHookSpeedUp:PackBaseCTS
        {
            /// <summary>
            /// Payload-free request.
            /// </summary>
            public ReqInstanceHookSpeedUp()
            {
                this.header = c2ss.kMSGIDX_REQ_INSTANCE_HOOK_SPEED_UP;
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                return arrayResult.GetData();
            }
        }

        /// <summary>
        /// //-----------------------------40,41系列-----------------------
        /// </summary>
        //------------------
        public class ReqAddBindAccountGift:PackBaseCTS
        {
            /// <summary>
            /// Sets only the header. ToBin on this type resolves to PackBaseCTS.ToBin, so the
            /// message is the base bytes alone.
            /// </summary>
            public ReqAddBindAccountGift()
            {
                this.header = kMSGIDX_REQ_ADD_BIND_ACCOUNT_GIFT;
            }
        }
        //------------------
        public class ReqDrawGiftPackage : PackBaseCTS
        {
            /// <summary>
            /// Gift package type to draw.
            /// </summary>
            public UInt32 type_idx;
            public ReqDrawGiftPackage()
            {
                this.header = kMSGIDX_REQ_DRAW_GIFT_PACKAGE;
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(type_idx);

                return arrayResult.GetData();
            }
        }
        //-----------------
        public class ReqRedeemCode : PackBaseCTS
        {
            /// <summary>
            /// Fixed 17-byte code buffer, zeroed at construction and written whole.
            /// </summary>
            public byte[] redeem_code;
            public ReqRedeemCode()
            {
                this.header = kMSGIDX_REQ_REDEEM_CODE;
                this.redeem_code = new byte[17];
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(this.redeem_code);
                return arrayResult.GetData();
            }
        }
        /// <summary>
        /// //------------------------51系列------------------
        /// </summary>
        //--------------5461-----
        public class ReqMonsterInvasionBattle:PackBaseCTS
        {
            /// <summary>
            /// Index of the invasion object to fight.
            /// </summary>
            public  UInt32 obj_idx;
            public ReqMonsterInvasionBattle()
            {
                this.header = kMSGIDX_REQ_MONSTER_INVASION_BATTLE;
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(obj_idx);
                return arrayResult.GetData();
            }
        }
        //-----------5462
        public class ReqCampWarJoinOrLeaveCombat : PackBaseCTS
        {
            /// <summary>
            /// One byte choosing to join or leave; ToBin does not check its value.
            /// </summary>
            public byte req;
            public ReqCampWarJoinOrLeaveCombat()
            {
                this.header = kMSGIDX_REQ_CAMP_WAR_JOIN_OR_LEAVE_COMBAT;
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(req);
                return arrayResult.GetData();
            }
        }

        //--------5463
        public class ReqCampWarCureBlood : PackBaseCTS
        {
            /// <summary>
            /// A byte, so any value from 0 to 255 is sent without a percent range check.
            /// </summary>
            public byte percent;
            public ReqCampWarCureBlood()
            {
                this.header = kMSGIDX_REQ_CAMP_WAR_CURE_BLOOD;
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(percent);
                return arrayResult.GetData();
            }
        }
        public class ReqJoinActivity : PackBaseCTS
        {
            /// <summary>
            /// Activity type as a UInt16.
            /// </summary>
            public UInt16 activity_type;
            public ReqJoinActivity()
            {
                this.header = kMSGIDX_REQ_JOIN_ACTIVITY;
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(activity_type);
                return arrayResult.GetData();
            }
        }




        /**
        * @brief 买活力值的请求包
        * @param 请求买的次数, 次数和价格的关系, 在CSV 中, 由配置表决定, 比如:buyVipPoint.csv
        */
        public class ReqBuyVp : PackBaseCTS
        {
            /// <summary>
            /// UInt16, so one request asks for at most 65535 purchases.
            /// </summary>
            public UInt16 buy_count;
            public ReqBuyVp()
            {
                this.header = kMSGIDX_REQ_BUY_VP;
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult   = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(buy_count);
                return arrayResult.GetData();
            }
        }
        public class ReqAwardTarotCard : PackBaseCTS
        {
            public byte card_index;
            /// <summary>
            /// The card index comes in through the constructor, and there is no parameterless form.
            /// </summary>
            public ReqAwardTarotCard(byte btIdx)
            {
                header = kMSGIDX_REQ_AWARD_TAROT_CARD;
                card_index = btIdx;
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(card_index);
                return arrayResult.GetData();
            }
        }
        public class ReqResetTarotCard : PackBaseCTS
        {
            public byte card_index;
            /// <summary>
            /// Takes the card index just as ReqAwardTarotCard does, under the reset header.
            /// </summary>
            public ReqResetTarotCard(byte btIdx)
            {
                header = kMSGIDX_REQ_RESET_TAROT_CARD;
                card_index = btIdx;
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(card_index);
                return arrayResult.GetData();
            }
        }

        /**
       * @brief 分享的请求包
       * @param 请求增加的总数
       */
        public class ReqShareGift : PackBaseCTS
        {
            /// <summary>
            /// Private byte that starts at 0 and changes only through the Platform setter.
            /// </summary>
            private byte share_platform = 0;
            /// <summary>
            /// Write-only. Setting it converts the ESharePlatform value to the byte that ToBin
            /// sends.
            /// </summary>
            public ESharePlatform Platform
            {
                set { share_platform = (byte)value;}
            }
            public ReqShareGift() 
            {
               header = kMSGIDX_REQ_SHARE_GIFT;
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(share_platform);
                return arrayResult.GetData();
            }
        }
		/// <summary>
		/// Payload-free request.
		/// </summary>
		public class ReqCrossInfoUpdate: PackBaseCTS
        {
            public ReqCrossInfoUpdate()
            {
                this.header=kMSGIDX_REQ_CROSS_INFO_UPDATE;
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                return arrayResult.GetData();
            }
        }
        public class ReqCrossWarMatchPlayer : PackBaseCTS
        {
            /// <summary>
            /// One-byte flag sent alone.
            /// </summary>
            public byte match_flag;
            public ReqCrossWarMatchPlayer()
            {
                this.header = kMSGIDX_REQ_CROSS_WAR_MATCH_PLAYER;
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(match_flag);
                return arrayResult.GetData();
            }
        }

        public class ReqCrossWarWorshipWinner : PackBaseCTS
        {
            /// <summary>
            /// One-byte area index.
            /// </summary>
            public byte area_idx;
            public ReqCrossWarWorshipWinner()
            {
                this.header = kMSGIDX_REQ_CROSS_WAR_WORSHIP_WINNER;
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(area_idx);
                return arrayResult.GetData();
            }
        }
        public class ReqCrossWarEncourage : PackBaseCTS
        {
            /// <summary>
            /// Encourage count as a UInt32.
            /// </summary>
            public UInt32 encourage_count;
            public ReqCrossWarEncourage()
            {
                this.header = kMSGIDX_REQ_CROSS_WAR_ENCOURAGE;
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(encourage_count);
                return arrayResult.GetData();
            }
        }
        public class ReqCrossWarAddChallengeTimes : PackBaseCTS
        {
            /// <summary>
            /// Number of challenge times to buy, as a UInt16.
            /// </summary>
            public UInt16 buy_count;
            public ReqCrossWarAddChallengeTimes()
            {
                this.header = kMSGIDX_REQ_CROSS_WAR_ADD_CHALLENGE_TIMES;
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(buy_count);
                return arrayResult.GetData();
            }
        }
        /// <summary>
        /// Payload-free request.
        /// </summary>
        public class ReqCrossWarGuessList : PackBaseCTS
        {
            public ReqCrossWarGuessList()
            {
                this.header = kMSGIDX_REQ_CROSS_WAR_GUESS_LIST;
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                return arrayResult.GetData();
            }
        }
        public class ReqCrossWarGuessWinCamp : PackBaseCTS
        {
            /// <summary>
            /// Camp byte, then the UInt32 silver stake.
            /// </summary>
            public byte cmap_idx;
            public UInt32 silver;
            public ReqCrossWarGuessWinCamp()
            {
                this.header = kMSGIDX_REQ_CROSS_WAR_GUESS_WIN_CAMP;
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(cmap_idx);
                arrayResult.Put(silver);
                return arrayResult.GetData();
            }
        }
        /// <summary>
        /// Payload-free request.
        /// </summary>
        public class ReqCrossWarOpenBox : PackBaseCTS
        {
            public ReqCrossWarOpenBox()
            {
                this.header = kMSGIDX_REQ_CROSS_WAR_OPEN_BOX;
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                return arrayResult.GetData();
            }
        }
        public class ReqCrossWarGuessWinPlayer : PackBaseCTS
        {
            /// <summary>
            /// Player id being guessed as the winner.
            /// </summary>
            public UInt32 guess_win_id;
            public ReqCrossWarGuessWinPlayer()
                : base(kMSGIDX_REQ_CROSS_WAR_GUESS_WIN_PLAYER)
            {
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(guess_win_id);
                return arrayResult.GetData();
            }
        }
        /// <summary>
        /// Payload-free request built through the base constructor.
        /// </summary>
        public class ReqCrossWarEnterRoom : PackBaseCTS
        {
            public ReqCrossWarEnterRoom()
                : base(kMSGIDX_REQ_CROSS_WAR_ENTER_ROOM)
            {
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                return arrayResult.GetData();
            }
        }
        /// <summary>
        /// Payload-free request built through the base constructor.
        /// </summary>
        public class ReqCrossWarLeaveRoom : PackBaseCTS
        {
            public ReqCrossWarLeaveRoom()
                : base(kMSGIDX_REQ_CROSS_WAR_LEAVE_ROOM)
            {
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                return arrayResult.GetData();
            }
        }
        public class ReqCrossWarPlayerDetailInfo : PackBaseCTS
        {
            /// <summary>
            /// Character whose details are requested.
            /// </summary>
            public UInt32 char_idx;
            public ReqCrossWarPlayerDetailInfo()
                : base(kMSGIDX_REQ_CROSS_WAR_PLAYER_DETAIL_INFO)
            {
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(char_idx);
                return arrayResult.GetData();
            }
        }

        /***
         * 新军团请求包
         */
        public class ReqTeamList : PackBaseCTS
        {
            /// <summary>
            /// Page number for the team list.
            /// </summary>
            public UInt32 page_index;
            public ReqTeamList()
            {
                this.header = c2ss.kMSGIDX_REQ_TEAM_LIST;
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(page_index);
                return arrayResult.GetData();
            }
        }

        //------------------------5623
        public class ReqTeamMemberList : PackBaseCTS
        {
            /// <summary>
            /// Payload-free request.
            /// </summary>
            public ReqTeamMemberList()
            {
                this.header = c2ss.kMSGIDX_REQ_TEAM_MEMBER_LIST;
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                return arrayResult.GetData();
            }
        }
        //------------------------5621
        public class ReqTeamApply : PackBaseCTS
        {
            /// <summary>
            /// 64-bit index of the team to apply to.
            /// </summary>
            public UInt64 team_idx;
            public ReqTeamApply()
            {
                this.header = c2ss.kMSGIDX_REQ_TEAM_APPLY;
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(team_idx);
                return arrayResult.GetData();
            }
        }
        //------------------------5620
        public class ReqTeamCreate : PackBaseCTS
        {
            /// <summary>
            /// Text name set by the caller. ToBin encodes it into the name buffer each time it
            /// runs.
            /// </summary>
            public string team_name;
            /// <summary>
            /// 19-byte buffer that lives as long as the instance. ToBin overwrites only as many
            /// leading bytes as the encoded name supplies.
            /// </summary>
            private byte[] name;
            public ReqTeamCreate()
            {
                this.header = c2ss.kMSGIDX_REQ_TEAM_CREATE;
                this.team_name = "";
                this.name = new byte[19];
            }
            /// <summary>
            /// Example: team_name "ab" gives the UTF-8 bytes 0x61 and 0x62, which land in name[0]
            /// and name[1]. Entries 2 to 18 keep their earlier contents, which are zero after
            /// construction, and all 19 bytes are written.
            /// </summary>
            public new byte[] ToBin()
            {
                byte[] bytes = System.Text.Encoding.UTF8.GetBytes(team_name);
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                int i = 0;
                // Copies at most 19 bytes, so an encoded name longer than the buffer is cut off at
                // byte 19.
                for (i=0; i < bytes.Length && i < name.Length; i++)
                {
                    this.name[i] = bytes[i];
                }
                // Writes the whole buffer one byte at a time, so the name field always has a fixed
                // width.
                for (i = 0; i < name.Length; i++)
                {
                    arrayResult.Put(this.name[i]);
                }
                return arrayResult.GetData();
            }
            
        }

        //---------------------------5624
        public class ReqTeamApplyMemberList : PackBaseCTS
        {
            /// <summary>
            /// Payload-free request.
            /// </summary>
            public ReqTeamApplyMemberList()
            {
                this.header = c2ss.kMSGIDX_REQ_TEAM_APPLY_MEMBER_LIST;
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                return arrayResult.GetData();
            }
        }
        //--------------------------5625
        public class ReqTeamStarLevelup : PackBaseCTS
        {
            /// <summary>
            /// Payload-free request.
            /// </summary>
            public ReqTeamStarLevelup()
            {
                this.header = kMSGIDX_REQ_TEAM_STAR_LEVELUP;
            }

            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                return arrayResult.GetData();
            }
        }

        //-----------------------------5626
        public class ReqTeamBadgeLevelup : PackBaseCTS
        {
            /// <summary>
            /// Slot byte, then the badge index to level up to.
            /// </summary>
            public byte slot_index;
            public UInt32 dst_badge_idx;

            public ReqTeamBadgeLevelup()
            {
                this.header = kMSGIDX_REQ_TEAM_BADGE_LEVELUP;
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(slot_index);
                arrayResult.Put(dst_badge_idx);
                return arrayResult.GetData();
            }
        }
        //----------------------5627
        public class ReqTeamSequenceBattle : PackBaseCTS
        {
            /// <summary>
            /// Instance type to start the sequence battle in.
            /// </summary>
            public UInt32 instance_type_idx;
            public ReqTeamSequenceBattle()
            {
                this.header = kMSGIDX_REQ_TEAM_SEQUENCE_BATTLE;
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(instance_type_idx);
                return arrayResult.GetData();
            }
        }


        public class ReqTeamResetSequenceProcess : PackBaseCTS
        {
            /// <summary>
            /// Instance type whose sequence progress is reset; the same layout as
            /// ReqTeamSequenceBattle.
            /// </summary>
            public UInt32 instance_type_idx;
            public ReqTeamResetSequenceProcess()
            {
                this.header = kMSGIDX_REQ_TEAM_RESET_SEQUENCE_PROCESS;
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(instance_type_idx);
                return arrayResult.GetData();
            }
        }

        //5629
        public class ReqTeamChallengeMatch : PackBaseCTS
        {
            /// <summary>
            /// Payload-free request.
            /// </summary>
            public ReqTeamChallengeMatch()
            {
                this.header = kMSGIDX_REQ_TEAM_CHALLENGE_MATCH;
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                return arrayResult.GetData();
            }
        }

        //5630
        public class ReqTeamChallengeBattle : PackBaseCTS
        {
            /// <summary>
            /// Payload-free request.
            /// </summary>
            public ReqTeamChallengeBattle()
            {
                this.header = kMSGIDX_REQ_TEAM_CHALLENGE_BATTLE;
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                return arrayResult.GetData();
            }
        }

        public class ReqCharTeamData : PackBaseCTS
        {
            /// <summary>
            /// Payload-free request.
            /// </summary>
            public ReqCharTeamData()
            {
                this.header = kMSGIDX_REQ_CHAR_TEAM_DATA;
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                return arrayResult.GetData();
            }
        }

        public class ReqBuyTeamChallengeTime : PackBaseCTS
        {
            /// <summary>
            /// Payload-free request.
            /// </summary>
            public ReqBuyTeamChallengeTime()
            {
                this.header = kMSGIDX_REQ_BUY_TEAM_CHALLENGE_TIME;
            }
            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                return arrayResult.GetData();
            }
        }

        public class ReqDrawGoalReward : PackBaseCTS
        {
            /// <summary>
            /// Goal to draw the reward for.
            /// </summary>
            public UInt32 goal_idx;
            public ReqDrawGoalReward()
                : base(kMSGIDX_REQ_DRAW_GOAL_REWARD)
            {

            }

            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(goal_idx);
                return arrayResult.GetData();
            }
        }

        public class ReqGuildWarBidup : PackBaseCTS
        {
            /// <summary>
            /// Guild funds bid, sent as a UInt32.
            /// </summary>
            public UInt32 bidup_fund;
            public ReqGuildWarBidup()
            {
                this.header = kMSGIDX_REQ_GUILD_WAR_BIDUP;
            }

            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(bidup_fund);
                return arrayResult.GetData();
            }
        }

        public class ReqGuildWarFiefInfo : PackBaseCTS
        {
            public UInt32 fief_idx;
            /// <summary>
            /// Takes the fief index in the constructor, unlike the other guild war requests, which
            /// expose a field to set.
            /// </summary>
            public ReqGuildWarFiefInfo(UInt32 uiIdx)
            {
                this.header = kMSGIDX_REQ_GUILD_WAR_FIEF_INFO;
                this.fief_idx = uiIdx;
            }

            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(fief_idx);
                return arrayResult.GetData();
            }
        }

        public class ReqGuildWarJoinInvasion : PackBaseCTS
        {
            /// <summary>
            /// Fief to join the invasion of; the same single-field layout as the other guild war
            /// requests.
            /// </summary>
            public UInt32 fief_idx;
            public ReqGuildWarJoinInvasion()
            {
                this.header = kMSGIDX_REQ_GUILD_WAR_JOIN_INVASION;
            }

            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(fief_idx);
                return arrayResult.GetData();
            }
        }

        public class ReqGuildWarStartInvasionBattle : PackBaseCTS
        {
            /// <summary>
            /// Fief whose invasion battle starts.
            /// </summary>
            public UInt32 fief_idx;
            public ReqGuildWarStartInvasionBattle()
            {
                this.header = kMSGIDX_REQ_GUILD_WAR_START_INVASION_BATTLE;
            }

            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(fief_idx);
                return arrayResult.GetData();
            }
        }

        public class ReqGuildWarLeaveCombat : PackBaseCTS
        {
            /// <summary>
            /// Fief whose combat is left.
            /// </summary>
            public UInt32 fief_idx;
            public ReqGuildWarLeaveCombat()
            {
                this.header = kMSGIDX_REQ_GUILD_WAR_LEAVE_COMBAT;
            }

            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(fief_idx);
                return arrayResult.GetData();
            }
        }

        public class ReqGuildWarSupplyHp : PackBaseCTS
        {
            /// <summary>
            /// Fief where HP is supplied.
            /// </summary>
            public UInt32 fief_idx;
            public ReqGuildWarSupplyHp()
            {
                this.header = kMSGIDX_REQ_GUILD_WAR_SUPPLY_HP;
            }

            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(fief_idx);
                return arrayResult.GetData();
            }
        }

        public class ReqGuildWarDrawReward : PackBaseCTS
        {
            /// <summary>
            /// Fief whose reward is drawn.
            /// </summary>
            public UInt32 fief_idx;
            public ReqGuildWarDrawReward()
            {
                this.header = kMSGIDX_REQ_GUILD_WAR_DRAW_REWARD;
            }

            public new byte[] ToBin()
            {
                ByteArray arrayResult = new ByteArray();
                arrayResult.Put(base.ToBin());
                arrayResult.Put(fief_idx);
                return arrayResult.GetData();
            }
        }
    }//end of class c2ss
} // namespace zenvodor.protocol
