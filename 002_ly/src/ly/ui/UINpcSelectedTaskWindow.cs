/*
 * Shows an NPC's dialogue for a single task and lets the player accept it, commit it, or step
 * through a multi-part accept conversation. InitTaskData stores the NPC and TaskInfo. ResetUI then
 * fills the portrait and name and calls SetTaskPanel with the task's status. SetTaskPanel picks
 * which of four child panels is active, sets the NPC text and fills the reward slots. For a
 * conversation with several steps, SetTaskPanel and OnClickTalkBtn share mCurTalkIdx and clone the
 * Task0 template into mTaskObjList; ClearTaskObj destroys those clones before each new one is made
 * and when the window hides. Reward slots send their clicks to OnClickItemBtn, which opens an item
 * pop-up placed next to the clicked slot.
 */
using System;
using System.Collections.Generic;
using ly;
using zenvodor.app.item;
using UnityEngine;

namespace ly.ui
{
    public class UINpcSelectedTaskWindow : UIBaseWindow
    {        
        /// <summary>
        /// Task being shown, set only by InitTaskData. While it is null, ResetUI skips
        /// SetTaskPanel, and the accept and finish buttons show an error notification instead of
        /// calling TaskManager.
        /// </summary>
        private TaskInfo mTaskInfo = null;

        private UIImageButton mAcceptTaskBtn = null;
        private UIImageButton mFinishTaskBtn = null;
        private UIImageButton mCloseBtn = null;

        private UILabel mNpcTalkLabel = null;
        private UILabel mPlayerNameLabel = null;

        /// <summary>
        /// Reward text for the accept panel; mFinishRewardLabel below holds the same kind of text
        /// for the finish panel.
        /// </summary>
        UILabel mRewardLabel = null;
        UILabel mFinishRewardLabel = null;
        UITexture mPlayerImg = null;
        /// <summary>
        /// Fetched from UIAutoAlignWindowManager on the first reward click and reused on every
        /// later click.
        /// </summary>
        private UIPropPopUpDlg PropPopUpDlg = null;

        /// <summary>
        /// Grid that lays out the cloned answer buttons after each one is added.
        /// </summary>
        private UIGrid mTaskTable = null;

        /// <summary>
        /// SetTaskPanel and OnClickTalkBtn switch these panels on and off together. Status 0 and
        /// the talk steps leave at most one of them active.
        /// </summary>
        GameObject mAcceptedPanel = null;
        GameObject mCanAcceptPanel = null;
        GameObject mCanFinishPanel = null;
        GameObject mCanAcceptTalkPanel = null;

        /// <summary>
        /// Template for the answer button. Each clone copies its parent, local position and local
        /// scale, so it appears where the template sits.
        /// </summary>
        private GameObject mTaskObj = null;
        /// <summary>
        /// Answer-button clones currently on screen. ClearTaskObj destroys every entry and empties
        /// the list.
        /// </summary>
        private List<GameObject> mTaskObjList = new List<GameObject>();

        /// <summary>
        /// The children of these transforms form a fixed pool of reward slots. Rewards beyond the
        /// child count are not shown.
        /// </summary>
        Transform mRewardTableTrans = null;
        Transform mFinishRewardTableTrans = null;
        /// <summary>
        /// Whole reward blocks (label plus slots). Each is repositioned after slots are switched on
        /// or off so the layout closes gaps.
        /// </summary>
        UITable mAllRewardTable;
        UITable mAllFinishRewardTable;

        private Npc mNpc = null;
        /// <summary>
        /// Index into accept_talks of the step on screen. SetTaskPanel resets it to 0 when it
        /// starts a multi-step talk, and OnClickTalkBtn advances it.
        /// </summary>
        private int mCurTalkIdx = 0;

        public UINpcSelectedTaskWindow()
        {
            mPrefabName = "UINpcSelectedTaskWindow";
        }

        protected override void InitUI()
        {
            base.InitUI();

            GameObject to = FindChild( "AcceptTaskBtn" );
            mAcceptTaskBtn = to.GetComponent<UIImageButton>();

            to = FindChild("FinishTaskBtn");
            mFinishTaskBtn = to.GetComponent<UIImageButton>();

            to = FindChild("CloseBtn");
            mCloseBtn = to.GetComponent<UIImageButton>();

            to = FindChild("NpcTalkLabel");
            mNpcTalkLabel = to.GetComponent<UILabel>();

            to = FindChild("PlayerNameLabel");
            mPlayerNameLabel = to.GetComponent<UILabel>();

            // Each reward label and slot parent is looked up by a path relative to its own block,
            // so the accept and finish blocks can reuse the child name RewardWord.
            var RewardTrans = FindChild("AllRewardTable").transform;
            mAllRewardTable = RewardTrans.GetComponent<UITable>();
            
            mRewardLabel = RewardTrans.FindChild("RewardWord/RewardLabel").GetComponent<UILabel>();
            mRewardTableTrans = RewardTrans.FindChild("RewardTable");

            var FinishRewardTrans = FindChild("AllFinishRewardTable").transform;
            mAllFinishRewardTable = FinishRewardTrans.GetComponent<UITable>();
            mFinishRewardLabel = FinishRewardTrans.FindChild("RewardWord/FinishRewardLabel").GetComponent<UILabel>();
            mFinishRewardTableTrans = FinishRewardTrans.FindChild("FinishRewardTable");

            mPlayerImg = FindChild("PlayerImg").GetComponent<UITexture>();

            to = FindChild("TaskTable");
            mTaskTable = to.GetComponent<UIGrid>();

            mAcceptedPanel = FindChild("AcceptedPanel");
            mCanAcceptPanel = FindChild("CanAcceptPanel");
            mCanFinishPanel = FindChild("CanFinishPanel");
            mCanAcceptTalkPanel = FindChild("CanAcceptTalkPanel");

            // Task0 is only kept as a template; the answer buttons actually shown are clones of
            // it.
            mTaskObj  = FindChild("Task0");
        }

        protected override void UnInitUI()
        {
            base.UnInitUI();
        }

        protected override void InitEvent()
        {
            base.InitEvent();

            // UnInitEvent clears these same three delegates, so the two methods must stay paired.
            mAcceptTaskBtn.mOnClickBtn = OnClickAcceptTaskBtn;
            mFinishTaskBtn.mOnClickBtn = OnClickFinishTaskBtn;
            mCloseBtn.mOnClickBtn = OnClickCloseBtn;
        }

        protected override void UnInitEvent()
        {
            base.UnInitEvent();

            mAcceptTaskBtn.mOnClickBtn = null;
            mFinishTaskBtn.mOnClickBtn = null;
            mCloseBtn.mOnClickBtn = null;
        }

        protected override void ResetUI()
        {
            base.ResetUI();
            // The open sound plays on every reset, before any content is filled in.
            NGUITools.PlaySound(UIManager.GetInstance().UIMain.OpenSound);

            // The portrait and name are only set when the NPC has a non-empty img. Otherwise both
            // widgets keep their previous contents.
            if( mNpc != null && mNpc.mNpcData.img != "" )
            {
                ItemManager.GetInstance().GetItemIcon( mPlayerImg, mNpc.mNpcData.img );
                mPlayerNameLabel.text = mNpc.mName;
            }

            if( mTaskInfo != null )
            {
                // The stored status selects the panel. The live task state is not re-read here.
                SetTaskPanel( mTaskInfo.status );
            }
        }

        protected override void ResetVar()
        {
            base.ResetVar();
        }

        protected override void HideUI()
        {
            base.HideUI();
            // Destroying the clones on hide keeps answer buttons from piling up when the window is
            // reopened.
            ClearTaskObj();
        }

        /// <summary>
        /// Status 0 means the task is offered, 1 means it is in progress, 2 means it can be
        /// finished. Any other value leaves the panels unchanged and only sets the talk text, which
        /// ends up empty or as the level message. The level check after the switch applies to every
        /// status.
        /// </summary>
        public void SetTaskPanel( byte taskStatus )
        {
            string talkStr = "";
            string rewardStr = "";

            switch( taskStatus )
            {
            case 0:
                // Number of conversation steps before acceptance. One step goes straight to the
                // accept panel, more than one goes through the talk panel, and zero hides every
                // panel.
                int acceptTalkesLen = mTaskInfo.accept_talks.GetLength(0);
                // When the level is too low, all four panels are hidden in this case. Only the
                // talk text is replaced below.
                if( DBActor.LocalActorInfo.level >= mTaskInfo.accept_required[0].val ){
                    if( acceptTalkesLen == 1 )
                    {
                        mCanAcceptPanel.SetActive( true );
                        mCanAcceptTalkPanel.SetActive( false );
                        mAcceptedPanel.SetActive( false );
                        mCanFinishPanel.SetActive( false );

                        talkStr = mTaskInfo.accept_talks[0].talk;

                        List<int> rewardList;
                        // GetRewardDesc returns the reward text and, through rewardList, the item
                        // ids that fill the slots.
                        rewardStr = mTaskInfo.GetRewardDesc(out rewardList);

                        mRewardLabel.text = "奖励：" + rewardStr;

                        // Example: with 2 reward ids and 4 slots, slots 0 and 1 are shown with
                        // icons and click handlers, while slots 2 and 3 are hidden and cleared by
                        // the loop below. With 5 ids and 4 slots, the loop breaks before the fifth
                        // id.
                        int i = 0;
                        DBItem itemDB = DBManager.GetInstance().GetDB<DBItem>();
                        ItemTypeInfo itemInfo = null;
                        UIButton itemBtn = null;
                        Transform itemTransform = null;

                        UITexture texTexture = null;
                        foreach( int itemId in rewardList )
                        {
                            if( i >= mRewardTableTrans.GetChildCount() )
                            {
                                break;
                            }

                            itemInfo = itemDB.GetItemInfoByID( (uint)itemId );
                            itemTransform = mRewardTableTrans.GetChild( i );
                            itemTransform.gameObject.SetActive( true );

                            itemBtn = itemTransform.GetComponent<UIButton>();
                            if( itemBtn != null )
                            {
                                // The slot carries its ItemTypeInfo, which may be null.
                                // OnClickItemBtn reads it back and returns early on null.
                                itemBtn.Param = itemInfo;
                                itemBtn.mOnClickBtnEx = OnClickItemBtn;
                            }

                            texTexture = itemTransform.FindChild("Texture").GetComponent<UITexture>();
                            if( texTexture != null && itemInfo != null )
                            {
                                ItemManager.GetInstance().GetItemIcon( texTexture, itemInfo.icon );
                            }

                            ++i;
                        }

                        // Continues from the first unused slot and hides it. Clearing Param, the
                        // handler and the texture keeps a hidden slot from holding an earlier
                        // task's reward.
                        for(; i < mRewardTableTrans.GetChildCount(); ++i )
                        {
                            itemTransform = mRewardTableTrans.GetChild( i );
                            itemTransform.gameObject.SetActive( false );

                            itemBtn = itemTransform.GetComponent<UIButton>();
                            if( itemBtn != null )
                            {
                                itemBtn.Param = null;
                                itemBtn.mOnClickBtnEx = null;
                            }

                            texTexture = itemTransform.FindChild("Texture").GetComponent<UITexture>();
                            texTexture.mainTexture = null;
                        }

                        // Reposition runs after the active states change so the table lays out
                        // only the visible slots.
                        mAllRewardTable.Reposition();
                    }
                    else if( acceptTalkesLen > 1 )
                    {
                        // Multi-step talk starts on step 0 with the talk panel and a single answer
                        // button. Clicking that button runs OnClickTalkBtn to move to the next
                        // step.
                        mCanAcceptPanel.SetActive( false );
                        mCanAcceptTalkPanel.SetActive( true );
                        mAcceptedPanel.SetActive( false );
                        mCanFinishPanel.SetActive( false );

                        talkStr = mTaskInfo.accept_talks[0].talk;

                        mCurTalkIdx = 0;

                        // Clearing first ensures only one answer button exists, even if the panel
                        // is rebuilt while clones remain.
                        ClearTaskObj();

                        GameObject taskObj = (GameObject)GameObject.Instantiate( mTaskObj );
                        taskObj.transform.parent = mTaskObj.transform.parent;
                        taskObj.transform.localPosition = mTaskObj.transform.localPosition;
                        taskObj.transform.localScale = mTaskObj.transform.localScale;
                        taskObj.SetActive( true );
                        mTaskObjList.Add( taskObj );

                        UIImageButton btnSelectTask = taskObj.transform.FindChild("TaskBtn").GetComponent<UIImageButton>();
                        btnSelectTask.mOnClickBtn = OnClickTalkBtn;

                        UILabel answerLable = taskObj.transform.FindChild("TaskLabel").GetComponent<UILabel>();
                        // The answer text is wrapped in NGUI colour markup.
                        answerLable.text = string.Format("[ffff00]{0}[-]", mTaskInfo.accept_talks[0].answer );

                        mTaskTable.Reposition();
                    }else{
                        // With no accept talks, every panel is hidden and the talk text stays
                        // empty.
                        mCanAcceptPanel.SetActive( false );
                        mCanAcceptTalkPanel.SetActive( false );
                        mAcceptedPanel.SetActive( false );
                        mCanFinishPanel.SetActive( false );
                    }
                }else{
                    mCanAcceptPanel.SetActive( false );
                    mCanAcceptTalkPanel.SetActive( false );
                    mAcceptedPanel.SetActive( false );
                    mCanFinishPanel.SetActive( false );
                }
                break;
            case 1:
                // Only three panels are set here; mCanAcceptTalkPanel keeps whatever state it
                // already had.
                mCanAcceptPanel.SetActive( false );
                mAcceptedPanel.SetActive( true );
                mCanFinishPanel.SetActive( false );

                talkStr = mTaskInfo.doing_talk;
                break;
            case 2:
                mCanAcceptPanel.SetActive( false );
                mAcceptedPanel.SetActive( false );
                mCanFinishPanel.SetActive( true );

                talkStr = mTaskInfo.finish_talk;

                List<int> finishRewardList;
                // Uses the same reward list as the accept panel, but fills the finish block's
                // slots.
                rewardStr = mTaskInfo.GetRewardDesc(out finishRewardList);

                mFinishRewardLabel.text = "奖励：" + rewardStr;

                {
                    // The braces give i, itemDB and the other locals their own scope. A switch
                    // body is a single declaration space, so declaring them directly in this case
                    // would clash with the same names declared inside case 0's nested blocks. This
                    // is also why the list is named finishRewardList.
                    int i = 0;
                    DBItem itemDB = DBManager.GetInstance().GetDB<DBItem>();
                    ItemTypeInfo itemInfo = null;
                    UIButton itemBtn = null;
                    Transform itemTransform = null;

                    foreach( int itemId in finishRewardList )
                    {
                        if( i >= mFinishRewardTableTrans.GetChildCount() )
                        {
                            break;
                        }

                        itemInfo = itemDB.GetItemInfoByID( (uint)itemId );
                        itemTransform = mFinishRewardTableTrans.GetChild( i );
                        itemTransform.gameObject.SetActive( true );

                        itemBtn = itemTransform.GetComponent<UIButton>();
                        if( itemBtn != null )
                        {
                            itemBtn.Param = itemInfo;
                            itemBtn.mOnClickBtnEx = OnClickItemBtn;
                        }

                        UITexture texTexture = itemTransform.FindChild("Texture").GetComponent<UITexture>();
                        if( texTexture != null && itemInfo != null )
                        {
                            ItemManager.GetInstance().GetItemIcon( texTexture, itemInfo.icon );
                        }

                        ++i;
                    }

                    // Hides and clears the unused finish slots, the same way as the accept block.
                    for(; i < mFinishRewardTableTrans.GetChildCount(); ++i )
                    {
                        itemTransform = mFinishRewardTableTrans.GetChild( i );
                        itemTransform.gameObject.SetActive( false );

                        itemBtn = itemTransform.GetComponent<UIButton>();
                        if( itemBtn != null )
                        {
                            itemBtn.Param = null;
                            itemBtn.mOnClickBtnEx = null;
                        }

                        UITexture texTexture = itemTransform.FindChild("Texture").GetComponent<UITexture>();
                        texTexture.mainTexture = null;
                    }

                    mAllFinishRewardTable.Reposition();
                }
                break;
            }

            // Example: if accept_required[0].val is 10 and the player is level 8, the level
            // message replaces whatever text the switch chose, even for status 1 or 2. At level 10
            // or above, every @NAME in the text becomes the local player's UserName.
            if(DBActor.LocalActorInfo.level< mTaskInfo.accept_required[0].val)
            {
                talkStr = "你需要提升等级后再来领取任务。\r\n[c9ff26] (通关副本可获得大量经验)";
            }else{
                talkStr = talkStr.Replace("@NAME", Game.GetInstance().GetLocalPlayer().UserName);
            }

            mNpcTalkLabel.text = talkStr;
        }

        /// <summary>
        /// Objects are destroyed immediately rather than deferred, so they are gone before the next
        /// clone is created and the grid repositions.
        /// </summary>
        private void ClearTaskObj()
        {
            foreach( GameObject obj in mTaskObjList )
            {
                Main.DestroyObjImmediate( obj );
            }

            mTaskObjList.Clear();
        }

        /// <summary>
        /// Only stores the references and updates no widgets. It must be called before ResetUI runs
        /// for the task to appear.
        /// </summary>
        public void InitTaskData( Npc npc, TaskInfo info )
        {
            mNpc = npc;
            mTaskInfo = info;
        }

        void OnClickAcceptTaskBtn()
        {
            if( mTaskInfo != null )
            {
                // Only the task's type_idx is sent to TaskManager. The window then hides and does
                // not update mTaskInfo itself.
                TaskManager.GetInstance().AcceptTask( mTaskInfo.type_idx );
                Hide();
            }
            else
            {
                UINotifyMessageManager.GetInstance().ShowMessage( "任务信息获取错误" );
            }
        }

        void OnClickFinishTaskBtn()
        {
            if( mTaskInfo != null )
            {
                // Commits by type_idx and hides; the same null handling applies as for accepting.
                TaskManager.GetInstance().CommitTask( mTaskInfo.type_idx );
                Hide();
            }
            else
            {
                UINotifyMessageManager.GetInstance().ShowMessage( "任务信息获取错误" );
            }
        }

        void OnClickCloseBtn()
        {
            Hide();
        }

        void OnClickItemBtn( UIButton btn )
        {
            // Param was set when the slot was filled. Hidden slots have a null Param, and slots
            // whose item lookup failed may also hold null.
            ItemTypeInfo itemInfo = (ItemTypeInfo)btn.Param;
            if( itemInfo == null )
            {
                return;
            }

            if( PropPopUpDlg == null )
            {
                PropPopUpDlg = UIAutoAlignWindowManager.GetInstance().GetPropPopUpWindow();
            }

            if( PropPopUpDlg != null )
            {
                PropPopUpDlg.Param.group = 0;
                PropPopUpDlg.Param.id = itemInfo.type_idx;
                PropPopUpDlg.Param.index = 65535;

                // The slot's world position and collider size let the pop-up place itself beside
                // the slot. Without a BoxCollider, a 10 by 10 size is used.
                PropPopUpDlg.CallerPos = btn.transform.position;
                BoxCollider BC = btn.GetComponent<BoxCollider>();
                if( BC != null )
                {
                    PropPopUpDlg.CallerSize = BC.size;
                }
                else
                {
                    PropPopUpDlg.CallerSize = new UnityEngine.Vector3(10, 10, 0);
                }

                PropPopUpDlg.ShowCommon();
            }
        }

        /// <summary>
        /// Advances one step per click. Example with 3 talks: the panel opens on step 0; the first
        /// click moves to step 1, which is below the last index 2, so the talk panel shows talk 1
        /// with answer 1. The second click reaches step 2, the last index, which switches to the
        /// accept panel with its rewards. With 2 talks, the first click already reaches the last
        /// step. There is no level check here, because this handler is only wired up after
        /// SetTaskPanel passed it.
        /// </summary>
        void OnClickTalkBtn()
        {
            ++mCurTalkIdx;
            if( mCurTalkIdx < mTaskInfo.accept_talks.GetLength(0)-1 )
            {
                mCanAcceptPanel.SetActive( false );
                mCanAcceptTalkPanel.SetActive( true );
                mAcceptedPanel.SetActive( false );
                mCanFinishPanel.SetActive( false );

                string talkStr = mTaskInfo.accept_talks[mCurTalkIdx].talk;
                talkStr = talkStr.Replace("@NAME", Game.GetInstance().GetLocalPlayer().UserName);

                mNpcTalkLabel.text = talkStr;

                // The previous answer button is destroyed before its replacement is cloned, so
                // only the new step's answer remains.
                ClearTaskObj();

                GameObject taskObj = (GameObject)GameObject.Instantiate( mTaskObj );
                taskObj.transform.parent = mTaskObj.transform.parent;
                taskObj.transform.localPosition = mTaskObj.transform.localPosition;
                taskObj.transform.localScale = mTaskObj.transform.localScale;
                taskObj.SetActive( true );
                mTaskObjList.Add( taskObj );

                UIImageButton btnSelectTask = taskObj.transform.FindChild("TaskBtn").GetComponent<UIImageButton>();
                btnSelectTask.mOnClickBtn = OnClickTalkBtn;

                UILabel answerLable = taskObj.transform.FindChild("TaskLabel").GetComponent<UILabel>();
                answerLable.text = string.Format("[ffff00]{0}[-]", mTaskInfo.accept_talks[mCurTalkIdx].answer );

                mTaskTable.Reposition();
            }else if( mCurTalkIdx == mTaskInfo.accept_talks.GetLength(0)-1 ){
                mCanAcceptPanel.SetActive( true );
                mCanAcceptTalkPanel.SetActive( false );
                mAcceptedPanel.SetActive( false );
                mCanFinishPanel.SetActive( false );

                string talkStr = mTaskInfo.accept_talks[mCurTalkIdx].talk;
                talkStr = talkStr.Replace("@NAME", Game.GetInstance().GetLocalPlayer().UserName);

                mNpcTalkLabel.text = talkStr;

                List<int> rewardList;
                string rewardStr = mTaskInfo.GetRewardDesc(out rewardList);

                mRewardLabel.text = "奖励：" + rewardStr;

                int i = 0;
                DBItem itemDB = DBManager.GetInstance().GetDB<DBItem>();
                ItemTypeInfo itemInfo = null;
                UIButton itemBtn = null;
                Transform itemTransform = null;

                UITexture texTexture = null;
                foreach( int itemId in rewardList )
                {
                    if( i >= mRewardTableTrans.GetChildCount() )
                    {
                        break;
                    }

                    itemInfo = itemDB.GetItemInfoByID( (uint)itemId );
                    itemTransform = mRewardTableTrans.GetChild( i );
                    itemTransform.gameObject.SetActive( true );

                    itemBtn = itemTransform.GetComponent<UIButton>();
                    if( itemBtn != null )
                    {
                        itemBtn.Param = itemInfo;
                        itemBtn.mOnClickBtnEx = OnClickItemBtn;
                    }

                    texTexture = itemTransform.FindChild("Texture").GetComponent<UITexture>();
                    if( texTexture != null && itemInfo != null )
                    {
                        ItemManager.GetInstance().GetItemIcon( texTexture, itemInfo.icon );
                    }

                    ++i;
                }

                // Unused accept slots are hidden and cleared, so a shorter reward list leaves no
                // stale icons.
                for(; i < mRewardTableTrans.GetChildCount(); ++i )
                {
                    itemTransform = mRewardTableTrans.GetChild( i );
                    itemTransform.gameObject.SetActive( false );

                    itemBtn = itemTransform.GetComponent<UIButton>();
                    if( itemBtn != null )
                    {
                        itemBtn.Param = null;
                        itemBtn.mOnClickBtnEx = null;
                    }

                    texTexture = itemTransform.FindChild("Texture").GetComponent<UITexture>();
                    texTexture.mainTexture = null;
                }

                mAllRewardTable.Reposition();
            }
        }
    }
}
