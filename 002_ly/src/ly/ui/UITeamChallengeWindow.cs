/*
 * Drives the team challenge screen: InitUI binds its widgets, InitEvent subscribes to TeamManager
 * notifications, button clicks and lottery box updates, and UnInitEvent removes them again.
 * ResetVar fills both three-slot member panels, the base info labels and the cooldown timer from
 * TeamManager state, and each later notification redraws only the part it concerns. The match, buy
 * and reward clicks check local state before sending a request, and the screen changes only when
 * the callbacks fire. A single Timer counts down the challenge cooldown and writes the remaining
 * time back into TeamManager, so a recreated timer resumes from it.
 */
using System;
using System.Collections.Generic;
using zenvodor.app.team;
using zenvodor.protocol;
using static zenvodor.protocol.c2ss;
using static zenvodor.protocol.ss2c;
using UnityEngine;
using ly;
using ly.Maths;

namespace ly.ui
{
    public class UITeamChallengeWindow : UIBaseWindow
    {
        // 关闭按钮
        public UIImageButton ButtonClose = null;

        // 匹配按钮
        public UIImageButton ButtonMatch = null;

        // 奖励按钮
        public UIImageButton ButtonReward = null;

        // 帮助按钮
        public UIImageButton ButtonHelp = null;

        /// <summary>
        /// Help panel; InitUI hides it and the help button toggles it.
        /// </summary>
        public Transform PanelHelp = null;

        /// <summary>
        /// Reports selection changes on the help panel; OnHelpPanelAutoHide closes the panel when
        /// it reports false, except for clicks on the help button.
        /// </summary>
        public UIAutoHide PanelHelpAutoHide = null;

        // 购买挑战次数
        public UIButton ButtonBuy = null;

        // 剩余挑战次数
        public UILabel LabelChallengeTime = null;

        // 挑战冷却  时间
        public UILabel LabelColdTime = null;

        // 战队经验
        public UILabel LabelExp = null;

        // 荣誉点
        public UILabel LabelHonor = null;

        // 获得银两
        public UILabel LabelSilver = null;

        // 我方战队名
        public UILabel LabelTeamName0 = null;

        // 敌方战队名
        public UILabel LabelTeamName1 = null;

        // 我方战队排名
        public UILabel LabelTeamRank0 = null;

        // 敌方战队排名
        public UILabel LabelTeamRank1 = null;

        // 我方队伍列表
        MemberItemElem[] mMyMemberList = new MemberItemElem[13];
        // 敌方队伍列表
        MemberItemElem[] mEnemyList = new MemberItemElem[13];

        /// <summary>
        /// Cooldown countdown. At most one exists, because CreateTimer destroys the old one first;
        /// it is cleared when it reaches zero or when the events are removed.
        /// </summary>
        private Timer timer = null;

        /// <summary>
        /// Reward text built when the box status is 1, shown in a dialog when the status becomes 2,
        /// and cleared on status 0.
        /// </summary>
        private string reward = "";

        public UITeamChallengeWindow()
        {
            mPrefabName = "UITeamChallengeWindow";
        }

        /// <summary>
        /// Looks up every widget by child name, so each of these names must exist under the loaded
        /// prefab. It also builds the three left (own) and three right (enemy) member slots, and
        /// starts with the reward button disabled.
        /// </summary>
        protected override void InitUI()
        {
            mFadeInFlag = EFade.F_AlphaScrollUp;
            mFadeOutFlag = EFade.F_AlphaScrollDown;

            ButtonClose = FindChild("ButtonClose").GetComponent<UIImageButton>();
            ButtonMatch = FindChild("ButtonMatch").GetComponent<UIImageButton>();
            ButtonReward = FindChild("ButtonReward").GetComponent<UIImageButton>();
            ButtonBuy = FindChild("ButtonBuy").GetComponent<UIButton>();

            LabelChallengeTime = FindChild("LabelChallengeTime").GetComponent<UILabel>();
            LabelColdTime = FindChild("LabelColdTime").GetComponent<UILabel>();
            LabelExp = FindChild("LabelExp").GetComponent<UILabel>();
            LabelHonor = FindChild("LabelHonor").GetComponent<UILabel>();
            LabelSilver = FindChild("LabelSilver").GetComponent<UILabel>();
            LabelTeamName0 = FindChild("LabelTeamName0").GetComponent<UILabel>();
            LabelTeamName1 = FindChild("LabelTeamName1").GetComponent<UILabel>();
            LabelTeamRank0 = FindChild("LabelTeamRank0").GetComponent<UILabel>();
            LabelTeamRank1 = FindChild("LabelTeamRank1").GetComponent<UILabel>();

            // 帮助按钮状态初始化
            PanelHelp = FindChild("PanelHelp").transform;
            // The help panel starts hidden; OnClickHelpButton toggles it.
            PanelHelp.gameObject.SetActive(false);
            PanelHelpAutoHide = PanelHelp.GetComponent<UIAutoHide>();
            ButtonHelp = FindChild("ButtonHelp").GetComponent<UIImageButton>();

            Transform memberItem = null;
            // Only slots 0 to 2 are created, matching the three slots UpdateMemberList draws; the
            // remaining array entries stay null.
            for (int i = 0; i < 3; ++i)
            {
                mMyMemberList[i] = new MemberItemElem();
                mEnemyList[i] = new MemberItemElem();

                // Slot paths are built from the index, e.g. i = 1 gives Panel/PanelLeft/UIBagItem1
                // here and Panel/PanelRight/UIBagItem1 below.
                memberItem = mUIObject.transform.Find("Panel/PanelLeft/UIBagItem" + i);
                mMyMemberList[i].Root = memberItem;
                mMyMemberList[i].udo = memberItem.GetComponent<UIMyDragObject>();
                mMyMemberList[i].tex = memberItem.GetComponentInChildren<UITexture>();
                mMyMemberList[i].name = memberItem.Find("LabelName").GetComponent<UILabel>();
                mMyMemberList[i].power = memberItem.Find("LabelPower").GetComponent<UILabel>();
                mMyMemberList[i].host = memberItem.Find("Host").GetComponent<UISprite>();

                memberItem = mUIObject.transform.Find("Panel/PanelRight/UIBagItem" + i);
                mEnemyList[i].Root = memberItem;
                mEnemyList[i].udo = memberItem.GetComponent<UIMyDragObject>();
                mEnemyList[i].tex = memberItem.GetComponentInChildren<UITexture>();
                mEnemyList[i].name = memberItem.Find("LabelName").GetComponent<UILabel>();
                mEnemyList[i].power = memberItem.Find("LabelPower").GetComponent<UILabel>();
                mEnemyList[i].host = memberItem.Find("Host").GetComponent<UISprite>();
            }

            // Both the component and its isEnabled flag are switched off; OnLotteryBoxUpdate
            // switches both back on only for status 1.
            ButtonReward.enabled = false;
            ButtonReward.isEnabled = false;
        }

        protected override void UnInitUI()
        {
        }

        /// <summary>
        /// Every subscription added here is removed in UnInitEvent; since these are multicast
        /// delegates, initializing twice without uninitializing in between would make each handler
        /// run twice.
        /// </summary>
        protected override void InitEvent()
        {
            TeamManager.GetInstance().OnNotifyTeamSequenceMemberListCallback += OnNotifyTeamSequenceMemberListCallback;
            TeamManager.GetInstance().OnRepTeamChallengeMatchResultCallback += OnRepTeamChallengeMatchResultCallback;
            TeamManager.GetInstance().OnNotifyTeamUpdateChallengeCdCallback += OnNotifyTeamUpdateChallengeCdCallback;
            TeamManager.GetInstance().OnUpdateMyTeamInfoCallback += OnUpdateMyTeamInfoCallback;
            TeamManager.GetInstance().OnNotifyTeamUpdateBattleMasterCallback += OnNotifyTeamUpdateBattleMasterCallback;
            TeamManager.GetInstance().HideTeamLikeWindowCallback += HideTeamLikeWindowCallback;
            ClientEventMgr.GetInstance().SubscribeClientEvent(ClientEvent.CE_LOTTERYBOXUPDATE, OnLotteryBoxUpdate);

            ButtonClose.mOnClickBtn += OnClickCloseButton;
            ButtonMatch.mOnClickBtn += OnClickMatchButton;
            ButtonReward.mOnClickBtn += OnClickRewardButton;
            ButtonBuy.mOnClickBtn += OnClickBuyButton;
            ButtonHelp.mOnClickBtn += OnClickHelpButton;
            PanelHelpAutoHide.OnSelectedCallback += OnHelpPanelAutoHide;

            // Assigns rather than adds, replacing whatever handler the static field held.
            UIMainmapWindow.OnShowTeamWindowCallback = UIMainmapWindow.OnStaticClickTeamBtn;
        }

        protected override void UnInitEvent()
        {
            TeamManager.GetInstance().OnNotifyTeamSequenceMemberListCallback -= OnNotifyTeamSequenceMemberListCallback;
            TeamManager.GetInstance().OnRepTeamChallengeMatchResultCallback -= OnRepTeamChallengeMatchResultCallback;
            TeamManager.GetInstance().OnNotifyTeamUpdateChallengeCdCallback -= OnNotifyTeamUpdateChallengeCdCallback;
            TeamManager.GetInstance().OnUpdateMyTeamInfoCallback -= OnUpdateMyTeamInfoCallback;
            TeamManager.GetInstance().OnNotifyTeamUpdateBattleMasterCallback -= OnNotifyTeamUpdateBattleMasterCallback;
            TeamManager.GetInstance().HideTeamLikeWindowCallback -= HideTeamLikeWindowCallback;
            ClientEventMgr.GetInstance().UnsubscribeClientEvent(ClientEvent.CE_LOTTERYBOXUPDATE, OnLotteryBoxUpdate);

            ButtonClose.mOnClickBtn -= OnClickCloseButton;
            ButtonMatch.mOnClickBtn -= OnClickMatchButton;
            ButtonReward.mOnClickBtn -= OnClickRewardButton;
            ButtonBuy.mOnClickBtn -= OnClickBuyButton;
            ButtonHelp.mOnClickBtn -= OnClickHelpButton;
            PanelHelpAutoHide.OnSelectedCallback -= OnHelpPanelAutoHide;

            // Dropping the timer here ends the countdown together with the window's event
            // handlers.
            if (timer != null)
            {
                timer.Destroy();
                timer = null;
            }
        }

        /// <summary>
        /// Refreshes the whole window from TeamManager state in this order: member lists, cooldown
        /// label and timer, challenge count and base info.
        /// </summary>
        protected override void ResetVar()
        {

            UpdateMyMemberList();
            UpdateEnemyMemberList();
            LabelColdTime.text = "";
            CreateTimer();
            OnUpdateMyTeamInfoCallback();
            UpdateBaseInfo();
        }
        /// <summary>
        /// Fills honor and team experience from the reward row for the team's current rank, plus
        /// the own team name and rank; does nothing when the player has no team.
        /// </summary>
        protected void UpdateBaseInfo()
        {
            TeamInformation myTeamInfo = TeamManager.GetInstance().GetMyTeamInformation();
            if (null != myTeamInfo)
            {
                TeamRankReward vTeamRankReward = TeamManager.GetInstance().GetTeamRankReward(myTeamInfo.rank_no);

                LabelHonor.text = string.Format("荣誉点: {0}", vTeamRankReward.honor_point);
                LabelExp.text = string.Format("战队经验: {0}", vTeamRankReward.team_exp);
                LabelTeamName0.text = myTeamInfo.name;
                LabelTeamRank0.text = string.Format("排名: {0}", myTeamInfo.rank_no);

            }
        }

        /// <summary>
        /// Redraws the own team labels and both member panels: battle list 1 feeds the left slots
        /// and list 2 the right slots. It returns before touching anything when the player has no
        /// team.
        /// </summary>
        protected void UpdateMyMemberList()
        {
            // 设置队伍名和排名
            TeamInformation myTeamInfo = TeamManager.GetInstance().GetMyTeamInformation();
            if (null == myTeamInfo)
            {
                return;
            }

            LabelTeamName0.text = myTeamInfo.name;
            LabelTeamRank0.text = string.Format("排名: {0}", myTeamInfo.rank_no);

            Dictionary<uint, MemberBaseInfo> list = TeamManager.GetInstance().GetBattleMemberList(1);
            UpdateMemberList(mMyMemberList, list);

            list = TeamManager.GetInstance().GetBattleMemberList(2);
            UpdateMemberList(mEnemyList, list);
            TeamInformation teamInfo = TeamManager.GetInstance().GetEnemyTeamInformation();
            // The enemy name and rank appear only when there is at least one enemy member and
            // enemy team info exists; otherwise both labels are blanked.
            if (list.Count > 0 && null != teamInfo)
            {
                LabelTeamName1.text = teamInfo.name;
                LabelTeamRank1.text = string.Format("排名: {0}", teamInfo.rank_no);
            }
            else
            {
                LabelTeamName1.text = "";
                LabelTeamRank1.text = "";
            }
        }

        /// <summary>
        /// Redraws only the right panel and the enemy labels, without the own-team check that
        /// UpdateMyMemberList makes.
        /// </summary>
        protected void UpdateEnemyMemberList()
        {
            Dictionary<uint, MemberBaseInfo> list = TeamManager.GetInstance().GetBattleMemberList(2);
            UpdateMemberList(mEnemyList, list);

            TeamInformation teamInfo = TeamManager.GetInstance().GetEnemyTeamInformation();
            if (list.Count > 0 && null != teamInfo)
            {
                LabelTeamName1.text = teamInfo.name;
                LabelTeamRank1.text = string.Format("排名: {0}", teamInfo.rank_no);
            }
            else
            {
                LabelTeamName1.text = "";
                LabelTeamRank1.text = "";
            }
        }

        /// <summary>
        /// Fills slots in the enumeration order of the dictionary values, not in key order. A null
        /// member still uses up a slot and leaves that slot's previous contents. Slots after the
        /// last member, up to index 2, get the no-player image and empty labels; e.g. two members
        /// fill slots 0 and 1 and blank slot 2. The host sprite is hidden in every slot drawn.
        /// </summary>
        protected void UpdateMemberList(MemberItemElem[] memberListItems, Dictionary<uint, MemberBaseInfo> list)
        {
            int count = 0;
            MemberItemElem item = null;
            foreach (var member in list.Values)
            {
                if (null != member)
                {
                    // Relies on the list holding at most three members, since only slots 0 to 2
                    // were created in InitUI.
                    item = memberListItems[count];
                    // The icon is chosen by the member's vocation, narrowed to a byte for the
                    // lookup.
                    ItemManager.GetInstance().GetItemIcon(item.tex, DBActor.GetInstance().GetIconByVocation((byte)member.char_vocation));
                    item.name.text = member.char_name;
                    item.power.text = "战力: " + member.power_value;
                    item.host.gameObject.SetActive(false);
                }
                ++count;
            }

            for (int i = count; i < 3; ++i)
            {
                item = memberListItems[i];
                ItemManager.GetInstance().GetItemIcon(item.tex, DBActor.NO_PLAYER_IMAGE);
                item.name.text = "";
                item.power.text = "";
                item.host.gameObject.SetActive(false);
            }
        }

        protected void OnClickCloseButton()
        {
            Game.GetInstance().ExitSceneForActivity();
        }

        /// <summary>
        /// Lets TeamManager close the window the same way the close button does.
        /// </summary>
        private void HideTeamLikeWindowCallback()
        {
            Game.GetInstance().ExitSceneForActivity();
        }

        /// <summary>
        /// Checks team membership first and remaining challenges second; the match request is sent
        /// only when both pass.
        /// </summary>
        protected void OnClickMatchButton()
        {
            // 判断是否有队伍
            TeamInformation myTeamInfo = TeamManager.GetInstance().GetMyTeamInformation();
            if (null == myTeamInfo)
            {
                UINotifyMessageManager.GetInstance().ShowMessage("你已经不是该战队成员！");
                return;
            }

            if (TeamManager.GetInstance().LeftChallengeTime == 0)
            {
                UINotifyMessageManager.GetInstance().ShowMessage(88);  // 挑战次数为0
                return;
            }

            TeamManager.SendReqTeamChallengeBattle();
        }

        /// <summary>
        /// Sends an open-box request for the team challenge loot type.
        /// </summary>
        protected void OnClickRewardButton()
        {
            // 请求领取奖励
            ReqOpenBox vReqOpenBox = new ReqOpenBox();
            vReqOpenBox.loot_type = (int)LotteryLootType.LLT_TEAM_CHALLENGE;
            Net.NetClient.GetInstance().SendData(vReqOpenBox.ToBin());
        }

        /// <summary>
        /// Refuses when no purchases remain; otherwise asks for confirmation, showing the price.
        /// </summary>
        protected void OnClickBuyButton()
        {
            if (TeamManager.GetInstance().LeftChallengeBuyTime == 0)
            {
                UINotifyMessageManager.GetInstance().ShowMessage(92);  // 购买次数为0
                return;
            }

            // 显示要消耗的数值
            int value = (10 - TeamManager.GetInstance().LeftChallengeBuyTime + 1) * 20;
            // The price is (10 - LeftChallengeBuyTime + 1) * 20: a value of 10 gives 20 and a
            // value of 7 gives 80. The price also goes in as the dialog parameter, so OnBuy
            // receives the same amount.
            UIManager.GetInstance().ShowNoticeDlg(string.Format("是否花费[c8c800]{0}[-]金币增加[c8c800]1[-]次挑战次数\n（优先使用绑定金币）", value), OnBuy, null, value);
        }

        /// <summary>
        /// Receives the price boxed by OnClickBuyButton and relies on it being an int. It checks
        /// the actor's funds with EnoughBindGoldAndGold before sending the buy request.
        /// </summary>
        protected void OnBuy(object param)
        {
            int value = (int)param;
            // 没有足够资源
            if (!DBActor.LocalActorInfo.EnoughBindGoldAndGold(value))
            {
                UINotifyMessageManager.GetInstance().ShowMessage(34);
                return;
            }

            TeamManager.SendReqBuyTeamChallengeTime();
        }

        protected void OnNotifyTeamSequenceMemberListCallback()
        {
            UpdateMyMemberList();
        }

        /// <summary>
        /// Refreshes only the enemy side after a match result.
        /// </summary>
        protected void OnRepTeamChallengeMatchResultCallback()
        {
            UpdateEnemyMemberList();
        }

        /// <summary>
        /// A zero remaining cooldown stops the countdown and clears the label; any other value
        /// restarts the timer from TeamManager's current value.
        /// </summary>
        protected void OnNotifyTeamUpdateChallengeCdCallback()
        {
            // 显示CD时间
            if (0 == TeamManager.GetInstance().ChallengeCDRaminTime)
            {
                DestroyTimer();
                LabelColdTime.text = "";
                return;
            }

            CreateTimer();
        }

        /// <summary>
        /// Updates the remaining challenge count, then the rank-based base info.
        /// </summary>
        protected void OnUpdateMyTeamInfoCallback()
        {
            LabelChallengeTime.text = string.Format("剩余挑战次数: [ff0000]{0}[-]", TeamManager.GetInstance().LeftChallengeTime);
            UpdateBaseInfo();
        }

        /// <summary>
        /// Only battle type 1 triggers a redraw; this window ignores other types.
        /// </summary>
        protected void OnNotifyTeamUpdateBattleMasterCallback(byte battleType)
        {
            if (1 == battleType)
            {
                UpdateMyMemberList();
                UpdateEnemyMemberList();
            }
        }

        /// <summary>
        /// Stores the remaining time back into TeamManager so a later CreateTimer resumes from it.
        /// remain is divided by 1000 before formatting, so it is treated as milliseconds: 90500
        /// becomes 90 seconds, with the fraction truncated by the cast.
        /// </summary>
        protected void OnTimer(float remain)
        {
            TeamManager.GetInstance().ChallengeCDRaminTime = (uint)remain;
            // At zero or below, the timer removes itself and the label is blanked.
            if (remain <= 0)
            {
                timer.Destroy();
                timer = null;
                LabelColdTime.text = "";
                return;
            }


            TimeTraslateHMS vTime = new TimeTraslateHMS();
            vTime.InitBySecond((uint)(remain / 1000));

            LabelColdTime.text = string.Format("挑战冷却时间: [ff0000]{0}[-]", vTime.ToString());
        }

        protected void DestroyTimer()
        {
            if (timer != null)
            {
                timer.Destroy();
                timer = null;
            }
        }

        /// <summary>
        /// Clears the label and starts nothing when there is no cooldown. Otherwise it replaces any
        /// running timer, so only one counts down, starting from ChallengeCDRaminTime with 1 * 1000
        /// as the interval argument.
        /// </summary>
        protected void CreateTimer()
        {
            LabelColdTime.text = "";
            if (0 == TeamManager.GetInstance().ChallengeCDRaminTime)
            {
                return;
            }

            DestroyTimer();
            timer = new Timer((int)TeamManager.GetInstance().ChallengeCDRaminTime, false, 1 * 1000, OnTimer);
        }

        /// <summary>
        /// Reads the shared lottery box state from UIArenaMgr. No state disables the reward button,
        /// and a different loot type is ignored. Status 0 clears the reward and disables the
        /// button; status 2 shows the stored text and disables it; status 1 enables it and builds
        /// the text. Any other status changes nothing.
        /// </summary>
        protected void OnLotteryBoxUpdate(CEventBaseArgs arg)
        {
            ReqLotteryBoxUpdate vReqLotteryBoxUpdate = UIArenaMgr.GetInstance().RewardInfo;
            if (null == vReqLotteryBoxUpdate)
            {
                ButtonReward.enabled = false;
                ButtonReward.isEnabled = false;
                return;
            }

            if (vReqLotteryBoxUpdate.loot_type != (int)LotteryLootType.LLT_TEAM_CHALLENGE)
            {
                return;
            }

            if (0 == vReqLotteryBoxUpdate.status)
            {
                reward = "";
                ButtonReward.enabled = false;
                ButtonReward.isEnabled = false;
                return;
            }
            else if (2 == vReqLotteryBoxUpdate.status)
            {
                UIManager.GetInstance().ShowTextNoticeDlg(reward, "确定", "取消", null, null, UITextNoticeDlg.EButtonType.EButtonTypeOK);
                ButtonReward.enabled = false;
                ButtonReward.isEnabled = false;
            }
            else if (1 == vReqLotteryBoxUpdate.status)
            {
                ButtonReward.enabled = true;
                ButtonReward.isEnabled = true;
                reward = TeamManager.GetInstance().GetRewardInfo(vReqLotteryBoxUpdate);
            }
        }

        protected void OnClickHelpButton()
        {
            PanelHelp.gameObject.SetActive(!PanelHelp.gameObject.activeSelf);
        }

        /// <summary>
        /// Converts the help button's collider bounds from world to screen space and ignores events
        /// while the mouse is over it, so a click on the button is handled by the toggle instead of
        /// also closing the panel. Otherwise the panel closes when the callback reports false.
        /// </summary>
        protected void OnHelpPanelAutoHide(bool b)
        {
            Bounds tBounds = ButtonHelp.collider.bounds;
            tBounds.min = UIManager.GetInstance().UIMain.MainCam.WorldToScreenPoint(tBounds.min);
            tBounds.max = UIManager.GetInstance().UIMain.MainCam.WorldToScreenPoint(tBounds.max);
            // The screen-space box keeps its x and y extent but gets a depth of 1.
            tBounds.size = new Vector3(tBounds.size.x, tBounds.size.y, 1.0f);
            // 在帮助按钮区域的不能关闭
            if (tBounds.Contains(Input.mousePosition))
            {
                return;
            }

            if (!b)
            {
                PanelHelp.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Holds the cached widgets of one member slot, so redraws need no repeated child lookups.
        /// </summary>
        public class MemberItemElem
        {
            public Transform Root = null;
            public UIMyDragObject udo = null;
            public UITexture tex = null;
            public UILabel name = null;
            public UILabel power = null;
            public UISprite host = null;
        }
    }
}
