/*
 * Codes for the cross war activity: the status of one battle room, the periods of the war from the
 * bidding stage through the knockout rounds, and fixed counts.
 */
namespace zenvodor.app.cross_war
{
  public enum CrossWarRoomStatus
  {
    CROSS_WAR_RANK_ROOM_STAT_NOT_BEGIN = 0,   // 对战未开始
    CROSS_WAR_RANK_ROOM_STAT_WAIT_BATTLE = 1, // 战斗准备中
    CROSS_WAR_RANK_ROOM_STAT_IN_BATTLE = 2,   // 对战中
    CROSS_WAR_RANK_ROOM_STAT_FINISH = 3,      // 对战结束
  }

  /// <summary>
  /// Values rise in the order the comments describe, with a START and an END value for each
  /// knockout round from 32-16 down to 2-1, and a separate ready period before the 32-4 rounds and
  /// before the final four.
  /// </summary>
  public enum CrossWarStatus
  {
    CROSS_WAR_PERIOD_INVALID = 0,                 // 活动未开启
    CROSS_SCORE_WAR_PERIOD_READY = 1,             // 竞价赛报名期
    CROSS_SCORE_WAR_PERIOD_BATTLE = 2,            // 竞价赛战斗期
    CROSS_RANK_WAR_PERIOD_4_STRONG_READY = 3,     // 32～4强报名期
    CROSS_RANK_WAR_PERIOD_32_16_START = 4,        // 32-16强争霸开始
    CROSS_RANK_WAR_PERIOD_32_16_END = 5,          // 32-16强争霸结束
    CROSS_RANK_WAR_PERIOD_16_8_START = 6,         // 16-8强争霸开始
    CROSS_RANK_WAR_PERIOD_16_8_END = 7,           // 16-8强争霸结束
    CROSS_RANK_WAR_PERIOD_8_4_START = 8,          // 8-4强争霸开始
    CROSS_RANK_WAR_PERIOD_8_4_END = 9,            // 8-4强争霸结束
    CROSS_RANK_WAR_PERIOD_1_STRONG_READY = 10,    // 4强进入1强准备
    CROSS_RANK_WAR_PERIOD_4_2_START = 11,         // 4-2强争霸开始
    CROSS_RANK_WAR_PERIOD_4_2_END = 12,           // 4-2强争霸结束
    CROSS_RANK_WAR_PERIOD_2_1_START = 13,         // 2-1强争霸开始
    CROSS_RANK_WAR_PERIOD_2_1_END = 14,           // 2-1强争霸结束
  }

  public enum ECount
  {
    MAX_GAMBLE_COUNT = 4, // 竞拍对手数量
    MAX_WINNER_COUNT = 3,
    MAX_MATCH_COUNT = 16,
  }
}
