namespace ly
{
    /// <summary>The login reply's result code (1 is success).</summary>
    public enum ELoginResult
    {
        E_SUCCESS = 1,
        E_FAILED_ALREADYLOGIN = 2,
        E_FAILED_INVALIDVERSION = 3,
    }

    /// <summary>Bits of the local actor's flags.</summary>
    public enum ActorMyFlags : uint
    {
        NEWFLAG_HAVEN_PLAYER = 1 << 0,
    }

    /// <summary>GlobalSettings.GraphicLevel: 0 is the highest quality.</summary>
    public enum EGraphicLevel
    {
        HIGH = 0,
        NORMAL = 1,
        LOW = 2,
    }

    /// <summary>Guide groups (GuideManager's process): the role-creation guide ends with group 1.</summary>
    public enum NEW_GUIDE : byte
    {
        NG_ROLE_END = 1,
    }

    /// <summary>Fixed scene IDs.</summary>
    public static class IDSeg
    {
        public const uint SceneUID_Defend = 1005;
    }

    /// <summary>Packet IDs that the map state names: the scene-loaded report and the enter-scene reply.</summary>
    public static class GFPKG
    {
        public const ushort CS_CHARACTER_LOADED = zenvodor.protocol.c2ss.kMSGIDX_SCENE_RES_LOADED;
        public const ushort SC_ENTER_BATTLE = zenvodor.protocol.ss2c.kMSGIDX_ENTER_SCENE;
    }

    /// <summary>Process-wide holder, created on first use.</summary>
    public class Global
    {
        private static Global sInstance = null;

        public static Global getInstance()
        {
            if (sInstance == null)
            {
                sInstance = new Global();
            }
            return sInstance;
        }
    }
}
