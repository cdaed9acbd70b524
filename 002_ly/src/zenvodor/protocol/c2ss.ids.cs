namespace zenvodor.protocol
{
    // Other names of client-to-server ids: each member is the kMSGIDX constant of the same message.
    public partial class c2ss
    {
        public enum OPCODE_CS : ushort
        {
            SCENE_RES_LOADED = c2ss.kMSGIDX_SCENE_RES_LOADED,
        }

        public enum MsgIDSceneCS : ushort
        {
            kMSGIDX_SCENE_RES_LOADED = c2ss.kMSGIDX_SCENE_RES_LOADED,
        }

        public enum MsgIDClient2CenterServer : ushort
        {
            kMSGIDX_SCENE_RES_LOADED = c2ss.kMSGIDX_SCENE_RES_LOADED,
        }
    }
}
