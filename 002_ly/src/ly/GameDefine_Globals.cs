namespace ly
{
    /// <summary>Message IDs that the world server (ws2c) and the scene server (ss2c) share a meaning for.</summary>
    public static class GameDefine_Globals
    {
        public const ushort WS2C_NOTIFY_ACTIVITY_STAT = zenvodor.protocol.ws2c.kMSGIDX_NOTIFY_ACTIVITY_STAT;
        public const ushort WSS2C_NOTIFY_ACTIVITY_STAT = zenvodor.protocol.ss2c.kMSGIDX_NOTIFY_ACTIVITY_STAT;
    }
}
