/*
 * Drives the end-of-instance result window. A caller hands in the server's game-end reply and an
 * optional failure reason through SetBattleResult, and ResetUI then builds either the success
 * panel or the failure panel chosen by ShowByFailReason. The success panel holds stats, resources,
 * up to three drop slots and the buttons that fit the instance type. On a lottery success, the
 * single-draw button sends a reward request and starts a fast timer that moves a highlight across
 * the three slots; SetRewardResultIndex later supplies the server's pick, after which Update runs
 * a slowing roll that stops on that slot, or, for index -1, announces each drop once a second.
 * ResetVar and HideUI destroy the roll timers, and the audio mute state saved in ResetUI is
 * restored in HideUI and UnInitUI.
 */
using System;
using UnityEngine;
using Net;
using zenvodor.data;
using zenvodor.app;
using zenvodor.app.item;
using zenvodor.app.team;
using zenvodor.app.scene;
using static zenvodor.protocol.c2ss;
using static zenvodor.protocol.ss2c;
using ly;


namespace ly.ui
{
    /// <summary>
    /// Holds one battle result at a time; every slot array is three long and is indexed directly by
    /// drop position or by highlight index.
    /// </summary>
    public class UIInstRewardWindow : UIBaseWindow
    {
        #region 公共index
        /// <summary>
        /// Failure causes. DEAD and TIMEOVER panels offer a paid retry, while OVER and a null
        /// reason use the exit-only panel. INVAILD matches no branch in ShowByFailReason.
        /// </summary>
        public enum ReasonType
        {
            INVAILD = -1, //无效
            DEAD,		//死亡
            TIMEOVER,   //副本计时结束
            OVER		//超越极限
        }

        /// <summary>
        /// reasonParam is the count fed into the price formulas in ShowByFailReason: for DEAD it is
        /// subtracted from the VIP relive limit, and for TIMEOVER it is subtracted from three.
        /// </summary>
        public class FailReason
        {
            public ReasonType reasonType;
            public int reasonParam;
        }
        #endregion

        /// <summary>
        /// Reads level_star from the stored result; with no result it logs an error and yields 0,
        /// so callers cannot tell a missing result from a zero-star one.
        /// </summary>
        public int StarLevel
        {
            get
            {
                if (mBattleResult != null)
                    return mBattleResult.level_star;
                Debug.LogError("BattleResult is null");
                return 0;
            }
        }
        #region 公共变量
        /// <summary>
        /// Last accepted game-end reply. It is null until SetBattleResult runs, and while it is
        /// null ResetUI only hides the drop effects.
        /// </summary>
        private RepGameEnd mBattleResult;
        /// <summary>
        /// Kept only for failed results; SetBattleResult clears it on success.
        /// </summary>
        private FailReason mFailReason;
        /// <summary>
        /// Set once the server's reward pick arrives; OnTimeUpdate will not hand over to the slow
        /// roll until this is true.
        /// </summary>
        private bool mHavenServerIndexData;
        /// <summary>
        /// Server's chosen slot from 0 to 2, or -1, which lights all three slots and makes Update
        /// announce each drop; ResetVar puts it back to 0.
        /// </summary>
        private SByte mRewardResultIndex;
        /// <summary>
        /// Allows the once-per-second drop announcements in Update for index -1. It is true after
        /// ResetVar and cleared once the drops are exhausted or three have been shown.
        /// </summary>
        private bool mNeedUpdateRollMessage;
        /// <summary>
        /// Bound-gold price of the current paid retry (relive or time purchase), computed in
        /// ShowByFailReason; 0 when the panel offers no paid option.
        /// </summary>
        private int mFailCost;

        private GameObject mFail;
        private GameObject mSuccess;
        private SuccEffect mkSuccEffect;

        /// <summary>
        /// Delayed reveal timers for the two panels; the success one is destroyed when a failure
        /// result is shown.
        /// </summary>
        private Timer succDelayTimer;
        private Timer failDelayTimer;

        private UIImageButton mNextPageBtn;
        private UIImageButton mExitInstBtn;
        private UIImageButton mLotteryBtn;
        private UIImageButton mGoldLotteryBtn;
        private UILabel mGoldLotteryLabel;

        /// <summary>
        /// Time.time when the single draw was clicked; the fast roll lasts more than 2.05 s from
        /// here.
        /// </summary>
        private float mStartRollTime;
        /// <summary>
        /// Time.time of the last slow-roll step.
        /// </summary>
        private float mStartSlowRollTime;
        private float mEffectTime1;
        private float mEffectTime2;
        /// <summary>
        /// Current gap between slow-roll steps; it starts at 0.1 s after ResetVar and grows with
        /// each step.
        /// </summary>
        private float mEffectTime2Detal;
        /// <summary>
        /// Slow-roll steps taken so far; at least six must pass before the roll may stop.
        /// </summary>
        private int mSlowRollCount;
        /// <summary>
        /// Once true, OnTimeUpdate ignores further ticks, so the slow roll in Update owns the
        /// highlight.
        /// </summary>
        private bool mNeedSpeedUpdate;
        /// <summary>
        /// Turns on the slow roll in Update; cleared when the roll lands on the reward slot.
        /// </summary>
        private bool mNeedSlowSpeedUpdate;
        Timer mSpeedTimer;
        Timer mSpeedSlowTimer;
        public AudioClip SelectSound;

        /// <summary>
        /// Time of the last message and index of the next drop for the sequential "obtained"
        /// messages used when the reward index is -1.
        /// </summary>
        private float mGetAllItemStartTime;
        private int mGetAllItemStartIndex;

        /// <summary>
        /// Gold needed for the gold draw. It is set only for lottery instances when the first
        /// difficulty entry of the current instance is found.
        /// </summary>
        private int mNeedCost;

        public UIInstRewardWindow()
        {
            mPrefabName = "UIInstRewardWindow";
        }

        /// <summary>
        /// Caches every widget by child name. The three-element arrays line up slot for slot
        /// (texture, count, button, highlight, drop effect), and the rest of the class indexes them
        /// all with the same number.
        /// </summary>
        protected override void InitUI()
        {
            base.InitUI();
            GameObject go = FindChild("NextPageBtn");
            mNextPageBtn = go.GetComponent<UIImageButton>();

            go = FindChild("ExitInstBtn");
            mExitInstBtn = go.GetComponent<UIImageButton>();

            go = FindChild("InstLotteryBtn");
            mLotteryBtn = go.GetComponent<UIImageButton>();

            go = FindChild("InstLotteryAllBtn");
            mGoldLotteryBtn = go.GetComponent<UIImageButton>();

            // Looked up by a full path and allowed to be missing, unlike the other widgets;
            // ResetUI checks it for null before writing the gold price.
            Transform tf = mUIObject.transform.Find("Success/JiangliEffect/Page1/InstLotteryAllBtn/Label");
            if (null != tf)
                mGoldLotteryLabel = tf.GetComponent<UILabel>();

            mFail = FindChild("Fail");
            mSuccess = FindChild("Success");
            // The success effect starts disabled; ResetUI enables it per instance type.
            mkSuccEffect = mSuccess.GetComponent<SuccEffect>();
            mkSuccEffect.enabled = false;

            mInstHardLabel = FindChild("InstHardLabel").GetComponent<UILabel>();
            mInstTimeLabel = FindChild("InstTimeLabel").GetComponent<UILabel>();
            mContinueHitLabel = FindChild("ContinueHitLabel").GetComponent<UILabel>();
            mBeattackLabel = FindChild("BeattackLabel").GetComponent<UILabel>();

            Transform res_info_normal_tf = FindChild("ResourceInfo_Normal").transform;
            mkResInfo_Normal = res_info_normal_tf.gameObject;
            mExpLabel = res_info_normal_tf.Find("ExpLabel").GetComponent<UILabel>();
            mSilverLabel = res_info_normal_tf.Find("SilverLabel").GetComponent<UILabel>();
            mBattleLabel = res_info_normal_tf.Find("BattleLabel").GetComponent<UILabel>();
            mPetExpLabel = res_info_normal_tf.Find("PetExpLabel").GetComponent<UILabel>();

            Transform res_info_team_tf = FindChild("ResourceInfo_Team").transform;
            mkResetInfo_Team = res_info_team_tf.gameObject;
            mkLabelVExp_Team = res_info_team_tf.Find("VExp").GetComponent<UILabel>();
            mkLabelVHonor_Team = res_info_team_tf.Find("VHonor").GetComponent<UILabel>();
            mkLabelVSilver_Team = res_info_team_tf.Find("VSilver").GetComponent<UILabel>();
            mkLabelVStarStone_Team = res_info_team_tf.Find("VStarStone").GetComponent<UILabel>();

            mItemTextures = new UITexture[3];
            mItemTextures[0] = FindChild("ItemTex0").GetComponent<UITexture>();
            mItemTextures[1] = FindChild("ItemTex1").GetComponent<UITexture>();
            mItemTextures[2] = FindChild("ItemTex2").GetComponent<UITexture>();

            mItemCount = new UILabel[3];
            mItemCount[0] = FindChild("ItemCount0").GetComponent<UILabel>();
            mItemCount[1] = FindChild("ItemCount1").GetComponent<UILabel>();
            mItemCount[2] = FindChild("ItemCount2").GetComponent<UILabel>();

            mItemButton = new UIButton[3];
            mItemButton[0] = FindChild("ItemButton0").GetComponent<UIButton>();
            mItemButton[1] = FindChild("ItemButton1").GetComponent<UIButton>();
            mItemButton[2] = FindChild("ItemButton2").GetComponent<UIButton>();

            mItemSelectEffect = new UISprite[3];
            mItemSelectEffect[0] = FindChild("ItemSelectEffect0").GetComponent<UISprite>();
            mItemSelectEffect[1] = FindChild("ItemSelectEffect1").GetComponent<UISprite>();
            mItemSelectEffect[2] = FindChild("ItemSelectEffect2").GetComponent<UISprite>();

            mDropItemEffects = new UISpriteAnimation[3];
            mDropItemEffects[0] = FindChild("ItemEffect0").GetComponent<UISpriteAnimation>();
            mDropItemEffects[1] = FindChild("ItemEffect1").GetComponent<UISpriteAnimation>();
            mDropItemEffects[2] = FindChild("ItemEffect2").GetComponent<UISpriteAnimation>();

            Transform failTrans = FindChild("Reason").transform;
            mDeadTrans = failTrans.FindChild("Dead");
            mTimeOverTrans = failTrans.FindChild("TimeOver");
            mOverTrans = failTrans.FindChild("Over");

            // Sound played on each highlight step of the roll; the as-cast yields null if the
            // loaded resource is not an AudioClip.
            UnityEngine.Object select_sound_obj = Resources.Load("UI/Sound/choujiang");
            SelectSound = select_sound_obj as AudioClip;

            // Roll state starts cleared, so OnTimeUpdate and Update stay idle until a draw is
            // made.
            mSpeedTimer = null;
            mSpeedSlowTimer = null;
            mSelectEffectIndex = 0;
            mNeedSpeedUpdate = false;
            mNeedSlowSpeedUpdate = false;
        }

        /// <summary>
        /// Restores the main interface's mute flag captured in ResetUI, undoing the mute applied
        /// when the success panel appears.
        /// </summary>
        protected override void UnInitUI()
        {
            base.UnInitUI();
            AudioSource source = Game.GetInstance().MainInterface.CoreObject.GetComponent<AudioSource>();
            source.mute = mMapMute;
        }

        protected override void InitEvent()
        {
            base.InitEvent();
            mNextPageBtn.mOnClickBtn = OnClickNextPageBtn;
            mExitInstBtn.mOnClickBtn = OnClickExitInstBtn;
            mLotteryBtn.mOnClickBtn = OnClickLotteryInstBtn;
            mGoldLotteryBtn.mOnClickBtn = OnClickGoldLotteryInstBtn;

            // Each button's Param carries its slot index, so the one handler, OnClickItem, serves
            // all three drop buttons.
            mItemButton[0].Param = 0;
            mItemButton[1].Param = 1;
            mItemButton[2].Param = 2;
            mItemButton[0].mOnClickBtnEx = OnClickItem;
            mItemButton[1].mOnClickBtnEx = OnClickItem;
            mItemButton[2].mOnClickBtnEx = OnClickItem;
        }

        /// <summary>
        /// Opens the shared item pop-up for the clicked drop, placed at the button's position and
        /// scale; a click on a slot with no matching drop entry does nothing.
        /// </summary>
        private void OnClickItem(UIButton btn)
        {
            int dropIndex = (int)btn.Param;
            if (null != mDropItems && dropIndex < mDropItems.Length)
            {
                DropItem drop_item = mDropItems[dropIndex];
                UIPropPopUpDlg popupdlg = UIAutoAlignWindowManager.GetInstance().GetPropPopUpWindow();
                if (null != popupdlg)
                {
                    popupdlg.Param.group = 0;
                    popupdlg.Param.id = drop_item.item_type_idx;
                    popupdlg.Param.index = 0;
                    popupdlg.CallerPos = btn.transform.position;
                    popupdlg.CallerSize = btn.transform.localScale;
                    popupdlg.ShowCommon();
                }
            }
        }

        protected override void UnInitEvent()
        {
            base.UnInitEvent();
            DestroyCountDown();
            mNextPageBtn.mOnClickBtn = null;
            mExitInstBtn.mOnClickBtn = null;
            
        }

        /// <summary>
        /// Builds the panel for the stored result each time the window is reset. The mute state is
        /// captured before anything changes it. All three drop effects are hidden first, so the
        /// early returns (no result, or no instance data for the current scene) leave no stale
        /// effects.
        /// </summary>
        protected override void ResetUI()
        {
            base.ResetUI();
            AudioSource source = Game.GetInstance().MainInterface.CoreObject.GetComponent<AudioSource>();
            mMapMute = source.mute;

            mDropItemEffects[0].enabled = false;
            mDropItemEffects[0].gameObject.SetActive(false);
            mDropItemEffects[1].enabled = false;
            mDropItemEffects[1].gameObject.SetActive(false);
            mDropItemEffects[2].enabled = false;
            mDropItemEffects[2].gameObject.SetActive(false);

            if (null == mBattleResult)
                return;
            // Instance data is looked up by the current scene type; its first difficulty entry
            // supplies the difficulty name shown on success.
            uint sceneID = Game.GetInstance().CurSceneTypeID;
            DBInstance dbInstance = DBManager.GetInstance().GetDB<DBInstance>();
            DBInstance.Instance instanceData = dbInstance.GetInstance(sceneID);

            if (null == instanceData)
                return;

            // A result of 1 is treated as success; any other value takes the failure branch.
            if (mBattleResult.result == 1)
            {
                // The success panel itself is revealed later, by OnSuccTimeUpdate, once the timer
                // reports a non-positive value.
                succDelayTimer = new Timer(1000, false, 500f, OnSuccTimeUpdate);
                mFail.SetActive(false);
                mInstHardLabel.text = instanceData.mHards[0].mName;
                // The reply's time is multiplied by 1000 before Timer.GetFMTTime formats it.
                mInstTimeLabel.text = Timer.GetFMTTime(mBattleResult.time * 1000);
                mContinueHitLabel.text = mBattleResult.combo_count.ToString();
                mBeattackLabel.text = mBattleResult.under_attack_count.ToString();

                Game game = Game.GetInstance();
                // The instance rule type decides which resource block, effect and buttons appear.
                switch ((InstanceRuleType)game.CurInstanceType)
                {
                    case InstanceRuleType.IRT_TEAM_SEQUENCE:
                        UpdateResourceInfo_Team();
                        // A non-final team stage shows the success effect and an exit button, with
                        // no draw buttons.
                        if (mBattleResult.is_team_level_result == 0) // 中继副本
                        {
                            mkSuccEffect.Reset();
                            mkSuccEffect.enabled = true;
                            mExitInstBtn.mOnClickBtn = OnClickExitInstBtn;
                            mExitInstBtn.gameObject.SetActive(true);
                            mLotteryBtn.gameObject.SetActive(false);
                            mGoldLotteryBtn.gameObject.SetActive(false);
                        }
                        else // 最后一个副本――――改成于挑战副本一样
                        {
                            // On the final stage the effect stays disabled and ShowReward is
                            // called directly; the exit button is hidden and its handler cleared.
                            mkSuccEffect.Reset();
                            mkSuccEffect.enabled = false;
                            mkSuccEffect.ShowReward();
                            mExitInstBtn.mOnClickBtn = null;
                            mExitInstBtn.gameObject.SetActive(false);
                            mLotteryBtn.gameObject.SetActive(false);
                            mGoldLotteryBtn.gameObject.SetActive(false);
                        }
                        break;
                    // Team challenge re-wires the exit handler but leaves the exit button's active
                    // state as it was.
                    case InstanceRuleType.IRT_TEAM_CHALLENGE:
                        UpdateResourceInfo_Team();
                        mkSuccEffect.enabled = true;
                        mExitInstBtn.mOnClickBtn = OnClickExitInstBtn;
                        mLotteryBtn.gameObject.SetActive(false);
                        mGoldLotteryBtn.gameObject.SetActive(false);
                        break;
                    default:
                        // Other instance types use the normal resource block; is_lottery chooses
                        // between the two draw buttons and a plain exit.
                        mkResInfo_Normal.SetActive(true);
                        mkResetInfo_Team.SetActive(false);
                        mkSuccEffect.enabled = true;
                        mExpLabel.text = mBattleResult.player_exp.ToString();
                        mSilverLabel.text = mBattleResult.silver.ToString();
                        mBattleLabel.text = mBattleResult.honor.ToString();
                        mPetExpLabel.text = mBattleResult.pet_exp.ToString();
                        if (mBattleResult.is_lottery == 1) // 单抽――――改成于挑战副本一样
                        {
                            mExitInstBtn.gameObject.SetActive(false);
                            mLotteryBtn.gameObject.SetActive(true);
                            mGoldLotteryBtn.gameObject.SetActive(true);

                            // The gold draw price comes from the first difficulty entry; the label
                            // is written only if its widget was found in InitUI.
                            uint sceneID1 = Game.GetInstance().CurSceneTypeID;
                            DBInstance dbIns = DBManager.GetInstance().GetDB<DBInstance>();
                            if (null != dbIns)
                            {
                                DBInstance.Instance ins = dbIns.GetInstance(sceneID1);
                                if (null != ins && ins.mHards.Count > 0)
                                {
                                    DBInstance.Instance.Hard hard = ins.mHards[0];
                                    mNeedCost = hard.mAllLottryNeedGold;
                                    if (null != mGoldLotteryLabel)
                                        mGoldLotteryLabel.text = string.Format("{0}金币抽取所有", hard.mAllLottryNeedGold);
                                }
                            }
                        }
                        else
                        {
                            mExitInstBtn.gameObject.SetActive(true);
                            mLotteryBtn.gameObject.SetActive(false);
                            mGoldLotteryBtn.gameObject.SetActive(false);
                            mExitInstBtn.mOnClickBtn = OnClickExitInstBtn;
                        }
                        break;
                }
                // Drops fill slots from 0 upward, indexed by drop position into the three-slot
                // arrays; the second loop hides the leftover slots, so two drops fill slots 0 and
                // 1 and hide slot 2.
                DropItem[] drops = mBattleResult.drop_items;
                mDropItems = drops;
                int i = 0;
                for (; i < drops.GetLength(0); i++)
                {
                    mItemButton[i].gameObject.SetActive(true);
                    mItemTextures[i].gameObject.SetActive(true);
                    mItemCount[i].gameObject.SetActive(true);
                    ItemTypeInfo info = ItemManager.GetInstance().GetItemInfoByID(drops[i].item_type_idx);
                    // An unknown item type keeps the slot visible but blank.
                    if (null == info)
                    {
                        mItemTextures[i].mainTexture = null;
                        mItemCount[i].text = "";
                        continue;
                    }
                    ItemManager.GetInstance().GetItemIcon(mItemTextures[i], info.icon);
                    int count = drops[i].item_amount;
                    // A count is shown only above 1, so a single item shows just its icon.
                    if (count > 1)
                    {
                        mItemCount[i].text = count.ToString();
                    }
                    else
                    {
                        mItemCount[i].text = "";
                    }

                    // For lottery results the drop effects stay off here; they are lit later, by
                    // Update on the chosen slot or by SetRewardResultIndex(-1) on all three.
                    if (mBattleResult.is_lottery == 1) // 普通副本没有特效了
                    {
                        mDropItemEffects[i].enabled = false;
                        mDropItemEffects[i].gameObject.SetActive(false);
                    }
                    else
                    {
                        mDropItemEffects[i].enabled = true;
                        mDropItemEffects[i].gameObject.SetActive(true);
                    }
                }

                // i continues from the first loop, so only the unused slots are hidden.
                for (; i < 3; i++)
                {
                    mItemButton[i].gameObject.SetActive(false);
                    mItemTextures[i].gameObject.SetActive(false);
                    mItemCount[i].gameObject.SetActive(false);
                    mDropItemEffects[i].gameObject.SetActive(false);
                }
            }
            else
            {
                // Failure plays the lose sound, cancels any pending success reveal and hides the
                // success panel.
                NGUITools.PlaySound(UIManager.GetInstance().UIMain.LoseSound);
                if (succDelayTimer != null)
                {
                    succDelayTimer.Destroy();
                    succDelayTimer = null;
                }

                mSuccess.SetActive(false);
                // A death hides the failure panel and lets OnFailTimeUpdate reveal it when its
                // timer ends; any other reason, including none, shows it at once.
                if (mFailReason != null && mFailReason.reasonType == ReasonType.DEAD)
                {
                    mFail.SetActive(false);
                    failDelayTimer = new Timer(2000, false, 1000f, OnFailTimeUpdate);
                }
                else
                {
                    mFail.SetActive(true);
                }
                // The sub-panel contents are filled right away, even while the failure panel is
                // still hidden.
                ShowByFailReason(mFailReason);
            }
        }

        /// <summary>
        /// Swaps the normal resource block for the team block and fills it from the team fields of
        /// the stored result.
        /// </summary>
        private void UpdateResourceInfo_Team()
        {
            mkResInfo_Normal.SetActive(false);
            mkResetInfo_Team.SetActive(true);
            mkLabelVExp_Team.text = mBattleResult.team_exp.ToString();
            mkLabelVHonor_Team.text = mBattleResult.honor_point.ToString();
            mkLabelVSilver_Team.text = mBattleResult.silver.ToString();
            mkLabelVStarStone_Team.text = mBattleResult.star_stone.ToString();
        }

        /// <summary>
        /// Returns draw and failure state to defaults and destroys any roll timers, so a reused
        /// window starts idle.
        /// </summary>
        protected override void ResetVar()
        {
            base.ResetVar();
            mFailCost = 0;
            if (mSpeedTimer != null)
            {
                mSpeedTimer.Destroy();
                mSpeedTimer = null;
            }
            if (mSpeedSlowTimer != null)
            {
                mSpeedSlowTimer.Destroy();
                mSpeedSlowTimer = null;
            }
            mHavenServerIndexData = false;
            // The reward index resets to 0, not -1, so the announcement branch in Update stays off
            // until SetRewardResultIndex sets -1.
            mRewardResultIndex = 0;
            mSelectEffectIndex = 0;
            mStartRollTime = 0f;
            mEffectTime1 = 2f;
            mEffectTime2 = 1f;
            // Initial slow-roll step length in seconds; Update lengthens it after every step.
            mEffectTime2Detal = 0.1f;
            mStartSlowRollTime = 0f;
            mSlowRollCount = 0;
            mGetAllItemStartTime = 0;
            mGetAllItemStartIndex = 0;
            mNeedUpdateRollMessage = true;
        }

        /// <summary>
        /// Stops both roll timers and restores the mute flag saved in ResetUI, so hiding the window
        /// in the middle of a roll abandons it.
        /// </summary>
        protected override void HideUI() 
        {
            base.HideUI();
            DestroyCountDown();
            if (mSpeedTimer != null)
            {
                mSpeedTimer.Destroy();
                mSpeedTimer = null;
            }
            if (mSpeedSlowTimer != null)
            {
                mSpeedSlowTimer.Destroy();
                mSpeedSlowTimer = null;
            }

            AudioSource source = Game.GetInstance().MainInterface.CoreObject.GetComponent<AudioSource>();
            source.mute = mMapMute;
        }

        private void OnClickNextPageBtn()
        {
            
        }

        /// <summary>
        /// Sends the exit request and also fires the local CE_EXITINSTANCE event, which
        /// OnExitConfirm does not do.
        /// </summary>
        private void OnClickExitInstBtn()
        {
            ReqExitInstance req = new ReqExitInstance();
            NetClient.GetInstance().SendData(req.ToBin());
            ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_EXITINSTANCE, new CEventBaseArgs());
        }

        /// <summary>
        /// Runs two independent animations each frame. The slow roll moves the highlight with a
        /// growing gap and stops on the server's slot; the all-items branch, active only when the
        /// reward index is -1, announces one drop per second.
        /// </summary>
        public override void Update()
        {
            if (mNeedSlowSpeedUpdate)
            {
                // Stop test: at least six steps taken and the highlight on the reward slot.
                // Because the highlight moves one slot per step, the stop can come up to two steps
                // after the sixth.
                if (mSlowRollCount >= 6 && mSelectEffectIndex == mRewardResultIndex)
                {
                    mNeedSlowSpeedUpdate = false;
                    mDropItemEffects[mRewardResultIndex].enabled = true;
                    mDropItemEffects[mRewardResultIndex].gameObject.SetActive(true);

                    // An unknown item type skips the message; the slot's effect has already been
                    // lit.
                    ItemTypeInfo info = ItemManager.GetInstance().GetItemInfoByID(mDropItems[mRewardResultIndex].item_type_idx);
                    if (null == info)
                    {
                        return;
                    }
                    string str = string.Format("获得: {0}", info.name);
                    UINotifyMessageManager.GetInstance().ShowMessage(str);
                }
                else if (Mathf.Abs(Time.time - mStartSlowRollTime) > mEffectTime2Detal)
                {
                    // The step gap grows by 0.02 × step count, so from 0.1 s the gaps after steps
                    // one to six are 0.12, 0.16, 0.22, 0.30, 0.40 and 0.52 s.
                    mSlowRollCount++;
                    mStartSlowRollTime = Time.time;
                    mEffectTime2Detal += 0.02f * mSlowRollCount;
                    // The highlight wraps from 2 to 0, the same cycle OnTimeUpdate uses.
                    if (mSelectEffectIndex == 2)
                    {
                        mSelectEffectIndex = 0;
                    }
                    else
                    {
                        mSelectEffectIndex++;
                    }

                    // Only the current slot's highlight is active, and the select sound plays on
                    // each step.
                    for (byte i = 0; i < 3; i++)
                    {
                        if (mSelectEffectIndex == i)
                        {
                            mItemSelectEffect[i].gameObject.SetActive(true);
                            NGUITools.PlaySound(SelectSound);
                        }
                        else
                        {
                            mItemSelectEffect[i].gameObject.SetActive(false);
                        }
                    }
                }
            }

            // Runs only for the all-items result; mNeedUpdateRollMessage starts true from
            // ResetVar.
            if (mNeedUpdateRollMessage && mRewardResultIndex == -1)
            {
                float curTime = Time.time;
                // At most one message per second.
                if (Mathf.Abs(curTime - mGetAllItemStartTime) > 1.0f)
                {
                    if (null == mDropItems || mGetAllItemStartIndex >= mDropItems.Length)
                    {
                        mNeedUpdateRollMessage = false;
                        return;
                    }
                    ItemTypeInfo info = ItemManager.GetInstance().GetItemInfoByID(mDropItems[mGetAllItemStartIndex].item_type_idx);
                    // An unknown item type returns without moving the index or the time, so the
                    // same drop is tried again on the next frame.
                    if (null == info)
                    {
                        return;
                    }
                    mGetAllItemStartIndex++;
                    mGetAllItemStartTime = Time.time;
                    string str = string.Format("获得: {0}", info.name);
                    UINotifyMessageManager.GetInstance().ShowMessage(str);
                    // Stops after three messages, matching the three slots, even if more drops
                    // exist.
                    if (mGetAllItemStartIndex > 2)
                    {
                        mNeedUpdateRollMessage = false;
                    }
                }
            }

            
        }

        /// <summary>
        /// Tick handler of the fast roll timer created by the single draw. Each tick moves the
        /// highlight one slot. Once the server's pick has arrived and more than 2.05 s have passed
        /// since the click, it hands over to the slow roll in Update and ignores later ticks.
        /// </summary>
        private void OnTimeUpdate(float remain)
        {
            if (mNeedSpeedUpdate)
                return;
            // Ticks that arrive while the window is hidden leave the highlight alone.
            if (IsShow == false)
            {
                return;
            }
            if (mHavenServerIndexData && Mathf.Abs(Time.time - mStartRollTime) > 2.05f)
            {
                mNeedSpeedUpdate = true;
                mNeedSlowSpeedUpdate = true;
                mStartSlowRollTime = Time.time;
                return;
            }
            if (mSelectEffectIndex == 2)
            {
                mSelectEffectIndex = 0;
            }
            else
            {
                mSelectEffectIndex++;
            }

            for (byte i = 0; i < 3; i++)
            {
                // A missing highlight widget ends the tick early.
                if (null == mItemSelectEffect[i])
                {
                    return;
                }
                if (mSelectEffectIndex == i)
                {
                    mItemSelectEffect[i].gameObject.SetActive(true);
                    NGUITools.PlaySound(SelectSound);
                }
                else
                {
                    mItemSelectEffect[i].gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// handle_type 0 requests the single draw. The fast roll starts at once without waiting for
        /// the reply, and only the exit button remains.
        /// </summary>
        private void OnClickLotteryInstBtn()
        {
            ReqHandleInstanceReward req = new ReqHandleInstanceReward();
            req.handle_type = 0;
            NetClient.GetInstance().SendData(req.ToBin());
            mStartRollTime = Time.time;
            mNeedSpeedUpdate = false;
            mSpeedTimer = new Timer(5000, true, 40f, OnTimeUpdate);

            mExitInstBtn.gameObject.SetActive(true);
            mLotteryBtn.gameObject.SetActive(false);
            mGoldLotteryBtn.gameObject.SetActive(false);
        }

        /// <summary>
        /// handle_type 1 requests the gold draw, which is refused locally with message 2 when
        /// mNeedCost exceeds the actor's gold. No roll timer starts on this path.
        /// </summary>
        private void OnClickGoldLotteryInstBtn()
        {
            if (mNeedCost > DBActor.LocalActorInfo.gold)
            {
                UINotifyMessageManager.GetInstance().ShowMessage(2);
                return;
            }

            ReqHandleInstanceReward req = new ReqHandleInstanceReward();
            req.handle_type = 1;
            NetClient.GetInstance().SendData(req.ToBin());

            mExitInstBtn.gameObject.SetActive(true);
            mLotteryBtn.gameObject.SetActive(false);
            mGoldLotteryBtn.gameObject.SetActive(false);
        }

        /// <summary>
        /// Exit from the death and time-over panels goes through a confirmation dialog;
        /// OnExitConfirm then sends only the exit request.
        /// </summary>
        private void OnClickCloseInstBtn()
        {
            UIManager.GetInstance().ShowNoticeDlg("确定离开副本?", OnExitConfirm);
        }

        private void OnExitConfirm(object param)
        {
            ReqExitInstance req = new ReqExitInstance();
            NetClient.GetInstance().SendData(req.ToBin());
        }

        /// <summary>
        /// Shows one of three sub-panels and sets mFailCost for the paid option on it. A null
        /// reason gets the generic failure text on the over panel; DEAD prices a relive; OVER says
        /// relives are used up; TIMEOVER prices three more minutes or disables that purchase.
        /// </summary>
        private void ShowByFailReason(FailReason reason)
        {
            DestroyCountDown();
            if (reason == null)
            {
                mDeadTrans.gameObject.SetActive(false);
                mOverTrans.gameObject.SetActive(true);
                mTimeOverTrans.gameObject.SetActive(false);
                UILabel opDesc = mOverTrans.FindChild("Desc").GetComponent<UILabel>();
                opDesc.text = "[ff9900]副本战斗失败[-]";
                UIImageButton go = mOverTrans.FindChild("ExitInstBtn").GetComponent<UIImageButton>();
                go.mOnClickBtn = OnClickExitInstBtn;
                mFailCost = 0;
                return;
            }
            if (reason.reasonType == ReasonType.DEAD)
            {
                mDeadTrans.gameObject.SetActive(true);
                mOverTrans.gameObject.SetActive(false);
                mTimeOverTrans.gameObject.SetActive(false);
                UIImageButton exitBtn = mDeadTrans.FindChild("ExitInstBtn").GetComponent<UIImageButton>();
                exitBtn.mOnClickBtn = OnClickCloseInstBtn;
                UIImageButton reliveBtn = mDeadTrans.FindChild("ReliveBtn").GetComponent<UIImageButton>();
                reliveBtn.mOnClickBtn = OnClickReliveBtn;
                DBCSV dbMoneyTree = DBManager.GetInstance().GetDB("DBMoneyTree") as DBCSV;
                int vip_level = DBActor.LocalActorInfo.vip_level;
                // The relive limit for the player's VIP level is read as text from the
                // instance_relive_times column of the DBMoneyTree table and parsed as an int.
                string cost = dbMoneyTree.Table.Select(vip_level.ToString(), "instance_relive_times");
                // The price is (limit − reasonParam + 1) × 10; with a limit of 3 and reasonParam 1
                // it is (3 − 1 + 1) × 10 = 30.
                int iCost = (int.Parse(cost) - reason.reasonParam + 1) * 10;
                UILabel descLabel = mDeadTrans.FindChild("Desc").GetComponent<UILabel>();
                descLabel.text = string.Format("消耗[ff9900]{0}绑定金币[-]立即复活", iCost);
                mFailCost = iCost;
            }
            else
            {
                if (reason.reasonType == ReasonType.OVER)
                {
                    mDeadTrans.gameObject.SetActive(false);
                    mOverTrans.gameObject.SetActive(true);
                    mTimeOverTrans.gameObject.SetActive(false);
                    UILabel opDesc = mOverTrans.FindChild("Desc").GetComponent<UILabel>();
                    opDesc.text = "[ff9900]复活次数已满[-]";
                    UIImageButton go = mOverTrans.FindChild("ExitInstBtn").GetComponent<UIImageButton>();
                    go.mOnClickBtn = OnClickExitInstBtn;
                    mFailCost = 0;
                }
                else if (reason.reasonType == ReasonType.TIMEOVER)
                {
                    mDeadTrans.gameObject.SetActive(false);
                    mOverTrans.gameObject.SetActive(false);
                    mTimeOverTrans.gameObject.SetActive(true);
                    UIImageButton go = mTimeOverTrans.FindChild("ExitInstBtn").GetComponent<UIImageButton>();
                    go.mOnClickBtn = OnClickCloseInstBtn;
                    UIImageButton btn = mTimeOverTrans.FindChild("BuyTimeBtn").GetComponent<UIImageButton>();
                    btn.mOnClickBtn = OnClickBuyTimeBtn;
                    UILabel desc = mTimeOverTrans.FindChild("Desc").GetComponent<UILabel>();
                    int param = reason.reasonParam;
                    // A reasonParam above 0 prices the purchase at (3 − param + 1) × 10, which is
                    // 10 for param 3 and 30 for param 1; 0 or less disables the button and sets no
                    // cost.
                    if (param > 0)
                    {
                        btn.isEnabled = true;
                        desc.text = string.Format("消耗[ff9900]{0}绑定金币[-]购买3分钟时间", (3 - param + 1) * 10);
                        mFailCost = (3 - param + 1) * 10;
                    }
                    else
                    {
                        btn.isEnabled = false;
                        desc.text = "[ff9900]购买时间次数已满[-]";
                        mFailCost = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Counts bound and unbound gold together against mFailCost. The relive request carries the
        /// player's x and z scaled by 100 and truncated to int, so an x of 12.345 becomes 1234.
        /// </summary>
        private void OnClickReliveBtn()
        {
            Actor curPlayer = Game.GetInstance().GetLocalPlayer();
            if (null == curPlayer)
            {
                return;
            }
            int cost = (int)curPlayer.ActorAttribute.bind_gold + (int)curPlayer.ActorAttribute.gold;
            if (cost < mFailCost)
            {
                UINotifyMessageManager.GetInstance().ShowMessage("金币数量不足");
                return;
            }
            ReqPlayerRelive req = new ReqPlayerRelive();
            req.role_id = curPlayer.UID;
            Vector3 v3 = curPlayer.transform.position;
            req.position = new Position((int)(v3.x * 100), (int)(v3.z * 100));
            req.dir = 1;
            NetClient.GetInstance().SendData(req.ToBin());
        }

        /// <summary>
        /// Applies the same combined-gold check as relive, then sends a ReqBuyTime with no fields
        /// set.
        /// </summary>
        private void OnClickBuyTimeBtn()
        {
            Actor curPlayer = Game.GetInstance().GetLocalPlayer();
            if (null == curPlayer)
            {
                return;
            }
            int cost = (int)curPlayer.ActorAttribute.bind_gold + (int)curPlayer.ActorAttribute.gold;
            if (cost < mFailCost)
            {
                UINotifyMessageManager.GetInstance().ShowMessage("金币数量不足");
                return;
            }
            ReqBuyTime req = new ReqBuyTime();
            NetClient.GetInstance().SendData(req.ToBin());
        }

        private void DestroyCountDown()
        {
            
        }

        /// <summary>
        /// Acts only when the timer reports a non-positive value: it reveals the success panel,
        /// mutes the main interface's AudioSource and plays the win sound. HideUI and UnInitUI undo
        /// the mute.
        /// </summary>
        private void OnSuccTimeUpdate(float delayTime)
        {
            if (delayTime <= 0)
            {
                if (mSuccess != null)
                    mSuccess.SetActive(true);
                AudioSource source = Game.GetInstance().MainInterface.CoreObject.GetComponent<AudioSource>();
                source.mute = true;
                NGUITools.PlaySound(UIManager.GetInstance().UIMain.WinSound);
            }
        }

        /// <summary>
        /// Reveals the failure panel that ResetUI hid for a death.
        /// </summary>
        private void OnFailTimeUpdate(float delayTime)
        {
            if (delayTime <= 0)
            {
                if (mFail != null)
                    mFail.SetActive(true);
            }
        }

        /// <summary>
        /// Stores a result and, only for a failure, its reason. While the stored result is a
        /// success of a non-final team stage (is_team_level_result 0), later calls are ignored, so
        /// that result stays until the single-argument overload replaces it.
        /// </summary>
        public void SetBattleResult(RepGameEnd result, FailReason reason)
        {
            if (null != mBattleResult && mBattleResult.result == 1 && mBattleResult.is_team_level_result == 0)
            {
                return;
            }
            mBattleResult = result;
            if (result.result == 1)
            {
                mFailReason = null;
            }
            else
            {
                mFailReason = reason;
            }
        }

        /// <summary>
        /// Replaces the stored result unconditionally and clears the reason, bypassing the
        /// team-stage guard of the other overload.
        /// </summary>
        public void SetBattleResult(RepGameEnd result)
        {
            mBattleResult = result;
            mFailReason = null;
        }

        /// <summary>
        /// Receives the server's pick and lets the fast roll hand over to the slow roll. For -1,
        /// every slot gets its highlight and drop effect at once, and Update then announces the
        /// drops.
        /// </summary>
        public void SetRewardResultIndex(SByte rewardindex)
        {
            mRewardResultIndex = rewardindex;
            mHavenServerIndexData = true;
            if (mRewardResultIndex == -1)
            {
                for (byte i = 0; i < 3; i++)
                {
                    mItemSelectEffect[i].gameObject.SetActive(true);
                    mDropItemEffects[i].enabled = true;
                    mDropItemEffects[i].gameObject.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Normal resource block, active for instance types other than the two team rules.
        /// </summary>
        private GameObject mkResInfo_Normal;
        private UILabel mExpLabel;
        private UILabel mSilverLabel;
        private UILabel mBattleLabel;
        private UILabel mPetExpLabel;

        /// <summary>
        /// Team resource block filled by UpdateResourceInfo_Team.
        /// </summary>
        private GameObject mkResetInfo_Team;
        private UILabel mkLabelVExp_Team;
        private UILabel mkLabelVHonor_Team;
        private UILabel mkLabelVSilver_Team;
        private UILabel mkLabelVStarStone_Team;

        private UILabel mInstHardLabel;
        private UILabel mInstTimeLabel;
        private UILabel mContinueHitLabel;
        private UILabel mBeattackLabel;

        private UITexture[] mItemTextures;
        private UILabel[] mItemCount;
        private UIButton[] mItemButton;
        private UISprite[] mItemSelectEffect;
        private UISpriteAnimation[] mDropItemEffects;
        /// <summary>
        /// Currently highlighted slot, cycled 0, 1, 2, 0 by OnTimeUpdate and by Update.
        /// </summary>
        private byte mSelectEffectIndex;
        private Transform mDeadTrans;
        private Transform mOverTrans;
        private Transform mTimeOverTrans;
        /// <summary>
        /// Drops from the current success result, read by slot index in OnClickItem and Update.
        /// </summary>
        private DropItem[] mDropItems;
        /// <summary>
        /// Main interface mute state captured in ResetUI and restored in HideUI and UnInitUI.
        /// </summary>
        bool mMapMute;
        #endregion
    }
}
