/*
 * Shows the team dungeon instances and the current battle team, and lets the player start,
 * continue or pay to reset an instance and open a loot box. InitUI binds child widgets once,
 * including a fixed set of member slots and a hidden template row that instance rows are cloned
 * from. InitEvent and UnInitEvent pair the subscriptions to TeamManager notifications, the
 * lottery-box client event and the button clicks. ResetVar and the TeamManager callbacks redraw
 * through UpdateInstanceList and UpdateMemberList. OnLotteryBoxUpdate and the cached reward string
 * drive the reward button.
 */
using UnityEngine;
using System.Collections.Generic;
using ly;
using zenvodor.app.team;
using zenvodor.app;

namespace ly.ui
{
    public class UITeamInstanceWindow : UIBaseWindow
    {
        public UIImageButton ButtonClose;
        public UIImageButton ButtonReward;
        public UIImageButton mkIBDetail;
        private GameObject mkPanelDetail;
        public UIGrid TableMember;
        public UITable TableInstance;

        private GameObject InstanceGameObject;
        /// <summary>
        /// There is one slot per possible member, bound in InitUI to children named UIBagItem0
        /// upward.
        /// </summary>
        private MemberItemElem[] mMemberItems = new MemberItemElem[TeamManager.MAX_MEMBER];
        /// <summary>
        /// Rows are keyed by instance_id, so a redraw reuses an existing row instead of cloning a
        /// new one.
        /// </summary>
        private Dictionary<uint, InstanceItemElem> mInstanceItems = new Dictionary<uint, InstanceItemElem>();
        /// <summary>
        /// Holds the last instance with a server process seen in the current UpdateInstanceList
        /// pass. It decides whether the following row without a process is locked.
        /// </summary>
        private TeamInstanceProcess lastProcess;

        /// <summary>
        /// Holds the reward text cached when the box reports status 1, which is displayed later
        /// when it reports status 2.
        /// </summary>
        private string reward = "";
        // init member variable
        public UITeamInstanceWindow()
        {
            mPrefabName = "UITeamInstanceWindow";
        }

        // for child class implement
        protected override void InitUI()
        {
            mFadeInFlag = EFade.F_AlphaScrollUp;
            mFadeOutFlag = EFade.F_AlphaScrollDown;

            Transform t = null;
            ButtonClose = FindChild("ButtonClose").GetComponent<UIImageButton>();
            ButtonReward = FindChild("ButtonReward").GetComponent<UIImageButton>();
            mkIBDetail = FindChild("IBDetail").GetComponent<UIImageButton>();
            mkPanelDetail = FindChild("PanelDetail").gameObject;

            t = FindChild("PanelMemberTable").transform;
            TableMember = t.Find("Table").GetComponent<UIGrid>();
            t = FindChild("PanelInstanceTable").transform;
            TableInstance = t.Find("Table").GetComponent<UITable>();

            // This is the template that AddOrUpdateOneInstance clones. It stays inactive, so only
            // the clones are visible.
            InstanceGameObject = TableInstance.transform.Find("Item").gameObject;
            InstanceGameObject.SetActive(false);

            for (int i = 0; i < TeamManager.MAX_MEMBER; i++)
            {
                mMemberItems[i] = new MemberItemElem();
                // A child must exist for every i from 0 to MAX_MEMBER - 1, or the chained Find and
                // GetComponent calls fail.
                t = TableMember.transform.Find("UIBagItem" + i);
                mMemberItems[i].Root = t;
                mMemberItems[i].name = t.Find("LabelName").GetComponent<UILabel>();
                mMemberItems[i].power = t.Find("LabelPower").GetComponent<UILabel>();
                mMemberItems[i].tex = t.Find("Texture").GetComponent<UITexture>();
                mMemberItems[i].host = t.Find("Host").GetComponent<UISprite>();
            }
        }

        // for child class implement
        protected override void UnInitUI()
        {
        }

        // for child class implement
        protected override void InitEvent()
        {
            TeamManager.GetInstance().OnNotifyTeamSequenceProcessListCallback += OnNotifyTeamSequenceProcessListCallback;
            TeamManager.GetInstance().OnNotifyTeamSequenceMemberListCallback += OnNotifyTeamSequenceMemberListCallback;
            TeamManager.GetInstance().OnNotifyTeamUpdateBattleMasterCallback += OnNotifyTeamUpdateBattleMasterCallback;
            TeamManager.GetInstance().HideTeamLikeWindowCallback += HideTeamLikeWindowCallback;

            ClientEventMgr.GetInstance().SubscribeClientEvent(ClientEvent.CE_LOTTERYBOXUPDATE, OnLotteryBoxUpdate);

            ButtonClose.mOnClickBtn += OnClickCloseButton;
            ButtonReward.mOnClickBtn += OnClickRewardButton;
            mkIBDetail.mOnClickBtn += OnClickDetailButton;

            UIMainmapWindow.OnShowTeamWindowCallback = new UIMainmapWindow.deleOnShowTeamWindow(UIMainmapWindow.OnStaticClickTeamBtn);
        }

        // for child class implement
        protected override void UnInitEvent()
        {
            TeamManager.GetInstance().OnNotifyTeamSequenceProcessListCallback -= OnNotifyTeamSequenceProcessListCallback;
            TeamManager.GetInstance().OnNotifyTeamSequenceMemberListCallback -= OnNotifyTeamSequenceMemberListCallback;
            TeamManager.GetInstance().OnNotifyTeamUpdateBattleMasterCallback -= OnNotifyTeamUpdateBattleMasterCallback;
            TeamManager.GetInstance().HideTeamLikeWindowCallback -= HideTeamLikeWindowCallback;

            ClientEventMgr.GetInstance().UnsubscribeClientEvent(ClientEvent.CE_LOTTERYBOXUPDATE, OnLotteryBoxUpdate);

            ButtonClose.mOnClickBtn -= OnClickCloseButton;
            ButtonReward.mOnClickBtn -= OnClickRewardButton;
            mkIBDetail.mOnClickBtn -= OnClickDetailButton;
        }

        // for child class implement
        protected override void ResetVar()
        {
            UpdateInstanceList();
            UpdateMemberList();
            // Both isEnabled and the component's enabled flag are cleared, as everywhere the
            // reward button is toggled. Only OnLotteryBoxUpdate with status 1 turns them back on.
            ButtonReward.isEnabled = false;
            ButtonReward.enabled = false;
        }

        protected void OnClickCloseButton()
        {
            mkPanelDetail.SetActive(false);
            // Closing the window means leaving the activity scene, not merely hiding the window.
            Game.GetInstance().ExitSceneForActivity();
        }

        // 当打开队长组队成功后，应该
        // 关闭窗口
        private void HideTeamLikeWindowCallback()
        {
            mkPanelDetail.SetActive(false);
            Game.GetInstance().ExitSceneForActivity();
        }

        protected void OnClickGoButton(object param)
        {
            UIImageButton btn = (UIImageButton)param;
            uint instance_id = (uint)btn.Param;
            TeamInstanceProcess process = TeamManager.GetInstance().GetInstanceInfo(instance_id);
            // The status stays 0 when the server has no process for this instance.
            int status = 0;
            if (process != null)
                status = process.GetStatus();

            if (status == TeamManager.INSTANCE_COMPLETE)
            {
                TeamInstanceTypeInfoDB instanceDBInfo = TeamManager.GetInstance().GetInstanceDBInfo(instance_id);
                if (instanceDBInfo != null)
                {
                    string text = string.Format("花费[ffff00]{0}[-]金币重置[{1}]副本\n（优先使用绑定金币）", TeamManager.COST_RESET_TEAM_INSTANCE, instanceDBInfo.name);
                    // The dialog hands instance_id back as the param of ResetInstance, so gold is
                    // checked only after the player confirms.
                    UIManager.GetInstance().ShowNoticeDlg(text, ResetInstance, null, instance_id);
                }
                return;
            }
            else if (status == TeamManager.INSTANCE_FAILED)
            {                
                TeamManager.SendReqTeamSequenceBattle(instance_id);
            }
            else
            {
                TeamManager.SendReqTeamSequenceBattle(instance_id);// 继续挑战，发送的还是挑战协议
            }
        }

        protected void ResetInstance(object param)
        {
            // This client-side check uses the same cost constant shown in the confirmation text
            // before any reset request is sent.
            if (!DBActor.LocalActorInfo.EnoughBindGoldAndGold(TeamManager.COST_RESET_TEAM_INSTANCE))
            {
                UINotifyMessageManager.GetInstance().ShowMessage(MSG.COST_NO_ENOUGH_USE_GOLD_RESET_INSTANCE_TEAMERROR);
                return;
            }
            uint instance_id = (uint)param;
            TeamManager.SendReqTeamResetSequenceProcess(instance_id);
        }

        protected void UpdateInstanceList()
        {
            // Resetting here means the lock rule in AddOrUpdateOneInstance only sees processes
            // from this pass, taken in the dictionary's enumeration order.
            lastProcess = null;
            Dictionary<uint, TeamInstanceTypeInfoDB> list = TeamManager.GetInstance().GetTeamInstanceList();
            int i = 0;
            foreach (TeamInstanceTypeInfoDB info in list.Values)
            {
                AddOrUpdateOneInstance(info, i);
                i++;
            }
            // Keeps the template hidden before Reposition, so only real rows are laid out in the
            // table.
            InstanceGameObject.SetActive(false);
            TableInstance.Reposition();
        }

        protected void AddOrUpdateOneInstance(TeamInstanceTypeInfoDB info, int index)
        {
            InstanceItemElem item = null;
            if (mInstanceItems.ContainsKey(info.instance_id))
            {
                item = mInstanceItems[info.instance_id];
            }
            else
            {
                // A new row is cloned from the template, named by its index, reparented under the
                // table, and given the template's local position and unit scale. Its own UIPanel
                // component is destroyed.
                GameObject o = GameObject.Instantiate(InstanceGameObject) as GameObject;
                item = new InstanceItemElem();
                o.name = "Item" + index;
                item.Root = o.transform;
                item.Root.gameObject.SetActive(true);
                item.Root.parent = TableInstance.transform;
                GameObject.Destroy(o.GetComponent<UIPanel>());
                item.Root.localScale = Vector3.one;
                item.Root.localPosition = InstanceGameObject.transform.localPosition;
                item.name = item.Root.Find("LabelName").GetComponent<UILabel>();
                item.des = item.Root.Find("LabelDes").GetComponent<UILabel>();
                item.ButtonGo = item.Root.Find("ButtonGo").GetComponent<UIImageButton>();
                item.btnName = (item.ButtonGo.transform.Find("Label")).GetComponent<UILabel>();
                item.ButtonGo.mOnClickBtnEx = OnClickGoButton;
                item.udo = item.Root.GetComponent<UIMyDragObject>();
                // The index is stored only when the row is created, so a reused row keeps its
                // first index even if the list order later changes.
                item.udo.Param.index = (ushort)index;
                mInstanceItems.Add(info.instance_id, item);
            }

            if (info == null)
            {
                item.Root.gameObject.SetActive(false);
            }
            else
            {
                item.Root.gameObject.SetActive(true);
                TeamInstanceProcess process = TeamManager.GetInstance().GetInstanceInfo(info.instance_id);
                DBScene.DBSceneInfo dbsceneInfo = DBScene.GetInstance().GetSceneInfo(info.instance_id);
                item.name.text = info.name;
                // Progress shows session_level out of 10, or 0/10 when no process exists.
                item.des.text = string.Format("当前进度: {0}/10", process != null ? process.session_level : 0);
                // 副本状态枚举 0待分配 1挑战中 2副本完成 3副本失败 4副本关闭 （对应需求文档的1，2，3，4，5）
                item.ButtonGo.Param = info.instance_id;
                bool isGo = true;
                if (process != null)
                {
                    lastProcess = process;
                    int status = process.GetStatus();
                    item.btnName.text = TeamManager.GetInstance().GetTeamInstanceStatusName(status);
                    // A row with a process cannot be entered when it is failed, closed or above
                    // the player's level, but the button still shows the status name.
                    if (status == TeamManager.INSTANCE_FAILED || status == TeamManager.INSTANCE_CLOSE || (dbsceneInfo != null && DBActor.LocalActorInfo.level < dbsceneInfo.need_level))
                    {
                        isGo = false;
                    }
                }
                else
                {
                    // Without a process, the row whose index equals the active count opens only if
                    // no earlier row had a process or that process reached level 10, and rows past
                    // that index are closed. Example: with 2 active instances and lastProcess at
                    // level 7, index 2 is closed; at level 10 it opens, and index 3 is closed
                    // either way.
                    if ((item.udo.Param.index == TeamManager.GetInstance().GetActiveInstanceCount() && lastProcess != null &&lastProcess.session_level<10) 
                        || item.udo.Param.index > TeamManager.GetInstance().GetActiveInstanceCount())
                    {
                        isGo = false;
                        item.btnName.text = TeamManager.GetInstance().GetTeamInstanceStatusName(TeamManager.INSTANCE_CLOSE);
                    }
                    // The level requirement replaces the progress text with a red notice and
                    // blocks entry on top of any lock.
                    if (dbsceneInfo != null && DBActor.LocalActorInfo.level < dbsceneInfo.need_level)
                    {
                        string str = (dbsceneInfo.need_level).ToString();
                        item.des.text = "[ff0000]限入等级：" + str + "级[-]";
                        isGo = false;
                    }
                }
                item.ButtonGo.isEnabled = isGo;
                item.ButtonGo.enabled = isGo;
            }
        }

        protected void UpdateMemberList()
        {
            // Members fill the slots in the order the dictionary enumerates them.
            Dictionary<uint, MemberBaseInfo> list = TeamManager.GetInstance().GetBattleMemberList(0);
            int i = 0;
            MemberItemElem elem = null;
            foreach (MemberBaseInfo memberInfo in list.Values)
            {
                elem = mMemberItems[i];
                elem.name.text = memberInfo.char_name;
                elem.power.text = string.Format("战力: {0}", memberInfo.power_value);
                ItemManager.GetInstance().GetItemIcon(elem.tex, DBActor.GetInstance().GetIconByVocation((byte)memberInfo.char_vocation));
                // The host marker is hidden on every slot, whether filled or empty.
                elem.host.gameObject.SetActive(false);
                i++;
            }

            // Slots after the last member are blanked and given the empty-player icon, so a
            // shrinking team leaves no stale names behind.
            for (int i_test = i; i_test < TeamManager.MAX_MEMBER; i_test++)
            {
                elem = mMemberItems[i_test];
                elem.name.text = "";
                elem.power.text = "";
                ItemManager.GetInstance().GetItemIcon(elem.tex, DBActor.NO_PLAYER_IMAGE);
                elem.host.gameObject.SetActive(false);
            }
        }
        protected void OnNotifyTeamSequenceProcessListCallback()
        {
            UpdateInstanceList();
        }

        protected void OnNotifyTeamSequenceMemberListCallback()
        {
            UpdateMemberList();
        }

        protected void OnNotifyTeamUpdateBattleMasterCallback(byte battle_type)
        {
            UpdateMemberList();
        }

        protected void OnClickRewardButton()
        {
            zenvodor.protocol.c2ss.ReqOpenBox req = new zenvodor.protocol.c2ss.ReqOpenBox();
            req.loot_type = TeamManager.ITEM_LOOT_TYPE;
            // This only asks the server to open the box. The button state and reward text change
            // when CE_LOTTERYBOXUPDATE arrives.
            Net.NetClient.GetInstance().SendData(req.ToBin());
        }

        protected void OnClickDetailButton()
        {
            // Toggles the detail panel. Both close paths reset it to hidden.
            mkPanelDetail.SetActive(!mkPanelDetail.activeSelf);
        }

        protected void OnLotteryBoxUpdate(CEventBaseArgs arg)
        {
            // The reward state is read from UIArenaMgr rather than from the event args, and a null
            // value disables the button.
            zenvodor.protocol.ss2c.ReqLotteryBoxUpdate req = UIArenaMgr.GetInstance().RewardInfo;
            if (req == null)
            {
                ButtonReward.enabled = false;
                ButtonReward.isEnabled = false;
                return;
            }
            if ( req.loot_type == TeamManager.ITEM_LOOT_TYPE )
            {
                // For item loot, status 0 clears the cached text and disables the button. Status 1
                // enables it and caches the reward text. Status 2 shows the text cached by an
                // earlier status 1 and disables the button again.
                if (req.status == 0)
                {
                    reward = "";
                    ButtonReward.enabled = false;
                    ButtonReward.isEnabled = false;
                }
                else if (req.status == 2)
                {
                    UIManager.GetInstance().ShowTextNoticeDlg(reward, "确定", "取消", null, null);
                    ButtonReward.enabled = false;
                    ButtonReward.isEnabled = false;
                }
                else if (req.status == 1)
                {
                    ButtonReward.enabled = true;
                    ButtonReward.isEnabled = true;
                    reward = TeamManager.GetInstance().GetRewardInfo(req);
                }
            }
            else if (req.loot_type == TeamManager.GOLD_LOOT_TYPE)
            {
                // Gold loot builds and shows its reward text at once, whatever the status, and
                // leaves the button state unchanged.
                reward = TeamManager.GetInstance().GetRewardInfo(req);
                UIManager.GetInstance().ShowTextNoticeDlg(reward, "确定", "取消", null, null);
            }
        }

        /// <summary>
        /// Holds the widget references for one member slot, bound once in InitUI.
        /// </summary>
        public class MemberItemElem
        {
            public Transform Root;
            public UITexture tex;
            public UILabel name;
            public UILabel power;
            public UISprite host;
        }

        /// <summary>
        /// Holds the widget references for one cloned instance row, where udo carries the row's
        /// list index used by the lock rule.
        /// </summary>
        public class InstanceItemElem
        {
            public Transform Root;
            public UILabel name;
            public UILabel des;
            public UILabel btnName;
            public UIImageButton ButtonGo;
            public UIMyDragObject udo;
        }
    }
}
