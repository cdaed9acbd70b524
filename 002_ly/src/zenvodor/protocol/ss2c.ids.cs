namespace zenvodor.protocol
{
    /// <summary>
    /// The other names under which the callers know the server-to-client message ids. Each member
    /// stands for the kMSGIDX constant (or message header) of the same message; the few ids that
    /// only these tables name get values that no other message uses.
    /// </summary>
    public partial class ss2c
    {
        public const ushort NOTIFY_CROSS_WAR_STATE_CHANGE = kMSGIDX_NOTIFY_CROSS_WAR_STATE_CHANGE;
        public const ushort NOTIFY_CROSS_WAR_STRONG_PLAYER_LIST = kMSGIDX_NOTIFY_CROSS_WAR_STRONG_PLAYER_LIST;
        public const ushort NOTIFY_CROSS_WAR_MATCH_RESULT = KMSGIDX_NOTIFY_CROSS_WAR_MATCH_RESULT;
        public const ushort NOTIFY_CROSS_WAR_GUESS_INFOS = KMSGIDX_NOTIFY_CROSS_WAR_GUESS_INFOS;
        public const ushort NOTIFY_HALL_TIME = KMSGIDX_NOTIFY_HALL_TIME;
        public const ushort UPDATE_ROOM_STATUS = KMSGIDX_UPDATE_ROOM_STATUS;

        // Ids of the PVD and GVG start and loaded replies, which no constant above names.
        public const ushort kMSGIDX_REP_PVD_GAME_START = 19105;
        public const ushort kMSGIDX_REP_PVD_GAME_SCENE_LOADED = 19106;
        public const ushort kMSGIDX_REP_GVG_GAME_START = 19107;
        public const ushort kMSGIDX_REP_GVG_GAME_SCENE_LOADED = 19108;
        public const ushort kMSGIDX_CRUSADE_SCENE_MAP_INFO = 19131;
        public const ushort kMSGIDX_SN_CHARACTER_ATTR = 19005;
        public const ushort kMSGIDX_NOTIFY_BATTLE_RESULT = 19503;

        public enum MessageID : ushort
        {
            ID_ss2c_RepTeamList = kMSGIDX_REP_TEAM_LIST,
            ID_ss2c_RepTeamMemberList = kMSGIDX_REP_TEAM_MEMBER_LIST,
            ID_ss2c_NotifyCharTeamData = kMSGIDX_NOTIFY_CHAR_TEAM_DATA,
            ID_ss2c_NotifyCharBadgeInfo = kMSGIDX_NOTIFY_CHAR_BADGE_INFO,
            ID_ss2c_RepTeamApplyMemberList = kMSGIDX_REP_TEAM_APPLY_MEMBER_LIST,
            ID_ss2c_NotifyTeamUpdateMemberInfo = kMSGIDX_NOTIFY_TEAM_UPDATE_MEMBER_INFO,
            ID_ss2c_NotifyTeamBattleMemberList = kMSGIDX_NOTIFY_TEAM_BATTLE_MEMBER_LIST,
            ID_ss2c_NotifyTeamUpdateBattleMember = kMSGIDX_NOTIFY_TEAM_UPDATE_BATTLE_MEMBER,
            ID_ss2c_NotifyTeamDeleteBattleMember = kMSGIDX_NOTIFY_TEAM_DELETE_BATTLE_MEMBER,
            ID_ss2c_NotifyTeamUpdateBattleMaster = kMSGIDX_NOTIFY_TEAM_UPDATE_BATTLE_MASTER,
            ID_ss2c_NotifyTeamSequenceProcessList = kMSGIDX_NOTIFY_TEAM_SEQUENCE_PROCESS_LIST,
            ID_ss2c_NotifyTeamUpdateSequenceInfo = kMSGIDX_NOTIFY_TEAM_UPDATE_SEQUENCE_INFO,
            ID_ss2c_RepTeamChallengeMatchResult = kMSGIDX_REP_TEAM_CHALLENGE_MATCH_RESULT,
            ID_ss2c_NotifyTeamUpdateChallengeTime = kMSGIDX_NOTIFY_TEAM_UPDATE_CHALLENGE_TIME,
            ID_ss2c_NotifyTeamUpdateChallengeCd = kMSGIDX_NOTIFY_TEAM_UPDATE_CHALLENGE_CD,
            ID_ss2c_NotifyTeamUpdateChallengeRank = kMSGIDX_NOTIFY_TEAM_UPDATE_CHALLENGE_RANK,
            // The team notices that the world server sends (ws2c).
            ID_ss2c_NotifyApplyTeamResult = ws2c.kMSGIDX_NOTIFY_APPLY_TEAM_RESULT,
            ID_ss2c_NotifyTeamNoticeUpdated = ws2c.kMSGIDX_NOTIFY_TEAM_NOTICE_UPDATED,
            ID_ss2c_NotifyTeamRemoveMember = ws2c.kMSGIDX_NOTIFY_TEAM_REMOVE_MEMBER,
            ID_ss2c_NotifyTeamUpdateMember = ws2c.kMSGIDX_NOTIFY_TEAM_UPDATE_MEMBER,
            ID_ss2c_NotifyTeamDelete = ws2c.kMSGIDX_NOTIFY_TEAM_DELETE,
            ID_ss2c_NotifyCharTeamInfo = ws2c.kMSGIDX_NOTIFY_CHAR_TEAM_INFO,
            ID_ss2c_NotifyTeamRemoveApplyMember = ws2c.kMSGIDX_NOTIFY_TEAM_REMOVE_APPLY_MEMBER,
            ID_ss2c_UpdateTeamInfo = ws2c.kMSGIDX_UPDATE_TEAM_INFO,
        }

        public enum E_PROTOCOL_BASE : ushort
        {
            NotifyGoalInfoList = kMSGIDX_NOTIFY_GOAL_INFO_LIST,
            NotifyGoalInfoUpdate = kMSGIDX_NOTIFY_GOAL_INFO_UPDATE,
            NotifyTeamUpdateSequenceInfo = kMSGIDX_NOTIFY_TEAM_UPDATE_SEQUENCE_INFO,
            RepTeamChallengeMatchResult = kMSGIDX_REP_TEAM_CHALLENGE_MATCH_RESULT,
            NotifyTeamUpdateChallengeTime = kMSGIDX_NOTIFY_TEAM_UPDATE_CHALLENGE_TIME,
            NotifyTeamUpdateChallengeCd = kMSGIDX_NOTIFY_TEAM_UPDATE_CHALLENGE_CD,
            NotifyTeamUpdateChallengeRank = kMSGIDX_NOTIFY_TEAM_UPDATE_CHALLENGE_RANK,
        }

        public enum MsgIDSceneSC : ushort
        {
            kMSGIDX_RES_LOAD_FINISH = ss2c.kMSGIDX_RES_LOAD_FINISH,
            kMSGIDX_REP_PVE_GAME_START = ss2c.kMSGIDX_REP_PVE_GAME_START,
            kMSGIDX_REP_PVE_GAME_SCENE_MAIN_AI = ss2c.kMSGIDX_REP_PVE_GAME_SCENE_MAIN_AI,
            kMSGIDX_REP_PVE_GAME_SCENE_LOADED = ss2c.kMSGIDX_REP_PVE_GAME_SCENE_LOADED,
            kMSGIDX_REP_NOTIFY_SCENE_UNIT_INFO_LIST = ss2c.kMSGIDX_REP_NOTIFY_SCENE_UNIT_INFO_LIST,
            kMSGIDX_REP_PVE_GO = ss2c.kMSGIDX_REP_PVE_GO,
            kMSGIDX_REP_PVE_GAME_SCENE_ORDER = ss2c.kMSGIDX_REP_PVE_GAME_SCENE_ORDER,
            kMSGIDX_REP_PVE_TRANSFER_NEXT_LEVEL = ss2c.kMSGIDX_REP_PVE_TRANSFER_NEXT_LEVEL,
            kMSGIDX_REP_GAME_END = ss2c.kMSGIDX_REP_GAME_END,
            kMSGIDX_NOTIFY_CLEAR_CROSS = ss2c.kMSGIDX_NOTIFY_CLEAR_CROSS,
            kMSGIDX_NOTIFY_CROSS_BROKEN = ss2c.kMSGIDX_NOTIFY_CROSS_BROKEN,
            kMSGIDX_REP_PLAYER_RELIVE = ss2c.kMSGIDX_REP_PLAYER_RELIVE,
            kMSGIDX_REP_PVE_BUY_TIME = ss2c.kMSGIDX_REP_BUY_TIME,
            kMSGIDX_NOTIFY_TIME_OVER = ss2c.kMSGIDX_NOTIFY_TIME_OVER,
            kMSGIDX_NOTIFY_INST_REWARD_RESULT = ss2c.kMSGIDX_NOTIFY_INSTANCE_REWARD_RESULT,
            kMSGIDX_NOTIFY_SYSTEM_CONTROLER_CHANGE = ss2c.kMSGIDX_NOTIFY_SYSTEM_CONTROLER_CHANGE,
        }

        public enum MsgIDCenterServer2Client : ushort
        {
            kMSGIDX_REP_GVG_GAME_START = ss2c.kMSGIDX_REP_GVG_GAME_START,
            kMSGIDX_REP_GVG_GAME_SCENE_LOADED = ss2c.kMSGIDX_REP_GVG_GAME_SCENE_LOADED,
            kMSGIDX_REP_PVE_GAME_SCENE_MAIN_AI = ss2c.kMSGIDX_REP_PVE_GAME_SCENE_MAIN_AI,
            kMSGIDX_REP_NOTIFY_SCENE_UNIT_INFO_LIST = ss2c.kMSGIDX_REP_NOTIFY_SCENE_UNIT_INFO_LIST,
            kMSGIDX_REP_GAME_END = ss2c.kMSGIDX_REP_GAME_END,
            kMSGIDX_NOTIFY_SYSTEM_CONTROLER_CHANGE = ss2c.kMSGIDX_NOTIFY_SYSTEM_CONTROLER_CHANGE,
        }

        public enum OPCODE_SC : ushort
        {
            ENTER_PVD_GAME_START = ss2c.kMSGIDX_REP_PVD_GAME_START,
            ENTER_PVD_GAME_SCENE_LOADED = ss2c.kMSGIDX_REP_PVD_GAME_SCENE_LOADED,
            ENTER_GAME_END = ss2c.kMSGIDX_REP_GAME_END,
        }

        public enum SS2C_CMSGID : ushort
        {
            kMSGIDX_REP_PVD_GAME_START = ss2c.kMSGIDX_REP_PVD_GAME_START,
        }

        public enum ePacketHeader : ushort
        {
            NOTIFY_ITEM_QUERY_ITEM_INFO_BY_POS = kMSGIDX_REP_ITEM_QUERYITEMINFO_BY_POS,
            NOTIFY_BAG_UNLOCK = kMSGIDX_NOTIFY_BAG_UNLOCK,
            NOTIFY_BAG_UNLOCK_INFO = kMSGIDX_NOTIFY_BAG_UNLOCK_SLOT_INFO,
            NOTIFY_ITEM_MOVE = kMSGIDX_REP_ITEM_MOVE,
            NOTIFY_ITEM_EXCHANGE = kMSGIDX_REP_ITEM_EXCHANGE_POS,
            NOTIFY_ITEM_DELETE = kMSGIDX_REP_ITEM_DELETE,
            SNCHAR_SHOW_INFO_RESULT = ws2c.kMSGIDX_REP_OTHER_PLAYER_INFO,
            ITEM_COMPOUND_RESULT = kMSGIDX_NOTIFY_ITEM_COMPOUND_RESULT,
            REP_ITEM_STRENGTHEN_UP = kMSGIDX_NOTIFY_STRENGTHEN_RESULT,
            NOTIFY_BATTLE_RESULT = kMSGIDX_NOTIFY_BATTLE_RESULT,
        }

        public enum eGameNetwork : ushort
        {
            GS2C_CHARACTER_INFO = kMSGIDX_CHARACTER_INFO,
            GS2C_CHAR_MODIFICATION = kMSGIDX_NOTIFY_CHAR_MODIFICATION,
            GS2C_SN_CHARACTER_ATTR = kMSGIDX_SN_CHARACTER_ATTR,
        }

        public enum ss2c_opcode : ushort
        {
            Notify_AddAura = kMSGIDX_NOTIFY_ADD_AURA,
            Notify_DeleteAura = kMSGIDX_NOTIFY_DELETE_AURA,
        }

        public enum ProtoIndexNotify : ushort
        {
            REP_MOVE_NOTIFY = kMSGIDX_REP_MOVE_NOTIFY,
            REP_WALK_NOTIFY = kMSGIDX_REP_WALK_NOTIFY,
            REP_WALKSTOP_NOTIFY = kMSGIDX_REP_WALK_STOP_NOTIFY,
        }

        public enum SPItemMsgDef : ushort
        {
            kNotifyCrossWarStateChange = kMSGIDX_NOTIFY_CROSS_WAR_STATE_CHANGE,
            kNotifyCrossWarScoreInfoUpdate = KMSGIDX_NOTIFY_CROSS_WAR_SCORE_INFO_UPDATE,
            kNotifyHallTimeID = KMSGIDX_NOTIFY_HALL_TIME,
        }

        public enum KMessageID : ushort
        {
            KMSGIDX_NOTIFY_ROOM_TIME = ss2c.KMSGIDX_NOTIFY_ROOM_TIME,
        }

        public enum E2Client : ushort
        {
            MSG_NOTIFY_CAMP_WAR_INFO = kMSGIDX_NOTIFY_CAMP_WAR_INFO,
            MSG_NOTIFY_CAMP_WAR_PLAYER_JOIN_CAMP = kMSGIDX_NOTIFY_CAMP_WAR_PLAYER_JOIN_CAMP,
            MSG_NOTIFY_CAMP_WAR_PLAYER_LEAVE_CAMP = kMSGIDX_NOTIFY_CAMP_WAR_PLAYER_LEAVE_CAMP,
            MSG_NOTIFY_CAMP_WAR_CONTINUE_WIN_RANKING = kMSGIDX_NOTIFY_CAMP_WAR_CONTINUE_WIN_RANKING,
            MSG_NOTIFY_CAMP_WAR_COMBAT_STAT = kMSGIDX_NOTIFY_CAMP_WAR_COMBAT_STAT,
            MSG_NOTIFY_CAMP_WAR_REPORT = kMSGIDX_NOTIFY_CAMP_WAR_REPORT,
            MSG_NOTIFY_CAMP_WAR_CURE_BLOOD = kMSGIDX_NOTIFY_CAMP_WAR_CURE_BLOOD,
            MSG_NOTIFY_CAMP_WAR_STATE = kMSGIDX_NOTIFY_CAMP_WAR_STATE,
        }
    }
}
