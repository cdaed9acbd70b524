namespace zenvodor.protocol
{
    /// <summary>
    /// The ids that Game.HandleServerData and Game.OnDataReply switch on. Most are the ids of the
    /// messages they decode; the front-end (6000..) and login ids are this client's own, shared with
    /// the server stand-in.
    /// </summary>
    public static class ReplyTypeDefine
    {
        // header, a uint, then the 32-byte key of the connection's Encrypt (Game reads it at offset 6).
        public const ushort MSG_SC_CONNECTED = 6001;
        // fep2c.ReqSpeedHackCheck, answered with c2fep.RepSpeedHackCheck.
        public const ushort REP_SPEED_HACK_CHECK = fep2c.ReqSpeedHackCheck.ID;
        // header, then the int errno of c2fep.ReqLogin (ELoginResult; 11 asks for the password).
        public const ushort MSG_LSC_LOGIN = 15000;
        public const ushort MSG_LS_REPCHARACTERLIST = ls2c.kMSGIDX_REP_CHARACTER_LIST;
        public const ushort ENTER_GAME = ws2c.kMSGIDX_REP_ENTERGAME;
        public const ushort MSG_CLIENTDB_HOTUPDATE = ws2c.kMSGIDX_REP_CLIENT_HOT_UPDATE;
        public const ushort MSG_NOTIFY_ENCRYPTION_INFO = ws2c.kMSGIDX_NOTIFY_CROSS_SERVER;
        // ss2c.EnterScene.
        public const ushort CREATE_OR_RECONNECT = ss2c.kMSGIDX_ENTER_SCENE;
        public const ushort ENTER_SCNE = c2ws.kMSGIDX_ENTER_SCENE;
        public const ushort UNIT_ENTER_AOI = ss2c.kMSGIDX_UNIT_ENTERAOI;
        public const ushort UNIT_LEAVE_AOI = ss2c.kMSGIDX_UNIT_LEAVEAOI;
        public const ushort REP_MONSTER_BIRTH_DATA = ss2c.kMSGIDX_REP_PVE_ADD_MONSTER;
        public const ushort AVATAR_EQUIP_MODEL = ss2c.kMSGIDX_NOTIFY_AVATAR_EQUIP_CHANGED;
        public const ushort REP_START_INSTANCE_HOOK = ss2c.kMSGIDX_REP_START_INSTANCE_HOOK;
    }

    // MSG_LSC_LOGIN's errno: 1 is success and 11 asks for the password (Game).
    public enum ELoginResult
    {
        E_FAILED_ALREADYLOGIN = 2,
        E_FAILED_INVALIDVERSION = 3,
    }

    public class ProtocolID
    {
        public enum PID : ushort
        {
            kMSGIDX_REP_NOTIFY_POLIS_INFO = ss2c.kMSGIDX_NOTIFY_POLIS_INFO,
            kMSGIDX_REP_DRAW_POLIS_INCOME = ss2c.kMSGIDX_REP_DRAW_POLIS_INCOME,
            kMSGIDX_REP_BUILDING_LEVELUP = ss2c.kMSGIDX_REP_BUILDING_LEVELUP,
            kMSGIDX_REP_GAME_END = ss2c.kMSGIDX_REP_GAME_END,
            kMSGIDX_REP_PVD_GAME_START = ss2c.kMSGIDX_REP_PVD_GAME_START,
            kMSGIDX_REP_PVD_GAME_SCENE_LOADED = ss2c.kMSGIDX_REP_PVD_GAME_SCENE_LOADED,
        }
    }

    public enum GameServerRecvMsg : ushort
    {
        RepPVEAddMonster = ss2c.kMSGIDX_REP_PVE_ADD_MONSTER,
    }

    public enum KMessage : ushort
    {
        KMSGIDX_NOTIFY_HALL_TIME = ss2c.KMSGIDX_NOTIFY_HALL_TIME,
        KMSGIDX_REP_CROSS_WAR_PLAYER_DETAIL_INFO = ss2c.KMSGIDX_REP_CROSS_WAR_PLAYER_DETAIL_INFO,
        KMSGIDX_NOTIFY_AUTO_JOIN_ROOM = ss2c.KMSGIDX_NOTIFY_AUTO_JOIN_ROOM,
    }

    public enum CampType
    {
        CAMP_TYPE_ATTACKER = 1,
        CAMP_TYPE_DEFENSER = 2,
    }

    public class STCDefinition
    {
        // An instance's sub type (DBInstance mType).
        public enum InstSubType
        {
            ST_PVE = 1,
            ST_TOWER = 2,
            ST_DRAINAGE = 3,
            ST_PREY = 4,
        }

        // The first PVE instances, which show the combo guides (instance ids follow the map ids, up to 10000).
        public enum PVEInstanceEnum
        {
            PVEI_BASE = 10001,
            Normal2 = 10002,
            Normal3 = 10003,
        }
    }
}
