namespace ly.ui
{
    /// <summary>
    /// UIPropPopUpDlg's Param.group for a preview of an item type that is in no bag slot (index
    /// 0xffff), as UIInstDescWindow uses it.
    /// </summary>
    public enum ePopupType
    {
        POPUP_TYPE_ITEM = 3,
    }

    /// <summary>
    /// The fight buttons, numbered as RockButton.RockIdx sends them with
    /// CE_TRIGGER_SKILL_PRESS_BUTTON and RockCommandSystem passes them on with
    /// CE_TRIGGER_SKILL_TRAIL.
    /// </summary>
    public enum CommandType
    {
        CT_ATTACK = 0,
        CT_JMP = 1,
        CT_ROCK = 2,
        CT_ROCK2 = 3,
    }

    /// <summary>
    /// Ids of texts in the notify-message table (DBNotifyMessages) shown through
    /// UINotifyMessageManager.ShowMessage(uint). 2 is the "not enough bound gold or gold" text
    /// that UITarotWindow also shows.
    /// </summary>
    public enum TipType
    {
        TT_BINDING_AND_GOLD_NOT_ENOUGH = 2,
        TT_FEED_INTERVAL_TOO_CLOSE = 120,
    }

    /// <summary>
    /// Language resources: LangType holds ids of texts in the notify-message table.
    /// </summary>
    public class TwGetLangRes
    {
        public enum LangType
        {
            LANG_NOT_ENOUGH_GOLD = 2,
            LANG_NOT_ENOUGH_SILVER = 121,
            LANG_NEED_GOLD_BUY_SILVER = 122,
            LANG_NAME_REQ = 123,
            LANG_GUILD_INPUT_TIME = 124,
            LANG_ACTIVITY_GUILD_CREATE_LEVEL_ERROR = 125,
        }
    }

    /// <summary>
    /// Notify-message ids (see TipType) for the building windows.
    /// </summary>
    public class Constant
    {
        public enum eNotifyID : uint
        {
            N_SILVER_NOT_ENOUGH = 121,
            N_LEVEL_NOT_ENOUGH = 127,
            N_POLIS_LEVEL_NOT_ENOUGH = 128,
            N_STUFF_NOT_ENOUGH = 8,
        }
    }

    /// <summary>
    /// Bits of DBActor.LocalActorInfo.account_charge_flag.
    /// </summary>
    public enum ActivityFlag : uint
    {
        FIRST_RMB_CHARGE = 1,
    }

    /// <summary>
    /// Ids of rows in the activity table (ActivityManager.GetActivityInfo / GetActivityInfoByID).
    /// </summary>
    public enum ActivityID
    {
        EXP = 1,
        GOLD = 2,
        POWER = 3,
        TAROT = 1004,
    }

    /// <summary>
    /// UIShopWindow.SetParam's page (the shop kind) and title (the tab to open) values.
    /// </summary>
    public enum EShopType
    {
        EST_General = 0,
    }

    public enum EShopOpenType
    {
        ESTOT_Default = 0,
        ESTOT_Jump = 1,
    }

    /// <summary>
    /// Bits of DBActor.LocalActorInfo.flags.
    /// </summary>
    public enum PlayerFlags : uint
    {
        PLAYER_FLAG_LOCKED_TEMP_BAG = 1,
    }
}
