namespace zenvodor.protocol.net
{
    // The ids that the free-war state names under zenvodor.protocol.net: those of the ss2c messages.
    public enum MessageID : ushort
    {
        S2C_NOTIFY_PVP_GROUP_MEMBER_COUNT = ss2c.kMSGIDX_NOTIFY_PVP_GROUP_MEMBER_COUNT,
    }
}
