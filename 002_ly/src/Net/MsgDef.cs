namespace Net
{
    // Message ids that the fake-scene state names under Net.
    public enum MsgDef : ushort
    {
        kMSGIDX_SCENE_RES_LOADED = zenvodor.protocol.c2ss.kMSGIDX_SCENE_RES_LOADED,
        kMSGIDX_CRUSADE_SCENE_MAP_INFO = zenvodor.protocol.ss2c.kMSGIDX_CRUSADE_SCENE_MAP_INFO,
    }
}
