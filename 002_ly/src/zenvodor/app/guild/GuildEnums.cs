// Enums of this data model, with the members that the callers name.
namespace zenvodor.app.guild
{
    // A member's rank_idx, highest first (GuildDef.GetGuildMemberRights: ranks 1..5).
    public enum GuildMemberPos
    {
        GP_LEADER = 1,
        GP_VICE_LEADER = 2,
        GP_THEHEAD_GUARD = 3,
        GP_MEMBER = 4,
        GP_NEW = 5,
    }

    // Right bits of a rank.
    [System.Flags]
    public enum GuildMemberRights
    {
        GMR_APPOINT = 4,
    }

    // Kinds of entries in the guild event log, from 1 (GuildManager.mMessageID leaves slot 0 unused).
    public enum GUILD_GAME_EVENT_TYPE
    {
        GUILD_GAME_EVENT_TYPE_JOIN = 1,
        GUILD_GAME_EVENT_TYPE_LEAVE = 2,
        GUILD_GAME_EVENT_TYPE_CONTRIBUTE_FUND = 3,
        GUILD_GAME_EVENT_TYPE_CONTRIBUTE_MATERIAL = 4,
        GUILD_GAME_EVENT_TYPE_CONTRIBUTE_IDENTITY = 5,
        GUILD_GAME_EVENT_TYPE_IDENTITY = 6,
        GUILD_GAME_EVENT_TYPE_UP_IDENTITY = 7,
        GUILD_GAME_EVENT_TYPE_LOSS_IDENTITY = 8,
        GUILD_GAME_EVENT_TYPE_SKILL_RESEARCH = 9,
        GUILD_GAME_EVENT_TYPE_LEVELUP = 10,
    }
}
