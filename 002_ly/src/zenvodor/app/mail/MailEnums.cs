// Enums of this data model, with the members that the callers name.
namespace zenvodor.app.mail
{
    // Bits of a mail's flags.
    [System.Flags]
    public enum EMailFlag
    {
        EMAILFLAG_TOREAD = 1,
        EMAILFLAG_NONATTACH = 2,
    }

    public enum EMailContentType
    {
        EMAIL_CONTENT_TYPE_FRIEND = 1,
        EMAIL_CONTENT_TYPE_GUILD = 2,
        EMAIL_CONTENT_TYPE_GUILD_LIST = 3,
        EMAIL_CONTENT_TYPE_GUILD_APPLY_LIST = 4,
        EMAIL_CONTENT_TYPE_TEAM_INSTANCE_LIST = 5,
        EMAIL_CONTENT_TYPE_TEAM_INSTANCE_RESULT = 6,
        EMAIL_CONTENT_TYPE_TEAM_CHALLENGE_RESULT = 7,
    }

    // What a system mail carries: a unit attribute (UnitModType's exp, honor, gold, bind_gold, silver), with
    // the icons UIGoalWindow gives the same values.
    public enum ECHAR_MODULUS_E
    {
        eCHAR_MODULUS_ITEM_OVERLORD = 4,
        eCHAR_MODULUS_ITEM_WARRIOR = 8,
        eCHAR_MODULUS_MONEY = 9,
        eCHAR_MODULUS_BINDING_MONEY = 10,
        eCHAR_MODULUS_SYSTEM_MONEY = 11,
    }
}
