/*
 * Runs the main-map HUD. It finds the buttons, labels and effect panels under its prefab. It hooks
 * their click handlers and the client-event and manager callbacks, and keeps currency, stamina,
 * VIP, chased-task, mail, reward and activity badges current as those callbacks fire. Most buttons
 * open a feature window through a get-or-create step followed by SetCurChildWnd, which hides
 * whichever child window was current. Level-up notices are cloned from menu buttons and laid out
 * in a row, with one further notice held while others are on screen. InitEvent dereferences fields
 * that InitUI fills, so InitUI has to run first, and UnInitEvent removes the button and manager
 * handlers that InitEvent adds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ly;
using zenvodor.app.item;
using static zenvodor.protocol.c2ss;
using static zenvodor.protocol.ss2c;

namespace ly.ui
{
    public class UIMainmapWindow : UIGuideWindow
    {
        private UIButton mMenuButton;
        /// <summary>
        /// UIMainMenuBtn sitting on the same object as mMenuButton; its IsMainmenuShow state and
        /// its tween-finished hook decide whether the chat notice is visible.
        /// </summary>
        private UIMainMenuBtn mMainMenuCom;
        private UIButton mBagBtn;
        private UIButton mPlayerBtn;
        private UIButton mStrengthenBtn;
        private UIButton mRewardBtn;
        private UIButton mDiamondBtn;
        private UIButton mActivityBtn;
        private UIButton mSkillBtn;
        private UIButton mTaskBtn;
        private UIButton mFriendBtn;
        private UIButton mPolisBtn;
        private UIButton mGodBtn;
        private UIButton mGoalBtn;
        private UIButton mGuildBtn;
        private UIButton mMallBtn;
        private UIButton mPetBtn;
        private UIButton mInfoBtn;
        private UIButton mSettingBtn;
        private UIButton mBuyVpBtn;
        private UIButton mBigVIPBtn;
        /// <summary>
        /// The single feature window currently treated as open; SetCurChildWnd hides the previous
        /// one whenever a different window replaces it, and it may also hold mChatWnd.
        /// </summary>
        private UIBaseWindow mCurChildWnd;
        /// <summary>
        /// Chat window created in InitUI for the lifetime of this map window; it can become
        /// mCurChildWnd through OnChatWndChange.
        /// </summary>
        private UIChatWindow mChatWnd;
        private UILabel mCoinValue;
        private UILabel mGoldValue;
        private UILabel mBindGoldValue;
        private UILabel mPowerValue;
        private UIButton mTaskChaseBtn;
        private UILabel mCurTaskLabel;
        private UIButton mPayBtn;
        private UIButton mVipBtn;
        private UILabel mVipLevel;
        private UIButton mCompetitiveBtn;
        private UIButton mTeamBtn;
        /// <summary>
        /// Effect panels shown on the reward, activity, notice and competitive buttons; each is
        /// found by child name under its button and starts inactive until a manager callback
        /// decides otherwise.
        /// </summary>
        private Transform mRewardAnimationPanel = null;
        private Transform mActivityAnimationPanel = null;
        private Transform mNoticeSystemAnimationPanel = null;
        private Transform mCompetitiveAnimationPanel = null;
        /// <summary>
        /// Public so other code can reach the button; it is hidden after a click in
        /// OnClickFirstCharge and by UpdateFirstChargeButton.
        /// </summary>
        public UIButton mButtonFirstCharge;
        private UIButton mButtonHelper;
        private UIButton mButtonNoticeSystem;
        private UILabel mLabelNoticeNum;
        /// <summary>
        /// Last chase task seen by UpdateChaseTask; compared by reference to detect that the
        /// tracked task was switched.
        /// </summary>
        private TaskInfo mCurChaseTask = null;
        /// <summary>
        /// 0xff means no task is tracked; otherwise it copies the task status so a status change of
        /// the same task object can be detected.
        /// </summary>
        private byte mCurTaskStatus = 0xff;
        /// <summary>
        /// Mirror of the chat notice visibility, written by ShowMainMenu as the inverse of the
        /// menu's shown state.
        /// </summary>
        private bool mChatNoticeShow = false;
        /// <summary>
        /// Holds at most one notice that arrived while others were on screen; a later arrival
        /// overwrites an earlier one that has not yet been shown.
        /// </summary>
        private LevelNoticeInfo mTmpLevelNoticeInfo = null;
        /// <summary>
        /// True while OnProcessNotice has notice objects on screen; while set, new notices are held
        /// in mTmpLevelNoticeInfo instead of displayed.
        /// </summary>
        private bool mbShowingNotice = false;
        public UIMainmapWindow()
        {
            mPrefabName = "UIMainmapWindow";
        }

        /// <summary>
        /// One-shot hook: when set, ResetUI invokes it on the next reset of this window and then
        /// clears it, so each assignment runs at most once.
        /// </summary>
        public delegate void deleOnShowTeamWindow();
        public static deleOnShowTeamWindow OnShowTeamWindowCallback = null;

        /// <summary>
        /// One-shot hook like the team one; ResetUI calls it with UIStrengthenWindow's static
        /// ComWeapenState and preComIndex and then clears it.
        /// </summary>
        public delegate void deleOnShowCompoundWindow(byte comstate, int preindex);
        public static deleOnShowCompoundWindow OnShowCompoundWindowCallback = null;

        protected override void InitUI()
        {
            base.InitUI();
            // These first lookups are used without a null check, unlike the path-based
            // Transform.Find lookups further down, so the prefab has to contain these children.
            GameObject mMenuButtonObj = FindChild("MenuButton");
            mMenuButton = mMenuButtonObj.GetComponent<UIButton>();
            mMainMenuCom = mMenuButtonObj.GetComponent<UIMainMenuBtn>();
            GameObject moObj = FindChild("DiamondBtn");
            mDiamondBtn = moObj.GetComponent<UIButton>();
            moObj = FindChild("ActivityBtn");
            mActivityBtn = moObj.GetComponent<UIButton>();
            if (null != mActivityBtn)
            {
                // The activity effect starts hidden; OnActivityChange switches it on when the
                // activity manager reports activities.
                mActivityAnimationPanel = mActivityBtn.transform.Find("PanelEffect");
                mActivityAnimationPanel.gameObject.SetActive(false);
            }
            moObj = FindChild("TaskBtn");
            mTaskBtn = moObj.GetComponent<UIButton>();
            moObj = FindChild("CoinValue");
            mCoinValue = moObj.GetComponent<UILabel>();
            moObj = FindChild("GoldValue");
            mGoldValue = moObj.GetComponent<UILabel>();
            moObj = FindChild("BindGoldValue");
            mBindGoldValue = moObj.GetComponent<UILabel>();
            moObj = FindChild("PowerValue");
            mPowerValue = moObj.GetComponent<UILabel>();
            moObj = FindChild("TaskChaseBtn");
            mTaskChaseBtn = moObj.GetComponent<UIButton>();
            moObj = FindChild("CurTaskLabel");
            mCurTaskLabel = moObj.GetComponent<UILabel>();
            moObj = FindChild("PetBtn");
            mPetBtn = moObj.GetComponent<UIButton>();
            // The child named "TeamBtn" feeds mGuildBtn and is wired to the guild handler; the
            // team button is the separate "TeamButton" child found below.
            moObj = FindChild("TeamBtn");
            mGuildBtn = moObj.GetComponent<UIButton>();
            moObj = FindChild("MallBtn");
            mMallBtn = moObj.GetComponent<UIButton>();
            moObj = FindChild("PayBtn");
            mPayBtn = moObj.GetComponent<UIButton>();
            moObj = FindChild("AddPowerBtn");
            mBuyVpBtn = moObj.GetComponent<UIButton>();
            moObj = FindChild("VIPBtn");
            mVipBtn = moObj.GetComponent<UIButton>();
            // The VIP level text lives in the "Label" child of the VIP button; SetPlayerInfoUI
            // rewrites it from vip_level.
            mVipLevel = mVipBtn.transform.FindChild("Label").GetComponent<UILabel>();
            // Located by full path from the root rather than FindChild; InitEvent wires it to the
            // same OnClickVipBtn handler as mVipBtn.
            moObj = mUIObject.transform.Find("TRAnchor/MenuBKTop/BigVipBtn").gameObject;
            mBigVIPBtn = moObj.GetComponent<UIButton>();
            moObj = FindChild("CompetitiveBtn");
            mCompetitiveBtn = moObj.GetComponent<UIButton>();
            if (mCompetitiveBtn != null)
            {
                mCompetitiveAnimationPanel = mCompetitiveBtn.transform.Find("PanelEffect");
                mCompetitiveAnimationPanel.gameObject.SetActive(false);
            }

            moObj = FindChild("TeamButton");
            mTeamBtn = moObj.GetComponent<UIButton>();

            // Runs only after both activity and competitive effect panels are found, because
            // OnActivityChange writes to them; it sets their starting state from activity id 0.
            OnActivityChange(0);

            moObj = FindChild("FirstChargeBtn");
            mButtonFirstCharge = moObj.GetComponent<UIButton>();

            moObj = FindChild("HelperBtn");
            if (null != moObj)
            {
                mButtonHelper = moObj.GetComponent<UIButton>();
            }

            // UpdateFirstChargeButton dereferences mButtonFirstCharge, so this call has to stay
            // after the FirstChargeBtn lookup.
            UpdateFirstChargeButton();

            // From here lookups use full paths with null checks; a missing optional button leaves
            // its field null, and InitEvent and UnInitEvent then skip it.
            Transform rhConfigObj = mUIObject.transform.Find("BRAnchor/MenuPanelH/MenuBkH/ButtonBag");
            if (null != rhConfigObj)
            {
                mBagBtn = rhConfigObj.GetComponent<UIButton>();
            }
            rhConfigObj = mUIObject.transform.Find("BRAnchor/MenuPanelH/MenuBkH/ButtonPlayer");
            if (null != rhConfigObj)
            {
                mPlayerBtn = rhConfigObj.GetComponent<UIButton>();
            }
            rhConfigObj = mUIObject.transform.Find("BRAnchor/MenuPanelH/MenuBkH/ButtonStrengthen");
            if (null != rhConfigObj)
            {
                mStrengthenBtn = rhConfigObj.GetComponent<UIButton>();
            }
            rhConfigObj = mUIObject.transform.Find("LeftAnchor/ButtonReward");
            if (null != rhConfigObj)
            {
                mRewardBtn = rhConfigObj.GetComponent<UIButton>();
                // Both the reward button and its effect panel follow RewardManager.HasReward;
                // OnRewardChange repeats the same rule when rewards change later.
                if (RewardManager.GetInstance().HasReward())
                    mRewardBtn.gameObject.SetActive(true);
                else
                    mRewardBtn.gameObject.SetActive(false);
                mRewardAnimationPanel = mRewardBtn.transform.Find("PanelButtonReward");
                mRewardAnimationPanel.gameObject.SetActive(RewardManager.GetInstance().HasReward());
            }
            rhConfigObj = mUIObject.transform.Find("LeftAnchor/NoticeSystemBtn");
            if (null != rhConfigObj)
            {
                mButtonNoticeSystem = rhConfigObj.GetComponent<UIButton>();
                // The notice effect starts hidden; UpdateNoticeSystemBtnState in ResetUI and the
                // mail callbacks set its real state.
                mNoticeSystemAnimationPanel = mButtonNoticeSystem.transform.Find("PanelButtonNotice");
                mNoticeSystemAnimationPanel.gameObject.SetActive(false);
            }
            rhConfigObj = mUIObject.transform.Find("BRAnchor/MenuPanelV/MenuBkV/FriendBtn");
            if (null != rhConfigObj)
            {
                mFriendBtn = rhConfigObj.GetComponent<UIButton>();
            }
            rhConfigObj = mUIObject.transform.Find("BRAnchor/MenuPanelHTop/MenuBkHTop/CityBtn");
            if (null != rhConfigObj)
            {
                mPolisBtn = rhConfigObj.GetComponent<UIButton>();
            }
            rhConfigObj = mUIObject.transform.Find("BRAnchor/MenuPanelHTop/MenuBkHTop/GodBtn");
            if (null != rhConfigObj)
            {
                mGodBtn = rhConfigObj.GetComponent<UIButton>();
            }
            rhConfigObj = mUIObject.transform.Find("BRAnchor/MenuPanelHTop/MenuBkHTop/GoalBtn");
            if (null != rhConfigObj)
            {
                mGoalBtn = rhConfigObj.GetComponent<UIButton>();
            }
            rhConfigObj = UIObject.transform.Find("BRAnchor/MenuPanelH/MenuBkH/SkillBtn");
            if (rhConfigObj != null)
            {
                mSkillBtn = rhConfigObj.GetComponent<UIButton>();
            }
            rhConfigObj = UIObject.transform.Find("BRAnchor/MenuPanelV/MenuBkV/InfoBtn");
            if (rhConfigObj != null)
            {
                mInfoBtn = rhConfigObj.GetComponent<UIButton>();
            }
            rhConfigObj = UIObject.transform.Find("BRAnchor/MenuPanelV/MenuBkV/SettingBtn");
            if (rhConfigObj != null)
            {
                mSettingBtn = rhConfigObj.GetComponent<UIButton>();
            }

            rhConfigObj = UIObject.transform.Find("LeftAnchor/NoticeSystemBtn/NoticeNumSprite");
            if (rhConfigObj != null)
            {
                mLabelNoticeNum = rhConfigObj.GetComponent<UILabel>();
            }
            // The chat window is created and shown as soon as the map UI is built; AddChildWindow
            // has an empty body in this class, so only Show takes effect.
            mChatWnd = (UIChatWindow)UIManager.GetInstance().CreateWindow("UIChatWindow");
            if (mChatWnd != null)
            {
                AddChildWindow(mChatWnd);
                mChatWnd.Show();
            }
            // The touch-blocking collider starts inactive; SetMainmapTouch turns it on once more
            // than one counted window is shown.
            rhConfigObj = mUIObject.transform.Find("TouchCollider");
            if (rhConfigObj != null)
            {
                mkTouchCollider = rhConfigObj.gameObject;
                mkTouchCollider.SetActive(false);
            }
            mChatNoticeShow = false;
            mbIsDestroyWhenHide = false;
        }

        /// <summary>
        /// Registered as the menu tween's finished callback in InitEvent; once the menu slide ends,
        /// the chat notice is visible only when the main menu is not shown.
        /// </summary>
        public void OnTweenPositonFinished(UITweener tween)
        {
            if (null != mChatWnd)
            {
                mChatWnd.SetChatNoticeVisible(!mMainMenuCom.IsMainmenuShow);
            }
        }
        protected override void InitEvent()
        {
            base.InitEvent();
            mMainMenuCom.RegisterFinished(new UITweener.OnFinished(OnTweenPositonFinished));
            // The menu, competitive and team buttons get their handler with plain assignment,
            // replacing any other handler, and UnInitEvent sets them back to null.
            mMenuButton.mOnClickBtn = new UIButton.OnClickBtn(OnClickMenuBtn);
            // The other buttons add their handler with +=; UnInitEvent removes each with -= of a
            // new delegate, which works because C# delegates compare equal by target and method.
            mDiamondBtn.mOnClickBtn += new UIButton.OnClickBtn(OnClickDiamondBtn);
            mActivityBtn.mOnClickBtn += new UIButton.OnClickBtn(OnClickActivityBtn);
            mTaskBtn.mOnClickBtn += new UIButton.OnClickBtn(OnClickTaskBtn);
            mTaskChaseBtn.mOnClickBtn += new UIButton.OnClickBtn(OnClickTaskChaseBtn);
            // Optional buttons are null-checked here in the same way InitUI may have left them
            // null.
            if (null != mBagBtn)
            {
                mBagBtn.mOnClickBtn += new UIButton.OnClickBtn(OnClickBagButton);
            }
            if (null != mPlayerBtn)
            {
                mPlayerBtn.mOnClickBtn += new UIButton.OnClickBtn(OnClickPlayerButton);
            }
            if (null != mStrengthenBtn)
            {
                mStrengthenBtn.mOnClickBtn += new UIButton.OnClickBtn(OnClickStrengthenButton);
            }
            if (null != mRewardBtn)
            {
                mRewardBtn.mOnClickBtn += new UIButton.OnClickBtn(OnClickRewardButton);
            }
            if (null != mFriendBtn)
            {
                mFriendBtn.mOnClickBtn += new UIButton.OnClickBtn(OnClickFriendButton);
            }
            if (null != mSkillBtn)
            {
                mSkillBtn.mOnClickBtn += new UIButton.OnClickBtn(OnClickSkillBtn);
            }
            if (null != mPolisBtn)
            {
                mPolisBtn.mOnClickBtn += new UIButton.OnClickBtn(OnClickPolisBtn);
            }
            if (null != mGodBtn)
            {
                mGodBtn.mOnClickBtn += new UIButton.OnClickBtn(OnClickGodBtn);
            }
            if (null != mGoalBtn)
            {
                mGoalBtn.mOnClickBtn += new UIButton.OnClickBtn(OnClickGoalBtn);
            }
            if (null != mPetBtn)
            {
                mPetBtn.mOnClickBtn += new UIButton.OnClickBtn(OnClickPetBtn);
            }
            if (null != mInfoBtn)
            {
                mInfoBtn.mOnClickBtn += new UIButton.OnClickBtn(OnClickInfoBtn);
            }
            if (null != mSettingBtn)
            {
                mSettingBtn.mOnClickBtn += new UIButton.OnClickBtn(OnClickSettingBtn);
            }
            if (null != mGuildBtn)
            {
                mGuildBtn.mOnClickBtn += new UIButton.OnClickBtn(OnClickGuildBtn);
            }
            if (null != mMallBtn)
            {
                mMallBtn.mOnClickBtn += new UIButton.OnClickBtn(OnClickMallBtn);
            }
            if (null != mPayBtn)
            {
                mPayBtn.mOnClickBtn += new UIButton.OnClickBtn(OnClickPayBtn);
            }
            if(null != mBuyVpBtn)
            {
                mBuyVpBtn.mOnClickBtn += new UIButton.OnClickBtn(OnClickBuyVpBtn);
            }
            if (null != mVipBtn)
            {
                mVipBtn.mOnClickBtn += new UIButton.OnClickBtn(OnClickVipBtn);
            }
            if (null != mBigVIPBtn)
            {
                mBigVIPBtn.mOnClickBtn += new UIButton.OnClickBtn(OnClickVipBtn);
            }
            if (null != mButtonFirstCharge)
            {
                mButtonFirstCharge.mOnClickBtn += new UIButton.OnClickBtn(OnClickFirstCharge);
            }
            if (null != mButtonHelper)
            {
                mButtonHelper.mOnClickBtn += new UIButton.OnClickBtn(OnClickHelperButton);
            }
            if (null != mButtonNoticeSystem)
            {
                mButtonNoticeSystem.mOnClickBtn += new UIButton.OnClickBtn(OnClickNoticeSystemButton);
            }

            // Mail add and delete callbacks keep the notice button, its effect and its count label
            // in step with MailManager.
            MailManager.GetInstance().mOnAddedMailCB += new MailManager.AddedMailCB(OnAddedMail);
            MailManager.GetInstance().mOnDeletedCB += new MailManager.DeletedMailCB(OnDeletedMail);
            mCompetitiveBtn.mOnClickBtn = new UIButton.OnClickBtn(OnClickCompetitiveBtn);
            mTeamBtn.mOnClickBtn = new UIButton.OnClickBtn(OnClickTeamBtn);

            ClientEventMgr kMgr = ClientEventMgr.GetInstance();
            // Six client events are subscribed here and the same six are unsubscribed in
            // UnInitEvent; adding one means adding its removal there too.
            kMgr.SubscribeClientEvent(ClientEvent.CE_CHATWND_CHANGE, OnChatWndChange);
            kMgr.SubscribeClientEvent(ClientEvent.CE_MAINMAPCHILDWND, OnSelectChildWnd);
            kMgr.SubscribeClientEvent(ClientEvent.CE_ACTOR_BASEINFO_UPDATE, OnActorBaseInfoUpdate);
            kMgr.SubscribeClientEvent(ClientEvent.CE_TASKSUPDATE, OnTasksUpdate);
            kMgr.SubscribeClientEvent(ClientEvent.CE_WINDOW_SHOW, OnWindowShow);
            kMgr.SubscribeClientEvent(ClientEvent.CE_WINDOW_HIDE, OnWindowHide);
            // ShowOfflineExp is set after the first check even when the offline experience is
            // zero, so later InitEvent calls skip the message while that flag stays true.
            if (DBActor.LocalActorInfo != null && DBActor.ShowOfflineExp == false)
            {
                if(DBActor.LocalActorInfo.exp_offline > 0)
                {
                    UINotifyMessageManager.GetInstance().ShowMessage("本次离线期间获得离线经验" + DBActor.LocalActorInfo.exp_offline);
                }
                DBActor.ShowOfflineExp = true;
            }

            // Gift, mail and polis-income changes all route to OnRewardChange, which re-evaluates
            // the reward button as a whole rather than per source.
            RewardManager.GetInstance().OnNotifyGiftChangeCallback += OnRewardChange;
            MailManager.GetInstance().OnMailChangeCallback += OnRewardChange;
            PolisManager.GetInstance().DrawPolisIncomeCallback += OnRewardChange;
            PolisManager.GetInstance().NotifyPolisInfoCallback += OnRewardChange;
            ActivityManager.GetInstance().OnActivityChangeCallback += OnActivityChange;
            DBActor dbActor = DBManager.GetInstance().GetDB<DBActor>();
            dbActor.OnPlayerInfoModifyCallback += OnPlayerInfoChange;
            ItemManager.GetInstance().OnGetNewItemCallback += OnGetNewItem;
            LevelNoticeManager.GetInstance().OnProcessNoticeCallback += OnProcessNotice;
            LevelNoticeManager.GetInstance().OnProcessSkillCallback += OnProcessSkill;
            // Attaches level-up callbacks to menu buttons that have a level notice; see
            // InitLevelNotice.
            InitLevelNotice();
            // The activity system is told that the main scene was entered each time this window's
            // events are initialised.
            Activity2Manager.Instance.OnEnterMainScene();
        }

        protected override void UnInitEvent()
        {
            base.UnInitEvent();
            ClientEventMgr kMgr = ClientEventMgr.GetInstance();
            kMgr.UnsubscribeClientEvent(ClientEvent.CE_CHATWND_CHANGE, OnChatWndChange);
            kMgr.UnsubscribeClientEvent(ClientEvent.CE_MAINMAPCHILDWND, OnSelectChildWnd);
            kMgr.UnsubscribeClientEvent(ClientEvent.CE_ACTOR_BASEINFO_UPDATE, OnActorBaseInfoUpdate);
            kMgr.UnsubscribeClientEvent(ClientEvent.CE_TASKSUPDATE, OnTasksUpdate);
            kMgr.UnsubscribeClientEvent(ClientEvent.CE_WINDOW_SHOW, OnWindowShow);
            kMgr.UnsubscribeClientEvent(ClientEvent.CE_WINDOW_HIDE, OnWindowHide);

            // Passing null drops the tween-finished callback registered in InitEvent.
            mMainMenuCom.RegisterFinished(null);

            mMenuButton.mOnClickBtn = null;
            mDiamondBtn.mOnClickBtn -= new UIButton.OnClickBtn(OnClickDiamondBtn);
            mActivityBtn.mOnClickBtn -= new UIButton.OnClickBtn(OnClickActivityBtn);
            mTaskBtn.mOnClickBtn -= new UIButton.OnClickBtn(OnClickTaskBtn);
            mTaskChaseBtn.mOnClickBtn -= new UIButton.OnClickBtn(OnClickTaskChaseBtn);
            if (null != mBagBtn)
            {
                mBagBtn.mOnClickBtn -= new UIButton.OnClickBtn(OnClickBagButton);
            }
            if (null != mPlayerBtn)
            {
                mPlayerBtn.mOnClickBtn -= new UIButton.OnClickBtn(OnClickPlayerButton);
            }
            if (null != mStrengthenBtn)
            {
                mStrengthenBtn.mOnClickBtn -= new UIButton.OnClickBtn(OnClickStrengthenButton);
            }
            if (null != mRewardBtn)
            {
                mRewardBtn.mOnClickBtn -= new UIButton.OnClickBtn(OnClickRewardButton);
            }
            if (null != mFriendBtn)
            {
                mFriendBtn.mOnClickBtn -= new UIButton.OnClickBtn(OnClickFriendButton);
            }
            if (null != mSkillBtn)
            {
                mSkillBtn.mOnClickBtn -= new UIButton.OnClickBtn(OnClickSkillBtn);
            }
            if (null != mPolisBtn)
            {
                mPolisBtn.mOnClickBtn -= new UIButton.OnClickBtn(OnClickPolisBtn);
            }
            if (null != mGodBtn)
            {
                mGodBtn.mOnClickBtn -= new UIButton.OnClickBtn(OnClickGodBtn);
            }
            if (null != mGoalBtn)
            {
                mGoalBtn.mOnClickBtn -= new UIButton.OnClickBtn(OnClickGoalBtn);
            }
            if (null != mPetBtn)
            {
                mPetBtn.mOnClickBtn -= new UIButton.OnClickBtn(OnClickPetBtn);
            }
            if (null != mInfoBtn)
            {
                mInfoBtn.mOnClickBtn -= new UIButton.OnClickBtn(OnClickInfoBtn);
            }
            if (null != mSettingBtn)
            {
                mSettingBtn.mOnClickBtn -= new UIButton.OnClickBtn(OnClickSettingBtn);
            }
            if (null != mGuildBtn)
            {
                mGuildBtn.mOnClickBtn -= new UIButton.OnClickBtn(OnClickGuildBtn);
            }
            if (null != mMallBtn)
            {
                mMallBtn.mOnClickBtn -= new UIButton.OnClickBtn(OnClickMallBtn);
            }
            if (null != mPayBtn)
            {
                mPayBtn.mOnClickBtn -= new UIButton.OnClickBtn(OnClickPayBtn);
            }
            if(null != mBuyVpBtn)
            {
                mBuyVpBtn.mOnClickBtn -= new UIButton.OnClickBtn(OnClickBuyVpBtn);
            }
            if (null != mVipBtn)
            {
                mVipBtn.mOnClickBtn -= new UIButton.OnClickBtn(OnClickVipBtn);
            }
            if (null != mBigVIPBtn)
            {
                mBigVIPBtn.mOnClickBtn -= new UIButton.OnClickBtn(OnClickVipBtn);
            }
            if (null != mButtonFirstCharge)
            {
                mButtonFirstCharge.mOnClickBtn -= new UIButton.OnClickBtn(OnClickFirstCharge);
            }
            if (null != mButtonHelper)
            {
                mButtonHelper.mOnClickBtn -= new UIButton.OnClickBtn(OnClickHelperButton);
            }
            if (null != mButtonNoticeSystem)
            {
                mButtonNoticeSystem.mOnClickBtn -= new UIButton.OnClickBtn(OnClickNoticeSystemButton);
            }

            MailManager.GetInstance().mOnAddedMailCB -= new MailManager.AddedMailCB(OnAddedMail);
            MailManager.GetInstance().mOnDeletedCB -= new MailManager.DeletedMailCB(OnDeletedMail);
            mCompetitiveBtn.mOnClickBtn = null;
            mTeamBtn.mOnClickBtn = null;

            RewardManager.GetInstance().OnNotifyGiftChangeCallback -= OnRewardChange;
            MailManager.GetInstance().OnMailChangeCallback -= OnRewardChange;
            PolisManager.GetInstance().DrawPolisIncomeCallback -= OnRewardChange;
            PolisManager.GetInstance().NotifyPolisInfoCallback -= OnRewardChange;
            ActivityManager.GetInstance().OnActivityChangeCallback -= OnActivityChange;
            DBActor dbActor = DBManager.GetInstance().GetDB<DBActor>();
            dbActor.OnPlayerInfoModifyCallback -= OnPlayerInfoChange;
            ItemManager.GetInstance().OnGetNewItemCallback -= OnGetNewItem;
            LevelNoticeManager.GetInstance().OnProcessNoticeCallback -= OnProcessNotice;
            LevelNoticeManager.GetInstance().OnProcessSkillCallback -= OnProcessSkill;

            // Clearing the last battle result and instance id means CheckShowGrowUpWindow will not
            // react to that battle after the map UI is torn down.
            DBActor actorInstance = DBActor.GetInstance();
            actorInstance.LastBattleResult = null;
            actorInstance.LastInstanceID = 0;
        }

        protected override void ResetUI()
        {
            base.ResetUI();
            // The "as" cast gives null when the local player is missing or not a LocalPlayer, and
            // the currency labels then keep their old text.
            LocalPlayer player = Game.GetInstance().GetLocalPlayer() as LocalPlayer;
            if (player != null)
            {
                SetPlayerInfoUI(player.ActorAttribute);
            }
            UpdateChaseTask();
            // Guide code is told the current chase task, which may be null when no task is
            // tracked.
            ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_GUIDETASKUPDATE, new CEventBaseArgs(mCurChaseTask));
            // Each reset collapses the main menu; ShowMainMenu(false) also makes the chat notice
            // visible.
            ShowMainMenu(false);
            // New equipment is checked first, then level notices, then the grow-up window after a
            // battle, then the mail notice button.
            CheckNewItems();
            LevelNoticeManager.GetInstance().CheckNotice();
            CheckShowGrowUpWindow();
            UpdateNoticeSystemBtnState();
            // Both static hooks are consumed here: called once if set, then cleared so a later
            // reset does not repeat them.
            if (OnShowTeamWindowCallback != null)
            {
                OnShowTeamWindowCallback();
                OnShowTeamWindowCallback = null;
            }
            if (OnShowCompoundWindowCallback != null)
            {
                OnShowCompoundWindowCallback(UIStrengthenWindow.ComWeapenState, UIStrengthenWindow.preComIndex);
                OnShowCompoundWindowCallback = null;
            }
        }
        /// <summary>
        /// Shows the grow-up window after returning from a battle, only when a last battle result
        /// is stored, the level is above 8 (9 or more), the result field is 0 and the last instance
        /// id is not 29999. The stored result is then cleared, so the window appears once per
        /// battle.
        /// </summary>
        protected void CheckShowGrowUpWindow()
        {
            DBActor dbActor = DBActor.GetInstance();
            RepGameEnd lastBattleResult = dbActor.LastBattleResult;
            uint instanceId = dbActor.LastInstanceID;
            if (null != lastBattleResult && DBActor.LocalActorInfo.level > 8 && lastBattleResult.result == 0 && instanceId != 29999)
            {
                UIGrowUpWindow wnd = (UIGrowUpWindow)UIManager.GetInstance().CreateWindow("UIGrowUpWindow");
                SetCurChildWnd(wnd);
                wnd.Show();
                dbActor.LastBattleResult = null;
            }
        }
        /// <summary>
        /// Handed to each child window by SetCurChildWnd; when the child calls it, the local
        /// player's move controller gets mbSwitchProcessInputWithUI set to true.
        /// </summary>
        private void CanProcessWithWindowShowCallback()
        {
            Actor player = (Game.GetInstance().GetLocalPlayer());
            if (null != player && player.MoveCtrl != null)
            {
                player.MoveCtrl.mbSwitchProcessInputWithUI = true;
            }
        }
        /// <summary>
        /// Makes wnd the one current child. Passing the window that is already current does not
        /// hide it; passing null hides the current one and leaves no current child.
        /// </summary>
        public void SetCurChildWnd(UIBaseWindow wnd)
        {
            if (null != wnd)
            {
                wnd.OnCanProcessWithWindowShowCallback = CanProcessWithWindowShowCallback;
            }
            if (null != mCurChildWnd && mCurChildWnd != wnd)
            {
                // The chat window is hidden through its own visibility call instead of Hide, so
                // the instance created in InitUI stays in place.
                if (mCurChildWnd == mChatWnd)
                {
                    mChatWnd.SetChatWindowVisible(false);
                }
                else if (mCurChildWnd.PrefabName == "UINpcTaskWindow")
                {
                    // A current UINpcTaskWindow, matched by prefab name, is hidden one frame later
                    // through HideNextFrame rather than at once.
                    mCurChildWnd.HideNextFrame();
                }
                else
                {
                    mCurChildWnd.Hide();
                }
            }
            mCurChildWnd = wnd;
        }
        public UIBaseWindow GetCurChildWnd()
        {
            return mCurChildWnd;
        }
        /// <summary>
        /// Hides the current child but keeps the reference, so GetCurChildWnd still returns it and
        /// a later SetCurChildWnd will call Hide on it again.
        /// </summary>
        public void HideCurChildWnd()
        {
            if (mCurChildWnd != null)
            {
                mCurChildWnd.Hide();
            }
        }
        /// <summary>
        /// Writes the currency, stamina and VIP labels, skipping any label that was not found. Bind
        /// gold and silver above 10000 are shown in whole units of 万 (ten thousand) with integer
        /// division: 25000 gives "2万", 19999 gives "1万", and exactly 10000 prints "10000". Gold is
        /// printed as is.
        /// </summary>
        private void SetPlayerInfoUI(ActorAttribute attribute)
        {
            int iTmp;
            if (mBindGoldValue != null)
            {
                iTmp = (int)attribute.bind_gold;
                if (iTmp > 10000)
                {
                    mBindGoldValue.text = ((iTmp / 10000).ToString() + "万");
                }
                else
                {
                    mBindGoldValue.text = iTmp.ToString();
                }
            }
            if (mGoldValue != null)
            {
                iTmp = (int)attribute.gold;
                mGoldValue.text = iTmp.ToString();
            }
            if (mCoinValue != null)
            {
                iTmp = (int)attribute.silver;
                if (iTmp > 10000)
                {
                    mCoinValue.text = ((iTmp / 10000).ToString() + "万");
                }
                else
                {
                    mCoinValue.text = iTmp.ToString();
                }
            }
            if (mPowerValue != null)
            {
                iTmp = (int)attribute.vp;
                // Stamina is shown against a fixed cap of 200, so vp 57 prints "57/200".
                mPowerValue.text = string.Format("{0}/{1}", iTmp, 200);
            }
            if (mVipBtn != null)
            {
                mVipLevel.text = string.Format("VIP{0}", attribute.vip_level);
            }
        }
        /// <summary>
        /// Refreshes the chase button and label from TaskManager's chase task and reports whether
        /// the tracked task or its status changed, which OnTasksUpdate uses to decide on guide
        /// events and auto-walking.
        /// </summary>
        private bool UpdateChaseTask()
        {
            TaskInfo chaseTask = TaskManager.GetInstance().GetChaseTaskInfo();
            if (chaseTask != null)
            {
                UITexture itemIcon = (mTaskChaseBtn.tweenTarget.GetComponent<UITexture>());
                // uint.MaxValue marks "no NPC icon"; it then selects the default chase icon below.
                uint iconId = uint.MaxValue;
                // Status 0 shows the NPC that gives the task and status 2 the NPC that ends it;
                // any other status, such as 1, falls to the default icon.
                if (chaseTask.status == 0)
                {
                    iconId = chaseTask.begin_npc_id;
                }
                else if (chaseTask.status == 2)
                {
                    iconId = chaseTask.end_npc_id;
                }
                if (iconId != uint.MaxValue)
                {
                    DBActor dbActor = DBManager.GetInstance().GetDB<DBActor>();
                    // The icon name is looked up in the actor table by the NPC id as a string and
                    // the "icon" column; an empty name leaves the texture as it was.
                    string iconName = dbActor.Table.Select(iconId.ToString(), "icon");
                    if (iconName.Length > 0)
                    {
                        ItemManager.GetInstance().GetItemIcon(itemIcon, iconName);
                    }
                }
                else
                {
                    ItemManager.GetInstance().GetItemIcon(itemIcon, "renwuzhuizong");
                }
                // The Flash child is active only for quest_type 1, and it is also turned off when
                // there is no chase task.
                if (chaseTask.quest_type == 1)
                {
                    (mTaskChaseBtn.transform.FindChild("Flash")).gameObject.SetActive(true);
                }
                else
                {
                    (mTaskChaseBtn.transform.FindChild("Flash")).gameObject.SetActive(false);
                }
            }
            else
            {
                (mTaskChaseBtn.transform.FindChild("Flash")).gameObject.SetActive(false);
            }
            // Returns true when the task object changed or when its status changed; the label is
            // rewritten only on an object change. Example: the same task going from status 0 to 2
            // returns true through the status check and leaves the label alone.
            if (mCurChaseTask != chaseTask)
            {
                mCurChaseTask = chaseTask;
                if (mCurChaseTask != null)
                {
                    mCurTaskStatus = mCurChaseTask.status;
                    mCurTaskLabel.text = string.Format("{0}", mCurChaseTask.quest_name);
                }
                else
                {
                    mCurTaskStatus = 0xff;
                    mCurTaskLabel.text = "暂无任务";
                }
                return true;
            }

            // Reaching here with null means there was no task before or after, so the label is
            // reset and nothing is reported.
            if (mCurChaseTask == null)
            {
                mCurTaskStatus = 0xff;
                mCurTaskLabel.text = "暂无任务";
                return false;
            }
            if (mCurTaskStatus != chaseTask.status)
            {
                mCurTaskStatus = chaseTask.status;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Empty override: it replaces the base behaviour with nothing, so the AddChildWindow calls
        /// throughout this class have no effect here.
        /// </summary>
        public override void AddChildWindow(UIBaseWindow wnd)
        {
        }

        /// <summary>
        /// Opens the instance map window for a portal. It uses Show rather than ChangeVisible, so a
        /// repeated call keeps the window open with the new portal.
        /// </summary>
        public void OnShowInstanceMapWnd(DBMap.PortalData portal)
        {
            UIInstanceMapWindow wnd = (UIInstanceMapWindow)(UIManager.GetInstance().GetWindow("UIInstanceMapWindow"));
            if (wnd == null)
            {
                wnd = (UIInstanceMapWindow)(UIManager.GetInstance().CreateWindow("UIInstanceMapWindow"));
                AddChildWindow(wnd);
            }
            if (wnd != null)
            {
                SetCurChildWnd(wnd);
                wnd.CurPortal = portal;
                wnd.Show();
            }
        }

        /// <summary>
        /// Stores instId in TaskManager and then walks the player to the current city's instance
        /// portal. NeedInstId is set even when the city or portal is missing and no walk starts.
        /// </summary>
        public void GotoNeedInst(uint instId)
        {
            TaskManager.GetInstance().NeedInstId = instId;
            DBMap db = DBManager.GetInstance().GetDB<DBMap>();
            DBMap.City curCityData = db.GetCity(Game.GetInstance().CurSceneTypeID);
            if (curCityData != null)
            {
                DBMap.PortalData instancePortal = curCityData.GetInstancePortal();
                if (null != instancePortal)
                {
                    // Portal x and y are map-plane coordinates that become world x and z, with
                    // height 0.
                    UnityEngine.Vector3 v_Player = new UnityEngine.Vector3(instancePortal.x, 0, instancePortal.y);
                    Game.GetInstance().GetLocalPlayer().MoveCtrl.TryRunTo(v_Player);
                    // Flags NpcManager that the player moved after the run request.
                    NpcManager.GetInstance().PlayerHasMoved = true;
                }
            }
        }

        /// <summary>
        /// Opens or closes the main menu and keeps the chat notice as its opposite: the notice is
        /// visible exactly when the menu is not.
        /// </summary>
        public void ShowMainMenu(bool isShow)
        {
            mMainMenuCom.ShowMainMenu(isShow);
            if (mChatWnd != null)
            {
                mChatNoticeShow = !isShow;
                mChatWnd.SetChatNoticeVisible(mChatNoticeShow);
            }
        }

        /// <summary>
        /// The same walk as GotoNeedInst without recording an instance id.
        /// </summary>
        public void GotoInstPortal()
        {
            DBMap db = DBManager.GetInstance().GetDB<DBMap>();
            DBMap.City curCityData = db.GetCity(Game.GetInstance().CurSceneTypeID);
            if (curCityData != null)
            {
                DBMap.PortalData instancePortal = curCityData.GetInstancePortal();
                if (null != instancePortal)
                {
                    UnityEngine.Vector3 v_Player = new UnityEngine.Vector3(instancePortal.x, 0, instancePortal.y);
                    Game.GetInstance().GetLocalPlayer().MoveCtrl.TryRunTo(v_Player);
                    NpcManager.GetInstance().PlayerHasMoved = true;
                }
            }
        }

        /// <summary>
        /// Static entry for callers that hold no reference to this window; it does nothing when no
        /// UIMainmapWindow exists in UIManager.
        /// </summary>
        public static void OnStaticClickTeamBtn()
        {
            UIMainmapWindow thisWnd = null;
            thisWnd = UIManager.GetInstance().GetWindow<UIMainmapWindow>();
            if (thisWnd == null)
            {
                return;
            }
            thisWnd.OnClickTeamBtn();
        }

        /// <summary>
        /// Players without a team get the team list window and players in a team get the team
        /// window. CreateWindow is called directly on every click instead of GetWindow first, and
        /// the window is opened with Show.
        /// </summary>
        public void OnClickTeamBtn()
        {
            UIBaseWindow wnd = null;
            zenvodor.app.team.TeamInformation myTeamInformation = TeamManager.GetInstance().GetMyTeamInformation();
            if (myTeamInformation == null)
            {
                wnd = UIManager.GetInstance().CreateWindow("UITeamListWindow");
            }
            else
            {
                wnd = UIManager.GetInstance().CreateWindow("UITeamWindow");
            }
            if (wnd != null)
            {
                AddChildWindow(wnd);
                SetCurChildWnd(wnd);
                wnd.Show();
            }
        }
        public void OnClickMenuBtn()
        {
        }

        /// <summary>
        /// Get-or-create pattern used by most buttons: look the window up by name, create it when
        /// absent, make it the current child, then call ChangeVisible.
        /// </summary>
        public void OnClickDiamondBtn()
        {
            UIBaseWindow wnd = UIManager.GetInstance().GetWindow("UIDiamondWindow");
            if (wnd == null)
            {
                wnd = UIManager.GetInstance().CreateWindow("UIDiamondWindow");
                AddChildWindow(wnd);
            }
            if (wnd != null)
            {
                SetCurChildWnd(wnd);
                wnd.ChangeVisible();
            }

        }

        /// <summary>
        /// Both pair setups run before the bag window is switched into the auto-align window, so
        /// the bag can sit next to either the actor or the pet main window.
        /// </summary>
        public void OnClickBagButton()
        {
            UIAutoAlignWindowManager autoAlignManagerInst = UIAutoAlignWindowManager.GetInstance();
            UIBagWindow win = autoAlignManagerInst.GetBagWindow();
            autoAlignManagerInst.InitPetMainBagPair();
            autoAlignManagerInst.InitActorMainBagPair();
            autoAlignManagerInst.GetAutoAlignWindow().SwitchWindow(win);
        }

        /// <summary>
        /// Param.flag is reset to 0 before switching, so the actor window is opened with that flag
        /// value on every click.
        /// </summary>
        public void OnClickPlayerButton()
        {
            UIAutoAlignWindowManager autoAlignManagerInst = UIAutoAlignWindowManager.GetInstance();
            UIActorMainWindow wnd = autoAlignManagerInst.GetActorMainWindow();
            wnd.Param.flag = 0;
            autoAlignManagerInst.InitActorMainBagPair();
            autoAlignManagerInst.GetAutoAlignWindow().SwitchWindow(wnd);
        }

        public void OnClickStrengthenButton()
        {
            UIBaseWindow wnd = UIManager.GetInstance().GetWindow("UIStrengthenWindow");
            if (wnd == null)
            {
                wnd = UIManager.GetInstance().CreateWindow("UIStrengthenWindow");
                AddChildWindow(wnd);
            }
            if (wnd != null)
            {
                SetCurChildWnd(wnd);
                wnd.ChangeVisible();
            }
        }

        /// <summary>
        /// Opens the strengthen window in its compound state: mTransformState 2, the static
        /// compound state and index, the return flag and the scroll page. The page is comstate
        /// minus one, so comstate 3 selects page 2; comstate 0 gives -1, which the unchecked ushort
        /// cast turns into 65535. Returns the window, or null when it could not be created.
        /// </summary>
        public UIBaseWindow OnOpenCompoundWindow(byte comstate, int preindex)
        {
            UIBaseWindow wnd = UIManager.GetInstance().GetWindow("UIStrengthenWindow");
            if (wnd == null)
            {
                wnd = UIManager.GetInstance().CreateWindow("UIStrengthenWindow");
                AddChildWindow(wnd);
            }
            if (wnd != null)
            {
                SetCurChildWnd(wnd);
                (wnd as UIStrengthenWindow).mTransformState = 2;
                UIStrengthenWindow.ComWeapenState = comstate;
                UIStrengthenWindow.preComIndex = preindex;
                UIStrengthenWindow.mIsReturnShow = true;
                UIStrengthenWindow.mComScrollPanel.Page = (ushort)(comstate - 1);
                wnd.ChangeVisible();
            }
            return wnd;
        }

        /// <summary>
        /// Static entry that forwards to the live map window's OnOpenCompoundWindow; it does
        /// nothing when no map window exists.
        /// </summary>
        public static void OnStaticClickCompoundBtn(byte comstate, int preindex)
        {
            UIMainmapWindow mainMapWin = null;
            mainMapWin = UIManager.GetInstance().GetWindow<UIMainmapWindow>();
            if (mainMapWin == null)
            {
                return;
            }
            mainMapWin.OnOpenCompoundWindow(comstate, preindex);
        }

        /// <summary>
        /// Only gets or creates the prop pop-up dialog; it neither shows it nor makes it the
        /// current child, which is left to the caller.
        /// </summary>
        public UIBaseWindow OnOpenPropPopUpWindow()
        {
            UIBaseWindow wnd = UIManager.GetInstance().GetWindow("UIPropPopUpDlg");
            if (wnd == null)
            {
                wnd = UIManager.GetInstance().CreateWindow("UIPropPopUpDlg");
                if (wnd != null)
                {
                    AddChildWindow(wnd);
                }
            }
            return wnd;
        }

        public void OnClickFirstCharge()
        {
            UIBaseWindow wnd = UIManager.GetInstance().GetWindow("UIFirstChargeWindow");
            if (wnd == null)
            {
                wnd = UIManager.GetInstance().CreateWindow("UIFirstChargeWindow");
                if (wnd != null)
                {
                    AddChildWindow(wnd);
                }
            }
            if (wnd != null)
            {
                SetCurChildWnd(wnd);
                wnd.ChangeVisible();
            }
            // The first-charge button is hidden after any click, whether or not the window could
            // be created.
            mButtonFirstCharge.gameObject.SetActive(false);
        }

        public void OnClickHelperButton()
        {
            UIBaseWindow wnd = UIManager.GetInstance().GetWindow("UIHelperWindow");
            if (wnd == null)
            {
                wnd = UIManager.GetInstance().CreateWindow("UIHelperWindow");
                if (wnd != null)
                {
                    AddChildWindow(wnd);
                }
            }
            if (wnd != null)
            {
                SetCurChildWnd(wnd);
                wnd.ChangeVisible();
            }
        }

        /// <summary>
        /// The notice window opens only while MailManager counts at least one notice; with zero a
        /// short message is shown instead.
        /// </summary>
        public void OnClickNoticeSystemButton()
        {
            if (MailManager.GetInstance().miNoticeNum > 0)
            {
                UIBaseWindow wnd = UIManager.GetInstance().GetWindow("UINoticeSystemWindow");
                if (wnd == null)
                {
                    wnd = UIManager.GetInstance().CreateWindow("UINoticeSystemWindow");
                    AddChildWindow(wnd);
                }
                if (wnd != null)
                {
                    SetCurChildWnd(wnd);
                    wnd.ChangeVisible();
                }
            }
            else
            {
                UINotifyMessageManager.GetInstance().ShowMessage("您暂时没有系统通知!");
            }
        }

        /// <summary>
        /// The button appears when the count is above zero and the effect only when some mail is
        /// unread. The count label is shown and written even when the count is 0, which then prints
        /// "0".
        /// </summary>
        private void OnAddedMail(NotifyMailInfo mail)
        {
            if (MailManager.GetInstance().miNoticeNum > 0)
            {
                mButtonNoticeSystem.gameObject.SetActive(true);
                if (!MailManager.GetInstance().AllMailReaded())
                {
                    mNoticeSystemAnimationPanel.gameObject.SetActive(true);
                }
            }
            mLabelNoticeNum.gameObject.SetActive(true);
            mLabelNoticeNum.text = MailManager.GetInstance().miNoticeNum.ToString();
        }

        /// <summary>
        /// The effect, and the button when no notices remain, are hidden only once all mail is
        /// read; the count label is updated while the count is positive and hidden otherwise.
        /// </summary>
        private void OnDeletedMail(ulong mailID)
        {
            if (MailManager.GetInstance().AllMailReaded())
            {
                mNoticeSystemAnimationPanel.gameObject.SetActive(false);
                if (MailManager.GetInstance().miNoticeNum <= 0)
                {
                    mButtonNoticeSystem.gameObject.SetActive(false);
                }
            }

            if (MailManager.GetInstance().miNoticeNum > 0)
            {
                mLabelNoticeNum.text = MailManager.GetInstance().miNoticeNum.ToString();
            }
            else
            {
                mLabelNoticeNum.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Lets other windows switch the notice effect on or off directly.
        /// </summary>
        public void SetNoticeSystemAnimationPanel(bool flag)
        {
            mNoticeSystemAnimationPanel.gameObject.SetActive(flag);
        }

        /// <summary>
        /// Button, effect and count label are all shown only when there are notices and some are
        /// unread; otherwise all three are hidden, so 3 notices that are all read leave no button.
        /// </summary>
        void UpdateNoticeSystemBtnState()
        {
            if (MailManager.GetInstance().miNoticeNum > 0 && !MailManager.GetInstance().AllMailReaded())
            {
                mButtonNoticeSystem.gameObject.SetActive(true);
                mNoticeSystemAnimationPanel.gameObject.SetActive(true);
                mLabelNoticeNum.gameObject.SetActive(true);
                mLabelNoticeNum.text = MailManager.GetInstance().miNoticeNum.ToString();
            }
            else
            {
                mButtonNoticeSystem.gameObject.SetActive(false);
                mNoticeSystemAnimationPanel.gameObject.SetActive(false);
                mLabelNoticeNum.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Re-evaluates the reward button and its effect from HasReward and refreshes the
        /// first-charge button; shared by gift, mail and polis callbacks.
        /// </summary>
        public void OnRewardChange()
        {
            mRewardAnimationPanel.gameObject.SetActive(RewardManager.GetInstance().HasReward());
            if (RewardManager.GetInstance().HasReward())
                mRewardBtn.gameObject.SetActive(true);
            else
                mRewardBtn.gameObject.SetActive(false);

            UpdateFirstChargeButton();

            return;
        }

        /// <summary>
        /// The GOLD, POWER and EXP ids share the GOLD entry. An activity with style 1 drives the
        /// activity button effect and any other style the competitive effect. The effect follows
        /// ActivityManager.HasActivity overall, not just this id, and an unknown id changes
        /// nothing.
        /// </summary>
        public void OnActivityChange(ushort id)
        {
            if (id == (ushort)ActivityID.GOLD || id == (ushort)ActivityID.POWER || id == (ushort)ActivityID.EXP)
                id = (ushort)ActivityID.GOLD;

            ActivityInfo info = ActivityManager.GetInstance().GetActivityInfo(id);
            if (info != null)
            {
                if (info.style == 1)
                {
                    if (mActivityAnimationPanel != null)
                    {
                        mActivityAnimationPanel.gameObject.SetActive(ActivityManager.GetInstance().HasActivity());
                    }
                }
                else
                {
                    if (mCompetitiveAnimationPanel != null)
                    {
                        mCompetitiveAnimationPanel.gameObject.SetActive(ActivityManager.GetInstance().HasActivity());
                    }
                }
            }
        }

        /// <summary>
        /// Player info changes only affect the first-charge button here.
        /// </summary>
        public void OnPlayerInfoChange()
        {
            UpdateFirstChargeButton();
        }

        public void UpdateFirstChargeButton()
        {
            if ((DBActor.LocalActorInfo.account_charge_flag & (uint)ActivityFlag.FIRST_RMB_CHARGE) == 0)
            {
                mButtonFirstCharge.gameObject.SetActive(false );
            }
            else
            {
                mButtonFirstCharge.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Opens the reward window with the shared get-or-create pattern.
        /// </summary>
        public void OnClickRewardButton()
        {
            UIBaseWindow wnd = UIManager.GetInstance().GetWindow("UIRewardWindow");
            if (wnd == null)
            {
                wnd = UIManager.GetInstance().CreateWindow("UIRewardWindow");
                AddChildWindow(wnd);
            }
            if (wnd != null)
            {
                SetCurChildWnd(wnd);
                wnd.ChangeVisible();
            }
        }

        /// <summary>
        /// The static style callback is replaced before the window is looked up; the competitive
        /// button sets a different callback and title on the same UIActivityWindow, so the most
        /// recent click decides its style.
        /// </summary>
        public void OnClickActivityBtn()
        {
            UIActivityWindow.OnClickStyleCallback = new UIActivityWindow.deleOnClickStyle(UIActivityWindow.OnClickActivityBtnStyle);
            UIBaseWindow wnd = UIManager.GetInstance().GetWindow("UIActivityWindow");
            if (wnd == null)
            {
                wnd = UIManager.GetInstance().CreateWindow("UIActivityWindow");
                AddChildWindow(wnd);
            }
            if (wnd != null)
            {
                SetCurChildWnd(wnd);
                wnd.ChangeVisible();
                (wnd as UIActivityWindow).mTitleSprite.spriteName = "huodong";
            }
        }

        public void OnClickTaskBtn()
        {
            UIBaseWindow wnd = UIManager.GetInstance().GetWindow("UITaskWindow");
            if (wnd == null)
            {
                wnd = UIManager.GetInstance().CreateWindow("UITaskWindow");
                AddChildWindow(wnd);
            }
            if (wnd != null)
            {
                SetCurChildWnd(wnd);
                wnd.ChangeVisible();
            }
        }

        public void OnClickFriendButton()
        {
            UIBaseWindow wnd = UIManager.GetInstance().GetWindow("UIFriendsWindow");
            if (wnd == null)
            {
                wnd = UIManager.GetInstance().CreateWindow("UIFriendsWindow");
                AddChildWindow(wnd);
            }
            if (wnd != null)
            {
                SetCurChildWnd(wnd);
                wnd.ChangeVisible();
            }
        }

        /// <summary>
        /// Below level 30 message 47 is shown; otherwise the game enters fake scene 1010 with the
        /// polis window, and no child window is set here.
        /// </summary>
        public void OnClickPolisBtn()
        {
            if ((int)Game.GetInstance().GetLocalPlayer().ActorAttribute.level < 30)
            {
                UINotifyMessageManager.GetInstance().ShowMessage(47);
                return;
            }
            Game.GetInstance().EnterFakeScene(1010, "UIPolisWindow");
        }

        /// <summary>
        /// Returns silently without actor info; below level 20 message 45 is shown instead of the
        /// window.
        /// </summary>
        public void OnClickGodBtn()
        {
            if (DBActor.LocalActorInfo == null)
            {
                return;
            }
            if (DBActor.LocalActorInfo.level < 20)
            {
                UINotifyMessageManager.GetInstance().ShowMessage(45);
                return;
            }
            UIBaseWindow wnd = UIManager.GetInstance().GetWindow("UIGodhoodWindow");
            if (wnd == null)
            {
                wnd = UIManager.GetInstance().CreateWindow("UIGodhoodWindow");
                AddChildWindow(wnd);
            }
            if (wnd != null)
            {
                SetCurChildWnd(wnd);
                wnd.ChangeVisible();
            }
        }

        /// <summary>
        /// Hands the tracked chase task to TaskManager.TaskAction; nothing happens when no task is
        /// tracked.
        /// </summary>
        public void OnClickTaskChaseBtn()
        {
            if (mCurChaseTask != null)
            {
                TaskManager.GetInstance().TaskAction(mCurChaseTask);
            }
        }

        /// <summary>
        /// Below level 18 message 46 is shown. Players in a guild get the guild window and others
        /// the guild list window, both through get-or-create.
        /// </summary>
        public void OnClickGuildBtn()
        {
            if (DBActor.LocalActorInfo == null)
            {
                return;
            }
            if (DBActor.LocalActorInfo.level < 18)
            {
                UINotifyMessageManager.GetInstance().ShowMessage(46);
                return;
            }
            zenvodor.app.guild.GuildInfo info = GuildManager.GetInstance().GetMyGuildInfo();
            if (info != null)
            {
                UIBaseWindow guildWnd = UIManager.GetInstance().GetWindow("UIGuildWindow");
                if (guildWnd == null)
                {
                    guildWnd = UIManager.GetInstance().CreateWindow("UIGuildWindow");
                    AddChildWindow(guildWnd);
                }
                if (guildWnd != null)
                {
                    SetCurChildWnd(guildWnd);
                    guildWnd.ChangeVisible();
                }
            }
            else
            {
                UIBaseWindow guildWnd = UIManager.GetInstance().GetWindow("UIGuildListWindow");
                if (guildWnd == null)
                {
                    guildWnd = UIManager.GetInstance().CreateWindow("UIGuildListWindow");
                    AddChildWindow(guildWnd);
                }
                if (guildWnd != null)
                {
                    SetCurChildWnd(guildWnd);
                    guildWnd.ChangeVisible();
                }
            }

        }

        /// <summary>
        /// Returns the shop window, creating it if needed; the explicit cast throws
        /// InvalidCastException if the window under that name is not a UIShopWindow, and null stays
        /// null.
        /// </summary>
        public UIShopWindow GetShopWindow()
        {
            UIBaseWindow wnd = UIManager.GetInstance().GetWindow("UIShopWindow");
            if (wnd == null)
            {
                wnd = UIManager.GetInstance().CreateWindow("UIShopWindow");
                AddChildWindow(wnd);
            }
            return (UIShopWindow)wnd;
        }

        /// <summary>
        /// Overload that passes an empty user string to SetParam.
        /// </summary>
        public void OpenShop(string param, byte page, byte title)
        {
            UIShopWindow wnd = GetShopWindow();
            if (wnd != null)
            {
                SetCurChildWnd(wnd);
                wnd.SetParam(param, page, title, "");
                wnd.ChangeVisible();
            }
        }

        public void OpenShop(string param, byte page, byte title, string userString)
        {
            UIShopWindow wnd = GetShopWindow();
            if (wnd != null)
            {
                SetCurChildWnd(wnd);
                wnd.SetParam(param, page, title, userString);
                wnd.ChangeVisible();
            }
        }

        /// <summary>
        /// Joins the id column of every open_shop row with commas, so rows 3, 7 and 9 give "3,7,9";
        /// an empty table gives "". The shop then opens at page 0 with title 0.
        /// </summary>
        public void OnClickMallBtn()
        {
            DBCSV dbValue = DBManager.GetInstance().GetDB("open_shop") as DBCSV;
            string openShopList = "";
            for (int i = 0; i < dbValue.Table.Count; ++i)
            {
                string id = dbValue.Table.Select(i, "id");
                if (openShopList == "")
                {
                    openShopList = id;
                }
                else
                {
                    openShopList = string.Format("{0},{1}", openShopList, id);
                }
            }
            OpenShop(openShopList, (byte)0, (byte)0);
        }

        /// <summary>
        /// On the UC and 360 platforms a notice dialog replaces the pay window.
        /// </summary>
        public void OnClickPayBtn()
        {
            if (Game.GetInstance().Platform == Game.EPlatform.EP_UC || Game.GetInstance().Platform == Game.EPlatform.EP_360)
            {
                UIManager.GetInstance().ShowNoticeDlg("充值功能暂不开放", null, null, null);
                return;
            }
            UIBaseWindow wnd = UIManager.GetInstance().GetWindow("UIPayWindow");
            if (wnd == null)
            {
                wnd = UIManager.GetInstance().CreateWindow("UIPayWindow");
                AddChildWindow(wnd);
            }
            if (wnd != null)
            {
                SetCurChildWnd(wnd);
                wnd.ChangeVisible();
            }
        }

        /// <summary>
        /// Opens the stamina purchase window with the shared get-or-create pattern.
        /// </summary>
        public void OnClickBuyVpBtn()
        {
            UIBaseWindow wnd = UIManager.GetInstance().GetWindow("UIBuyVpWindow");
            if (wnd == null)
            {
                wnd = UIManager.GetInstance().CreateWindow("UIBuyVpWindow");
                AddChildWindow(wnd);
            }
            if (wnd != null)
            {
                SetCurChildWnd(wnd);
                wnd.ChangeVisible();
            }
        }

        private class BuyVpInfo
        {
            public int price;
            public int rest_times;
        }

        private void OnBuyVp(object param)
        {
            if (param != null)
            {
                BuyVpInfo info = param as BuyVpInfo;
                if (info != null)
                {
                    if (info.price > DBActor.LocalActorInfo.bind_gold + DBActor.LocalActorInfo.gold)
                    {
                        // 金钱不够
                        UINotifyMessageManager.GetInstance().ShowMessage(34);
                        return;
                    }
                    if (info.rest_times == 0)
                    {
                        UINotifyMessageManager.GetInstance().ShowMessage(44);
                        return;
                    }
                }
            }
            ReqBuyVp req = new ReqBuyVp();
            Net.NetClient.GetInstance().SendData(req.ToBin());
        }

        /// <summary>
        /// Shared by mVipBtn and mBigVIPBtn.
        /// </summary>
        public void OnClickVipBtn()
        {
            UIBaseWindow wnd = UIManager.GetInstance().GetWindow("UIVIPWindow");
            if (wnd == null)
            {
                wnd = UIManager.GetInstance().CreateWindow("UIVIPWindow");
                AddChildWindow(wnd);
            }
            if (wnd != null)
            {
                SetCurChildWnd(wnd);
                wnd.ChangeVisible();
            }
        }

        /// <summary>
        /// Same window as the activity button, with the competitive style callback and title
        /// sprite.
        /// </summary>
        public void OnClickCompetitiveBtn()
        {
            UIActivityWindow.OnClickStyleCallback = new UIActivityWindow.deleOnClickStyle(UIActivityWindow.OnClickCompetitiveBtnStyle);
            UIBaseWindow wnd = UIManager.GetInstance().GetWindow("UIActivityWindow");
            if (wnd == null)
            {
                wnd = UIManager.GetInstance().CreateWindow("UIActivityWindow");
                AddChildWindow(wnd);
            }
            if (wnd != null)
            {
                SetCurChildWnd(wnd);
                wnd.ChangeVisible();
                (wnd as UIActivityWindow).mTitleSprite.spriteName = "jingji";
            }
        }

        /// <summary>
        /// Returns silently without actor info; below level 28 message 58 is shown instead of the
        /// raffle window.
        /// </summary>
        public void OnClickRaffleBtn()
        {
            if(DBActor.LocalActorInfo == null)
            {
                return;
            }
            if(DBActor.LocalActorInfo.level < 28)
            {
                UINotifyMessageManager.GetInstance().ShowMessage(58);
                return;
            }
            UIBaseWindow wnd = UIManager.GetInstance().GetWindow("UIRaffleWindow");
            if (wnd == null)
            {
                wnd = UIManager.GetInstance().CreateWindow("UIRaffleWindow");
                AddChildWindow(wnd);
            }
            if (wnd != null)
            {
                SetCurChildWnd(wnd);
                wnd.ChangeVisible();
            }
        }

        /// <summary>
        /// The explicit cast throws InvalidCastException if the event carries another args type;
        /// the chat window it names becomes the current child.
        /// </summary>
        private void OnChatWndChange(CEventBaseArgs args)
        {
            CEventWndArgs wndevent = (CEventWndArgs)args;
            SetCurChildWnd(wndevent.Wnd);
        }

        /// <summary>
        /// The event argument is cast to UIBaseWindow; a null argument leaves the current child as
        /// it is.
        /// </summary>
        private void OnSelectChildWnd(CEventBaseArgs data)
        {
            UIBaseWindow wnd = (UIBaseWindow)data.arg;
            if (wnd != null)
            {
                SetCurChildWnd(wnd);
            }
        }

        /// <summary>
        /// Uses the actor carried by the event rather than looking up the local player again.
        /// </summary>
        private void OnActorBaseInfoUpdate(CEventBaseArgs args)
        {
            CEventActorArgs caller = (CEventActorArgs)args;
            Actor localPlayer = caller.Act;
            if (localPlayer != null)
            {
                SetPlayerInfoUI(localPlayer.ActorAttribute);
            }
        }

        /// <summary>
        /// Ignored while this window is hidden; ResetUI refreshes the chase task when it is shown
        /// again. Tasks with quest_type 2 trigger neither the guide event nor the auto-walk below.
        /// </summary>
        private void OnTasksUpdate(CEventBaseArgs data)
        {
            if (!IsShow)
            {
                return;
            }
            bool isTaskChange = UpdateChaseTask();
            if (isTaskChange && mCurChaseTask != null && mCurChaseTask.quest_type != 2)
            {
                ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_GUIDETASKUPDATE, new CEventBaseArgs(mCurChaseTask));
                uint iconId = uint.MaxValue;
                if (mCurChaseTask.status == (byte)TaskInfo.TaskStatus.TASK_UNACCEPT)
                {
                    iconId = mCurChaseTask.begin_npc_id;
                }
                else if (mCurChaseTask.status == (byte)TaskInfo.TaskStatus.TASK_COMPELETE)
                {
                    iconId = mCurChaseTask.end_npc_id;
                }

                // Auto-walk applies only when the relevant task NPC is the one NpcManager
                // currently has selected.
                if (iconId != uint.MaxValue && iconId == NpcManager.GetInstance().CurNpcId)
                {
                    Npc curNpc = NpcManager.GetInstance().GetNpc(iconId);
                    Actor localPlayer = Game.GetInstance().GetLocalPlayer();
                    if (curNpc != null && localPlayer != null)
                    {
                        float playerNpcDist = UnityEngine.Vector3.Distance(localPlayer.transform.position, curNpc.transform.position);
                        float taskSelectDelta = UnityEngine.Time.time - TaskManager.GetInstance().mSelectTaskTime;
                        // Both limits are strict: at 2.5 units away with the task chosen 1.2
                        // seconds ago the player walks to the NPC, while exactly 3.0 in either
                        // value does not.
                        if (playerNpcDist < 3.0f && taskSelectDelta < 3.0f)
                        {
                            // The walk is skipped when another child window is open, unless that
                            // child is the NPC task selection window.
                            if (null == mCurChildWnd || mCurChildWnd.PrefabName == "UINpcSelectedTaskWindow")
                            {
                                NpcManager.GetInstance().GotoNpcPos(iconId);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// When the skill window already exists it is only toggled; a newly created one is also
        /// switched to the initiative panel.
        /// </summary>
        public void OnClickSkillBtn()
        {
            UIBaseWindow wnd = UIManager.GetInstance().GetWindow("UISkillWindow");
            if (wnd != null)
            {
                GetSkillWindow();
            }
            else
            {
                GetSkillWindow().SwitchOperationPanel(UISkillWindow.OperationPanel.OP_Initiative);
            }
        }

        /// <summary>
        /// Gets or creates the skill window, makes it current and calls ChangeVisible on every
        /// call, then returns it as UISkillWindow (null if it is another type).
        /// </summary>
        public UISkillWindow GetSkillWindow()
        {
            UIBaseWindow wnd = UIManager.GetInstance().GetWindow("UISkillWindow");
            if (wnd == null)
            {
                wnd = UIManager.GetInstance().CreateWindow("UISkillWindow");
                AddChildWindow(wnd);
            }
            if (wnd != null)
            {
                SetCurChildWnd(wnd);
                wnd.ChangeVisible();
            }
            return wnd as UISkillWindow;
        }

        /// <summary>
        /// Returns silently without actor info; below level 13 message 59 is shown. Players without
        /// a pet get the pet show window, and others get the pet main window paired with the bag in
        /// the auto-align window.
        /// </summary>
        public void OnClickPetBtn()
        {
            if (DBActor.LocalActorInfo == null)
            {
                return;
            }
            if (DBActor.LocalActorInfo.level < 13)
            {
                UINotifyMessageManager.GetInstance().ShowMessage(59);
                return;
            }
            if (!PetManager.GetInstance().HasPet())
            {
                OpenPetShowWindow();
            }
            else
            {
                UIBaseWindow wnd = UIManager.GetInstance().GetWindow("UIPetMainWindow");
                if (wnd == null)
                {
                    wnd = UIManager.GetInstance().CreateWindow("UIPetMainWindow");
                    AddChildWindow(wnd);
                }
                if (wnd != null)
                {
                    UIAutoAlignWindowManager.GetInstance().InitPetMainBagPair();
                    UIAutoAlignWindowManager.GetInstance().GetAutoAlignWindow().SwitchWindow(wnd);
                }
            }
        }

        public void OnClickInfoBtn()
        {
            UIBaseWindow wnd = UIManager.GetInstance().GetWindow("UIRankWindow");
            if (wnd == null)
            {
                wnd = UIManager.GetInstance().CreateWindow("UIRankWindow");
                AddChildWindow(wnd);
            }
            if (wnd != null)
            {
                SetCurChildWnd(wnd);
                wnd.ChangeVisible();
            }
        }

        public void OnClickSettingBtn()
        {
            UIBaseWindow wnd = UIManager.GetInstance().GetWindow("UISettingWindow");
            if (wnd == null)
            {
                wnd = UIManager.GetInstance().CreateWindow("UISettingWindow");
                AddChildWindow(wnd);
            }
            if (wnd != null)
            {
                SetCurChildWnd(wnd);
                wnd.ChangeVisible();
            }
        }


        public void OnClickGoalBtn()
        {
            UIBaseWindow wnd = UIManager.GetInstance().GetWindow("UIGoalWindow");
            if (wnd == null)
            {
                wnd = UIManager.GetInstance().CreateWindow("UIGoalWindow");
                AddChildWindow(wnd);
            }
            if (wnd != null)
            {
                SetCurChildWnd(wnd);
                wnd.ChangeVisible();
            }
        }
        /// <summary>
        /// Helper for the get-or-create pattern; in this class only OpenPetShowWindow uses it.
        /// </summary>
        void OpenUIWindow(string wndname)
        {
            UIBaseWindow wnd = UIManager.GetInstance().GetWindow(wndname);
            if (wnd == null)
            {
                wnd = UIManager.GetInstance().CreateWindow(wndname);
                AddChildWindow(wnd);
            }
            if (wnd != null)
            {
                SetCurChildWnd(wnd);
                wnd.ChangeVisible();
            }
        }
        public void OpenPetShowWindow()
        {
            OpenUIWindow("UIPetShowWindow");
        }

        /// <summary>
        /// Unlike most openers, this neither calls AddChildWindow nor uses ChangeVisible; Show
        /// keeps the arena window open on repeated calls.
        /// </summary>
        public void OnOpenArenaWindow()
        {
            UIBaseWindow wnd = UIManager.GetInstance().GetWindow("UIArenaWindow");
            if (null == wnd)
            {
                wnd = UIManager.GetInstance().CreateWindow("UIArenaWindow");
            }
            if (null != wnd)
            {
                SetCurChildWnd(wnd);
                wnd.Show();
            }
        }
        /// <summary>
        /// Same as the arena opener, for the money tree window.
        /// </summary>
        public void OnOpenMoneyTreeWindow()
        {
            UIBaseWindow wnd = UIManager.GetInstance().GetWindow("UIMoneyTreeWindow");
            if (null == wnd)
            {
                wnd = UIManager.GetInstance().CreateWindow("UIMoneyTreeWindow");
            }
            if (null != wnd)
            {
                SetCurChildWnd(wnd);
                wnd.Show();
            }
        }

        /// <summary>
        /// Blocked with message 57 when the tarot activity is unknown or the player's level is
        /// below its needLevel.
        /// </summary>
        public void OnOpenTarotWindow()
        {
            ActivityInfo kInfo = ActivityManager.GetInstance().GetActivityInfoByID((uint)ActivityID.TAROT);
            if (null == kInfo || Game.GetInstance().GetLocalPlayer().ActorAttribute.level < kInfo.needLevel)
            {
                UINotifyMessageManager.GetInstance().ShowMessage(57u);
                return;
            }
            UIBaseWindow wnd = UIManager.GetInstance().GetWindow("UITarotWindow");
            if (null == wnd)
            {
                wnd = UIManager.GetInstance().CreateWindow("UITarotWindow");
                AddChildWindow(wnd);
            }
            SetCurChildWnd(wnd);
            wnd.ChangeVisible();
        }

        /// <summary>
        /// Returns at once on platforms without sharing.
        /// </summary>
        public void OnOpenShareWindow()
        {
            if (Game.GetInstance().IsNoSharePlatform())
            {
                return;
            }
            UIShareWindow wnd = (UIShareWindow)UIManager.GetInstance().GetWindow("UIShareWindow");
            if (null == wnd)
            {
                wnd = (UIShareWindow)UIManager.GetInstance().CreateWindow("UIShareWindow");
                AddChildWindow(wnd);
            }
            if (null != wnd)
            {
                SetCurChildWnd(wnd);
                wnd.ChangeVisible();
            }
        }
        /// <summary>
        /// Window types whose show and hide events are not counted in miShowWindowCount.
        /// List.Contains compares Type objects exactly, so subclasses of these types are still
        /// counted.
        /// </summary>
        static readonly List<System.Type> SSkipWindow = new List<System.Type>() 
        { 
            typeof(UIHintWindow),
            typeof(UIGrowUpWindow),
            typeof(UIItemShowWindow),
            typeof(UIBillboardWindow)
        };
        /// <summary>
        /// Auto-equips at most one new item per call. Player equipment is checked first, then pet
        /// equipment. The first new item that fills an empty slot or beats the equipped one,
        /// indexed by sub_type, is sent as an equip request. The whole new-item list is then
        /// cleared, including items never looked at.
        /// </summary>
        public void CheckNewItems()
        {
            if (!ItemManager.GetInstance().HasNewItem())
            {
                return;
            }
            UIItemShowWindow newItemWindow = (UIItemShowWindow)UIManager.GetInstance().GetWindow("UIItemShowWindow");
            if (newItemWindow == null)
            {
                 newItemWindow = (UIItemShowWindow)UIManager.GetInstance().CreateWindow("UIItemShowWindow");
            }
            Dictionary<ushort, ItemObjectInfo> newItems = ItemManager.GetInstance().GetNewItems();
            ItemObjectInfo[] curPlayerItems = ItemManager.GetInstance().GetGroup(ItemStorageType.ITEM_STORAGE_TYPE_CHAR_EQUIPMENT);
            ItemObjectInfo[] curPetItems = ItemManager.GetInstance().GetGroup(ItemStorageType.ITEM_STORAGE_TYPE_PET_EQUIPMENT);
            // 先比较玩家的装备
            foreach (ItemObjectInfo objInfo in newItems.Values)
            {
                // These four type indices are never auto-equipped.
                if (objInfo.type_idx == 111101 ||
                    objInfo.type_idx == 112101 ||
                    objInfo.type_idx == 113201 ||
                    objInfo.type_idx == 114201)
                {
                    continue;
                }
                // Player items must be character equipment matching the actor's vocation; other
                // items wait for the pet pass.
                ItemTypeInfo itemType = ItemManager.GetInstance().GetItemInfoByID(objInfo.type_idx);
                // 玩家只能装备和自己职业相符合的装备
                if (itemType != null && (int)ItemMainType.ITEM_MAIN_TYPE_CHAR_EQUIPMENT == itemType.main_type && itemType.need_vocation == DBActor.LocalActorInfo.vocation_type)
                {
                    ItemObjectInfo curObjInfo = curPlayerItems[itemType.sub_type];
                    if (curObjInfo == null || (curObjInfo != null && ItemManager.GetInstance().IsItemBetter(objInfo.unit_idx, curObjInfo.unit_idx)))
                    {
                        LevelNoticeParam param = new LevelNoticeParam();
                        param.Type = (int)LevelNoticeManager.NoticeType.ENT_ITEM;
                        param.ID = objInfo.index;
                        param.param = objInfo.type_idx;
                        ItemManager.SendReqItemEquip(objInfo.index, ItemStorageType.ITEM_STORAGE_TYPE_CHAR_EQUIPMENT, itemType.equip_slot);
                        ItemManager.GetInstance().ClearNewItems();
                        return;
                    }
                }
            }
            // 比较宠物的装备
            foreach (ItemObjectInfo objInfo in newItems.Values)
            {
                ItemTypeInfo itemType = ItemManager.GetInstance().GetItemInfoByID(objInfo.type_idx);
                if (itemType != null && (int)ItemMainType.ITEM_MAIN_TYPE_PET_EQUIPMENT == itemType.main_type)
                {
                    ItemObjectInfo curObjInfo = curPetItems[itemType.sub_type];
                    if (curObjInfo == null || (curObjInfo != null && ItemManager.GetInstance().IsItemBetter(objInfo.unit_idx, curObjInfo.unit_idx)))
                    {
                        LevelNoticeParam param = new LevelNoticeParam();
                        param.Type = (int)LevelNoticeManager.NoticeType.ENT_ITEM;
                        param.ID = objInfo.index;
                        param.param = objInfo.type_idx;
                        ItemManager.SendReqItemEquip(objInfo.index, ItemStorageType.ITEM_STORAGE_TYPE_PET_EQUIPMENT, itemType.equip_slot);
                        ItemManager.GetInstance().ClearNewItems();
                        return;
                    }
                }
            }
            // Reached when nothing was worth equipping; the new-item list is cleared anyway, so
            // the same items are not checked again.
            ItemManager.GetInstance().ClearNewItems();
        }

        public void OnGetNewItem()
        {
            // Every new-item notification runs the same auto-equip check.
            CheckNewItems();
        }

        /// <summary>
        /// While notices are on screen, the incoming one is held instead of shown. After showing,
        /// mbShowingNotice reflects whether any notice object is now registered.
        /// </summary>
        public void OnProcessNotice(LevelNoticeInfo info)
        {
            if (mbShowingNotice)
            {
                mTmpLevelNoticeInfo = info;
                return;
            }
            _OnProcessNotice(info);
            mbShowingNotice = mNoticeObjects.Count > 0;
        }

        public void _OnProcessNotice(LevelNoticeInfo info)
        {
            GameObject root = FindChild(info.transform_name);
            // A notice whose button is not found is dropped without display, and mbShowingNotice
            // stays false in the caller.
            if (null == root)
            {
                return;
            }
            // The source button's own level-up rule runs first and may hide it before it is
            // cloned.
            UIMainMenuOrder component = root.GetComponent<UIMainMenuOrder>();
            if (null != component)
            {
                OnButtonLevelupCallback(component);
            }

            // The notice root prefab is loaded from Resources each time; a missing prefab or
            // failed instantiation ends quietly.
            UnityEngine.Object o = UnityEngine.Resources.Load("UI/UILevelNoticeRoot");
            if (null == o)
            {
                return;
            }
            GameObject obj = UnityEngine.Object.Instantiate(o) as GameObject;
            if (null == obj)
            {
                return;
            }
            UILabel noticeLabel = obj.GetComponentInChildren<UILabel>();
            if (null != noticeLabel)
            {
                noticeLabel.text = string.Format("{0}",  info.notice);
                Transform parent = obj.transform.Find("Root");
                UISprite showWnd = parent.GetComponentInChildren<UISprite>();
                if (null != showWnd)
                {
                    UnityEngine.Vector3 scale = showWnd.transform.localScale;
                    // Widens the background with the text: 6 characters at label scale x 20 give 6
                    // × 20 + 20 = 140.
                    scale.x = noticeLabel.text.Length * noticeLabel.transform.localScale.x + 20;
                    showWnd.transform.localScale = scale;
                }
            }
            // Clones the menu button and destroys every component except its Transform, leaving a
            // visual copy. Object.Destroy runs at the end of the frame.
            GameObject entity = UnityEngine.Object.Instantiate(root) as GameObject;
            UnityEngine.Component[] comps = entity.GetComponents<UnityEngine.Component>();
            foreach (UnityEngine.Component comp in comps)
            {
                if (comp.GetType() != typeof(UnityEngine.Transform))
                {
                    UnityEngine.Object.Destroy(comp);
                }
            }
            {
                UnityEngine.Transform trans = entity.transform.Find("PanelEffect");
                if (null != trans)
                {
                    // Detached before Destroy so the effect child leaves the hierarchy now instead
                    // of lingering until the deferred destroy runs.
                    trans.parent = null;
                    UnityEngine.Object.Destroy(trans.gameObject);
                }
                entity.gameObject.SetActive(true);
                entity.transform.parent = obj.transform;
                entity.transform.localPosition = UnityEngine.Vector3.zero;
                entity.transform.localScale = UnityEngine.Vector3.one;
                entity.transform.rotation = UnityEngine.Quaternion.Euler(UnityEngine.Vector3.zero);
                // The notice needs the original button, its menu and hide settings, and a destroy
                // callback so this window can drop it and show the held notice.
                UILevelNotice levelnotice = obj.GetComponent<UILevelNotice>();
                levelnotice.target = root;
                levelnotice.show_main_menu = info.show_main_menu;
                levelnotice.hide = info.hide;
                levelnotice.OnObjectDestroyCallback = OnNoticeObjectDestroy;
                // Keyed by the UILevelNotice so OnNoticeObjectDestroy can remove the entry with
                // the caller it receives.
                mNoticeObjects.Add(levelnotice, obj);
                {
                    // x comes from the map root's world position, y is fixed at 200 and z keeps
                    // the prefab's value; the notice is parented next to the map root.
                    UnityEngine.Vector3 position = mUIObject.transform.position;
                    position.y = 200;
                    position.z = obj.transform.localPosition.z;

                    obj.transform.parent = mUIObject.transform.parent;
                    obj.transform.localPosition = position;
                    obj.transform.localScale = new UnityEngine.Vector3(1.15f, 1.15f, 1.0f);
                    entity.gameObject.SetActive(true);
                    // The manager's pending notice is cleared once this one is placed.
                    LevelNoticeManager.GetInstance().ClearNotice();
                }
                int count = (int)mNoticeObjects.Count;
                {
                    float fBox = 280;
                    {
                        float fPosX;
                        if (count > 1)
                        {
                            // Spaces all notices 280 apart around zero: with 3 notices x starts at
                            // -1.5 × 280 + 140 = -280, giving -280, 0 and 280. A single notice
                            // keeps the x set above.
                            fPosX = (-count / 2.0f) * fBox + (fBox / 2.0f);
                            foreach (UnityEngine.GameObject objValue in mNoticeObjects.Values)
                            {
                                if (null != objValue)
                                {
                                    UnityEngine.Vector3 position = objValue.transform.localPosition;
                                    position.x = fPosX;
                                    objValue.transform.localPosition = position;
                                    fPosX += fBox;
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Called when a notice object is destroyed. It drops the entry, clears the showing flag
        /// and shows the held notice, if any, through _OnProcessNotice.
        /// </summary>
        protected void OnNoticeObjectDestroy(UILevelNotice caller)
        {
            mNoticeObjects.Remove(caller);
            mbShowingNotice = false;
            if (null != mTmpLevelNoticeInfo)
            {
                _OnProcessNotice(mTmpLevelNoticeInfo);
                mTmpLevelNoticeInfo = null;
            }
        }
        /// <summary>
        /// Notice component to its root object; the count drives the row layout and the showing
        /// flag.
        /// </summary>
        Dictionary<UILevelNotice, UnityEngine.GameObject> mNoticeObjects = new Dictionary<UILevelNotice, UnityEngine.GameObject>();
        /// <summary>
        /// Shown windows counted from CE_WINDOW_SHOW and CE_WINDOW_HIDE, excluding SSkipWindow
        /// types.
        /// </summary>
        int miShowWindowCount = 0;
        public UnityEngine.GameObject mkTouchCollider;
        /// <summary>
        /// Skill notices are passed straight back to LevelNoticeManager.ProcessSkill.
        /// </summary>
        public void OnProcessSkill(LevelNoticeInfo info)
        {
            LevelNoticeManager.GetInstance().ProcessSkill();
        }
        /// <summary>
        /// For notices of type 2 with a button name, the matching menu button gets the notice id
        /// and OnButtonLevelupCallback; a button without UIMainMenuOrder is left as is.
        /// </summary>
        public void InitLevelNotice()
        {
            Dictionary<uint, LevelNoticeInfo> all = LevelNoticeManager.GetInstance().GetAllLevelNoticeInfo();
            foreach (LevelNoticeInfo info in all.Values)
            {
                if (2 == info.type && "" != info.transform_name)
                {
                    GameObject root = FindChild(info.transform_name);
                    if (null != root)
                    {
                        UIMainMenuOrder component = root.GetComponent<UIMainMenuOrder>();
                        if (null != component)
                        {
                            component.param = info.id;
                            component.OnLevelupCallback = OnButtonLevelupCallback;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Hides the button and repositions the menu when the actor's level equals the notice's
        /// need_level and hide is 1. A notice needing level 20 hides its button at level 20 but not
        /// at 21; an id of 0 or an unknown id changes nothing.
        /// </summary>
        public void OnButtonLevelupCallback(UIMainMenuOrder caller)
        {
            uint noticeId = (uint)caller.param;
            if (0 == noticeId)
            {
                return;
            }
            LevelNoticeInfo info = LevelNoticeManager.GetInstance().GetLevelNoticeInfo(noticeId);
            if (null == info)
            {
                return;
            }
            if (info.need_level == DBActor.LocalActorInfo.level && 1 == info.hide)
            {
                caller.gameObject.SetActive(false);
                caller.Reposition();
            }
        }
        /// <summary>
        /// Counts a shown window unless its exact type is in SSkipWindow, then re-evaluates the
        /// collider.
        /// </summary>
        private void OnWindowShow(CEventBaseArgs kArgs)
        {
            System.Type kType = kArgs.arg.GetType();
            if (SSkipWindow.Contains(kType))
            {
                return;
            }
            ++miShowWindowCount;
            UpdateTouchColliderEnable();
        }
        /// <summary>
        /// More than one counted window switches the collider on: a count of 2 enables it and a
        /// count of 1 disables it.
        /// </summary>
        public void UpdateTouchColliderEnable()
        {
            SetMainmapTouch(miShowWindowCount > 1);
        }
        /// <summary>
        /// A locked guide step in the hint window forces the collider off. The chat switch button
        /// is shown exactly when the collider is off.
        /// </summary>
        public void SetMainmapTouch(bool bEnable)
        {
            if (bEnable)
            {
                UIHintWindow wnd = UIManager.GetInstance().GetWindow<UIHintWindow>();
                if(null != wnd)
                {
                    DBGuide.Guide guide = wnd.GetGuide();
                    if(null != guide && guide.is_lock)
                    {
                        bEnable = false;
                    }
                }
            }
            mkTouchCollider.SetActive(bEnable);
            UIChatWindow chatWindow = UIManager.GetInstance().GetWindow<UIChatWindow>();
            if(null != chatWindow)
            {
                chatWindow.mSwitchChatBtn.gameObject.SetActive(!bEnable);
            }
        }
        /// <summary>
        /// Mirror of OnWindowShow: decrements the count for non-skipped types and re-evaluates the
        /// collider.
        /// </summary>
        private void OnWindowHide(CEventBaseArgs kArgs)
        {
            System.Type kType = kArgs.arg.GetType();
            if (SSkipWindow.Contains(kType))
            {
                return;
            }
            --miShowWindowCount;
            UpdateTouchColliderEnable();
        }
    }
}
