/*
 * Integer codes for the arena: the PK flag, entry status, challenge and loot count limits,
 * exchange kinds and modes, a raffle medal count and system kinds.
 */
namespace zenvodor.app.arena
{
  public enum ArenaFlag
  {
    ARENA_FLAG_NULL = 0,
    ARENA_FLAG_PK = 1,
  }

  public enum ArenaStatus
  {
    INVALID_STATUS = 0,
    ARENASTATUS_ENTERED = 1,
    ARENASTATUS_INSTANCE_BOUND = 2,
  }

  public enum CountConst
  {
    ARENA_CHALLENGE_TIME_COUNT = 20,
    MAX_ARENA_LOOT_PLAYER_COUNTS = 100,
  }

  public enum Exchange
  {
    EXCHANGE_TYPE_ITEM = 0,
    EXCHANGE_TYPE_EXP = 1,
  }

  public enum ExchangeMode
  {
    EXCHANGE_MODE_FIRST = 0,
    EXCHANGE_MODE_SECOND = 1,
    EXCHANGE_MODE_THIRD = 2,
    /// <summary>
    /// MAX_EXCHANGE_MODE is the count of the three modes 0 to 2.
    /// </summary>
    MAX_EXCHANGE_MODE = 3,
  }

  public enum Raffle
  {
    RAFFLE_MEDAL_COUNT = 300,
  }

  public enum SystemType
  {
    SYSTEM_TYPE_CHAR = 0,
    SYSTEM_TYPE_TRAIN = 1,
  }
}
