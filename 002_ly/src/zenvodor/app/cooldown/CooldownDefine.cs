/*
 * Cooldown codes: flag values, sort ids grouped by hundreds and thousands, and cooldown types.
 */
namespace zenvodor.app.cooldown
{
  public enum CooldownFlags
  {
    CDF_NONE = 0,
    /// <summary>
    /// The value 8 is a single bit, so it can be tested with a bitwise and.
    /// </summary>
    CDF_DAILY_RET = 8,
  }

  public enum CooldownSort
  {
    CDS_ARENA = 102,
    CDS_TACH_QUEST = 103,
    CDS_RE_JOIN_TEAM = 104,
    CDS_REAPPLY_JOIN_GUILD = 201,
    CDS_REQ_CHAT_WORLD = 1001,
    CDS_REQ_CHAT_PRIVATE = 1002,
    CDS_REQ_CHAT_GUILD = 1003,
    CDS_MONSTER_FIGHT = 2000,
  }

  public enum CooldownType
  {
    CDT_COUNTDOWN = 0,
    CDT_REMAIN = 1,
    CDT_MAX_LIMIT = 2,
  }
}
