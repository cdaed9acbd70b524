/*
 * Defines the numeric ids of server-to-client messages and a set of packet classes that decode
 * themselves from a ByteArray. Most packet constructors store their message id in header, and each
 * FromBin first calls base.FromBin, so the base class reads its part of the buffer before the
 * packet reads its own fields. Fields are read strictly in declaration order, so the order of the
 * Get_ and nested FromBin calls is the wire layout. Nested values such as UnitID, Position and
 * Direction are created in the constructor or just before reading, because their FromBin fills an
 * existing object.
 */
using Net;
using zenvodor.app;
using zenvodor.app.scene;
using zenvodor.app.unit;
using UnityEngine;

namespace zenvodor.protocol
{
	public partial class ss2c
	{
		/// <summary>
		/// Message ids are 16-bit values. They are grouped by feature rather than sorted, so when
		/// adding an id, search the whole list for the number rather than checking only nearby
		/// lines.
		/// </summary>
		public const ushort kMSGIDX_CHARACTER_INFO = 19001;

		public const ushort kMSGIDX_ENTER_SCENE = 19002;

		public const ushort kMSGIDX_NOTIFY_CHAR_MODIFICATION = 19004;

		public const ushort kMSGIDX_REP_PING_TIME = 19009;

		public const ushort kMSGIDX_REP_PING_TIME_CHANGE_NOTIFY = 19010;

		public const ushort kMSGIDX_RES_LOAD_FINISH = 19003;

		public const ushort kMSGIDX_REP_MOVE_NOTIFY = 19021;

		public const ushort kMSGIDX_REP_WALK_NOTIFY = 19022;

		public const ushort kMSGIDX_REP_WALK_STOP_NOTIFY = 19023;

		public const ushort kMSGIDX_UNIT_MOVE = 19027;

		public const ushort kMSGIDX_UNIT_ENTERAOI = 19028;

		public const ushort kMSGIDX_NOTIFY_UPDATE_WEAPON_FACE_LEVEL = 19510;

		public const ushort kMSGIDX_NOTIFY_MEMBER_BIDGE_CHANGED = 19567;

		public const ushort kMSGIDX_UNIT_LEAVEAOI = 19029;

		public const ushort kMSGIDX_NOTIFY_LEVEL_UP = 19400;

		public const ushort kMSGIDX_REP_SKILL_START_NOTIFY = 19034;

		public const ushort kMSGIDX_REP_SKILL_WALK_NOTIFY = 19035;

		public const ushort kMSGIDX_REP_SKILL_WALK_STOP_NOTIFY = 19036;

		public const ushort kMSGIDX_REP_UNDER_ATTACK_NOTIFY = 19037;

		public const ushort kMSGIDX_REP_DEATH_NOTIFY = 19041;

		public const ushort kMSGIDX_REP_BULLET_CLEAR_NOTIFY_NOTIFY = 19043;

		public const ushort kMSGIDX_NOTIFY_SKILL_LIST = 19291;

		public const ushort kMSGIDX_NOTIFY_PET_REFRESH_INHESION_LIST = 19292;

		public const ushort kMSGIDX_REP_SKILL_UP = 19293;

		public const ushort kMSGIDX_NOTIFY_PET_INHESION_LIST = 19294;

		public const ushort kMSGIDX_NOTIFY_ADD_AURA = 19297;

		public const ushort kMSGIDX_NOTIFY_DELETE_AURA = 19298;

		public const ushort kMSGIDX_NOTIFY_BATTLE_STATUS_CHANGED = 19050;

		public const ushort kMSGIDX_NOTIFY_SKILL_SLOT_DATA = 19299;

		public const ushort kMSGIDX_REP_UNLOCK_SKILL_SLOT = 19300;

		public const ushort kMSGIDX_REP_ADD_SKILL_TO_SLOT = 19301;

		public const ushort kMSGIDX_REP_REMOVE_SKILL_FROM_SLOT = 19302;

		public const ushort kMSGIDX_NOTIFY_HPMP_CHANGED = 19045;

		public const ushort kMSGIDX_REP_ROOM_GVE_GROUP_LIST = 19051;

		public const ushort kMSGIDX_NOTIFY_UPDATE_GVE_GROUP = 19052;

		public const ushort kMSGIDX_NOTIFY_REMOVE_GVE_GROUP = 19053;

		public const ushort kMSGIDX_NOTIFY_GVE_GROUP_MEMBER_UPDATE = 19054;

		public const ushort kMSGIDX_NOTIFY_GVE_GROUP_MEMBER_LIST = 19055;

		public const ushort kMSGIDX_NOTIFY_GVE_SLOT_UPDATE = 19056;

		public const ushort kMSGIDX_NOTIFY_GVE_GROUP_MEMBER_LEAVE = 19057;

		public const ushort kMSGIDX_NOTIFY_PVP_GROUP_MEMBER_COUNT = 19060;

		public const ushort kMSGIDX_REP_INSTANCE_INFOS_NOTIFY = 19071;

		public const ushort kMSGIDX_REP_INSTANCE_COMPLETED_UPDATE = 19072;

		public const ushort kMSGIDX_REP_INSTANCE_STAR_UPDATE = 19073;

		public const ushort kMSGIDX_REP_INSTANCE_TIMES_UPDATE = 19074;

		public const ushort kMSGIDX_CHARACTER_ARENA_INFO = 19081;

		public const ushort kMSGIDX_CHARACTER_ARENA_INFO_UPDATE = 19082;

		public const ushort kMSGIDX_BROADCAST_CONTINUE_WIN = 19091;

		public const ushort kMSGIDX_BROADCAST_CONTINUE_WIN_STOP = 19092;

		public const ushort kMSGIDX_NOTIFY_ARENA_LOTTERYBOX_UPDATE = 19093;

		public const ushort kMSGIDX_REP_PVP_REPORT_NOTICE_LIST = 19101;

		public const ushort kMSGIDX_REP_PVP_REPORT_UPDATE = 19102;

		public const ushort kMSGIDX_NOTIFY_RANKING_ARENA_TOP = 19103;

		public const ushort kMSGIDX_NOTIFY_RANK_ARENA_TOP_UPDATED = 19104;

		public const ushort kMSGIDX_REP_PVE_GAME_START = 19111;

		public const ushort kMSGIDX_REP_PVE_GAME_SCENE_MAIN_AI = 19112;

		public const ushort kMSGIDX_REP_PVE_GAME_SCENE_LOADED = 19113;

		public const ushort kMSGIDX_REP_NOTIFY_SCENE_UNIT_INFO_LIST = 19114;

		public const ushort kMSGIDX_REP_PVE_GO = 19116;

		public const ushort kMSGIDX_REP_PVE_GAME_SCENE_ORDER = 19117;

		public const ushort kMSGIDX_REP_PVE_TRANSFER_NEXT_LEVEL = 19118;

		public const ushort kMSGIDX_REP_GAME_END = 19119;

		public const ushort kMSGIDX_REP_PVE_ADD_MONSTER = 19121;

		public const ushort kMSGIDX_NOTIFY_CLEAR_CROSS = 19122;

		public const ushort kMSGIDX_NOTIFY_CROSS_BROKEN = 19123;

		public const ushort kMSGIDX_REP_PLAYER_RELIVE = 19124;

		public const ushort kMSGIDX_REP_BUY_TIME = 19125;

		public const ushort kMSGIDX_NOTIFY_TIME_OVER = 19126;

		public const ushort kMSGIDX_NOTIFY_INSTANCE_REWARD_RESULT = 19127;

		public const ushort kMSGIDX_NOTIFY_SYSTEM_CONTROLER_CHANGE = 19128;

		public const ushort kMSGIDX_REP_CHAT = 19201;

		public const ushort kMSGIDX_NOTIFY_MESSAGE = 19202;

		public const ushort kMSGIDX_NOTIFY_MAIL_INFO = 19211;

		public const ushort kMSGIDX_NOTIFY_DELETE_MAIL = 19212;

		public const ushort kMSGIDX_NOTIFY_ONLINE_CHAR_LIST = 19320;

		public const ushort kMSGIDX_NOTIFY_ONLINE_CHAR_ADD = 19321;

		public const ushort kMSGIDX_NOTIFY_ONLINE_CHAR_DELETE = 19322;

		public const ushort kMSGIDX_NOTIFY_ACTIVE_QUEST_LIST = 19331;

		public const ushort kMSGIDX_NOTIFY_CAN_ACCEPT_QUEST_LIST = 19332;

		public const ushort kMSGIDX_NOTIFY_FINISHED_QUEST_LIST = 19333;

		public const ushort kMSGIDX_NOTIFY_QUEST_UPDATED = 19334;

		public const ushort kMSGIDX_NOTIFY_QUEST_REMOVE_QUEST = 19336;

		public const ushort kMSGIDX_REP_QUEST_ACCEPT_FAIL = 19337;

		/// <summary>
		/// The name starts with a capital K, unlike most of its neighbours, so searching for the
		/// lowercase prefix alone misses it.
		/// </summary>
		public const ushort KMSGIDX_BOARDCAST_QUEST_SCENARIO = 19342;

		public const ushort kMSGIDX_REP_ITEM_QUERYITEMINFO_BY_POS = 19501;

		public const ushort kMSGIDX_NOTIFY_BAG_UNLOCK = 19502;

		public const ushort kMSGIDX_NOTIFY_BAG_UNLOCK_SLOT_INFO = 19505;

		public const ushort kMSGIDX_REP_ITEM_MOVE = 19506;

		public const ushort kMSGIDX_REP_ITEM_EXCHANGE_POS = 19507;

		public const ushort kMSGIDX_REP_ITEM_DELETE = 19508;

		public const ushort kMSGIDX_NOTIFY_ITEM_RAFFLE_LIST = 19517;

		public const ushort kMSGIDX_UPDATE_ITEM_RAFFLE_LIST = 19518;

		public const ushort kMSGIDX_NOTIFY_ITEM_RAFFLE_RESULT = 19519;

		public const ushort kMSGIDX_REP_RELATION_LIST = 19371;

		public const ushort kMSGIDX_REP_RELATION_REMOVE = 19372;

		public const ushort kMSGIDX_REP_RELATION_ADD = 19373;

		public const ushort kMSGIDX_NOTIFY_RELATION_UPDATE = 19374;

		public const ushort kMSGIDX_REP_OTHER_PLAYER_INFO = 19407;

		public const ushort kMSGIDX_REP_RANK_INFO = 19351;

		public const ushort kMSGIDX_NOTIFY_POLIS_INFO = 19151;

		public const ushort kMSGIDX_REP_DRAW_POLIS_INCOME = 19152;

		public const ushort kMSGIDX_REP_BUILDING_LEVELUP = 19153;

		public const ushort kMSGIDX_NOTIFY_ADD_TITLE = 19213;

		public const ushort kMSGIDX_NOTIFY_DELETE_TITLE = 19214;

		public const ushort kMSGIDX_NOTIFY_VIP_LEVEL_CHANGED = 19401;

		public const ushort kMSGIDX_NOTIFY_CHAR_GODHOOD_BASE_INFO = 19138;

		public const ushort kMSGIDX_NOTIFY_GOD_STATUS_LIST = 19139;

		public const ushort kMSGIDX_NOTIFY_PRAY_ZONE_GODHOODS_LIST = 19140;

		public const ushort kMSGIDX_REP_QUERY_GODHOOD_INFO = 19141;

		public const ushort kMSGIDX_NOTIFY_PRAY_GODHOOD = 19142;

		public const ushort kMSGIDX_NOTIFY_REMOVE_PRAY_GODHOOD = 19143;

		public const ushort kMSGIDX_NOTIFY_DELETE_GODHOOD = 19144;

		public const ushort kMSGIDX_NOTIFY_MOVE_GODHOOD = 19145;

		public const ushort kMSGIDX_NOTIFY_UPDATE_GOD_STATUS = 19146;

		public const ushort kMSGIDX_NOTIFY_UPDATE_GODHOOD_XP = 19147;

		public const ushort kMSGIDX_NOTIFY_UPDATE_GODHOOD_CHIP = 19148;

		public const ushort kMSGIDX_NOTIFY_UNLOCK_GODHOOD_BAG = 19149;

		public const ushort kMSGIDX_NOTIFY_UPDATE_GODHOOD_TOTAL_EXP = 19150;

		public const ushort kMSGIDX_NOTIFY_AVATAR_EQUIP_CHANGED = 19509;

		public const ushort kMSGIDX_REP_CD_TIME_LIST = 19271;

		public const ushort kMSGIDX_NOTIFY_CD_TIME_UPDATE = 19272;

		public const ushort kMSGIDX_REP_CLEAN_CD_TIME = 19273;

		public const ushort kMSGIDX_NOTIFY_PET_INFO = 19251;

		public const ushort kMSGIDX_NOTIFY_PET_AVATAR_CHANGED = 19252;

		public const ushort kMSGIDX_NOTIFY_BUY_PET_INFO = 19253;

		public const ushort kMSGIDX_NOTIFY_FOSTER_DATA = 19254;

		public const ushort kMSGIDX_NOTIFY_STAR_LEVEL_CHANGE = 19255;

		public const ushort kMSGIDX_NOTIFY_FEED_CHANGE = 19256;

		public const ushort kMSGIDX_NOTIFY_PET_AVATARS_LIST = 19257;

		public const ushort kMSGIDX_REP_GUILD_LIST = 19391;

		public const ushort kMSGIDX_REP_GUILD_MEMBER_LIST = 19392;

		public const ushort kMSGIDX_REP_GUILD_SKILL_LIST = 19393;

		public const ushort kMSGIDX_NOTIFY_CHAR_GUILD_DATA = 19394;

		public const ushort kMSGIDX_NOTIFY_GIFT_PACKAGE_LIST = 19402;

		public const ushort kMSGIDX_NOTIFY_ADD_GIFT_PACKAGE = 19403;

		public const ushort kMSGIDX_NOTIFY_DELETE_GIFT_PACKAGE = 19404;

		public const ushort kMSGIDX_NOTIFY_SHOP_EXPIRE = 19031;

		public const ushort kMSGIDX_REP_START_INSTANCE_HOOK = 19161;

		public const ushort KMSGIDX_NOTIFY_STOP_INSTANCE_HOOK = 19162;

		public const ushort kMSGIDX_NOTIFY_INSTANCE_HOOK_RESULT = 19163;

		public const ushort kMSGIDX_NOTIFY_ITEM_TAROT_DATA = 19530;

		public const ushort kMSGIDX_NOTIFY_TAROT_RESET_RESULT = 19420;

		public const ushort kMSGIDX_NOTIFY_TAROT_INFO = 19421;

		public const ushort kMSGIDX_NOTIFY_MONSTER_INVASION_TIMES = 19471;

		public const ushort kMSGIDX_NOTIFY_MONSTER_INVASION_ADD = 19472;

		public const ushort kMSGIDX_NOTIFY_MONSTER_INVASION_REMOVE = 19473;

		public const ushort kMSGIDX_NOTIFY_CAMP_WAR_INFO = 19490;

		public const ushort kMSGIDX_NOTIFY_CAMP_WAR_PLAYER_JOIN_CAMP = 19491;

		public const ushort kMSGIDX_NOTIFY_CAMP_WAR_PLAYER_LEAVE_CAMP = 19492;

		public const ushort kMSGIDX_NOTIFY_CAMP_WAR_CONTINUE_WIN_RANKING = 19493;

		public const ushort kMSGIDX_NOTIFY_CAMP_WAR_COMBAT_STAT = 19494;

		public const ushort kMSGIDX_NOTIFY_CAMP_WAR_REPORT = 19495;

		public const ushort kMSGIDX_NOTIFY_CAMP_WAR_COMBAT_RESULT = 19496;

		public const ushort kMSGIDX_NOTIFY_CAMP_WAR_CURE_BLOOD = 19497;

		public const ushort kMSGIDX_NOTIFY_CAMP_WAR_STATE = 19498;

		public const ushort kMSGIDX_NOTIFY_ACTIVITY_STAT = 19460;

		public const ushort kMSGIDX_NOTIFY_ITEM_COMPOUND_RESULT = 19516;

		public const ushort kMSGIDX_NOTIFY_STRENGTHEN_RESULT = 19515;

		public const ushort kMSGIDX_NOTIFY_MONEY_TREE_RESULT = 19415;

		public const ushort kMSGIDX_NOTIFY_CROSS_WAR_STATE_CHANGE = 19700;

		public const ushort kMSGIDX_NOTIFY_CROSS_WAR_AREA_WINNER_LIST = 19701;

		public const ushort KMSGIDX_NOTIFY_CROSS_WAR_SCORE_INFO_UPDATE = 19702;

		public const ushort kMSGIDX_NOTIFY_CROSS_WAR_GUESS_LIST = 19703;

		public const ushort KMSGIDX_NOTIFY_CROSS_WAR_ROOM_PLAYER_LIST = 19704;

		public const ushort kMSGIDX_NOTIFY_CROSS_WAR_STRONG_PLAYER_LIST = 19711;

		public const ushort KMSGIDX_NOTIFY_CROSS_WAR_MATCH_RESULT = 19712;

		public const ushort KMSGIDX_NOTIFY_CROSS_WAR_GUESS_INFOS = 19713;

		public const ushort KMSGIDX_NOTIFY_HALL_TIME = 19714;

		public const ushort KMSGIDX_NOTIFY_ROOM_TIME = 19715;

		public const ushort KMSGIDX_UPDATE_ROOM_STATUS = 19716;

		public const ushort KMSGIDX_REP_CROSS_WAR_PLAYER_DETAIL_INFO = 19717;

		public const ushort KMSGIDX_NOTIFY_AUTO_JOIN_ROOM = 19718;

		public const ushort kMSGIDX_NOTIFY_SHOP_LIMIT_LIST = 19520;

		public const ushort kMSGIDX_UPDATE_SHOP_LIMIT_INFO = 19521;

		public const ushort kMSGIDX_REP_TEAM_LIST = 19550;

		public const ushort kMSGIDX_REP_TEAM_MEMBER_LIST = 19551;

		public const ushort kMSGIDX_NOTIFY_CHAR_TEAM_DATA = 19552;

		public const ushort kMSGIDX_NOTIFY_CHAR_BADGE_INFO = 19554;

		public const ushort kMSGIDX_REP_TEAM_APPLY_MEMBER_LIST = 19555;

		public const ushort kMSGIDX_NOTIFY_TEAM_UPDATE_MEMBER_INFO = 19556;

		public const ushort kMSGIDX_NOTIFY_TEAM_BATTLE_MEMBER_LIST = 19557;

		public const ushort kMSGIDX_NOTIFY_TEAM_UPDATE_BATTLE_MEMBER = 19558;

		public const ushort kMSGIDX_NOTIFY_TEAM_DELETE_BATTLE_MEMBER = 19559;

		public const ushort kMSGIDX_NOTIFY_TEAM_UPDATE_BATTLE_MASTER = 19560;

		public const ushort kMSGIDX_NOTIFY_TEAM_SEQUENCE_PROCESS_LIST = 19561;

		public const ushort kMSGIDX_NOTIFY_TEAM_UPDATE_SEQUENCE_INFO = 19562;

		public const ushort kMSGIDX_REP_TEAM_CHALLENGE_MATCH_RESULT = 19563;

		public const ushort kMSGIDX_NOTIFY_TEAM_UPDATE_CHALLENGE_TIME = 19564;

		public const ushort kMSGIDX_NOTIFY_TEAM_UPDATE_CHALLENGE_CD = 19565;

		public const ushort kMSGIDX_NOTIFY_TEAM_UPDATE_CHALLENGE_RANK = 19566;

		public const ushort kMSGIDX_NOTIFY_GOAL_INFO_LIST = 19430;

		public const ushort kMSGIDX_NOTIFY_GOAL_INFO_UPDATE = 19431;

		public const ushort kMSGIDX_NOTIFY_GUILD_WAR_BIDUP_LIST = 19475;

		public const ushort kMSGIDX_NOTIFY_GUILD_WAR_CHAR_RANK_INFO = 19476;

		public const ushort kMSGIDX_NOTIFY_GUILD_WAR_FIEF_INFO = 19477;

		public const ushort kMSGIDX_NOTIFY_GUILD_WAR_BATTLE_INFO = 19478;

		public const ushort kMSGIDX_NOTIFY_GUILD_WAR_MATCH_RESULT = 19479;

		/// <summary>
		/// Not a packet itself: it has no header and no base call. It is read inline as part of the
		/// list and add packets, so its FromBin must consume exactly its own fields and leave the
		/// buffer at the next record.
		/// </summary>
		public class NotifyOnlineCharInfo
		{
			public uint char_idx;

			public string char_name;

			public ushort char_level;

			public void FromBin(ByteArray bin)
			{
				// The three reads run in this fixed order: index, then the name read with a fixed
				// argument of 25, then the level. Changing the order or the argument shifts every
				// later field in the enclosing packet.
				bin.Get_(out char_idx);
				char_name = bin.GetStringData(25);
				bin.Get_(out char_level);
			}

			/// <summary>
			/// Two entries count as equal when their char_idx matches, even if name or level
			/// differ. The as-cast yields null for a null argument or for any other type, so both
			/// return false instead of throwing.
			/// </summary>
			public override bool Equals(object obj)
			{
				ss2c.NotifyOnlineCharInfo notifyOnlineCharInfo = obj as ss2c.NotifyOnlineCharInfo;
				if (notifyOnlineCharInfo == null)
				{
					return false;
				}
				return this.char_idx == notifyOnlineCharInfo.char_idx;
			}

			/// <summary>
			/// Hashing only char_idx keeps the hash consistent with Equals. Hashed collections
			/// therefore treat entries with the same index as one key.
			/// </summary>
			public override int GetHashCode()
			{
				return this.char_idx.GetHashCode();
			}
		}

		/// <summary>
		/// One page of online characters: the page total and current page come first, then a 16-bit
		/// count, then that many NotifyOnlineCharInfo records back to back.
		/// </summary>
		public class NotifyOnlineCharList : PackBaseSTC
		{
			public uint total_page;

			public uint cur_page;

			/// <summary>
			/// Read as a ushort, so one page carries at most 65535 entries.
			/// </summary>
			public ushort count;

			public ss2c.NotifyOnlineCharInfo[] infos;

			public NotifyOnlineCharList()
			{
				this.header = kMSGIDX_NOTIFY_ONLINE_CHAR_LIST;
			}

			public void FromBin(ByteArray bin)
			{
				base.FromBin(bin);
				bin.Get_(out this.total_page);
				bin.Get_(out this.cur_page);
				bin.Get_(out this.count);
				// When count is 0, no array is allocated. infos then keeps its previous value,
				// which is null on a freshly constructed packet.
				if (this.count > 0)
				{
					// Example: a count of 3 allocates three slots and reads three records in
					// sequence. Each record starts where the previous one's FromBin stopped.
					this.infos = new ss2c.NotifyOnlineCharInfo[(int)this.count];
					for (int i = 0; i < (int)this.count; i++)
					{
						this.infos[i] = new ss2c.NotifyOnlineCharInfo();
						this.infos[i].FromBin(bin);
					}
				}
			}
		}

		/// <summary>
		/// Carries a single online-character record in the same layout used inside the list packet.
		/// </summary>
		public class NotifyOnlineCharAdd : PackBaseSTC
		{
			public ss2c.NotifyOnlineCharInfo char_info;

			public NotifyOnlineCharAdd()
			{
				// The record object is created once here, and FromBin fills it in place. Decoding
				// again into the same instance overwrites the earlier values.
				this.char_info = new ss2c.NotifyOnlineCharInfo();
				this.header = kMSGIDX_NOTIFY_ONLINE_CHAR_ADD;
			}

			public void FromBin(ByteArray bin)
			{
				base.FromBin(bin);
				this.char_info.FromBin(bin);
			}
		}

		/// <summary>
		/// Only the index is sent, which is the same key that NotifyOnlineCharInfo uses for Equals
		/// and GetHashCode.
		/// </summary>
		public class NotifyOnlineCharDelete : PackBaseSTC
		{
			public uint char_idx;

			public NotifyOnlineCharDelete()
			{
				this.header = kMSGIDX_NOTIFY_ONLINE_CHAR_DELETE;
			}

			public void FromBin(ByteArray bin)
			{
				base.FromBin(bin);
				bin.Get_(out this.char_idx);
			}
		}

		/// <summary>
		/// Carries a unit id, a one-byte count, and up to six 32-bit values, which are stored in a
		/// fixed six-slot array.
		/// </summary>
		public class NotifyMemberBidgeChanged : PackBaseSTC
		{
			public UnitID unit_idx;

			public byte bidge_count;

			public uint[] bidge_idxs;

			public NotifyMemberBidgeChanged()
			{
				this.header = kMSGIDX_NOTIFY_MEMBER_BIDGE_CHANGED;
			}

			public void FromBin(ByteArray bin)
			{
				// The UnitID is created lazily on the first decode, because the constructor leaves
				// it null; later decodes reuse the same object.
				if (this.unit_idx == null)
				{
					this.unit_idx = new UnitID();
				}
				base.FromBin(bin);
				this.unit_idx.FromBin(bin);
				bin.Get_(out this.bidge_count);
				// A new six-slot array is allocated on every decode, so a reference kept from an
				// earlier decode is not changed by this one.
				this.bidge_idxs = new uint[6];
				// Only bidge_count values are read from the buffer, and the remaining slots are
				// set to zero. Example: a count of 2 reads two uints into slots 0 and 1, and slots
				// 2 to 5 become 0. If the count exceeds 6, the loop still stops at six reads, so
				// any extra values stay unread in the buffer.
				for (int i = 0; i < this.bidge_idxs.Length; i++)
				{
					if (i < (int)this.bidge_count)
					{
						bin.Get_(out this.bidge_idxs[i]);
					}
					else
					{
						this.bidge_idxs[i] = 0u;
					}
				}
			}
		}

		/// <summary>
		/// Pairs a unit id with a one-byte level value, read in that order after the base part.
		/// </summary>
		public class NotifyUpdateWeaponFaceLevel : PackBaseSTC
		{
			public UnitID unit_idx;

			public byte weapon_face_level;

			public NotifyUpdateWeaponFaceLevel()
			{
				this.header = kMSGIDX_NOTIFY_UPDATE_WEAPON_FACE_LEVEL;
			}

			public void FromBin(ByteArray bin)
			{
				// The same lazy creation as in NotifyMemberBidgeChanged: the object is allocated
				// on the first decode and reused afterwards.
				if (this.unit_idx == null)
				{
					this.unit_idx = new UnitID();
				}
				base.FromBin(bin);
				this.unit_idx.FromBin(bin);
				bin.Get_(out this.weapon_face_level);
			}
		}

		/// <summary>
		/// Has no body of its own: decoding reads only what base.FromBin reads, so the header alone
		/// identifies this message.
		/// </summary>
		public class RepPingTime : PackBaseSTC
		{
			public RepPingTime()
			{
				this.header = kMSGIDX_REP_PING_TIME;
			}

			public void FromBin(ByteArray bin)
			{
				base.FromBin(bin);
			}
		}

		/// <summary>
		/// Reports a new 32-bit ping value for one unit. The UnitID is created in the constructor,
		/// so FromBin can fill it without a null check.
		/// </summary>
		public class RepPingTimeChangeNotify : PackBaseSTC
		{
			public UnitID unit_idx;

			public uint ping_val;

			public RepPingTimeChangeNotify()
			{
				this.unit_idx = new UnitID();
				this.header = kMSGIDX_REP_PING_TIME_CHANGE_NOTIFY;
			}

			public void FromBin(ByteArray bin)
			{
				base.FromBin(bin);
				this.unit_idx.FromBin(bin);
				bin.Get_(out this.ping_val);
			}
		}

		/// <summary>
		/// Unlike most packets here, the constructor does not assign header, so the packet keeps
		/// whatever header value the base class sets.
		/// </summary>
		public class EnterScene : PackBaseSTC
		{
			public Location location;

			public byte instance_rule_type;

			public EnterScene()
			{
				this.location = new Location();
			}

			public void FromBin(ByteArray bin)
			{
				base.FromBin(bin);
				this.location.FromBin(bin);
				bin.Get_(out this.instance_rule_type);
			}

			/// <summary>
			/// Writes fields in the same order that FromBin reads them: base part, location, then
			/// the one-byte rule type. A packet encoded here therefore decodes back with FromBin.
			/// Because it is declared with new rather than override, a call through a PackBaseSTC
			/// reference runs the base ToBin, not this one.
			/// </summary>
			public new byte[] ToBin()
			{
				ByteArray bin = new ByteArray();
				bin.Put(base.ToBin());
				bin.Put(this.location.ToBin());
				bin.Put(this.instance_rule_type);
				return bin.GetData();
			}
		}

		/// <summary>
		/// The constructor does not assign header. The body is a unit id, a signed 16-bit speed,
		/// then source and destination positions.
		/// </summary>
		public class RepMove : PackBaseSTC
		{
			public UnitID uid;

			/// <summary>
			/// Signed 16-bit, so the value range is -32768 to 32767.
			/// </summary>
			public short speed;

			public Position src_pos;

			public Position dst_pos;

			public RepMove()
			{
				// All three nested objects are created up front, because FromBin decodes into them
				// in place.
				this.uid = new UnitID();
				this.src_pos = new Position();
				this.dst_pos = new Position();
			}

			public void FromBin(ByteArray bin)
			{
				base.FromBin(bin);
				this.uid.FromBin(bin);
				bin.Get_(out this.speed);
				this.src_pos.FromBin(bin);
				this.dst_pos.FromBin(bin);
			}
		}

		/// <summary>
		/// The constructor does not assign header. The read order is: unit id, one-byte type,
		/// 32-bit start time, source position, direction, signed speed, unsigned up_speed.
		/// </summary>
		public class RepWalk : PackBaseSTC
		{
			public UnitID uid;

			public byte type;

			public uint start_time;

			public Position src_pos;

			public Direction dir;

			public short speed;

			/// <summary>
			/// Unsigned 16-bit, unlike speed, which is signed; the two are read as different widths
			/// of sign.
			/// </summary>
			public ushort up_speed;

			public RepWalk()
			{
				// uid, src_pos and dir are allocated here because FromBin fills existing objects.
				// The plain numeric fields are assigned directly by Get_.
				this.uid = new UnitID();
				this.src_pos = new Position();
				this.dir = new Direction();
			}

			public void FromBin(ByteArray bin)
			{
				base.FromBin(bin);
				this.uid.FromBin(bin);
				bin.Get_(out this.type);
				bin.Get_(out this.start_time);
				this.src_pos.FromBin(bin);
				this.dir.FromBin(bin);
				bin.Get_(out this.speed);
				bin.Get_(out this.up_speed);
			}
		}

		/// <summary>
		/// The constructor does not assign header. The body is the unit id, the stop position and
		/// the direction, read in that order.
		/// </summary>
		public class RepWalkStop : PackBaseSTC
		{
			public UnitID uid;

			public Position stop_pos;

			public Direction dir;

			public RepWalkStop()
			{
				this.uid = new UnitID();
				this.stop_pos = new Position();
				this.dir = new Direction();
			}

			public void FromBin(ByteArray bin)
			{
				base.FromBin(bin);
				this.uid.FromBin(bin);
				this.stop_pos.FromBin(bin);
				this.dir.FromBin(bin);
			}
		}

		public partial class UnitEnterAOI : PackBaseSTC
		{
			/// <summary>
			/// This class is partial, and no FromBin appears among its members here, so the read
			/// order of these fields is not defined in this part of the class.
			/// </summary>
			public UnitID unit_idx;

			public Position pos;

			/// <summary>
			/// A signed byte, not the Direction object that the walk packets use.
			/// </summary>
			public sbyte dir;

			/// <summary>
			/// Both a player part and a monster part are held on every instance. The constructor
			/// creates both regardless of which kind of unit the message describes.
			/// </summary>
			public ss2c.UnitEnterAOI._Player player;

			public ss2c.UnitEnterAOI._Monster monster;

			public byte is_moving;

			public uint startTime;

			public Position dst_pos;

			/// <summary>
			/// Every reference field is allocated here, so any decoding that fills these objects in
			/// place can run without null checks.
			/// </summary>
			public UnitEnterAOI()
			{
				this.unit_idx = new UnitID();
				this.dst_pos = new Position();
				this.pos = new Position();
				this.player = new ss2c.UnitEnterAOI._Player();
				this.monster = new ss2c.UnitEnterAOI._Monster();
			}
		}
	}
}
