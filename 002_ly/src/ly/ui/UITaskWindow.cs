/*
 * Builds and runs a task list window. Three checkboxes pick which TaskManager dictionary is shown:
 * active, can-accept or schedule tasks. ResetUI clears the rows it made before, then clones the
 * Task0 template once per task and fills in the title, the action buttons, the description and the
 * reward icons. Button clicks either send quest requests through NetClient or open a confirm or
 * item popup. InitUI must find the child widgets before InitEvent wires handlers to them, and
 * UnInitEvent undoes each hookup. Task and actor update events rebuild the list or the refresh
 * panel, but only while the window is shown and the matching tab is checked.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ly.ui
{
    public class UITaskWindow : UIBaseWindow
    {
        /// <summary>
        /// Level threshold for the schedule tab. At or above it, ResetRefreshPanel shows the
        /// refresh panel. In ResetUI, a local actor below it also gets TextureTip shown.
        /// </summary>
        const byte mOpenTachLevel = 20;
        UIButton mCloseBtn;
        UITable mTaskTable;
        UICheckbox mActiveChkbox;
        UICheckbox mCanAcceptChkbox;
        UICheckbox mScheduleChkbox;
        UIPropPopUpDlg PropPopUpDlg;
        UIImageButton mRefreshBtn;
        UILabel mRefreshTimeLabel;
        UITimerHMS mTachTimer;
        UILabel mRemainCountLabel;
        GameObject mTask0;
        /// <summary>
        /// Row clones made by ResetUI. ClearTaskList destroys them at the start of each rebuild.
        /// </summary>
        List<GameObject> mTaskList;
        Transform mRefreshPanel;

        UITexture TextureTip;

        public UITaskWindow():
            base()
        {
            mPrefabName = "UITaskWindow";
            mTaskList = new List<GameObject>();
        }

        protected override void InitUI()
        {
            base.InitUI();

            mFadeInFlag = EFade.F_AlphaScrollUp;
            mFadeOutFlag = EFade.F_AlphaScrollDown;

            mTask0 = FindChild("Task0");
            mRefreshPanel = FindChild("RefreshPanel").transform;
            mRefreshBtn = mRefreshPanel.FindChild("RefreshBtn").GetComponent<UIImageButton>();
            mRefreshTimeLabel = mRefreshPanel.FindChild("RefreshTimeLabel").GetComponent<UILabel>();
            mRemainCountLabel = mRefreshPanel.FindChild("RemainCountLabel").GetComponent<UILabel>();
            // The timer sits on the same node as mRefreshTimeLabel and drives that label's
            // countdown text.
            mTachTimer = mRefreshPanel.FindChild("RefreshTimeLabel").GetComponent<UITimerHMS>();

            GameObject goBtn = FindChild("CloseBtn");
            mCloseBtn = goBtn.GetComponent<UIButton>();

            goBtn = FindChild("TaskTable");
            mTaskTable = goBtn.GetComponent<UITable>();

            goBtn = FindChild("ActiveChkbox");
            mActiveChkbox = goBtn.GetComponent<UICheckbox>();

            goBtn = FindChild("CanAcceptChkbox");
            mCanAcceptChkbox = goBtn.GetComponent<UICheckbox>();

            goBtn = FindChild("ScheduleChkbox");
            mScheduleChkbox = goBtn.GetComponent<UICheckbox>();

            // The active tab starts checked. ResetUI tests the boxes in the order active,
            // can-accept, schedule, so the first checked box wins.
            mActiveChkbox.SetChecked = true;

            TextureTip = FindChild("TextureTip").GetComponent<UITexture>();
            // The tip icon is loaded once here and stays hidden until ResetUI shows it on the
            // schedule tab.
            ItemManager.GetInstance().GetItemIcon(TextureTip, "richangrenwu");

            TextureTip.gameObject.SetActive(false);
        }

        protected override void UnInitUI()
        {
            base.UnInitUI();
        }

        protected override void InitEvent()
        {
            base.InitEvent();

            // The close button is added with +=, while the other handlers are assigned with =.
            // UnInitEvent mirrors each form, using -= and null.
            mCloseBtn.mOnClickBtn += OnClickCloseBtn;

            mActiveChkbox.onStateChange = OnActiveChkStateChange;
            mCanAcceptChkbox.onStateChange = OnCanAcceptChkStateChange;
            mScheduleChkbox.onStateChange = OnScheduleChkStateChange;
            mRefreshBtn.mOnClickBtn = OnClickRefreshBtn;

            // These subscriptions must be removed in UnInitEvent, or the callbacks keep running
            // against this window.
            ClientEventMgr.GetInstance().SubscribeClientEvent(ClientEvent.CE_TASKSUPDATE, OnTasksUpdate);
            ClientEventMgr.GetInstance().SubscribeClientEvent(ClientEvent.CE_ACTOR_BASEINFO_UPDATE, OnActorInfoUpdate);   
        }

        protected override void UnInitEvent()
        {
            base.UnInitEvent();

            ClientEventMgr.GetInstance().UnsubscribeClientEvent(ClientEvent.CE_TASKSUPDATE, OnTasksUpdate);
            ClientEventMgr.GetInstance().UnsubscribeClientEvent(ClientEvent.CE_ACTOR_BASEINFO_UPDATE, OnActorInfoUpdate);   


            mCloseBtn.mOnClickBtn -= OnClickCloseBtn;

            mActiveChkbox.onStateChange = null;
            mCanAcceptChkbox.onStateChange = null;
            mScheduleChkbox.onStateChange = null;
            mRefreshBtn.mOnClickBtn = null;
        }

        protected override void ResetUI()
        {
            base.ResetUI();
            TextureTip.gameObject.SetActive(false);

            // If no box is checked, taskList stays null and the rows already built are left as
            // they are.
            Dictionary<ushort, TaskInfo> taskList = null;
            if (mActiveChkbox.isChecked)
            {
                mRefreshPanel.gameObject.SetActive(false);
                taskList = TaskManager.GetInstance().ActiveTasks;
            }
            else if (mCanAcceptChkbox.isChecked)
            {
                mRefreshPanel.gameObject.SetActive(false);
                taskList = TaskManager.GetInstance().CanAcceptTasks;
            }
            else if (mScheduleChkbox.isChecked)
            {
                ResetRefreshPanel();

                taskList = TaskManager.GetInstance().ScheduleTasks;

                // Below the threshold the tip image appears, yet the schedule tasks are still
                // listed under it.
                if (DBActor.LocalActorInfo.level < mOpenTachLevel)
                {
                    TextureTip.gameObject.SetActive(true);
                }
            }
            if (taskList != null)
            {
                // Old rows are destroyed before new ones are cloned, so rows never pile up across
                // rebuilds.
                ClearTaskList(mTaskList);
                List<TaskInfo> sorttask = new List<TaskInfo>();
                foreach(var kv in taskList)
                {
                    sorttask.Add(kv.Value);
                }

                // Schedule tasks keep the dictionary's enumeration order. The other tabs are
                // sorted with TaskManager.CompareFunc.
                if (!mScheduleChkbox.isChecked)
                {
                    sorttask.Sort(TaskManager.CompareFunc);
                }

                csv.Table db = DBManager.GetInstance().GetDB<DBActor>().Table;

                foreach(TaskInfo taskInfo in sorttask)
                {
                    // Each clone goes under the template's parent with the template's scale and
                    // position. mTaskTable.Reposition then spreads the rows out.
                    GameObject obj = (GameObject)GameObject.Instantiate(mTask0);
                    obj.transform.parent = mTask0.transform.parent;
                    obj.transform.localScale = mTask0.transform.localScale;
                    obj.transform.localPosition = mTask0.transform.localPosition;
                    obj.SetActive(true);
                    // Quest types other than 1, 2 and 3 get an empty type tag.
                    string qType = "";
                    switch (taskInfo.quest_type)
                    {
                        case 1:
                            qType = "主线";
                            break;
                        case 2:
                            qType = "支线";
                            break;
                        case 3:
                            qType = "日常";
                            break;
                    }
                    string qName = taskInfo.quest_name;
                    //任务标题 任务类型 任务名字 任务完成度
                    string labelText = "[0191c9]";
                    if (taskInfo.quest_type == 3)
                    {
                        switch (taskInfo.quest_flags)
                        {
                            case 1:
                                labelText = "[fffac3]";
                                break;

                            case 2:
                                labelText = "[7dff28]";
                                break;

                            case 3:
                                labelText = "[14cdff]";
                                break;

                            case 4:
                                labelText = "[ff23fa]";
                                break;

                            case 5:
                                labelText = "[ff780f]";
                                break;
                        }
                    }
                    // For a type 1 task named X whose finish text is "0/1", this yields
                    // "[0191c9]【主线】X: 0/1[-]". The [-] closes the color tag.
                    labelText = string.Format("{0}【{1}】{2}: {3}[-]", labelText, qType, qName, taskInfo.GetTaskFinishDesc() );

                    obj.transform.FindChild("TaskTitle").GetComponent<UILabel>().text = labelText;

                    UIImageButton actionBtn = obj.transform.FindChild("TaskActionBtn").GetComponent<UIImageButton>();
                    UIImageButton actionBtn2 = obj.transform.FindChild("TaskActionBtn2").GetComponent<UIImageButton>();

                    // Tasks other than type 3 get one button whose label follows status 0, 1 or 2.
                    // Any other status keeps the prefab's label. Clicks go to
                    // OnClickTaskActionBtn.
                    if (taskInfo.quest_type != 3)
                    {
                        actionBtn2.gameObject.SetActive(false);
                        UILabel actionLabel = actionBtn.transform.FindChild("Label").GetComponent<UILabel>();
                        if (taskInfo.status == 0)
                        {
                            actionLabel.text = "接受任务";
                        }
                        else if (taskInfo.status == 1)
                        {
                            actionLabel.text = "立即动身";
                        }
                        else if (taskInfo.status == 2)
                        {
                            actionLabel.text = "完成任务";
                        }

                        actionBtn.Param = taskInfo;
                        actionBtn.mOnClickBtnEx = OnClickTaskActionBtn;
                    }
                    else
                    {
                        // Type 3 tasks use both buttons. The second one is shown and wired to the
                        // abandon handler only in status 1.
                        UILabel actionLabel = actionBtn.transform.FindChild("Label").GetComponent<UILabel>();
                        UILabel actionLabel2 = actionBtn2.transform.FindChild("Label").GetComponent<UILabel>();
                        if (taskInfo.status == 0)
                        {
                            actionLabel.text = "接受任务";
                            actionBtn2.gameObject.SetActive(false);
                        }
                        else if (taskInfo.status == 1)
                        {
                            actionLabel.text = "立即完成";
                            actionLabel2.text = "放弃任务";
                            actionBtn2.Param = taskInfo;
                            actionBtn2.mOnClickBtnEx = OnClickScheduleTaskActionBtn2;
                            actionBtn2.gameObject.SetActive(true);
                        }
                        else if (taskInfo.status == 2)
                        {
                            actionLabel.text = "完成任务";
                            actionBtn2.gameObject.SetActive(false);
                        }


                        actionBtn.Param = taskInfo;
                        actionBtn.mOnClickBtnEx = OnClickScheduleTaskActionBtn;
                    }
                    
                   
                    // NPC names come from the actor table's "name" column, keyed by the NPC id as
                    // a string.
                    string pubNpc = db.Select(taskInfo.begin_npc_id.ToString(), "name");
                    string compNpc = db.Select(taskInfo.end_npc_id.ToString(), "name");
                    List<int> itemList = null;
                    string rewardDesc = taskInfo.GetRewardDesc(out itemList);

                    string desc = "";
                    if (taskInfo.quest_type != 3)
                    {
                        // Only tasks other than type 3 show the issuing and finishing NPCs. Type 3
                        // descriptions carry just the text and the rewards.
                        desc = string.Format("发布NPC: [c8c800]{0}[-]   完成NPC: [c8c800]{1}[-]\n\n任务说明: [c8c800]{2}[-]\n\n任务奖励： {3}",
                                            pubNpc, compNpc, taskInfo.quest_desc, rewardDesc);
                    }
                    else
                    {
                        desc = string.Format("任务说明: [c8c800]{0}[-]\n\n任务奖励： {1}",
                                             taskInfo.quest_desc, rewardDesc);
                    }
                    Transform splitter = obj.transform.FindChild("Tween/TaskDesc");
                    splitter.GetComponent<UILabel>().text = desc;

                    Transform itemGrid = obj.transform.FindChild("Tween/RewardItemGrid");
                    taskInfo.GetRewardDesc(out itemList);
                    int index = 0;
                    DBItem dbItem = DBManager.GetInstance().GetDB<DBItem>();

                    zenvodor.app.item.ItemTypeInfo itemInfo = null;
                    UIButton itemBtn = null;

                    // Reward ids fill the grid slots in order and stop when the slots run out.
                    // index still advances when an id has no item info, so that slot keeps its
                    // prefab content. Slots past the last id are not touched.
                    foreach (int itemId in itemList)
                    {
                        if (index >= itemGrid.GetChildCount())
                        {
                            break;
                        }
                        itemInfo = dbItem.GetItemInfoByID((uint)itemId);
                        if (itemInfo != null)
                        {
                            Transform itemItemNode = itemGrid.GetChild(index);
                            itemBtn = itemItemNode.GetComponent<UIButton>();
                            if (itemBtn != null)
                            {
                                itemBtn.Param = itemInfo;
                                itemBtn.mOnClickBtnEx = OnClickItemBtn;
                            }

                            UITexture texIcon = itemItemNode.FindChild("Texture").GetComponent<UITexture>();
                            if (texIcon != null)
                            {
                                ItemManager.GetInstance().GetItemIcon(texIcon, itemInfo.icon);
                            }
                        }
                        index++;
                    }
                    mTaskList.Add(obj);
                    // The table is repositioned after every row is added, so the layout is current
                    // even partway through the loop.
                    mTaskTable.Reposition();
                }
            }
        }

        protected override void ResetVar()
        {
            base.ResetVar();
        }

        protected override void HideUI()
        {
            base.HideUI();
        }

        /// <summary>
        /// In play mode each row is detached before Destroy, because Destroy only takes effect at
        /// the end of the frame and the rebuild would still find it as a child. Outside play mode
        /// DestroyImmediate is used, since Destroy cannot be used there.
        /// </summary>
        void ClearTaskList(List<GameObject> objList)
        {
            if (objList == null)
            {
                return;
            }

            foreach (var obj in objList)
            {
                if (Application.isPlaying)
                {
                    obj.transform.parent = null;
                    GameObject.Destroy(obj);
                }
                else
                {
                    GameObject.DestroyImmediate(obj);
                }

            }
            objList.Clear();
        }

        /// <summary>
        /// Shows the refresh panel only for a local player at or above the threshold; otherwise it
        /// hides the panel and zeroes TaskManager.CurRefreshTime.
        /// </summary>
        void ResetRefreshPanel()
        {
            Actor localPlayer = Game.GetInstance().GetLocalPlayer();
            if (localPlayer != null && localPlayer.Level >= mOpenTachLevel)
            {
                mRefreshPanel.gameObject.SetActive(true);

                uint leftTime = Game.GetInstance().mServerCDCtrl.GetCDRemainTime(103);
                // A remaining time of 0 or UInt32.MaxValue both count as no cooldown.
                if (leftTime == 0 || UInt32.MaxValue == leftTime)
	            {
                    leftTime = 0;
	            }
                
                // leftTime is in milliseconds, so 3600000 is one hour. For example, 5400000
                // selects the hour format, and Reset then gets 5400 seconds, which shows as
                // 01:30:00. Shorter times keep whatever format the timer already has.
                if (leftTime >= 3600000)
                {
                    mTachTimer.StrFomat = "{0:D2}:{1:D2}:{2:D2}";
                }

                mTachTimer.Reset((float)leftTime * 0.001f);

                TaskManager.GetInstance().CurRefreshTime = leftTime;

                int maxFinishTimes = (int)localPlayer.ActorAttribute.tach_can_finish_times;
                int freeRefreshTimes = (int)localPlayer.ActorAttribute.tach_can_refresh_times;

                Transform childNode = mRefreshBtn.transform.FindChild("Label");
                UILabel refLable = childNode.GetComponent<UILabel>();
                // With one or more free refreshes left, the button shows that count. Otherwise it
                // shows the paid label.
                if (freeRefreshTimes >= 1)
                {
                    refLable.text = string.Format("免费刷新({0})", freeRefreshTimes);
                }
                else
                {
                    refLable.text = "立即刷新";
                }

                // Shows 10 minus the attribute over 10. An attribute of 3 gives "7/10".
                mRemainCountLabel.text = string.Format("{0}/10", 10 - maxFinishTimes);
            }
            else
            {
                mRefreshPanel.gameObject.SetActive(false);
                TaskManager.GetInstance().CurRefreshTime = 0;
            }
        }

        void OnClickCloseBtn()
        {
            Hide();
        }

        void OnActiveChkStateChange(bool isCheck)
        {
            // Uncheck events are ignored, so switching tabs rebuilds only once, from the box that
            // became checked.
            if (isCheck)
            {
                ResetUI();
            }
        }

        void OnCanAcceptChkStateChange(bool isCheck)
        {
            if (isCheck)
            {
                ResetUI();
            }
        }

        void OnScheduleChkStateChange(bool isCheck)
        {
            if (isCheck)
            {
                ResetUI();
            }
        }

        /// <summary>
        /// The window hides first, then the task goes to TaskManager.TaskAction.
        /// </summary>
        void OnClickTaskActionBtn(UIImageButton btn)
        {
            TaskInfo taskInfo = (TaskInfo)btn.Param;
            if (taskInfo == null)
            {
                return;
            }
            Hide();
            TaskManager.GetInstance().TaskAction(taskInfo);
        }

        /// <summary>
        /// Status 0 sends an accept request and status 2 sends a commit request. Status 1 opens a
        /// confirm dialog for a 20 gold instant finish and passes taskInfo as the dialog data that
        /// OnConfirmPay receives.
        /// </summary>
        void OnClickScheduleTaskActionBtn(UIImageButton btn)
        {
            TaskInfo taskInfo = (TaskInfo)btn.Param;
            if (taskInfo != null)
            {
                if (taskInfo.status == 0)
                {
                    zenvodor.protocol.c2ss.ReqQuestAccept req = new zenvodor.protocol.c2ss.ReqQuestAccept();
                    req.quest_idx = taskInfo.type_idx;  //任务id
                    Net.NetClient.GetInstance().SendData(req.ToBin());
                }
                else if (taskInfo.status == 2)
                {
                    zenvodor.protocol.c2ss.ReqQuestCommit req = new zenvodor.protocol.c2ss.ReqQuestCommit();
                    req.quest_idx = taskInfo.type_idx;  //任务id
                    Net.NetClient.GetInstance().SendData(req.ToBin());
                }
                else if (taskInfo.status == 1)
                {
                    string str = string.Format("是否花费[ffff00]{0}[-]金币直接完成任务?\n（优先使用绑定金币）", 20);
                    UIManager.GetInstance().ShowNoticeDlg(str, OnConfirmPay, null, taskInfo);
                }
            }
            else
            {
                UINotifyMessageManager.GetInstance().ShowMessage("任务信息获取错误");
            }
            
        }

        /// <summary>
        /// Abandoning is sent only in status 1. Any other status shows a notice instead.
        /// </summary>
        void OnClickScheduleTaskActionBtn2(UIImageButton btn)
        {
            TaskInfo taskInfo = (TaskInfo)btn.Param;
            if (taskInfo != null)
            {
                if (taskInfo.status == 1)
                {
                    zenvodor.protocol.c2ss.ReqQuestAbandon req = new zenvodor.protocol.c2ss.ReqQuestAbandon();
                    req.quest_idx = taskInfo.type_idx;  //任务id
                    Net.NetClient.GetInstance().SendData(req.ToBin());
                }
                else
                {
                    UINotifyMessageManager.GetInstance().ShowMessage("任务没有接受，不能放弃");
                }
            }
            else
            {
                UINotifyMessageManager.GetInstance().ShowMessage("任务信息获取错误");
            }
        }

        /// <summary>
        /// The popup window is fetched lazily and then reused. Its placement uses the button's
        /// position and collider size, or a 10 by 10 fallback when the button has no BoxCollider.
        /// </summary>
        void OnClickItemBtn(UIButton btn)
        {
            zenvodor.app.item.ItemTypeInfo itemInfo = (zenvodor.app.item.ItemTypeInfo)btn.Param;
            if (itemInfo == null)
            {
                return;
            }
            if (PropPopUpDlg == null)
            {
                PropPopUpDlg = UIAutoAlignWindowManager.GetInstance().GetPropPopUpWindow();
            }

            if (PropPopUpDlg != null)
            {
                PropPopUpDlg.Param.group = (int)ePopupType.POPUP_TYPE_ITEM;
                PropPopUpDlg.Param.id = itemInfo.type_idx;
                PropPopUpDlg.Param.index = 65535;
                PropPopUpDlg.CallerPos = btn.transform.position;
                BoxCollider boxCollider = btn.GetComponent<BoxCollider>();
                if (boxCollider != null)
                {
                    PropPopUpDlg.CallerSize = boxCollider.size;
                }
                else
                {
                    PropPopUpDlg.CallerSize = new Vector3(10, 10, 0);
                }
                PropPopUpDlg.ShowCommon();
            }
        }

        void OnClickRefreshBtn()
        {
            Actor localPlayer = Game.GetInstance().GetLocalPlayer();
            if (localPlayer == null)
            {
                return;
            }

            Dictionary<ushort, TaskInfo> scheduleTasks = TaskManager.GetInstance().ScheduleTasks;

            // Counts schedule tasks still in status 0. With none of those and exactly 5 tasks,
            // refreshing is refused. For example, 5 tasks all in status 1 are blocked, while 5
            // tasks with one in status 0 go on.
            int uncompleteNum = 0;
            foreach (ushort key in scheduleTasks.Keys)
            {
                TaskInfo taskInfo = scheduleTasks[key];
                if (taskInfo.status == 0)
                {
                    uncompleteNum++;
                }
            }
            if (uncompleteNum == 0 && scheduleTasks.Count  == 5 )
            {
                UINotifyMessageManager.GetInstance().ShowMessage("日常任务已接满，无需刷新");
                return;
            }

            // A free refresh is sent at once. Without one, the player must confirm a 10 gold
            // refresh, which OnConfirmRefreshPay then sends.
            int freeRefreshTimes = (int)localPlayer.ActorAttribute.tach_can_refresh_times;
            if (freeRefreshTimes >= 1)
            {
                zenvodor.protocol.c2ss.ReqQuestTachRefresh req = new zenvodor.protocol.c2ss.ReqQuestTachRefresh();
                Net.NetClient.GetInstance().SendData(req.ToBin());
                return;
            }


            string str = string.Format("是否花费[ffff00]{0}[-]金币刷新日常任务？\n（优先使用绑定金币)", 10);
            UIManager.GetInstance().ShowNoticeDlg(str,OnConfirmRefreshPay);
        }

        void OnConfirmPay(object data)
        {
            // data is the TaskInfo that OnClickScheduleTaskActionBtn handed to ShowNoticeDlg.
            TaskInfo taskInfo = (TaskInfo)data;

            zenvodor.protocol.c2ss.ReqQuestTachAutoFinish req = new zenvodor.protocol.c2ss.ReqQuestTachAutoFinish();
            req.quest_idx = taskInfo.type_idx;  //任务id
            Net.NetClient.GetInstance().SendData(req.ToBin());
        }

        void OnConfirmRefreshPay(object data)
        {
            zenvodor.protocol.c2ss.ReqQuestTachRefresh req = new zenvodor.protocol.c2ss.ReqQuestTachRefresh();
            Net.NetClient.GetInstance().SendData(req.ToBin());
        }

        void OnTasksUpdate(CEventBaseArgs data)
        {
            if (!IsShow)
            {
                return;
            }
            // Type 0 always rebuilds. Types 1, 2 and 3 rebuild only when the active, can-accept or
            // schedule tab, in that order, is checked. Other values do nothing.
            int updateType = (int)data.arg;

            if (updateType == 0)
            {
                ResetUI();
                return;
            }
            else if (updateType == 1)
            {
                if (mActiveChkbox.isChecked)
                {
                    ResetUI();
                    return;
                }
            }
            else if (updateType == 2)
            {
                if (mCanAcceptChkbox.isChecked)
                {
                    ResetUI();
                    return;
                }
            }
            else if (updateType == 3)
            {
                if (mScheduleChkbox.isChecked)
                {
                    ResetUI();
                }
            }

        }

        void OnActorInfoUpdate(CEventBaseArgs data)
        {
            CEventActorArgs arg = (CEventActorArgs)data;

            Actor updateActor = arg.Act;
            zenvodor.app.unit.UnitID localPlayerID = Game.GetInstance().LocalPlayerID;
            // Only updates for the local player, while the schedule tab is shown, refresh the
            // panel. The task rows are not rebuilt.
            if (updateActor && updateActor.UID.Equals(localPlayerID) && IsShow
                && mScheduleChkbox.isChecked)
            {
                ResetRefreshPanel();
            }
        }
    }   
}
