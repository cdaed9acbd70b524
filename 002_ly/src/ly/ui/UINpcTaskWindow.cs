/*
 * Shows an NPC's talk window with the NPC's name, chat text, portrait and an optional voice line,
 * plus one button row per task in a list given beforehand and a shop row when the NPC type is 1.
 * Callers must call InitNpcData and InitTaskData before the window resets, because ResetUI returns
 * early without an NPC and reads mTaskList as given. Rows are cloned from a template child, kept
 * in mTaskObjList, and destroyed on every reset and on Hide. The voice line uses one AudioSource
 * held in static fields, so all instances share it. Clicking a task opens the selected-task
 * window, and clicking the shop row asks the main map window to open a shop.
 */
using System;
using System.Collections.Generic;
using ly;
using UnityEngine;

namespace ly.ui
{
    public class UINpcTaskWindow : UIBaseWindow
    {
        /// <summary>
        /// Replaced by InitTaskData with the caller's list reference, so later edits to that list
        /// show up on the next ResetUI.
        /// </summary>
        private List<TaskInfo> mTaskList = new List<TaskInfo>();
        private Npc mNpc = null;

        private UIImageButton mCloseBtn;
        private UILabel mNpcTalkLabel;
        private UILabel mPlayerNameLabel;
        private UIGrid mTaskTable;
        private UITexture mPlayerImg;
        private GameObject downArow;

        GameObject mTaskObj;
        /// <summary>
        /// Holds the row clones that ResetUI creates from mTaskObj, including the shop row.
        /// ClearTaskObj destroys them.
        /// </summary>
        private List<GameObject> mTaskObjList = new List<GameObject>();
        private UIDraggablePanel dragPanel;
        
        /// <summary>
        /// The static source and the last speaker's obj_idx are shared by every instance of this
        /// window. A second open for the same NPC can then leave a clip that is still playing
        /// alone. SLastSpeakNPC starts at 0.
        /// </summary>
        static AudioSource SCurrentSource = null;
        static uint SLastSpeakNPC = 0;

        public UINpcTaskWindow():base()
        {
            mPrefabName = "UINpcTaskWindow";
        }

        /// <summary>
        /// 初始化UI
        /// </summary>
        protected override void InitUI()
        {
            base.InitUI();

            GameObject obj = FindChild("CloseBtn");
            mCloseBtn = obj.GetComponent<UIImageButton>();

            obj = FindChild("NpcTalkLabel");
            mNpcTalkLabel = obj.GetComponent<UILabel>();

            obj = FindChild("PlayerNameLabel");
            mPlayerNameLabel = obj.GetComponent<UILabel>();

            obj = FindChild("TaskTable");
            mTaskTable = obj.GetComponent<UIGrid>();

            mPlayerImg = FindChild("PlayerImg").GetComponent<UITexture>();

            // Task0 is the template for the rows. Each clone takes its parent, local position and
            // scale, and mTaskTable.Reposition then spreads the clones out.
            mTaskObj = FindChild("Task0");

            // 关闭时需要隐藏
            mbIsDestroyWhenHide = false;

            downArow = FindChild("SpriteDown");

            // ResetUI uses the drag panel to scroll the task list back to the start on each open.
            dragPanel = FindChild("TaskPanel").GetComponent<UIDraggablePanel>();
        }


        protected override void UnInitUI()
        {
            base.UnInitUI();
        }

        protected override void InitEvent()
        {
            base.InitEvent();

            // UnInitEvent removes this handler again, so a re-initialised window does not call
            // Hide twice per click.
            mCloseBtn.mOnClickBtn += OnClickCloseBtn;
        }

        protected override void UnInitEvent()
        {
            base.UnInitEvent();

            mCloseBtn.mOnClickBtn -= OnClickCloseBtn;
        }

        protected override void ResetUI()
        {
            // With no NPC set, the whole reset is skipped, including base.ResetUI.
            if (mNpc == null)
                return;

            base.ResetUI();

            this.dragPanel.SetDragAmount(0f, 0f, false);

            NGUITools.PlaySound(UIManager.GetInstance().UIMain.OpenSound, 1f, 1f);

            DBMap.NpcData npcData = mNpc.mNpcData;

            mPlayerNameLabel.text = mNpc.mName;
            mNpcTalkLabel.text = npcData.chat;
            // The portrait is loaded only when the NPC data names an image. Otherwise the texture
            // keeps whatever it showed before.
            if (npcData.img.Length > 0)
                ItemManager.GetInstance().GetItemIcon(mPlayerImg, npcData.img);

            // A new voice line is set up only when the NPC differs from the last speaker, no
            // source exists yet, or the last clip has stopped. For example, if NPC 7 is reopened
            // while its clip still plays, this block is skipped and the clip goes on.
            if (SLastSpeakNPC != npcData.obj_idx || SCurrentSource == null || !SCurrentSource.isPlaying)
            {
                string strDialogFile = string.Empty;
                if (SCurrentSource != null)
                {
                    Debug.Log("abc");
                }
                if (npcData.dialog_audio.Length > 0)
                { 
                    // Random.Range with int bounds excludes the upper bound, so with three entries
                    // the index is 0, 1 or 2.
                    int num = UnityEngine.Random.Range(0, npcData.dialog_audio.Length);
                    strDialogFile = npcData.dialog_audio[num];
                }
                // If the NPC has no audio entries, nothing changes here, and SLastSpeakNPC keeps
                // the previous speaker.
                if(strDialogFile.Length>0)
                {
                    if (SCurrentSource != null)
                    {
                        // The old clip is stopped only when the speaker changes. For the same NPC
                        // the source has already finished, because it reached this block by not
                        // playing.
                        if(SLastSpeakNPC != npcData.obj_idx)
                        {
                            SCurrentSource.Stop();
                        }
                    }
                    else
                    {
                        // The source is created once, on the main camera, and reused for all later
                        // NPCs. Loop is turned off so that isPlaying becomes false when the line
                        // ends.
                        SCurrentSource = Game.GetInstance().MainInterface.camera.gameObject.AddComponent<AudioSource>();
                        SCurrentSource.loop = false;
                    }
                    AudioClip clip = UnityEngine.Resources.Load(strDialogFile) as AudioClip;
                    SCurrentSource.clip = clip;
                    EffectManager.InitSound(SCurrentSource);
                    SLastSpeakNPC = npcData.obj_idx;
                }
            }

            // Old rows are removed first so that repeated opens do not stack duplicate rows.
            ClearTaskObj();

            if (mTaskObj != null)
            {
                // The down-arrow sprite is active only for three or more tasks. Two tasks hide it.
                if (mTaskList.Count > 2)
                {
                    downArow.SetActive(true);
                }
                else
                {
                    downArow.SetActive(false);
                }

                int i = 0;
                foreach (TaskInfo taskInfo in mTaskList)
                {
                    GameObject taskObject = (GameObject)GameObject.Instantiate(mTaskObj);
                    taskObject.transform.parent = mTaskObj.transform.parent;
                    taskObject.transform.localPosition = mTaskObj.transform.localPosition;
                    taskObject.transform.localScale = mTaskObj.transform.localScale;
                    taskObject.SetActive(true);
                    // Clones are named Task_0, Task_1 and so on, in list order.
                    taskObject.name = string.Format("Task_{0}", i);

                    mTaskObjList.Add(taskObject);

                    UIImageButton btn = taskObject.transform.FindChild("TaskBtn").GetComponent<UIImageButton>();
                    // The TaskInfo travels on the button and comes back through OnClickTaskBtn, so
                    // no index lookup is needed.
                    btn.Param = taskInfo;
                    btn.mOnClickBtnEx = OnClickTaskBtn;

                    TweenAlpha ta = btn.transform.Find("Background").GetComponent<TweenAlpha>();
                    // Only the first row's background alpha tween runs, which marks that row out
                    // from the others.
                    if (i == 0)
                    {
                        ta.enabled = true;
                    }
                    else
                    {
                        ta.enabled = false;
                    }

                    UILabel label = taskObject.transform.FindChild("TaskLabel").GetComponent<UILabel>();
                    string strType = "";
                    // Quest types 1 to 3 map to a type label. Any other value leaves the brackets
                    // empty.
                    switch (taskInfo.quest_type)
                    {
                        case 1: strType = "主线"; break;
                        case 2: strType = "支线"; break;
                        case 3: strType = "日常"; break;
                        default: break;
                    }

                    string strStatus = "";
                    string strColor = "[ffffff]";
                    switch (taskInfo.status)
                    {
                        case 0:     // 可接
                            {
                                // Status 0 compares the player's level with the first accept
                                // requirement, so accept_required must have at least one entry.
                                // For example, level 18 against 20 gives a red "20级", and level 20
                                // gives yellow "可接".
                                if (DBActor.LocalActorInfo.level < taskInfo.accept_required[0].val)
                                {
                                    strColor = "[ff0000]";
                                    string strNeed = "";
                                    strNeed = string.Format("{0}", taskInfo.accept_required[0].val);
                                    strNeed += "级";
                                    strStatus = strNeed;
                                }
                                else
                                {
                                    strColor = "[ffff00]";
                                    strStatus = "可接";
                                }
                            }
                            break;
                        case 1:     // 已接
                            strColor = "[e68c2d]";
                            strStatus = "已接";
                            break;
                        case 2:     // 完成
                            strColor = "[199128]";
                            strStatus = "完成";
                            break;
                        case 3:     // 终结
                            strColor = "[ffffff]";
                            strStatus = "终结";
                            break;
                        default:
                            break;
                    }
                    // The label is a color tag, the type in 【】, the quest name and the status in
                    // （）. The closing [-] ends the color. For example: [ffff00]【主线】Name（可接）[-].
                    label.text = string.Format("{0}【{1}】{2}（{3}）[-]",
                        strColor, strType, taskInfo.quest_name, strStatus);

                    ++i;
                }

                // The layout is redone once, after all task rows are in place.
                mTaskTable.Reposition();
            }

            // NPC type 1 adds a shop row built from the same template. It goes into mTaskObjList,
            // so ClearTaskObj removes it too.
            if (npcData.type == 1)      // 商店
            {
                GameObject shopObject = (GameObject)GameObject.Instantiate(mTaskObj);
                shopObject.transform.parent = mTaskObj.transform.parent;
                shopObject.transform.localPosition = mTaskObj.transform.localPosition;
                shopObject.transform.localScale = mTaskObj.transform.localScale;
                shopObject.SetActive(true);

                mTaskObjList.Add(shopObject);

                UIImageButton btn = shopObject.transform.FindChild("TaskBtn").GetComponent<UIImageButton>();
                // The shop button carries no Param, because OnClickShopBtn needs no task data.
                btn.mOnClickBtn = OnClickShopBtn;

                UILabel label = shopObject.transform.FindChild("TaskLabel").GetComponent<UILabel>();
                label.text = "[ffff00]神秘商店[-]";

                mTaskTable.Reposition();
            }
        }

        protected override void ResetVar()
        {
            base.ResetVar();
        }

        public override void Hide()
        {
            // The window is kept when hidden (mbIsDestroyWhenHide is false), so the cloned rows
            // are destroyed here explicitly.
            base.Hide();

            // 清除任务按钮
            ClearTaskObj();
        }

        private void ClearTaskObj()
        {
            foreach (GameObject go in mTaskObjList)
            {
                // Each clone is destroyed at once rather than at the end of the frame. The list is
                // emptied afterwards so that no destroyed objects remain in it.
                Main.DestroyObjImmediate(go);
            }

            mTaskObjList.Clear();
        }

        /// <summary>
        /// npc任务
        /// </summary>
        public List<TaskInfo> NpcTaskList
        {
            get
            {
                return mTaskList;
            }
        }

        /// <summary>
        /// 加载数据
        /// </summary>
        /// <param name="taskList"></param>
        public void InitTaskData(List<TaskInfo> taskList)
        {
            mTaskList = taskList;
        }

        /// <summary>
        /// 保存npc信息
        /// </summary>
        /// <param name="npc"></param>
        public void InitNpcData(Npc npc)
        {
            mNpc = npc;
        }

        private void OnClickCloseBtn()
        {
            Hide();
        }

        private void OnClickTaskBtn(UIImageButton btn)
        {
            // Param was set to the row's TaskInfo in ResetUI.
            TaskInfo info = (TaskInfo)btn.Param;

            // An existing selected-task window is reused. One is created only when none exists.
            UINpcSelectedTaskWindow wnd = (UINpcSelectedTaskWindow)UIManager.GetInstance().GetWindow("UINpcSelectedTaskWindow");

            if (wnd == null)
                wnd = (UINpcSelectedTaskWindow)UIManager.GetInstance().CreateWindow("UINpcSelectedTaskWindow");

            if (wnd != null)
            {
                wnd.InitTaskData(mNpc, info);
                wnd.Show();
                // The main map is told, through CE_MAINMAPCHILDWND, that this window is now open
                // as its child.
                ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_MAINMAPCHILDWND, new CEventBaseArgs(wnd));
            }
        }

        private void OnClickShopBtn()
        {
            // The shop opens only if the main map window exists. The goods string and the shop
            // type values are passed through as they stand.
            UIBaseWindow wnd = UIManager.GetInstance().GetWindow("UIMainmapWindow");
            if (wnd != null)
            {
                ((UIMainmapWindow)wnd).OpenShop("50006,50010", (byte)EShopType.EST_General, (byte)EShopOpenType.ESTOT_Jump);
            }
        }
    }
}
