namespace zenvodor.app.unit
{
    /// <summary>
    /// The currency a shop ware is paid in (the shop table's pay_type column). The values index
    /// ItemManager.mPayTypeNames and mPayTypeSpriteName: gold, bound gold, silver, honour,
    /// fragments, team honour points.
    /// </summary>
    public enum PayType
    {
        PAY_TYPE_INVALID = 0,
        PAY_TYPE_GOLD = 1,
        PAY_TYPE_BIND_GOLD = 2,
        PAY_TYPE_SILVER = 3,
        PAY_TYPE_HONOR = 4,
        PAY_TYPE_FRAGMENT = 5,
        PAY_TYPE_TEAM_HONOR = 6,
    }
}
