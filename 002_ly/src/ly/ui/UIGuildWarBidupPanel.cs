/*
 * Shows the bidding state for one guild-war fief and sends the player's bid. Init finds every
 * widget under the panel root and must run before InitEvent, which hooks the bid button, the input
 * submit and a network notify; UninitEvent removes those same handlers. Reset takes each ranking
 * message and turns bidding on or off. On its first call it also fixes muiDomainID and fills the
 * title, reward, flag and time text from the template table. Later rank notifications for that
 * fief update the own-guild line, and the OK button checks the typed amount before a bid request
 * goes out.
 */
using UnityEngine;

namespace ly.ui
{
    /// <summary>
    /// 军团战竞价面板类.
    /// </summary>
    public class UIGuildWarBidupPanel : UIGuildWarPanelBase
    {
        /// <summary>
        /// 其他军团排行数量
        /// </summary>
        private const uint SOtherRankingCount = 3;
        /// <summary>
        /// 排行数量
        /// </summary>
        private const uint SRankingCount = 4;
        /// <summary>
        /// 角色军团排名信息协议号.
        /// </summary>
        private const ushort NotifyCharGuildWarRankInfoProtocol = 19476;

        #region Ui变量
        /// <summary>
        /// 根节点.
        /// </summary>
        private Transform mkFlagRoot;
        /// <summary>
        /// 旗帜正在竞价状态.
        /// </summary>
        private GameObject mkBidupingFlag;
        /// <summary>
        /// 竞价时间.
        /// </summary>
        private UILabel mkBidupTime;
        /// <summary>
        /// 奖励说明.
        /// </summary>
        private UILabel mkRewardDesc;
        /// <summary>
        /// 排行标签.
        /// </summary>
        UILabel[] mkAllRanking;
        /// <summary>
        /// 我的军团竞价数值.
        /// </summary>
        private UILabel mkMyGuildBidupValue;
        /// <summary>
        /// 竞价面板.
        /// </summary>
        private GameObject mkBidupPanel;
        /// <summary>
        /// 输入框.
        /// </summary>
        private UIInput mkMyInput;
        /// <summary>
        /// 竞价按钮.
        /// </summary>
        private UIImageButton mkIBBidup;
        /// <summary>
        /// 输入框标题.
        /// </summary>
        private UILabel mkMyInputTitle;
        #endregion

        /// <summary>
        /// 竞价信息结构.
        /// </summary>
        private zenvodor.app.activity.GuildBidupInfoForClient mkBidupInfoForClient;

        /// <summary>
        /// 构造函数.
        /// </summary>
        public UIGuildWarBidupPanel()
        {
            // Four labels: indexes 0 to SOtherRankingCount-1 hold the other guilds' ranks, and
            // index SOtherRankingCount (3) holds the player's own guild line.
            mkAllRanking = new UILabel[SRankingCount];
            // One instance is kept for the whole life of the panel and handed to every rank
            // notification decoded in HandleNotifyCharGuildWarRankInfo.
            mkBidupInfoForClient = new zenvodor.app.activity.GuildBidupInfoForClient();
        }

        /// <summary>
        /// 初始化接口.
        /// </summary>
        /// <param name="kTrans">面板的根节点.</param>
        /// <param name="eType">界面类型.</param>
        public override void Init(Transform kTrans, PanelType eType)
        {
            base.Init(kTrans, eType);
            // With no root, this returns right after base setup and leaves every widget field
            // unassigned.
            if (null == kTrans)
            {
                return;
            }
            
            mkBidupTime = kTrans.Find("LabelBidupTime").GetComponent<UILabel>();

            mkRewardDesc = kTrans.Find("RewardRoot/Label0").GetComponent<UILabel>();

            mkFlagRoot = kTrans.Find("DomainFlagRoot/FlagChoice");
            mkBidupingFlag = kTrans.Find("DomainFlagRoot/Biduping").gameObject;

            // 初始化
            Transform kRankingRootTrans = kTrans.Find("RankingRoot");
            // The children under RankingRoot are named Label0 to Label3, so this fills all four
            // slots, including the own-guild slot at index 3.
            for (int i = 0; i < SRankingCount; ++i)
            {
                mkAllRanking[i] = kRankingRootTrans.Find("Label" + i).GetComponent<UILabel>();
            }

            mkMyGuildBidupValue = kTrans.Find("MyGuildBidupValue").GetComponent<UILabel>();

            mkBidupPanel = kTrans.Find("InputRoot").gameObject;

            // 确定按钮
            UIImageButton kTmpBtn = mkBidupPanel.transform.Find("IBOK").GetComponent<UIImageButton>();
            // OK and Cancel are attached once here and UninitEvent does not detach them, whereas
            // the bid button and input submit are attached and detached through InitEvent and
            // UninitEvent.
            kTmpBtn.mOnClickBtn += OnIBBidupOKClick;            

            // 取消按钮
            kTmpBtn = mkBidupPanel.transform.Find("IBCancel").GetComponent<UIImageButton>();
            kTmpBtn.mOnClickBtn += OnIBBidupCancelClick;

            mkMyInput = mkBidupPanel.transform.Find("Input").GetComponent<UIInput>();
            mkMyInputTitle = mkBidupPanel.transform.Find("LabelTitle").GetComponent<UILabel>();

            mkIBBidup = kTrans.Find("IBBidup").GetComponent<UIImageButton>();

            // The panel starts with bidding off and the own-guild line reading '?.' plus the guild
            // name, until Reset and a rank notification arrive.
            EnableBidupState(false);
            SetMyBidupLabel(-1);
        }

        /// <summary>
        /// 刷新界面数据.
        /// </summary>
        /// <param name="kArgs">服务器分发的数据.</param>
        public override void Reset(object kArgs)
        {
            base.Reset(kArgs);
            
            // Reset expects a NotifyGuildWarBidupRankingInfo; is_bidup equal to 1 enables both the
            // bid button and the bidding flag.
            var kMsg = kArgs as zenvodor.protocol.ss2c.NotifyGuildWarBidupRankingInfo;

            EnableBidupState(1 == kMsg.is_bidup);

            // This runs after EnableBidupState, so a player without a guild ends with a disabled
            // button while the bidding flag keeps the state is_bidup gave it.
            if (null == ly.GuildManager.GetInstance().GetMyGuildInfo())
            {
                // 不在军团中无法出价
                EnableBidupBtn(false);
            }

            // idx carries over from one loop to the next: received names fill labels from 0, and
            // the slots left up to SOtherRankingCount get '--'. With count 2 the labels read
            // '1.A', '2.B' and '3.--'.
            int idx = 0;
            for(; idx < kMsg.count; idx++)
            {
                // 设置其他军团排行
                SetOutherBidupLabel(idx, kMsg.update_items[idx].guild_name);
            }

            for (; idx < SOtherRankingCount; ++idx)
            {
                // 设置为默认值
                SetOutherBidupLabel(idx, "--");
            }

            // Template data is loaded only on the first Reset; after that muiDomainID stays fixed
            // and is also used to filter rank notifications.
            if (muiDomainID == 0)
            {
                muiDomainID = kMsg.fief_idx;

                var pkDBCon = ly.DBGuildWarTemplate.GetInstance();
                var kData = pkDBCon.GetGuildWarDataByID(muiDomainID);
                SetTitle(kData.ui_name);
                SetReward(kData.reward_desc);
                SwitchFlag(kData.ui_fief_index);
                SetTimeInfo(kData.time_desc);
            }
        }

        /// <summary>
        /// 初始化事件.
        /// </summary>
        public override void InitEvent()
        {
            base.InitEvent();

            mkIBBidup.mOnClickBtn += OnIBBidupClick;
            mkMyInput.onSubmit += OnInputSubmit;

            var pkGame = ly.Game.GetInstance();
            pkGame.SubscribeNetNotify(NotifyCharGuildWarRankInfoProtocol,
                HandleNotifyCharGuildWarRankInfo);
        }

        /// <summary>
        /// 反初始化事件.
        /// </summary>
        public override void UninitEvent()
        {
            base.UninitEvent();

            mkIBBidup.mOnClickBtn -= OnIBBidupClick;
            mkMyInput.onSubmit -= OnInputSubmit;

            var pkGame = ly.Game.GetInstance();
            pkGame.UnsubscribeNetNotify(NotifyCharGuildWarRankInfoProtocol,
                HandleNotifyCharGuildWarRankInfo);
        }

        #region 界面相关函数

        /// <summary>
        /// 设置竞价状态.
        /// </summary>
        /// <param name="bEnable">true表示可以竞价.</param>
        private void EnableBidupState(bool bEnable)
        {
            // The button and the bidding flag switch together here, which lets Reset later disable
            // only the button.
            EnableBidupBtn(bEnable);
            mkBidupingFlag.SetActive(bEnable);
        }

        /// <summary>
        /// 启用竞价按钮.
        /// </summary>
        /// <param name="bEnable">true:按钮可点,false:按钮不可点.</param>
        private void EnableBidupBtn(bool bEnable)
        {
            // Both the component's enabled flag and the button's isEnabled state are set;
            // EnableBidupState and Reset both go through this method instead of touching mkIBBidup
            // themselves.
            mkIBBidup.enabled = bEnable;
            mkIBBidup.isEnabled = bEnable;
        }

        /// <summary>
        /// 设置我的军团竞价数值.
        /// </summary>
        /// <param name="uiCount">竞价数值.</param>
        private void SetMyGuildBidupValue(uint uiCount)
        {
            // The amount sits inside NGUI colour tags so it shows in yellow. The text equals
            // UIStringDef.GuildWar.MyGuildBidupValue but is written here as a literal.
            mkMyGuildBidupValue.text = string.Format("我的军团已出价：[ffff00]{0}[-]", uiCount);
        }

        /// <summary>
        /// OK按钮事件.
        /// </summary>
        private void OnIBBidupOKClick()
        {
            // 检查输入内容合法性
            uint uiValue = 0;
            // This reads the input label's text. Text that is not a whole number in uint range,
            // such as '-5' or 'abc', makes the click do nothing and leaves the input panel open.
            if (uint.TryParse(mkMyInput.label.text, out uiValue))
            {
                // Zero parses without error but is rejected here with a prompt, and the input
                // panel stays open for a new value.
                if (0 == uiValue)
                {
                    UINotifyMessageManager.GetInstance().ShowMessage("请输入大于0的数");
                    return;
                }
                
                var pkGuildInfo = ly.GuildManager.GetInstance().GetMyGuildInfo();
                // Reset already disables the bid button for a player without a guild; if one gets
                // here anyway, this returns without a message.
                if (null == pkGuildInfo)
                {
                    return;
                }

                // Members who bid with gold are checked against the local actor's gold, and the
                // others against the guild fund. For example, typing 500 with 300 fund shows
                // message 77 and sends nothing.
                if (UseGoldToBidup())
                {
                    // When LocalActorInfo is null there is nothing to compare against, so the
                    // amount goes straight on to SendBidupPrice.
                    if (null != ly.DBActor.LocalActorInfo && uiValue > ly.DBActor.LocalActorInfo.gold)
                    {
                        // Message id 2 has the same value as UIStringDef.EUS_MONEY_NOT_ENOUGH.
                        UINotifyMessageManager.GetInstance().ShowMessage(2);
                        return;
                    }
                }
                else
                {
                    if (uiValue > pkGuildInfo.fund)
                    {
                        UINotifyMessageManager.GetInstance().ShowMessage(77);
                        return;
                    }    
                }

                SendBidupPrice(uiValue);
            }
        }

        /// <summary>
        /// 输入框提交的回调函数
        /// </summary>
        /// <param name="strValue">输入框的值.</param>
        private void OnInputSubmit(string strValue)
        {
            int iWantToBidupPrice = 0;
            // This only corrects the field. Negative numbers and unparsable text become '0', and
            // unparsable text also shows message 95. Valid non-negative input stays as typed and
            // nothing is sent.
            if (int.TryParse(strValue, out iWantToBidupPrice))
            {
                if (iWantToBidupPrice < 0)
                {
                    mkMyInput.text = "0";
                    return;
                }
            }
            else
            {
                mkMyInput.text = "0";
                UINotifyMessageManager.GetInstance().ShowMessage(95);
                return;
            }
        }

        /// <summary>
        /// 发送竞价请求.
        /// </summary>
        /// <param name="uiValue">竞价数值.</param>
        public void SendBidupPrice(uint uiValue)
        {
            // Only a positive amount is sent as bidup_fund, but the input panel is hidden either
            // way.
            if (uiValue > 0)
            {
                var kReq = new zenvodor.protocol.c2ss.ReqGuildWarBidup();
                kReq.bidup_fund = uiValue;
                Net.NetClient.GetInstance().SendData(kReq.ToBin());    
            }

            mkBidupPanel.SetActive(false);
        }

        /// <summary>
        /// 取消按钮事件.
        /// </summary>
        private void OnIBBidupCancelClick()
        {
            mkBidupPanel.SetActive(false);
        }

        /// <summary>
        /// 点击竞价按钮.
        /// </summary>
        private void OnIBBidupClick()
        {
            // The prompt is chosen from UseGoldToBidup at the moment the panel opens, so it
            // matches the check OnIBBidupOKClick applies later.
            mkBidupPanel.SetActive(true);

            mkMyInputTitle.text = UseGoldToBidup() ? "请输入竞价金币" : "请输入竞价军团资金";
        }

        /// <summary>
        /// 是否使用金币竞价.
        /// </summary>
        /// <returns>true表示使用金币.</returns>
        private bool UseGoldToBidup()
        {
            // The guild fund is used only when the member's rank_idx is 1 or 2. Any other rank, or
            // no member info at all, bids with gold.
            var pkMemberInfo = ly.GuildManager.GetInstance().GetMyMemberInfo();
            if (null == pkMemberInfo)
            {
                return true;
            }

            return 1 != pkMemberInfo.rank_idx && 2 != pkMemberInfo.rank_idx;
        }

        /// <summary>
        /// 展示旗帜.
        /// </summary>
        /// <param name="uiIndex">旗帜索引.</param>
        private void SwitchFlag(uint uiIndex)
        {
            // Only the child named 'Flag' plus the index stays active. With ui_fief_index 2 only
            // Flag2 is shown, and if no child matches, all of them are hidden.
            var kFlagName = "Flag" + uiIndex;
            for (int i = 0; i < mkFlagRoot.childCount; ++i)
            {
                var kChildTransform = mkFlagRoot.GetChild(i);
                kChildTransform.gameObject.SetActive(kChildTransform.name.Equals(kFlagName));
            }
        }

        /// <summary>
        /// 设置其他军团的竞价排名.
        /// </summary>
        /// <param name="iIdx">竞价位置.</param>
        /// <param name="strLabel">军团名.</param>
        private void SetOutherBidupLabel(int iIdx, string strLabel)
        {
            // Positions are shown one-based: index 0 with 'GuildA' displays '1.GuildA'.
            mkAllRanking[iIdx].text = (iIdx + 1) + "." + strLabel;
        }

        /// <summary>
        /// 设置我的军团的竞价排名.
        /// </summary>
        /// <param name="iRankNum">排名.</param>
        private void SetMyBidupLabel(int iRankNum)
        {
            var kGuild = ly.GuildManager.GetInstance().GetMyGuildInfo();
            var strName = "--";
            if (null != kGuild)
            {
                strName = kGuild.name;
            }

            // -1 marks a rank not yet known and shows as '?.'; a real rank is shown as it is, so
            // rank 5 gives '5.' plus the name. Without a guild the name part is '--'.
            if (-1 == iRankNum)
            {
                // 未初始化
                mkAllRanking[SOtherRankingCount].text = "?." + strName;
            }
            else
            {
                mkAllRanking[SOtherRankingCount].text = iRankNum + "." + strName;
            }
        }

        /// <summary>
        /// 设置奖励数值.
        /// </summary>
        /// <param name="strReward">奖励数值.</param>
        private void SetReward(string strReward)
        {
            mkRewardDesc.text = strReward;
        }

        /// <summary>
        /// 设置时间信息.
        /// </summary>
        /// <param name="strTimeInfo">时间信息.</param>
        private void SetTimeInfo(string strTimeInfo)
        {
            mkBidupTime.text = strTimeInfo;
        }

        #endregion

        #region 服务器消息实现函数

        /// <summary>
        /// 返回角色军团排名信息结果.
        /// </summary>
        /// <param name="iSequence">协议号.</param>
        /// <param name="data">协议数据.</param>
        private void HandleNotifyCharGuildWarRankInfo(ushort iSequence, byte[] data)
        {
            // The raw bytes are decoded into a message built around the panel's shared
            // GuildBidupInfoForClient.
            var kMsg = new zenvodor.protocol.ss2c.NotifyCharGuildWarRankInfo(mkBidupInfoForClient);
            kMsg.FromBin(new Net.ByteArray(data));

            // Notifications for any fief other than the one fixed by the first Reset are ignored.
            if (kMsg.fief_idx != muiDomainID)
            {
                return;
            }

            // 更新数据
            SetMyGuildBidupValue(kMsg.char_guild_bidup_info.bidup_money);
            // Both values go only to the own-guild widgets; the other guilds' labels change only
            // through Reset.
            SetMyBidupLabel((int)kMsg.char_guild_bidup_info.rank_num);
        }
        #endregion
    }
}
