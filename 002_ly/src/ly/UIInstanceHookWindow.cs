/*
 * Drives a window where the player auto-runs ('hooks') an instance a chosen number of times and
 * sees each run's rewards. The count comes from the arrow buttons or the input field and is capped
 * at 100. ResetUI redraws the name, monster list, stamina cost and button states from mInstanceId,
 * mHookCount and mHooking. One button starts a run, or, while hooking, offers to pay to clear the
 * cooldown. Start, stop and speed-up are sent as requests, and the hooking state changes only when
 * HanderServerData handles the start reply or the stop notice; each result notice adds a row and
 * lowers the count.
 */
using UnityEngine;
using ly;
using Net;
using zenvodor;

namespace ly
{
    namespace ui
    {
        public class UIInstanceHookWindow : UIBaseWindow
        {
            UIImageButton mBtnClose = null;

            UIImageButton mBtnLeft = null;
            UIImageButton mBtnRight = null;
                UIImageButton mBtnSpdup = null;

            UITable  mTableResult = null;

            UILabel mLabelInstanceName = null;
                /// <summary>
                /// Four fixed monster slots, filled in order from the hook's monster list; unused
                /// slots are blanked by ResetUI.
                /// </summary>
                UILabel[] mLabelMonsters = new UILabel[4];
                UILabel mLabelVP = null;
                UILabel mLabelCount = null;
                UILabel mLabelRemainTime = null;

            
                UILabel mLabelOK = null;

                UIInput mInputCount = null;
            UITimerHMS mHMStimer = null;

            /// <summary>
            /// Runs requested before starting; after a start reply it holds the server's remaining
            /// count and drops by one per result.
            /// </summary>
            int mHookCount = 1;

            uint mInstanceId = 0;

            /// <summary>
            /// Taken from the start reply and passed to the countdown timer; OnTime lowers it by
            /// one per call, never below zero.
            /// </summary>
            int mRemainTime = 0;

            int mVPPerhook = 0;

            /// <summary>
            /// Set true only by the start reply, and false by RequestHook and the stop notice; it
            /// switches the close and main buttons between two behaviours.
            /// </summary>
            bool mHooking = false;

            string mResultPrefabName = "UI/UIHookResult";
            /// <summary>
            /// Loaded once and cloned for every result row.
            /// </summary>
            Object mResultPrefab = null;
            /// <summary>
            /// ResetUI and the start-reply filter both read mInstanceId, so this is set before the
            /// window is shown.
            /// </summary>
            public uint InstanceID
            {
                set
                {
                    mInstanceId = value;   
                }
            }
            public UIInstanceHookWindow()
            {
                mPrefabName = "UIInstanceHookWindow";

                mResultPrefab = Resources.Load(mResultPrefabName);
            }

            protected override void InitUI()
            {
                base.InitUI();

                GameObject child = FindChild("BtnClose");
                mBtnClose = child.GetComponentInChildren<UIImageButton>();
                child = FindChild("LabelInstanceName");
                mLabelInstanceName = child.GetComponentInChildren<UILabel>();
                child = FindChild("Monster1");
                mLabelMonsters[0] = child.GetComponentInChildren<UILabel>();
                child = FindChild("Monster2");
                mLabelMonsters[1] = child.GetComponentInChildren<UILabel>();
                child = FindChild("Monster3");
                mLabelMonsters[2] = child.GetComponentInChildren<UILabel>();
                child = FindChild("Monster4");
                mLabelMonsters[3] = child.GetComponentInChildren<UILabel>();
                child = FindChild("LabelVPuse");
                mLabelVP = child.GetComponentInChildren<UILabel>();
                child = FindChild("LabelCount");
                mLabelCount = child.GetComponentInChildren<UILabel>();
                child = FindChild("BtnLeft");
                mBtnLeft = child.GetComponentInChildren<UIImageButton>();
                child = FindChild("BtnRight");
                mBtnRight = child.GetComponentInChildren<UIImageButton>();
                child = FindChild("LabelRemainTime");
                mLabelRemainTime = child.GetComponentInChildren<UILabel>();
                mHMStimer = UITimerHMS.Get(mLabelRemainTime.gameObject);
                // The three arguments are hours, minutes and seconds, each padded to two digits,
                // shown in red.
                mHMStimer.StrFomat = "[FF0000]剩余时间：{0:D2}时{1:D2}分{2:D2}秒[-]";
                child = FindChild("BtnSpdup");
                mBtnSpdup = child.GetComponentInChildren<UIImageButton>();
                child = FindChild("ResultRoot");
                mTableResult = child.GetComponentInChildren<UITable>();
                child = FindChild("LabelOK");
                mLabelOK = child.GetComponentInChildren<UILabel>();
                child = FindChild("InputCount");
                mInputCount = child.GetComponentInChildren<UIInput>();
                // All three messages go to the same handler, which branches on the protocol id.
                Game.GetInstance().SubscribeNetNotify(zenvodor.protocol.ss2c.kMSGIDX_REP_START_INSTANCE_HOOK, new Game.DataReplyDelegate(HanderServerData));
                Game.GetInstance().SubscribeNetNotify(zenvodor.protocol.ss2c.KMSGIDX_NOTIFY_STOP_INSTANCE_HOOK, new Game.DataReplyDelegate(HanderServerData));
                Game.GetInstance().SubscribeNetNotify(zenvodor.protocol.ss2c.kMSGIDX_NOTIFY_INSTANCE_HOOK_RESULT, new Game.DataReplyDelegate(HanderServerData));
            }

            protected override void UnInitUI()
            {
                // Mirrors the three subscriptions made in InitUI.
                Game.GetInstance().UnsubscribeNetNotify(zenvodor.protocol.ss2c.kMSGIDX_REP_START_INSTANCE_HOOK, new Game.DataReplyDelegate(HanderServerData));
                Game.GetInstance().UnsubscribeNetNotify(zenvodor.protocol.ss2c.KMSGIDX_NOTIFY_STOP_INSTANCE_HOOK, new Game.DataReplyDelegate(HanderServerData));
                Game.GetInstance().UnsubscribeNetNotify(zenvodor.protocol.ss2c.kMSGIDX_NOTIFY_INSTANCE_HOOK_RESULT, new Game.DataReplyDelegate(HanderServerData));
            }

            protected override void InitEvent()
            {
                base.InitEvent();
             
                mBtnLeft.mOnClickBtn = this.OnBtnLeftClick;
                mBtnRight.mOnClickBtn = this.OnBtnRightClick;
                mBtnClose.mOnClickBtn = this.OnBtnClose;
                mBtnSpdup.mOnClickBtn = this.OnBtnSpdupClick;

                mInputCount.onSubmit = OnInputSubmit;               
            }

            protected override void ResetUI()
            {
                base.ResetUI();

                // Writes the count back so the field shows clamped or server-supplied values.
                mInputCount.text = mHookCount.ToString();

                DBInstance rDB = DBManager.GetInstance().GetDB<DBInstance>();
                DBActor rDBActor = DBManager.GetInstance().GetDB<DBActor>();
                if (rDB != null)
                {
                    // If the instance row is missing, the name and monster labels keep their old
                    // text and mVPPerhook keeps its last value.
                    DBInstance.Instance rInstance = rDB.GetInstance(mInstanceId);

                    if (rInstance != null)
                        mLabelInstanceName.text = rInstance.mName;

                    if (rInstance != null && rInstance.mHards.Count > 0)
                    {
                        // Only the first difficulty entry's hook settings are used.
                        DBInstance.Instance.Hard hard = rInstance.mHards[0];

                        mVPPerhook = hard.mHook.vp;

                        for (int i = 0; i < 4;i++ )
                        {
                            if (i < hard.mHook.mMonsters.Count)
                            {
                                DBInstance.Instance.Hard.Hook.MonsterInfo info = hard.mHook.mMonsters[i];
                                
                                // The display name is looked up in the actor table by the
                                // monster's type id.
                                string year = rDBActor.Table.Select(info.typeId.ToString(), "name");

                                mLabelMonsters[i].text = year + "x[c8c800]" + info.count + "[-]";
                            }
                            else
                            {
                                mLabelMonsters[i].text = "";
                            }
                        }
                    }                    
                }
                // Cost is per-run stamina times the count, e.g. 6 per run with a count of 5 shows
                // 30.
                mLabelVP.text = string.Format("消耗体力:{0}", mVPPerhook * mHookCount);
                // Both the NGUI isEnabled flag and the component's enabled flag are set, so the
                // arrows cannot change the count while hooking.
                mBtnLeft.isEnabled = !mHooking;
                mBtnLeft.enabled = !mHooking;
                mBtnRight.isEnabled = !mHooking;
                mBtnRight.enabled = !mHooking;
                // The main button reads "speed up" while hooking and "start hooking" otherwise,
                // matching OnBtnSpdupClick's two branches.
                mLabelOK.text = mHooking ? "加速" : "开始挂机";
            }

            protected override void ResetVar()
            {
                base.ResetVar();

                mHookCount = 1;
            }

            void OnInputSubmit(string inputString)
            {
                // Non-numeric input gives a count of 0; negative numbers pass through, and only
                // the upper bound of 100 is applied, so "250" becomes 100.
                if (!int.TryParse(inputString, out mHookCount))
                {
                    mHookCount = 0;
                }

                mHookCount = Mathf.Min(mHookCount, 100);

                ResetUI();
            }
            void RequestHook()
            {
                // The count is read from the count label, not the input field; text that does not
                // parse resets both to 1.
                if (!int.TryParse(mLabelCount.text, out mHookCount))
                {
                    mHookCount = 1;
                    mLabelCount.text = mHookCount.ToString();
                }

                // A count of zero or less sends nothing.
                if (mHookCount > 0)
                {
                    zenvodor.protocol.c2ss.ReqStartInstanceHook req = new zenvodor.protocol.c2ss.ReqStartInstanceHook();

                    req.instance_type_idx = mInstanceId;
                    req.hook_count = (uint)mHookCount;

                    // Cleared here and set true only when the server's start reply arrives.
                    mHooking = false;

                    byte[] updata = req.ToBin();

                    NetClient.GetInstance().SendData(updata);
                }
            }
            void OnBtnClose()
            {
                if (!mHooking)
                {
                    Hide();
                }
                else
                {
                    // While hooking, closing asks for confirmation and OnConfirmStopHook stops the
                    // hook first.
                    UIManager.GetInstance().ShowNoticeDlg("正在挂机中，确定要退出吗？", OnConfirmStopHook, null);
                }
            }
            void OnConfirmStopHook(object param)
            {
                zenvodor.protocol.c2ss.ReqStopInstanceHook req = new zenvodor.protocol.c2ss.ReqStopInstanceHook();
                
                NetClient.GetInstance().SendData(req.ToBin());

                // The window hides right after sending, without waiting for the stop notice.
                Hide();
            }

            void OnBtnLeftClick()
            {
                if (!int.TryParse(mLabelCount.text, out mHookCount))
                {
                    mHookCount = 1;
                }

                // Never goes below 1, so a count of 1 stays 1.
                if (mHookCount > 1)
                {
                    --mHookCount;
                }

                ResetUI();
            }

            void OnBtnRightClick()
            {
                if (!int.TryParse(mLabelCount.text, out mHookCount))
                {
                    mHookCount = 1;
                }

                mHookCount++;
                // Capped at 100, the same limit as typed input.
                if (mHookCount > 100)
                {
                    mHookCount = 100;
                }
                ResetUI();
            }

            void OnBtnSpdupClick()
            {
                if (!mHooking)
                {
					// 清除之前的结果
					UIDraggablePanel dragpanel = mTableResult.GetComponent<UIDraggablePanel>();
					
					if(dragpanel != null)
						dragpanel.ResetPosition();
					
                    // Each child is detached before Destroy because Unity delays destruction to
                    // the end of the frame; without it childCount would never fall and this loop
                    // would not end.
                    while (mTableResult.transform.childCount > 0)
                    {
                        Transform drag = mTableResult.transform.GetChild(0);
                        drag.parent = null;
                        Object.Destroy(drag.gameObject);
                    }
                    // The old result rows are cleared before a new start request, so row numbering
                    // restarts at 1.
                    RequestHook();
                }
                else
                {
                    ly.DBInstance rInstanceDB = ly.DBManager.GetInstance().GetDB<ly.DBInstance>();

                    if (rInstanceDB != null)
                    {
                        // mlRemainTime is scaled by 1e-7, which treats it as 100-nanosecond ticks,
                        // to get whole seconds.
                        int seconds = (int)((float)mHMStimer.mlRemainTime * 1e-7f);
                        int second = seconds % 60;
                        int minute = seconds / 60;
                        // Partial minutes round up: 125 seconds gives second 5 and minute 2,
                        // raised to 3.
                        if (second > 0)
                        {
                            minute++;
                        }
                        // The rounded minute count is shown as the bound-gold price; OnSpdupOK
                        // runs only if the player confirms.
                        UIManager.GetInstance().ShowNoticeDlg("是否消耗[ffff00]" + minute + "绑定金币[-]消除挂机冷却时间？[-]", OnSpdupOK, null);
                    }
                }                
            }

            void OnSpdupOK(System.Object param)
            {
                zenvodor.protocol.c2ss.ReqInstanceHookSpeedUp req = new zenvodor.protocol.c2ss.ReqInstanceHookSpeedUp();

                NetClient.GetInstance().SendData(req.ToBin());

                // No local state changes here; the timer and hooking flag update only when the
                // server replies.
                ResetUI();
            }

            void OnTime(ly.CEventBaseArgs arg)
            {
                // Ignored while the window is hidden.
                if (!IsShow)
                {
                    return;
                }

                mRemainTime--;

                if (mRemainTime < 0)
                {
                    mRemainTime = 0;
                }
            }

            public void HanderServerData(ushort protocol, byte[] data)
            {
                // One ByteArray wraps the payload and is read by whichever message type matches.
                ByteArray byteArray = new ByteArray(data);

                if (protocol == zenvodor.protocol.ss2c.kMSGIDX_REP_START_INSTANCE_HOOK)
                {
                    zenvodor.protocol.ss2c.RepStartInstanceHook rep = new zenvodor.protocol.ss2c.RepStartInstanceHook();

                    rep.FromBin(byteArray);

                    // Replies for a different instance are dropped, so only the instance this
                    // window shows is affected.
                    if (rep.instance_type_idx != mInstanceId)
                    {
                        return;
                    }
                    // The server's remaining count and time replace the local values, and the
                    // timer restarts from that time.
                    mHookCount = (int)rep.remain_count;
                    mRemainTime = (int)rep.remain_time;
                    mHMStimer.Reset(mRemainTime);

                    mHooking = true;

                    ResetUI();
                }
                else if (protocol == zenvodor.protocol.ss2c.KMSGIDX_NOTIFY_STOP_INSTANCE_HOOK)
                {
                    mRemainTime = 0;
                    mHMStimer.Reset(mRemainTime);
                    // After a stop the count returns to the default of 1 and the arrows unlock.
                    mHookCount = 1;
                    mHooking = false;
                    ResetUI();
                }
                else if (protocol == zenvodor.protocol.ss2c.kMSGIDX_NOTIFY_INSTANCE_HOOK_RESULT)
                {
                    zenvodor.protocol.ss2c.NotifyInstanceHookResult notify = new zenvodor.protocol.ss2c.NotifyInstanceHookResult();
                    notify.FromBin(byteArray);

                    // A result appends a new row under the table; earlier rows stay until the next
                    // start.
                    GameObject child = Object.Instantiate(mResultPrefab) as GameObject;

                    child.transform.parent = mTableResult.transform;
                    // Local position, rotation and scale are reset after parenting so the row sits
                    // in the table's space before Reposition lays it out.
                    child.transform.localPosition = Vector3.zero;
                    child.transform.localRotation = Quaternion.identity;
                    child.transform.localScale = Vector3.one;

                    UILabel label = child.transform.Find("SecondColumn/Label1_GetExp").GetComponent<UILabel>();
                    // Pet experience is shown only when it is above zero.
                    if (notify.pet_exp > 0)
                        label.text = "人物+" + notify.char_exp.ToString() + "   宠物+" + notify.pet_exp.ToString();
                    else
                        label.text = "人物+" + notify.char_exp.ToString();

                    label = child.transform.Find("FirstColumn/1LabelCurTime").GetComponent<UILabel>();
                    // childCount already includes the new row, so the first result reads run 1,
                    // the second run 2.
                    label.text = "第" + mTableResult.transform.childCount + "次";
                    // An is_success of 0 adds a red note that the bag was full and items were not
                    // received.
                    if (notify.is_success == 0)
                    {
                        label.text += "[FF0000](包裹已满，获取物品失败)[-]";
                    }
                    label = child.transform.Find("SecondColumn/Label2_GetSilver").GetComponent<UILabel>();
                    label.text = notify.silver.ToString();

                    label = child.transform.Find("SecondColumn/Label3_GetHonar").GetComponent<UILabel>();
                    label.text = notify.honor.ToString();

                    label = child.transform.Find("SecondColumn/Label4_GetItem").GetComponent<UILabel>();
                    string items = "";
                    ly.DBItem itemdb = ly.DBManager.GetInstance().GetDB<ly.DBItem>();

                    if (itemdb == null)
                    {
                        Debug.LogError("No item database.");
                    }
                    else
                    {
                        foreach (zenvodor.app.item.DropItem dropitem in notify.drop_items)
                        {
                            // A drop with item type idx 0 or less ends the list; later entries are
                            // not read.
                            if (dropitem.item_type_idx <= 0)
                            {
                                break;
                            }
                            zenvodor.app.item.ItemTypeInfo info = itemdb.GetItemInfoByID(dropitem.item_type_idx);
                            // Drops whose id is not in the item database are skipped; others
                            // append as name x amount with a trailing space.
                            if (info != null)
                            {
                                items += info.name;

                                items += "x" + dropitem.item_amount + " ";
                            }
                        }
                    }
                    label.text = items;
                    // Reposition lays out the new row with the others.
                    mTableResult.Reposition();
                    
                    // Each result uses one run, so the count drops by one and the stamina label
                    // updates.
                    mHookCount--;
                    ResetUI();
                }
            }
        }
    }
	// end namespace ui
}// end namespace ly
