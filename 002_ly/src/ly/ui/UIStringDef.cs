/*
 * Holds fixed notify-message ids and the display texts of the guild-war panels; several texts
 * carry NGUI colour tags and string.Format placeholders.
 */
namespace ly.ui
{
    /// <summary>
    /// Contains only constants and a nested class, all read directly; for example,
    /// UIGuildWarInvasionPanel takes its state texts and TopInvasionGuildInfo from here.
    /// </summary>
    public class UIStringDef
    {
        /// <summary>
        /// Ids of texts in the notify-message table, for UINotifyMessageManager.ShowMessage(uint).
        /// </summary>
        public const uint EUS_MONEY_NOT_ENOUGH = 2;
        public const uint EUS_CAMP_WAR_COMBAT_WHOLE = 126;

        /// <summary>
        /// 领地战协议相关.
        /// </summary>
        public class GuildWar
        {
            public const string RequestDataFromServer = "...正在获取数据";
            /// <summary>
            /// The bidup panel writes this text, the two input titles and MyGuildBidupValue as
            /// literals, so editing these constants does not change what that panel shows.
            /// </summary>
            public const string InputValueMustLargeThan0 = "请输入大于0的数";
            public const string InputTitle_Gold = "请输入竞价金币";
            public const string InputTitle_GuildGold = "请输入竞价军团资金";
            public const string TitleStringFormat = "{0}{1}的军团领地";
            public const string HasBroken = "(已经解散)";
            public const string MyGuildBidupValue = "我的军团已出价：[ffff00]{0}[-]";
            public const string IsInDefance = "[ffff00]防御中[-]";
            public const string IsCanInvasion = "[00EE01]可抢夺[-]";
            public const string IsInProtect = "[ffff00]保护中[-]";
            public const string MyGuildInvasionProgress = "我的军团[00EE01]抢夺进度[-]";
            public const string MyGuildInvasioned = "领地被抢夺";
            public const string CanGetReward = "可获得奖励";
            public const string RewardRemain = "收益剩余";
            public const string TopInvasionGuildInfo = "目前最高抢夺进度:[00EE01]{0:f0}%[-]({1})";
            public const string BattleInfo = "{0}胜{1}负";
            public const string LifeRecoverBtn_FillHP = "满血";
            public const string LifeRecoverBtn_AddLife = "复活";
            public const string AddLifeNotices = "是否花费{0}金币复活？";
            public const string LifeRecoverNotices = "是否花费{0}金币回满血量？";
            public const string LifeNotEnghou = "生命数已耗尽，是否花费{0}金币复活？";
        }
    }
}
