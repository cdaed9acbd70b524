/*
 * Shows a fief's guild-war state in two slider groups, one for progress and one for reward, and
 * offers claim and join buttons. Reset takes each fief-info message, keeps it in mkMsg and picks
 * one of two layouts from my_guild_fief. With 0, it shows the player's own guild's invasion
 * progress and the join panel; otherwise it shows the top invader's progress and the single reward
 * button. Progress arrives as points, where 1000 fills a slider, and reward rates come from
 * threshold tables. Progress is also pushed to the battle window while that window is open, and
 * joining opens it using the stored message.
 */
using UnityEngine;

namespace ly.ui
{
    /// <summary>
    /// 军团战抢夺面板.
    /// </summary>
    public class UIGuildWarInvasionPanel : UIGuildWarPanelBase
    {
        /// <summary>
        /// 军团战抢夺计算参数.
        /// </summary>
        private const float InvasionProgressFactor = 0.001f;

        /// <summary>
        /// 军团战抢夺奖励计算参数.
        /// </summary>
        private const float RewardFactor = 0.01f;

        /// <summary>
        /// 进度滑动条索引.
        /// </summary>
        private const int Occupy = 0;

        /// <summary>
        /// 奖励滑动条索引.
        /// </summary>
        private const int Invasion = 1;

        /// <summary>
        /// Wraps one info label, one percentage label and one slider found under a node with
        /// LabelInfo, LabelProgress and SliderRoot/Slider children. It keeps the last value given
        /// to SetProgress so the join button can reuse it.
        /// </summary>
        private class SliderGroup
        {
            /// <summary>
            /// 描述文字.
            /// </summary>
            public UILabel mkLabelInfo;

            /// <summary>
            /// 进度.
            /// </summary>
            private float mfProgress;
            /// <summary>
            /// 进度值.
            /// </summary>
            private UILabel mkLabelProgress;
            /// <summary>
            /// 滑动条.
            /// </summary>
            private UISlider mkSlider;

            /// <summary>
            /// 当前进度.
            /// </summary>
            public float Progress
            {
                get
                {
                    return mfProgress;
                }
            }
            /// <summary>
            /// 设置sliderGroup.
            /// </summary>
            /// <param name="kTrans">节点.</param>
            public void Init(Transform kTrans)
            {
                mkLabelInfo = kTrans.Find("LabelInfo").GetComponent<UILabel>();
                mkLabelProgress = kTrans.Find("LabelProgress").GetComponent<UILabel>();
                mkSlider = kTrans.Find("SliderRoot/Slider").GetComponent<UISlider>();
            }

            /// <summary>
            /// 设置描述文字.
            /// </summary>
            /// <param name="strInfo">显示内容.</param>
            public void SetInfo(string strInfo)
            {
                mkLabelInfo.text = strInfo;
            }

            /// <summary>
            /// 设置进度.
            /// </summary>
            /// <param name="fProgress">进度值.</param>
            public void SetProgress(float fProgress)
            {
                // A value of 0.654 moves the slider to 0.654 and shows '65%'. The value is stored
                // and shown as given, with no clamping.
                mfProgress = fProgress;
                mkSlider.sliderValue = fProgress;
                mkLabelProgress.text = (fProgress * 100).ToString("f0") + "%";
            }
        }

        /// <summary>
        /// Top status text: protected or attackable in the attacker layout, protected or defending
        /// in the other layout.
        /// </summary>
        private UILabel mkLabelStateInfo;
        /// <summary>
        /// Shows the top invader's progress and name; it is hidden except in the attacker layout
        /// when the top progress is nonzero.
        /// </summary>
        private UILabel mkLabelInvasionInfo;

        // 进度 = 0，奖励 = 1
        private SliderGroup[] mkAllGroup;

        /// <summary>
        /// 领取奖励按钮.
        /// </summary>
        private UIImageButton mkIBGetReward;

        /// <summary>
        /// Holds the invasion-side buttons. It is visible only in the attacker layout, where
        /// mkIBGetReward is hidden instead.
        /// </summary>
        private GameObject mkRobberPanel;
        private UIImageButton mkIBGetInvasionReward;

        private UIImageButton mkIBJoinToInvasion;

        /// <summary>
        /// The last fief message from Reset; OnIBIBJoinToInvasionClick reads owner_guild_name from
        /// it.
        /// </summary>
        private zenvodor.protocol.ss2c.NotifyGuildWarFiefInfo mkMsg;

        /// <summary>
        /// 构造函数.
        /// </summary>
        public UIGuildWarInvasionPanel()
        {
             // Two slots, addressed by Occupy (0) for the progress group and Invasion (1) for the
             // reward group.
             mkAllGroup = new SliderGroup[2];
        }

        /// <summary>
        /// 初始化接口.
        /// </summary>
        /// <param name="kTrans">面板的根节点.</param>
        /// <param name="eType">界面类型.</param>
        public override void Init(Transform kTrans, PanelType eType)
        {
            base.Init(kTrans, eType);
            if (null == kTrans)
            {
                return;
            }
            // LeftInfo holds the progress group and RightInfo the reward group.
            SliderGroup kSliderGroup = new SliderGroup();
            kSliderGroup.Init(kTrans.Find("LeftInfo"));
            mkAllGroup[Occupy] = kSliderGroup;

            kSliderGroup = new SliderGroup();
            kSliderGroup.Init(kTrans.Find("RightInfo"));
            mkAllGroup[Invasion] = kSliderGroup;

            mkLabelStateInfo = kTrans.Find("LabelStateInfo").GetComponent<UILabel>();
            mkLabelInvasionInfo = kTrans.Find("LabelInvasionInfo").GetComponent<UILabel>();

            mkIBGetReward = kTrans.Find("IBGetReward").GetComponent<UIImageButton>();

            mkRobberPanel = kTrans.Find("InvasionIBRoot").gameObject;
            mkIBGetInvasionReward = mkRobberPanel.transform.Find("IBGetInvasionReward").GetComponent<UIImageButton>();

            mkIBJoinToInvasion = mkRobberPanel.transform.Find("IBJoinToInvasion").GetComponent<UIImageButton>();
        }

        /// <summary>
        /// 更新领地战面板.
        /// </summary>
        /// <param name="kArgs">服务器分发的数据.</param>
        public override void Reset(object kArgs)
        {
            base.Reset(kArgs);

            mkMsg = kArgs as zenvodor.protocol.ss2c.NotifyGuildWarFiefInfo;
            // Only the first message sets the fief id and title; if the template row is missing,
            // the title is simply left unchanged.
            if (muiDomainID == 0)
            {
                // 只初始化一次
                muiDomainID = mkMsg.fief_idx;
                var pkDBCon = ly.DBGuildWarTemplate.GetInstance();
                var kData = pkDBCon.GetGuildWarDataByID(muiDomainID);
                if (null != kData)
                {
                    SetTitle(kData.ui_name);
                }             
            }

            // my_guild_fief 0 selects the attacker layout: the player's own progress, a reward
            // from CalcInvasionRewardRate, and the join buttons visible.
            if (0 == mkMsg.my_guild_fief)
            {
                SetStateInfo((1 == mkMsg.fief_stat) ? UIStringDef.GuildWar.IsInProtect
                    : UIStringDef.GuildWar.IsCanInvasion);
                SetMyProgressInfo(UIStringDef.GuildWar.MyGuildInvasionProgress);
                // Points become a slider fraction: 350 × 0.001 = 0.35, shown as 35%.
                SetMyProgress(mkMsg.my_guild_process * InvasionProgressFactor);
                SetRewardInfo(UIStringDef.GuildWar.CanGetReward);
                // The rate is a whole percent scaled by 0.01: 650 points gives 40, which puts the
                // reward slider at 0.4.
                SetRewardProgress(CalcInvasionRewardRate(mkMsg.my_guild_process) * RewardFactor);
                mkIBGetReward.gameObject.SetActive(false);
                mkRobberPanel.SetActive(true);
                // Joining is enabled only when the player is in a guild, the own progress is not
                // exactly 1000, and fief_stat is 2.
                EnableInvasion((null != ly.GuildManager.GetInstance().GetMyGuildInfo())
                    && 1000 != mkMsg.my_guild_process && 2 == mkMsg.fief_stat);

                // 设置最高抢夺进度
                if (0 != mkMsg.top_invasion_guild_process)
                {
                    mkLabelInvasionInfo.gameObject.SetActive(true);
                    // Top progress × 0.1 becomes a percent, and the format's {0:f0} rounds it, so
                    // 654 shows '65%'. A null guild name is shown as empty.
                    mkLabelInvasionInfo.text = string.Format(UIStringDef.GuildWar.TopInvasionGuildInfo,
                        mkMsg.top_invasion_guild_process * 0.1f,
                        null == mkMsg.top_invasion_guild_name ? string.Empty : mkMsg.top_invasion_guild_name);    
                }
                else
                {
                    mkLabelInvasionInfo.gameObject.SetActive(false);
                }
                
                // 若已经结束了抢夺，关闭战斗界面
                if ((1 == mkMsg.fief_stat || 1000 == mkMsg.my_guild_process) && UIGuildWarBattleWindow.IsWindowOpen)
                {
                    var pkBattleWindow = UIManager.GetInstance().GetWindow<UIGuildWarBattleWindow>();
                    if (null != pkBattleWindow)
                    {
                        pkBattleWindow.Close();
                    }
                    else
                    {
                        UIGuildWarBattleWindow.IsWindowOpen = false;
                    }
                }
            }
            else
            {
                // Other layout: the progress slider shows the top invader's progress, and the
                // reward slider shows what remains under CalcOccupyRewardRate. The single reward
                // button replaces the join panel.
                SetStateInfo((1 == mkMsg.fief_stat) ? UIStringDef.GuildWar.IsInProtect
                    : UIStringDef.GuildWar.IsInDefance);
                SetMyProgressInfo(UIStringDef.GuildWar.MyGuildInvasioned);
                SetMyProgress(mkMsg.top_invasion_guild_process * InvasionProgressFactor);
                SetRewardInfo(UIStringDef.GuildWar.RewardRemain);
                SetRewardProgress(CalcOccupyRewardRate(mkMsg.top_invasion_guild_process) * RewardFactor);
                mkIBGetReward.gameObject.SetActive(true);
                mkRobberPanel.SetActive(false);

                mkLabelInvasionInfo.gameObject.SetActive(false);
            }

            // This applies in both layouts; reward_flag 1 enables both claim buttons, although
            // only the visible one can be pressed.
            EnableReward(1 == mkMsg.reward_flag);
        }

        /// <summary>
        /// 初始化按钮事件.
        /// </summary>
        public override void InitEvent()
        {
            // Both claim buttons share one handler. UninitEvent removes these same three
            // delegates.
            mkIBGetReward.mOnClickBtn += OnIBGetRewardClick;
            mkIBGetInvasionReward.mOnClickBtn += OnIBGetRewardClick;
            mkIBJoinToInvasion.mOnClickBtn += OnIBIBJoinToInvasionClick;
        }

        /// <summary>
        /// 反初始化按钮事件.
        /// </summary>
        public override void UninitEvent()
        {
            mkIBGetReward.mOnClickBtn -= OnIBGetRewardClick;
            mkIBGetInvasionReward.mOnClickBtn -= OnIBGetRewardClick;
            mkIBJoinToInvasion.mOnClickBtn -= OnIBIBJoinToInvasionClick;
        }

        /// <summary>
        /// 设置状态信息.
        /// </summary>
        /// <param name="strStateInfo">状态信息.</param>
        private void SetStateInfo(string strStateInfo)
        {
            mkLabelStateInfo.text = strStateInfo;
        }

        /// <summary>
        /// 设置抢夺进度信息.
        /// </summary>
        /// <param name="strInfo">抢夺内容.</param>
        private void SetMyProgressInfo(string strInfo)
        {
            mkAllGroup[Occupy].SetInfo(strInfo);
        }

        /// <summary>
        /// 我的军团的抢夺进度.
        /// </summary>
        /// <param name="fProgress">进度值.</param>
        private void SetMyProgress(float fProgress)
        {
            // The battle window is looked up on every call, so it follows each Reset while it is
            // open.
            mkAllGroup[Occupy].SetProgress(fProgress);

            // 如果战斗界面已经打开，设置进度同步
            var pkBattleWindow = UIManager.GetInstance().GetWindow<UIGuildWarBattleWindow>();
            if (null != pkBattleWindow)
            {
                pkBattleWindow.SetProgress(fProgress);
            }
        }

        /// <summary>
        /// 领地收益信息.
        /// </summary>
        /// <param name="strInfo">收益内容.</param>
        private void SetRewardInfo(string strInfo)
        {
            mkAllGroup[Invasion].SetInfo(strInfo);
        }

        /// <summary>
        /// 设置奖励进度.
        /// </summary>
        /// <param name="fProgress">奖励百分比.</param>
        private void SetRewardProgress(float fProgress)
        {
            mkAllGroup[Invasion].SetProgress(fProgress);
        }

        /// <summary>
        /// 启用领取奖励按钮.
        /// </summary>
        /// <param name="bHasReaward">true表示按钮可点击.</param>
        private void EnableReward(bool bHasReaward)
        {
            // Both reward buttons always get the same state, whichever layout is showing.
            mkIBGetReward.enabled = bHasReaward;
            mkIBGetReward.isEnabled = bHasReaward;

            mkIBGetInvasionReward.enabled = bHasReaward;
            mkIBGetInvasionReward.isEnabled = bHasReaward;
        }

        /// <summary>
        /// 启用抢夺按钮.
        /// </summary>
        /// <param name="bHasInvasion">true表示按钮可点击.</param>
        private void EnableInvasion(bool bHasInvasion)
        {
            mkIBJoinToInvasion.enabled = bHasInvasion;
            mkIBJoinToInvasion.isEnabled = bHasInvasion;
        }

        /// <summary>
        /// 抢夺进度转成奖励.
        /// </summary>
        /// <param name="process_point">进度.</param>
        /// <returns>奖励百分比.</returns>
        private uint CalcInvasionRewardRate(int process_point)
        {
            // Thresholds are checked from the top: 750 gives 60, 500 to 699 gives 40, 200 to 499
            // gives 20, and below 200 gives 0.
            uint progress = 0;
            if (process_point >= 700)
            {
                progress = 60;
            }else if (process_point >= 500)
            {
                progress = 40;
            }else if (process_point >= 200)
            {
                progress = 20;
            }

            return progress;
        }

        /// <summary>
        /// 防守进度转成奖励.
        /// </summary>
        /// <param name="process_point">进度.</param>
        /// <returns>奖励百分比.</returns>
        private uint CalcOccupyRewardRate(int process_point)
        {
            // The remaining share falls as the invader advances: below 500 gives 100, 500 to 799
            // gives 60, and 800 or more gives 40.
            uint progress = 0;
            if (process_point >= 800)
            {
                progress = 40;
            }
            else if (process_point >= 500)
            {
                progress = 60;
            }
            else
            {
                progress = 100;
            }

            return progress;
        }

        /// <summary>
        /// 领取奖励按钮回调.
        /// </summary>
        private void OnIBGetRewardClick()
        {
            // The same request serves both claim buttons and names only the fief fixed by the
            // first Reset.
            var kReq = new zenvodor.protocol.c2ss.ReqGuildWarDrawReward();
            kReq.fief_idx = muiDomainID;
            Net.NetClient.GetInstance().SendData(kReq.ToBin());
        }

        /// <summary>
        /// 参与抢夺点击回调.
        /// </summary>
        public void OnIBIBJoinToInvasionClick()
        {
            // If the window does not open, nothing else happens. Otherwise the window gets the
            // owner's guild name and the player's own guild name (when the player has a guild),
            // plus the progress last set on the progress slider.
            var pkBattleWindow = UIGuildWarWindow.Instance.OpenGuildWarBattleWindow();
            if (null == pkBattleWindow)
            {
                return;
            }

            var pkGuildInfo = GuildManager.GetInstance().GetMyGuildInfo();
            if (null != pkGuildInfo)
            {
                pkBattleWindow.SetGuildName(mkMsg.owner_guild_name, pkGuildInfo.name);
            }
            pkBattleWindow.SetProgress(mkAllGroup[Occupy].Progress);    
        }
    }
}
