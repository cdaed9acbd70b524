/*
 * Codes for groups and rooms: invalid-id sentinels and size limits, scene type ids, group event
 * codes, join kinds, PVP kinds, seat states and room types.
 */
namespace zenvodor.app.groupdef
{
  /// <summary>
  /// Sentinels: -1 for a group id, 255 for slot and room ids (the largest byte value), and 65535
  /// for a table number (the largest unsigned 16-bit value).
  /// </summary>
  public enum GroupConst
  {
    INVALID_GROUP_ID = -1,
    INVALID_MEMBER_SLOT_ID = 255,
    MAX_GROUP_SIZE_RAID = 4,
    ACTIVITY_GROUP_ROOM_ID = 6,
    MAX_PER_ROOM_GROUP_COUNT = 100,
    INVALID_GROUP_ROOM_ID = 255,
    INVALID_GROUP_ROOM_TABLE_NUMBER = 65535,
    GROUP_TYPE_PVE_SCENE_TYPE_IDX = 1100,
    GROUP_TYPE_PVP_SCENE_TYPE_IDX = 1101,
    PVP_ONE_INSTANCE_SCENE_TYPE_IDX = 1000001,
    PVP_TWO_INSTANCE_SCENE_TYPE_IDX = 1000002,
  }

  public enum GroupEvent
  {
    GROUP_EVENT_LEADER_CHANGED = 1,
    GROUP_EVENT_DISBAND = 2,
    GROUP_EVENT_INTO_COMBAT = 3,
    GROUP_EVENT_MEMBER_LEFTED = 4,
    GROUP_EVENT_MEMBER_ONLINE = 5,
    GROUP_EVENT_MEMBER_OFFLINE = 6,
    GROUP_EVENT_MEMBER_INNERMOVED = 7,
    GROUP_EVENT_MEMBER_ADDED = 8,
    GROUP_EVENT_BOUND_INSTANCE_SCENE = 9,
    GROUP_EVENT_MEMBER_CHARACTER_INFO_CHANGED = 10,
    GROUP_EVENT_UNBOUND_INSTANCE_SCENE = 11,
    GROUP_EVENT_RESET_INSTANCES = 12,
    GROUP_EVENT_ROOM_TABLE_SETTING_UPDATED = 13,
    GROUP_EVENT_MEMBER_SCENE_CHAGNED = 14,
    GROUP_EVENT_INSTANCE_COMBAT_STATUS_UPDATED = 15,
    GROUP_EVENT_MEMBER_SLOT_STATUS_UPDATED = 16,
  }

  public enum JoinType
  {
    JOIN_TYPE_CUSTOM = 0,
    JOIN_TYPE_QUICK = 1,
  }

  public enum PVPType
  {
    PVP_TYPE_ONE = 0,
    PVP_TYPE_TWO = 1,
    PVP_TYPE_THREE = 2,
  }

  public enum SiteType
  {
    SLOT_STATUS_EMPTY_SEAT = 0,
    SLOT_STATUS_SEATED_UNREADY = 1,
    SLOT_STATUS_SEATED_READY = 2,
    SLOT_STATUS_NOALLOW_SIT = 3,
  }

  public enum TeamType
  {
    ROOM_TYPE_PVE = 0,
    ROOM_TYPE_PVP = 1,
    /// <summary>
    /// MAX_GROUP_ROOM_COUNT is 2, the count of the PVE and PVP room types above it.
    /// </summary>
    MAX_GROUP_ROOM_COUNT = 2,
  }
}
