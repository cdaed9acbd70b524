/*
 * Builds and drives a window that lists activities as checkbox buttons, shows details for the
 * selected one and routes an enter click to the matching screen or request. InitUI reads the
 * activity table, keeps entries whose style fits the requested click style, sorts them by required
 * level and clones one button per entry into mBtnsTrans. InitEvent binds handlers to those
 * buttons, so it relies on InitUI having filled mBtnsTrans first. ResetUI marks buttons whose
 * activity is in progress, scrolls to a page and checks one button, whose handler fills the
 * description, time and reward labels and sets mActivityId. OnClickEnterBtn then dispatches on
 * mActivityId.
 */
using System.Collections.Generic;
using static zenvodor.protocol.ws2c;
using zenvodor.app.activity;
using UnityEngine;

namespace ly.ui
{
    public class UIActivityWindow : UIBaseWindow
    {
        /// <summary>
        /// Lets a caller choose which activity style the next opened window lists; the delegate is
        /// invoked once in InitUI and then cleared.
        /// </summary>
        public delegate ushort deleOnClickStyle();
        public static deleOnClickStyle OnClickStyleCallback;

        /// <summary>
        /// The one activity id whose progress is read from the three state keys in mCrossWarState
        /// rather than from its own type, and the only one that shows the rule button.
        /// </summary>
        private const int CrossTableId = 1008;

        private UIButton ButtonClose;
        private UIImageButton mLeftBtn;
        private UIImageButton mRightBtn;
        private UIRollFixedDis mButtonRollDis;
        private UIImageButton mEnterBtn;
        private UIImageButton mRuleBtn;
        private UILabel mDescLabel;
        private UILabel mTimeLabel;
        private UILabel mRewardLabel;
        private UIButton mRuleCloseBtn;
        public UISprite mTitleSprite;
        private GameObject mRulePanel;


        private Transform mButtonGridTrans;
        /// <summary>
        /// Button transforms in sorted display order; index positions matter because paging moves
        /// in steps of four.
        /// </summary>
        private List<Transform> mBtnsTrans;
        private DBActivity mDbActivity;
        /// <summary>
        /// Id of the currently checked button, set only by OnChkStateChange and read by
        /// OnClickEnterBtn.
        /// </summary>
        private int mActivityId;
        /// <summary>
        /// Id of the first listed activity found in progress, or -1 when none is; recomputed by
        /// OnActivityChange.
        /// </summary>
        private int mFirstActivityId;
        /// <summary>
        /// State keys tried in this order for CrossTableId; the index of the first one in progress
        /// picks the window to open.
        /// </summary>
        private ushort[] mCrossWarState;

        public UIActivityWindow()
        {
            mPrefabName = "UIActivityWindow";
            mDbActivity = DBManager.GetInstance().GetDB("DBActivity") as DBActivity;
            mCrossWarState = new ushort[3] { 4, 5, 6 };
        }

        protected override void InitUI()
        {
            base.InitUI();
            mFadeInFlag = EFade.F_AlphaScrollUp;
            mFadeOutFlag = EFade.F_AlphaScrollDown;

            // Defaults to the competitive style when no callback was set; clearing the callback
            // after use means a later open falls back to the default unless a caller sets it
            // again.
            ushort currClickStyle = (ushort)ActivityManager.EClickStyle.CompetitiveBtn;
            if (OnClickStyleCallback != null)
            {
                currClickStyle = OnClickStyleCallback();
                OnClickStyleCallback = null;
            }

            GameObject oGo = FindChild("ButtonClose");
            ButtonClose = oGo.GetComponent<UIButton>();

            oGo = FindChild("LeftBtn");
            mLeftBtn = oGo.GetComponent<UIImageButton>();
            oGo = FindChild("RightBtn");
            mRightBtn = oGo.GetComponent<UIImageButton>();

            mButtonGridTrans = FindChild("ButtonGrid").transform;
            mButtonRollDis = mButtonGridTrans.GetComponent<UIRollFixedDis>();

            oGo = FindChild("DescLable");
            mDescLabel = oGo.GetComponent<UILabel>();
            oGo = FindChild("TimeLabel");
            mTimeLabel = oGo.GetComponent<UILabel>();
            oGo = FindChild("RewardLabel");
            mRewardLabel = oGo.GetComponent<UILabel>();
            Transform title = null;
            // The title sprite is optional, so a prefab without Title/Title leaves mTitleSprite
            // null instead of failing.
            title = mUIObject.transform.Find("Title/Title");
            if (title != null)
            {
                mTitleSprite = title.GetComponent<UISprite>();
            }

            
            // The hidden "Activity" child acts as a template; each listed activity gets its own
            // clone.
            GameObject pTemplateObject = mButtonGridTrans.FindChild("Activity").gameObject;
            uint[] idKeys = mDbActivity.ActitityIds;
            List<ActivityInfo> activityList = new List<ActivityInfo>();
            for (uint i = 0; i < idKeys.GetLength(0); ++i)
            {
                ActivityInfo activityInfo = mDbActivity.GetActivityInfoByID(idKeys[i]);
                if (activityInfo == null)
                    continue;
                // ActivityBtn keeps rows with style 1 and CompetitiveBtn keeps rows with style 2;
                // any other click style lists nothing.
                if (currClickStyle == (ushort)ActivityManager.EClickStyle.ActivityBtn && activityInfo.style == 1)
                {
                    activityList.Add(activityInfo);
                }
                else if (currClickStyle == (ushort)ActivityManager.EClickStyle.CompetitiveBtn && activityInfo.style == 2)
                {
                    activityList.Add(activityInfo);
                }
            }
            // Orders by ascending needLevel, so levels 30, 10, 20 give 10, 20, 30; List.Sort is
            // not stable, so rows with equal levels may come out in any order.
            activityList.Sort(CompActivityFunc);

            mBtnsTrans = new List<Transform>();
            for (int j = 0; j < activityList.Count; ++j)
            {
                // Clones are named Activity0, Activity1 and so on; the paging and recenter code
                // finds rows by these names.
                GameObject pObject = UIMain.InstUIObject(pTemplateObject);
                pObject.name = string.Format("Activity{0}", j);
                pObject.SetActive(true);
                // Param holds the boxed id, and every reader unboxes it as uint, so the stored
                // value must stay a uint.
                pObject.GetComponent<UICheckbox>().Param = (object)activityList[j].id;
                mBtnsTrans.Add(pObject.transform);
            }

            // Lays out the new clones in the grid after they have all been added.
            mButtonGridTrans.GetComponent<UIGrid>().Reposition();

            oGo = FindChild("EnterBtn");
            mEnterBtn = oGo.GetComponent<UIImageButton>();
            oGo = FindChild("RuleBtn");
            mRuleBtn = oGo.GetComponent<UIImageButton>();
            // A fresh rule panel is loaded and parented under the window on each InitUI, at local
            // origin with unit scale.
            Object mPrefab = Resources.Load("UI/UICrossRulePanel");
            mRulePanel = Object.Instantiate(mPrefab) as GameObject;
            mRulePanel.name = "RulePanel";
            mRulePanel.transform.parent = UIObject.transform;
            mRulePanel.transform.localPosition = new Vector3(0f, 0f, 0f);
            mRulePanel.transform.localScale = new Vector3(1f, 1f, 1f);

            // Starts hidden; OnChkStateChange shows it only when CrossTableId is selected.
            mRuleBtn.gameObject.SetActive(false);

            oGo = FindChild("RuleCloseBtn");
            mRuleCloseBtn = oGo.GetComponent<UIButton>();
        }

        protected override void UnInitUI()
        {
            base.UnInitUI();
        }

        /// <summary>
        /// Walks the buttons built in InitUI, wires each checkbox to OnChkStateChange and fills its
        /// name, "Lv" level text and icon from the activity table.
        /// </summary>
        protected override void InitEvent()
        {
            base.InitEvent();

            UICheckbox pChkBox;
            Transform pOneBtn;
            uint id;
            for (int i = 0; i < mBtnsTrans.Count; ++i)
            {
                pOneBtn = mBtnsTrans[i];
                pChkBox = pOneBtn.GetComponent<UICheckbox>();
                id = (uint)pChkBox.Param;
                pChkBox.onStateChange = OnChkStateChange;

                ActivityInfo activityInfo = mDbActivity.GetActivityInfoByID(id);
                if (activityInfo != null)
                {
                    (pOneBtn.FindChild("Name").GetComponent<UILabel>()).text = activityInfo.name;

                    string strLevel = "Lv";
                    strLevel += activityInfo.needLevel.ToString();
                    (pOneBtn.FindChild("Level").GetComponent<UILabel>()).text = strLevel;

                    UITexture texture = pOneBtn.FindChild("Img").GetComponent<UITexture>();

                    ItemManager.GetInstance().GetItemIcon(texture, activityInfo.icon);
                }
            }

            if (null != ButtonClose)
            {
                // The close button is added with += and removed with -= in UnInitEvent, while the
                // other buttons have their handler replaced outright.
                ButtonClose.mOnClickBtn += OnClickCloseBtn;
            }

            mLeftBtn.mOnClickBtn = OnClickLeftBtn;
            mRightBtn.mOnClickBtn = OnClickRightBtn;

            mEnterBtn.mOnClickBtn = OnClickEnterBtn;
            mRuleBtn.mOnClickBtn = OnClickRuleBtn;
            mRuleCloseBtn.mOnClickBtn = OnClickRuleCloseBtn;

            // Keeps the in-progress markers current while the window exists; UnInitEvent removes
            // this subscription.
            ActivityManager.GetInstance().OnActivityChangeCallback += OnActivityChange;
        }

        /// <summary>
        /// Undoes InitEvent so that handlers on the buttons and on the activity manager no longer
        /// point at this window.
        /// </summary>
        protected override void UnInitEvent()
        {
            base.UnInitEvent();
            ActivityManager.GetInstance().OnActivityChangeCallback -= OnActivityChange;

            UICheckbox pChkBox;
            Transform pOneBtn;
            for (int i = 0; i < mBtnsTrans.Count; ++i)
            {
                pOneBtn = mBtnsTrans[i];
                pChkBox = pOneBtn.GetComponent<UICheckbox>();
                pChkBox.onStateChange = null;
            }

            if (null != ButtonClose)
            {
                ButtonClose.mOnClickBtn -= OnClickCloseBtn;
            }


            mLeftBtn.mOnClickBtn = null;
            mRightBtn.mOnClickBtn = null;

            mEnterBtn.mOnClickBtn = null;
            mRuleBtn.mOnClickBtn = null;
            mRuleCloseBtn.mOnClickBtn = null;
        }

        protected override void ResetUI()
        {
            base.ResetUI();

            // OnActivityChange runs first because the code below reads the mFirstActivityId it
            // computes.
            mRulePanel.SetActive(false);
            OnActivityChange(0);

            // With nothing in progress, the first button is scrolled to and checked.
            if (mFirstActivityId == -1)
            {
                Transform pRow = mBtnsTrans[0];
                mButtonRollDis.Recenter(true, pRow.name);
                pRow.GetComponent<UICheckbox>().isChecked = true;

                return;
            }

            ActivityInfo activityInfo = mDbActivity.GetActivityInfoByID((uint)mFirstActivityId);

            Transform targetRoll = null;
            Transform firstActivity = null;

            // Once the guide is finished, the first in-progress activity is selected and the view
            // moves to the start of its page of four; before that, the first button is always
            // used.
            if (GuideManager.GetInstance().ActivityGuideFinished())
            {
                Transform pActivityTrans;
                uint id;
                int i;
                for (i = 0; i < mBtnsTrans.Count; ++i)
                {
                    pActivityTrans = mBtnsTrans[i];
                    id = (uint)pActivityTrans.GetComponent<UICheckbox>().Param;
                    if (mFirstActivityId == id)
                    {
                        firstActivity = pActivityTrans;
                        break;
                    }
                }
                // Rounds down to a page start: for index 6, (6 / 4) * 4 = 4, so the row at index 4
                // is recentered.
                targetRoll = mBtnsTrans[(i / 4) *4];
            }
            else
            {
                targetRoll = mBtnsTrans[0];
                firstActivity = mBtnsTrans[0];
            }
            mButtonRollDis.Recenter(true, targetRoll.name);
            // Checking the button hands control to OnChkStateChange, which fills the detail labels
            // and sets mActivityId.
            firstActivity.GetComponent<UICheckbox>().isChecked = true;
        }

        protected override void ResetVar()
        {
            base.ResetVar();

        }

        protected override void HideUI()
        {
            base.HideUI();
            mRulePanel.SetActive(false);
        }

        /// <summary>
        /// Value suited to OnClickStyleCallback for opening the window with competitive entries.
        /// </summary>
        public static ushort OnClickCompetitiveBtnStyle()
        {
            return (ushort)ActivityManager.EClickStyle.CompetitiveBtn;
        }

        public static ushort OnClickActivityBtnStyle()
        {
            return (ushort)ActivityManager.EClickStyle.ActivityBtn;
        }

        /// <summary>
        /// Comparison for List.Sort that orders by needLevel alone, returning -1, 1 or 0.
        /// </summary>
        public static int CompActivityFunc(ActivityInfo infoA, ActivityInfo infoB)
        {
            if (infoA.needLevel < infoB.needLevel)
                return -1;
            else if (infoA.needLevel > infoB.needLevel)
                return 1;
            else
                return 0;
        }

        /// <summary>
        /// Only a newly checked box acts; the uncheck of the previous box in the group falls
        /// through with no effect.
        /// </summary>
        void OnChkStateChange(bool check)
        {
            if (check)
            {
                // UICheckbox.current names the checkbox raising the event, which is how one shared
                // handler tells the buttons apart.
                UICheckbox checkbox = UICheckbox.current;
                if (checkbox != null)
                {
                    mActivityId = (int)((uint)checkbox.Param);
                    ActivityInfo activityInfo = mDbActivity.GetActivityInfoByID((uint)mActivityId);
                    if (activityInfo != null)
                    {
                        mTimeLabel.text = activityInfo.time;
                        mDescLabel.text = activityInfo.description;
                        mRewardLabel.text = activityInfo.reward;
                    }

                    // The rule button is visible only while CrossTableId is selected.
                    if (mActivityId == CrossTableId)
                        mRuleBtn.gameObject.SetActive(true);
                    else
                        mRuleBtn.gameObject.SetActive(false);
                }
            }
        }

        void OnClickCloseBtn()
        {
            Hide();
        }

        /// <summary>
        /// Pages back one row of four by finding the centered button's index and recentering four
        /// places earlier.
        /// </summary>
        void OnClickLeftBtn()
        {
            GameObject pActivityRow = mButtonRollDis.centeredObject;
            if (pActivityRow == null)
                return;

            int rowCount = mBtnsTrans.Count;
            Transform pCurrRow;
            int i = 0;

            for (; i < rowCount; ++i)
            {
                pCurrRow = mBtnsTrans[i];
                if (pActivityRow == pCurrRow.gameObject)
                {
                    break;
                }
            }
            // With the centered row at index 5 the target is 1; at index 2 it would be -2, so
            // nothing moves.
            i -= 4;

            if (i >= 0)
            {
                pCurrRow = mBtnsTrans[i];
                mButtonRollDis.Recenter(true, pCurrRow.name);
                return;
            }

            return; 
        }

        void OnClickRightBtn()
        {
            GameObject pActivityRow = mButtonRollDis.centeredObject;
            if (pActivityRow == null)
                return;

            int rowCount = mBtnsTrans.Count;
            Transform pCurrRow;
            int i = 0;

            for (; i < rowCount; ++i)
            {
                pCurrRow = mBtnsTrans[i];
                if (pActivityRow == pCurrRow.gameObject)
                {
                    break;
                }
            }

            // With 10 buttons and the centered row at index 4, the target is 8; from index 8 it
            // would be 12, which is not below 10, so nothing moves.
            i += 4;

            if (i < rowCount)
            {
                pCurrRow = mBtnsTrans[i];
                mButtonRollDis.Recenter(true, pCurrRow.name);
                return;
            }

            return;
        }

        /// <summary>
        /// Checks the player's level against the table, confirms the activity manager knows the id,
        /// then opens the screen or sends the request for that id.
        /// </summary>
        void OnClickEnterBtn()
        {
            ActivityInfo activityInfo = mDbActivity.GetActivityInfoByID((uint)mActivityId);
            if (activityInfo == null)
                return;
            // The level goes through a string and back to int before it is compared with the
            // player's level.
            string NeddLevelStr = activityInfo.needLevel.ToString();
            if (NeddLevelStr == null)
                return;

            int needLv = int.Parse(NeddLevelStr);
            if (Game.GetInstance().GetLocalPlayer() == null)
                return;
            if (null == Game.GetInstance().GetLocalPlayer().ActorAttribute)
                return;
            if (Game.GetInstance().GetLocalPlayer().ActorAttribute.level < needLv)
            {
                UINotifyMessageManager.GetInstance().ShowMessage("等级不够，暂时不能进入");
                return;
            }

            // This second lookup uses the activity manager instead of the table; its result
            // supplies info.UI for the fake-scene cases.
            ActivityInfo info = ActivityManager.GetInstance().GetActivityInfoByID((uint)mActivityId);
            if (info == null)
            {
                UINotifyMessageManager.GetInstance().ShowMessage("请选择要进入的活动");
                return;
            }

            uint id;
            // Ids with no case here do nothing; most cases hide this window after opening their
            // target, while 1009 and 1010 leave it open.
            switch (mActivityId)
            {
                case 1001: { // 竞技场
                    UIMainmapWindow mainmapWnd = UIManager.GetInstance().GetWindow("UIMainmapWindow") as UIMainmapWindow;
                    if (mainmapWnd != null)
                    {
                        mainmapWnd.OnOpenArenaWindow();
                        Hide();
                    }
                }
                    break;
                case 1002: { // 摇钱树
                    UIMainmapWindow mainmapWnd = UIManager.GetInstance().GetWindow("UIMainmapWindow") as UIMainmapWindow;
                    if (mainmapWnd != null)
                    {
                        mainmapWnd.OnOpenMoneyTreeWindow();
                        Hide();
                    }
                }
                    break;
                case 1003: { // 无尽武斗
                    // Enters the fake scene whose id the hall manager holds and opens the hall
                    // window over it.
                    id = UIHallMgr.GetInstance().FakeSceneID;
                    Game.GetInstance().EnterFakeScene(id, "UIHallWindow");
                    Hide();
                }
                    break;
                case 1004: { // 占卜
                    UIMainmapWindow mainmapWnd = UIManager.GetInstance().GetWindow("UIMainmapWindow") as UIMainmapWindow;
                    if (mainmapWnd != null)
                    {
                        mainmapWnd.OnOpenTarotWindow();
                        Hide();
                    }
                }
                    break;
                case 1005: { // 武将入侵
                    ActivityManager.GetInstance().RequestEnterActivity(ActivityType.ACTIVITY_TYPE_MONSTER_INVASION);
                    Hide();
                }
                    break;
                case 1006: { // 帮战
                    Game.GetInstance().EnterFakeSceneForActivity(ActivityType.ACTIVITY_TYPE_GUILD_WAR, info.UI);
                    Hide();
                }
                    break;
                case 1007: {  // 军团副本
                    NotifyActivityStat mStat = ActivityManager.GetInstance().GetActivityStateByID((uint)mActivityId);
                    // A missing state or a finished one blocks entry; the break below leaves the
                    // switch without hiding the window.
                    if (mStat == null || mStat.activity_stat == (int)ActivityManager.EActStat.FINISHED)
                    {
                        UINotifyMessageManager.GetInstance().ShowMessage("活动还未开启");
                        break;
                    }
                    Game.GetInstance().EnterFakeSceneForActivity((ActivityType)mStat.activity_type, info.UI);
                    Hide();
                }
                    break;
                // Picks a window from whichever of the three state keys is first found in
                // progress.
                case CrossTableId: {  // 巅峰争霸
                    int i = 0;
                    NotifyActivityStat state = null;
                    // If none is in progress the loop ends with i equal to 3, which matches no
                    // inner case.
                    for (; i < mCrossWarState.GetLength(0); ++i)
                    {
                        state = ActivityManager.GetInstance().GetActivityState(mCrossWarState[i]);
                        if (state != null && state.activity_stat == (int)ActivityManager.EActStat.ING)
                        {
                            break;
                        }
                    }

                    string wnd = "";
                    // After the loop, state is the last one read, so this repeat check is needed
                    // before i can be trusted.
                    if (state != null && state.activity_stat == (int)ActivityManager.EActStat.ING)
                    {
                        switch (i)
                        {
                            case 0:
                                wnd = "UICrossTournament";
                                // Both team section values map to the E3V3 mode; any other section
                                // uses E1V1.
                                if(state.activity_section == (int)UICrossTournament.EMode.E3V3 || 
                                   state.activity_section == (int)UICrossTournament.EMode.E5V5)
                                    UICrossTournament.msMode = UICrossTournament.EMode.E3V3;
                                else
                                    UICrossTournament.msMode = UICrossTournament.EMode.E1V1;
                                break;
                            case 1:
                            case 2:
                                wnd = "UICrossEliminateListWindow";
                                break;
                        }
                    }

                    // An empty window name means no state key is in progress, so a notice is shown
                    // and the window stays open.
                    if (wnd == "")
                    {
                        UINotifyMessageManager.GetInstance().ShowMessage("活动还未开启");
                        return;
                    }
                    Game.GetInstance().EnterFakeScene(CrossTableId, wnd);
                    Hide();
                }
                    break;
                case 1009: { // 寻龙探宝
                    // Shows a notice looked up by numeric id instead of entering anything.
                    UINotifyMessageManager.GetInstance().ShowMessage(101u);
                }
                    break;
                case 1010: { // 幸运大抽奖
                    // Calls on the main map window but does not hide this one.
                    UIMainmapWindow mainmapWnd = UIManager.GetInstance().GetWindow("UIMainmapWindow") as UIMainmapWindow;
                    if (mainmapWnd != null)
                    {
                        mainmapWnd.OnClickRaffleBtn();
                    }
                }
                    break;
            }
        }

        /// <summary>
        /// Toggles the rule panel: a click while it is visible hides it, otherwise it is shown.
        /// </summary>
        void OnClickRuleBtn()
        {
            if (mRulePanel.activeSelf)
            {
                mRulePanel.SetActive(false);
                return;
            }
            mRulePanel.SetActive(true);
        }

        void OnClickRuleCloseBtn()
        {
            mRulePanel.SetActive(false);
        }

        /// <summary>
        /// The id argument is not read; every call rescans all buttons, turns each "ActiveEffect"
        /// child on or off and sets mFirstActivityId to the first in-progress id in display order.
        /// </summary>
        void OnActivityChange(ushort id)
        {
            mFirstActivityId = -1;
            for (int i = 0; i < mBtnsTrans.Count; ++i)
            {
                uint activityId = (uint)mBtnsTrans[i].GetComponent<UICheckbox>().Param;
                NotifyActivityStat activityState = null;
                // Other activities look up their state by the type stored in the activity table.
                if (activityId != CrossTableId)
                {
                    ActivityInfo info = mDbActivity.GetActivityInfoByID(activityId);
                    activityState = ActivityManager.GetInstance().GetActivityState(info.type);
                }
                else
                {
                    // Stops at the first of the three keys in progress; if none is, activityState
                    // keeps the last one read, which fails the test below.
                    for (int j = 0; j < mCrossWarState.GetLength(0); ++j)
                    {
                        activityState = ActivityManager.GetInstance().GetActivityState(mCrossWarState[j]);
                        if (activityState != null && activityState.activity_stat == (int)ActivityManager.EActStat.ING)
                        {
                            break;
                        }
                    }
                }
                
                // With buttons for ids 1003, 1005 and 1006 where only 1005 and 1006 are in
                // progress, both show the effect and mFirstActivityId becomes 1005.
                if (activityState != null && activityState.activity_stat == (int)ActivityManager.EActStat.ING)
                {
                    mBtnsTrans[i].FindChild("ActiveEffect").gameObject.SetActive(true);
                    if (mFirstActivityId == -1)
                        mFirstActivityId = (int)activityId;
                }
                else
                {
                    mBtnsTrans[i].FindChild("ActiveEffect").gameObject.SetActive(false);
                }
            }
        }        
    }
}
