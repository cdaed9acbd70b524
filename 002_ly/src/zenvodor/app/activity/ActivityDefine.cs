/*
 * Integer code sets for activities: event codes, object and activity types, start and stop states,
 * camp war phases, timings and sides, guild fief states, recurrence kinds and weekdays, all as
 * plain enums with no behaviour.
 */
namespace zenvodor.app.activity
{
  public enum ActivityEvent
  {
    ACTIVITY_EVENT_INVALID = 0,
    ACTIVITY_EVENT_START = 1,
    ACTIVITY_EVENT_STOP = 2,
    ACTIVITY_EVENT_NOTIFY_MESSAGE_WITHOUT_BROADCAST = 3,
    ACTIVITY_EVENT_NOTIFY_MESSAGE = 4,
  }

  public enum ActivityObjType
  {
    ACTIVITY_OBJ_TYPE_INVALID = 0,
    ACTIVITY_OBJ_TYPE_MONSTER_INVASION = 1,
    ACTIVITY_OBJ_TYPE_TIME_LIMIT = 2,
  }

  public enum ActivityStat
  {
    ACTIVITY_STAT_START = 1,
    ACTIVITY_STAT_STOP = 2,
  }

  public enum ActivityStopType
  {
    ACTIVITY_STOP_TYPE_HAVE_NOT_BEGIN = 1,
    ACTIVITY_STOP_TYPE_HAVE_END = 2,
  }

  /// <summary>
  /// Values 8 and 9 are unused, and MAX_ACTIVITY_TYPE_COUNT is 12, one past the highest real type
  /// 11, so an array of that size can be indexed by every type.
  /// </summary>
  public enum ActivityType
  {
    ACTIVITY_TYPE_INVALID = 0,
    ACTIVITY_TYPE_MONSTER_INVASION = 1,
    ACTIVITY_TYPE_CAMP_WAR = 2,
    ACTIVITY_TYPE_GUILD_WAR = 3,
    ACTIVITY_TYPE_CROSS_SCORE_WAR = 4,
    ACTIVITY_TYPE_CROSS_4_RANK_WAR = 5,
    ACTIVITY_TYPE_CROSS_1_RANK_WAR = 6,
    ACTIVITY_TYPE_PUSH_MSG = 7,
    ACTIVITY_TYPE_DRINK_VP_FIRST = 10,
    ACTIVITY_TYPE_DRINK_VP_SECOND = 11,
    MAX_ACTIVITY_TYPE_COUNT = 12,
    /// <summary>
    /// An alias with the same value 3 as ACTIVITY_TYPE_GUILD_WAR, so a switch cannot list both as
    /// separate cases.
    /// </summary>
    GUILD_WAR_ACTIVITY = ACTIVITY_TYPE_GUILD_WAR,
  }

  internal enum CampWarInterval
  {
    CAMP_WAR_INTERVAL_MAX = 3,
    CAMP_WAR_INTERVAL_COUNT = 20,
  }

  internal enum CampWarState
  {
    CAMP_WAR_STATE_PRE_BATTLE = 0,
    CAMP_WAR_STATE_BATTLE = 1,
    CAMP_WAR_STATE_STOP = 2,
  }

  internal enum CampWarStateTime
  {
    CAMP_WAR_STATE_TIME_PRE_BATTLE = 300,
    CAMP_WAR_STATE_TIME_BATTLE = 1800,
  }

  internal enum CampWarTpye
  {
    CAMP_WAR_ANGEL_TYPE = 0,
    CAMP_WAR_DEVIL_TYPE = 1,
    CAMP_WAR_MAX_TYPE = 2,
    /// <summary>
    /// CAMP_WAR_MAX_TYPE counts the two sides 0 and 1, and the invalid marker sits after it at 3.
    /// </summary>
    CAMP_WAR_INVALID_TYPE = 3,
  }

  public enum GuildWarFiefStat
  {
    GUILD_FIEF_STAT_NONE = 0,
    GUILD_FIEF_STAT_PROTECT = 1,
    GUILD_FIEF_STAT_INVASION = 2,
  }

  internal enum HappenType
  {
    HAPPEN_TYPE_INVALID = 0,
    HAPPEN_TYPE_DAILY_LOOP = 1,
    HAPPEN_TYPE_WEEKLY_LOOP = 2,
    HAPPEN_TYPE_MONTHLY_LOOP = 3,
    HAPPEN_TYPE_ONCE = 4,
  }

  /// <summary>
  /// Monday is 1 and Sunday is 7, unlike System.DayOfWeek where Sunday is 0, so a value from
  /// DateTime needs mapping before it is compared.
  /// </summary>
  public enum WeekDayDef
  {
    WEEK_TYPE_MONDAY = 1,
    WEEK_TYPE_TUESDAY = 2,
    WEEK_TYPE_WEDNESDAY = 3,
    WEEK_TYPE_THURSDAY = 4,
    WEEK_TYPE_FRIDAY = 5,
    WEEK_TYPE_SATURDAY = 6,
    WEEK_TYPE_SUNDAY = 7,
  }
}
