namespace zenvodor.app.title
{
    // The ids of the title and VIP notices (TitleManager): those of ss2c's NotifyAddTitle,
    // NotifyDeleteTitle and NotifyVipLevelChanged.
    public enum Protocol : ushort
    {
        NOTIFY_ADD_TITLE = zenvodor.protocol.ss2c.kMSGIDX_NOTIFY_ADD_TITLE,
        NOTIFY_DEL_TITLE = zenvodor.protocol.ss2c.kMSGIDX_NOTIFY_DELETE_TITLE,
        NTF_VIP_LEVEL_CHANGED = zenvodor.protocol.ss2c.kMSGIDX_NOTIFY_VIP_LEVEL_CHANGED,
    }
}
