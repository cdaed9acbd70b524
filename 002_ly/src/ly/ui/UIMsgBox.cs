using UnityEngine;

namespace ly.ui
{
  /// <summary>
  /// Values are implicit after the first, so each member's number is its position counted from 1;
  /// inserting or reordering a member shifts every later code and breaks matching with any peer
  /// that uses the same numbering.
  /// </summary>
  public enum ENotifyMessageID
  {
    /// <summary>
    /// Starts at 1, so 0 is never a valid notice identifier.
    /// </summary>
    EN_NOT_ENOUGH_SILVER = 1,  // 身上铜钱不足
    EN_NOT_ENOUGH_GOLD,        // 身上元宝不足
    EN_NOT_ENOUGH_BIND_GOLD,   // 身上绑定元宝不足
    EN_STRENGTHEN_NO_ITEM,   // 强化装备时,没有指定的装备
    EN_STRENGTHEN_ALL_TOP_LEVEL, // 强化装备时,所有装备已经强化到最高级
    EN_STRENGTHEN_TOP_LEVEL, //强化装备时,选中的装备已经是最高级,无法继续强化
    EN_STRENGTHEN_EXCEED_OWN_LEVEL, // 强化装备时,装备等级不能超过自身等级
    EN_COMPOUND_NOT_ENOUGH_MATERIAL, // 使用宝石打孔时，锻造原料不足

    EN_NOT_ENOUGH_STUFF,// 物品数量不足

    EN_NOT_ENOUGH_PLAYER_LEVEL,// 玩家等级不足
    EN_NOT_ENOUGH_POLIS_LEVEL, // 官衔等级不足
    EN_NOT_SKILL_SLOT,// 没空闲的卦象
    EN_NOT_SKILL_UNLOCKSLOT,// 没解锁的卦象位置
    EN_NOT_ENOUGH_HONOR, // 荣誉值不足
    EN_NOT_SKILLBOOK,  // 物品不是技能书
    EN_NOT_REQUIREVOCATION,  // 你所选择的技能书,您的性别和职业不匹配
    EN_SKILL_ACTIVE_SUCCESS,  // 激活技能成功
    EN_GODHOOD_CHIP_COUNT_ZERO, // 碎片数量不足，不能进行替代

    EN_GODHOOD_PLAYER_FULL,// 封存装备已满
    EN_GODHOOD_PET_FULL,// 你的宠物封存封存装备已满
    EN_GODHOOD_BAG_FULL,// 你的包裹已满，装备万象界封存装备需要两个空置位置。
    EN_GODHOOD_NOT_ENOUGH_CHIP,// 多次封存，碎片不足。
    EN_GODHOOD_CAN_NOT_FAST_PRAY,// 不能快速祈祷。
    EN_GODHOOD_PRAY_ZONE_FULL, //祈祷空置格子已满。

    EN_NOT_PET_CAN_NOT_PUTON, // 请选择出战宠物后进行装备
    EN_NOT_ITEM_IN_BAG, // 该物品不在该背包内

    EN_SATURATION_IS_FULL,   // 宠物饱食度已满
    EN_FOOD_STORAGE_IS_FULL,   // 宠物饱食度不足最大度，无法添加过多饱食度
    EN_NOT_PET,          // 未选中宠物
    EN_NOT_ENOUGH_PET_LEVEL,     // 宠物等级不足
    /// <summary>
    /// The trailing comment reads as a pet-equipment prompt while the name refers to guild
    /// selection; go by the name and the value when matching.
    /// </summary>
    EN_GUILD_SELECT_ONE_GUILD, // 请选择编队宠物后进行装备
    EN_GUILD_NO_RIGHT_TO_MANAGE,    // 没有修改军团设置的权限
    EN_GUILD_INVALID_NAME,    // 无效的军团名字

    EN_NOT_ENOUTH_GOLD_BINDGOLD,  // 金元宝和绑定元宝总和不足
    EN_NOT_ENOUGH_MP, //  MP值不足

    EN_INVALID_POLIS_NAME, // 输入的官衔名不合法

    EN_GUILD_MODIFY_NOTICE_SUC,   // 修改军团通知成功 
    EN_GUILD_LEADER_CANNOT_LEAVE,   // 团长不能离开军团 

    EN_GUILD_NO_RIGHT_TO_DO,     // 军团操作权限不足 

    EN_FRIEND_NOT_ONLINE, // 该好友不在线

    EN_FUNCTION_NOT_READY, //  功能未完善

    EN_BAG_IS_FULL, // 背包空间不足

    EN_GUILD_INVALID_DONATE_TIME, // 捐献次数已满

    EN_BUY_VP_NOT_ENOUGH_TIMES, //  购买体力次数不足

    EN_GODHOOD_CAN_NOT_OPEN, // 「万象界」还没解锁
    EN_GUILD_CAN_NOT_OPEN,  // 「军团」还没解锁
    EN_POLIS_CAN_NOT_OPEN,  // 「官衔」还没解锁
    EN_INVASION_CAN_NOT_OPEN,  // 「怪物来袭」还没解锁
    EN_STRENGTHEN_EXCEED_PET_LEVEL, // 强化装备时,装备等级不能超过宠物等级

    EN_SKILL_IS_ACTIVED, //  该技能已激活

    EN_NOT_ENOUGH_PLAYER_LEVEL_TO_USE, // 使用该物品的人物等级需要达到X级才可以使用

    EN_ERROR_REWARD_CODE,//兑奖码不符合规则

    EN_COMPOUND_SUCESS,//铜钱锻造成功
    EN_ACTOR_LEVEL_UP,//升级

    /// <summary>
    /// Must stay in step with the game server's numbering for this code.
    /// </summary>
    EN_ERROR_BUY_AMOUNT,//购买的数量非法,匹配GS

    EN_GVE_CAN_NOT_OPNE,//冒险之路未解锁

    EN_TAROT_CAN_NOT_OPEN, // 占星系统未开启
    EN_RAFFLE_CAN_NOT_OPEN, // 六道轮回未开启
    EN_PET_CAN_NOT_OPEN, // 宝宝系统未开启
    EN_GUILD_EVENT_JOIN,//  成功加入军团。
    EN_GUILD_EVENT_LEAVE,//  您离开了军团，感谢您的付出。
    /// <summary>
    /// The event entries carry printf-style placeholders; argument order and types must match the
    /// format text.
    /// </summary>
    EN_GUILD_EVENT_DONATE_SILVER,//  %s捐赠了%d的军团资金，帮助提升军团繁荣度。
    EN_GUILD_EVENT_DONATE_GOLD,//  %s捐赠了%d的军团资金，帮助提升军团繁荣度。
    EN_GUILD_EVENT_LEADER,//  任命%s为军团长。
    EN_GUILD_EVENT_FIRE,//  %s已被逐出军团。
    EN_GUILD_EVENT_PROMOTE,//  %s已被晋升至“%s”。
    EN_GUILD_EVENT_DEMOTION,//  %s已被降职至“%s”。
    EN_GUILD_EVENT_SKILL_UP,//	军团技能“%s”已升级至%d级
    EN_CAMP_WAR_FULL_HP,//  %s消耗%d银币恢复气血
    EN_GUILD_NO_RIGHT_TO_RESEARCH,  //  没有军团技能修改权限
    EN_GUILD_CREATE_VIP_LEVEL,  //  vip4以上才允许创建军团
    EN_SKILLCMD_LESS_THAN_2, //  军师技能不足2个
    EN_SKILLCMD_SAME_CMD, // 军师技能重复
    EN_SKILLCMD_EDIT_SUCCESS, // 应用成功
    EN_GUILDWAR_NOT_LESS_THAN_LAST,  // 不能低于上次出价
    EN_GUILDWAR_NOT_LESS_THAN_MIN,  // 不能低于最低价
    EN_GUILDWAR_NOT_LESS_THAN_MAX,  // 不能高于最高价
    EN_GET_OFF_DIAMOND,  //  卸下装备需要消耗X钻石（无免费次数）
    EN_GUILD_EVENT_GUILD_LEVEL_UP,//  恭喜军团繁荣度提升以“%s”为__|__军团得到了提升。
    EN_RAFFLE_NORMAL_NOT_ENOUGH, //  普通轮回令不足
    EN_RAFFLE_HIGH_NOT_ENOUGH, //  灵界轮回令不足
    EN_BADGE_FULL,  // 徽章背包已满
    EN_NOT_ENOUGH_STAR_STONE,  // 身上的星魂不足
    EN_TEAM_SHOP_CLOSED,  // 商店已关闭
    EN_TEAM_CREATE_SUCESS,  // 组队创建成功
    EN_TEAM_INVALID_NAME,   // 无效的队伍名字
    EN_TEAM_NO_BADGE,   // 没有装备徽章
    EN_TEAM_NO_CHALLENGE_TIME,   // 挑战次数不足
    EN_TEAM_BADGE_LEVEL_HIGH_TEAM_LEVEL,   // 镶嵌的队伍徽章等级不能超出队伍等级
    EN_PET_FEED_CD_NOT_OK,  // 吃的宝宝多坏肚子，先洗个脸，休息一下再喂食吧
    EN_NOTICE_TOO_LONG,     // 公告内容过长
    EN_TEAM_CHALLENGE_BUY_TIME_ZERO, // 购买挑战次数不能为0.
    EN_TEAM_CHALLENGE_CD,		// 挑战次数正在冷却，无法购买。

    EN_TEAM_NO_TEAM,			// 没有队伍
    EN_PLEASE_INPUT_NUMBER,   //请输入数字

    EN_PLEASE_CREATE_ACTOR,	// 注册主角，请稍候

    EN_COMPONLEVEL_NOT_ENOUGH_CHAR,     // 主角的等级不能超过当前总等级减去宝宝总等级
    EN_COMPONLEVEL_NOT_ENOUGH_PET,     // 宝宝的等级不能超过主角当前总等级减去其他宝宝总等级

    EN_INSTANCE_THIS_NO_OPEN,			// 该副本暂未开放
    EN_INSTANCE_PLEASE_PASS_LAST,		// 请先通关上一副本
    EN_ACTIVITY_IS_CLOSE,               //  该活动还没开启呢
  }
  /// <summary>
  /// Numbering differs from ChatType: here World is 1 and Guild 2, but in ChatType Private is 2 and
  /// Guild 3, so convert explicitly rather than casting.
  /// </summary>
  public enum MessageShowType
  {
      MainInterface = 0,
      World = 1,
      Guild = 2,
      Private = 3,
      System = 4,
      Team = 5,
  }
}
