/*
 * Runs a two-camp guessing window. A server notification fills up to five name and score rows per
 * camp, plus the camp totals. A nested support dialog lets the player pick a camp and an amount of
 * silver, then sends a bet request. InitUI looks up the labels, buttons, sprites and the dialog's
 * root object, and InitEvent then wires the buttons, initialises the dialog and subscribes to the
 * local-info event and to notification 0x4cf7. ResetUI blanks the rows, refreshes the support
 * indicators from CrossServerState and sends the list request, whose reply arrives in
 * HandleServerData.
 */
namespace ly.ui
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using zenvodor.app.cross_war;
    using static zenvodor.protocol.c2ss;
    using static zenvodor.protocol.ss2c;
    using UnityEngine;

    public class UICrossTournamentGuess : UIBaseWindow
    {
        /// <summary>
        /// Fixed row slots, five per side, filled by InitUI from children named with a 0 to 4
        /// suffix; HandleServerData ignores players beyond the fifth on a side.
        /// </summary>
        private UILabel[] mCamp0_name = new UILabel[5];
        private UILabel[] mCamp0_score = new UILabel[5];
        /// <summary>
        /// The right-hand rows are filled from players whose camp is 0, while the left-hand mCamp0
        /// rows take camp 1.
        /// </summary>
        private UILabel[] mCamp1_name = new UILabel[5];
        private UILabel[] mCamp1_score = new UILabel[5];
        private UILabel mCamp0_total_score;
        private UILabel mCamp1_total_score;
        private UIButton mBtnClose;
        private UIButton mBtnSupport;
        private UISprite mSpriteLeftSupport;
        private UISprite mSpriteRightSupport;
        /// <summary>
        /// Created with the window, but its controls are only looked up in Init, after InitUI has
        /// assigned mGameObject.
        /// </summary>
        private UISupportDlg mSupportDlg = new UISupportDlg();
        [MethodImpl(MethodImplOptions.NoInlining)]
        public UICrossTournamentGuess()
        {
            this.mPrefabName = "UICrossTournamentGuess";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void InitEvent()
        {
            base.InitEvent();
            UIButton mBtnClose = this.mBtnClose;
            // Delegate.Combine appends to whatever handlers the button already has; UnInitEvent
            // removes this same pair by building equal delegates for the same method and target.
            mBtnClose.mOnClickBtn = (UIButton.OnClickBtn) Delegate.Combine(mBtnClose.mOnClickBtn, new UIButton.OnClickBtn(this.OnClickClose));
            UIButton mBtnSupport = this.mBtnSupport;
            mBtnSupport.mOnClickBtn = (UIButton.OnClickBtn) Delegate.Combine(mBtnSupport.mOnClickBtn, new UIButton.OnClickBtn(this.OnClickSupport));
            // Init searches under mSupportDlg.mGameObject, so InitUI must have run before this
            // call or the lookup has no root.
            this.mSupportDlg.Init();
            // A local-info update only re-evaluates the support indicators; it does not request
            // the player list again.
            ClientEventMgr.GetInstance().SubscribeClientEvent(ClientEvent.CE_CROSS_LOCAL_INFO_UPDATE, new ClientEventMgr.ClientEventFunc(this.OnLocalInfoUpdate));
            // HandleServerData is registered for this one notification id, and its switch handles
            // no other.
            Game.GetInstance().SubscribeNetNotify(0x4cf7, new Game.DataReplyDelegate(this.HandleServerData));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void InitUI()
        {
            base.InitUI();
            // Expects children LabelLeftName0 to LabelLeftName4 and LabelLeftScore0 to
            // LabelLeftScore4; a missing child would fail at GetComponent on a null object.
            for (int i = 0; i < 5; i++)
            {
                string name = "LabelLeftName" + i;
                GameObject gameObject = this.FindChild(name);
                this.mCamp0_name[i] = gameObject.GetComponent<UILabel>();
                name = "LabelLeftScore" + i;
                gameObject = this.FindChild(name);
                this.mCamp0_score[i] = gameObject.GetComponent<UILabel>();
            }
            for (int j = 0; j < 5; j++)
            {
                string rightName = "LabelRightName" + j;
                GameObject rightObject = this.FindChild(rightName);
                this.mCamp1_name[j] = rightObject.GetComponent<UILabel>();
                rightName = "LabelRightScore" + j;
                rightObject = this.FindChild(rightName);
                this.mCamp1_score[j] = rightObject.GetComponent<UILabel>();
            }
            GameObject child = this.FindChild("LabelLeftTotalScore");
            this.mCamp0_total_score = child.GetComponent<UILabel>();
            child = this.FindChild("LabelRightTotalScore");
            this.mCamp1_total_score = child.GetComponent<UILabel>();
            child = this.FindChild("ButtonClose");
            this.mBtnClose = child.GetComponent<UIButton>();
            child = this.FindChild("ButtonSupport");
            this.mBtnSupport = child.GetComponent<UIButton>();
            child = this.FindChild("LeftSupport");
            this.mSpriteLeftSupport = child.GetComponent<UISprite>();
            child = this.FindChild("RightSupport");
            this.mSpriteRightSupport = child.GetComponent<UISprite>();
            // Only the dialog's root is stored here; its own controls are resolved later, in
            // UISupportDlg.Init.
            this.mSupportDlg.mGameObject = this.FindChild("PanelSupportDlg");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnClickClose()
        {
            this.Hide();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnClickSupport()
        {
            // Only shows the dialog panel; the camp and amount chosen before stay as they were.
            this.mSupportDlg.mGameObject.SetActive(true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnLocalInfoUpdate(CEventBaseArgs arg)
        {
            this.ResetSupportUI();
        }

        /// <summary>
        /// Shows which camp the player backed once a bet exists, otherwise shows the support button
        /// when HallTime is non-zero.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ResetSupportUI()
        {
            // A bet counts as placed when the stored guess_silver is non-zero; zero means no bet.
            bool betPlaced = CrossServerState.GetState().mCurScoreInfo.guess_silver != 0;
            this.mBtnSupport.gameObject.SetActive(!betPlaced);
            if (betPlaced)
            {
                // A guess of camp 1 marks the left side and camp 0 the right, the same mapping
                // HandleServerData uses for the rows.
                this.mSpriteLeftSupport.gameObject.SetActive(CrossServerState.GetState().mCurScoreInfo.guess_camp == 1);
                this.mSpriteRightSupport.gameObject.SetActive(CrossServerState.GetState().mCurScoreInfo.guess_camp == 0);
                this.mBtnSupport.gameObject.SetActive(false);
            }
            else
            {
                this.mSpriteLeftSupport.gameObject.SetActive(false);
                this.mSpriteRightSupport.gameObject.SetActive(false);
                // With no bet, the button appears only while HallTime is non-zero; for example,
                // HallTime 0 leaves all three hidden.
                this.mBtnSupport.gameObject.SetActive(CrossServerState.GetState().HallTime != 0);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandleServerData(ushort protocol, byte[] data)
        {
            Net.ByteArray ba = new Net.ByteArray(data);
            NotifyCrossWarGuessList list = new NotifyCrossWarGuessList();
            switch (protocol)
            {
                case 0x4cf7:
                {
                    list.FromBin(ba);
                    // Separate counters per side, so each camp's players fill rows top-down in the
                    // order they arrive in the list.
                    int leftIndex = 0;
                    int rightIndex = 0;
                    foreach (GuessInfo info in list.players)
                    {
                        int row = 0;
                        UILabel nameLabel = null;
                        UILabel scoreLabel = null;
                        if (info.camp == 1)
                        {
                            row = leftIndex;
                            // Once a side has five players, later ones leave both labels null and
                            // are skipped without advancing the counter.
                            if (row < this.mCamp0_name.Length)
                            {
                                nameLabel = this.mCamp0_name[row];
                                scoreLabel = this.mCamp0_score[row];
                                leftIndex++;
                            }
                        }
                        else if (info.camp == 0)
                        {
                            row = rightIndex;
                            if (row < this.mCamp1_name.Length)
                            {
                                nameLabel = this.mCamp1_name[row];
                                scoreLabel = this.mCamp1_score[row];
                                rightIndex++;
                            }
                        }
                        else
                        {
                            // Any camp other than 0 or 1 is logged and the player is skipped, so
                            // no row is used for it.
                            Debug.LogError("Error camp:" + info.camp);
                            continue;
                        }
                        if (nameLabel != null)
                        {
                            // The name arrives as UTF-8 bytes and is converted before display.
                            nameLabel.text = TextEncode.Convert.Utf82Unicode(info.char_name);
                        }
                        if (scoreLabel != null)
                        {
                            scoreLabel.text = info.score.ToString();
                        }
                    }
                    // The left total shows camp_b_score and the right total camp_a_score, matching
                    // left as camp 1 and right as camp 0.
                    this.mCamp0_total_score.text = list.camp_b_score.ToString();
                    this.mCamp1_total_score.text = list.camp_a_score.ToString();
                    break;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void ResetUI()
        {
            base.ResetUI();
            for (int i = 0; i < 5; i++)
            {
                // Clears every row so that a shorter list from the next reply leaves no stale
                // names from the last time the window was shown.
                this.mCamp0_name[i].text = "";
                this.mCamp0_score[i].text = "";
            }
            for (int j = 0; j < 5; j++)
            {
                this.mCamp1_name[j].text = "";
                this.mCamp1_score[j].text = "";
            }
            this.mCamp0_total_score.text = "";
            this.mCamp1_total_score.text = "";
            // Support indicators are refreshed from local state right away, before the server
            // reply arrives.
            this.ResetSupportUI();
            ReqCrossWarGuessList list = new ReqCrossWarGuessList();
            // The reply is delivered to HandleServerData through the subscription made in
            // InitEvent.
            Net.NetClient.GetInstance().SendData(list.ToBin());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void UnInitEvent()
        {
            base.UnInitEvent();
            UIButton mBtnClose = this.mBtnClose;
            mBtnClose.mOnClickBtn = (UIButton.OnClickBtn) Delegate.Remove(mBtnClose.mOnClickBtn, new UIButton.OnClickBtn(this.OnClickClose));
            UIButton mBtnSupport = this.mBtnSupport;
            mBtnSupport.mOnClickBtn = (UIButton.OnClickBtn) Delegate.Remove(mBtnSupport.mOnClickBtn, new UIButton.OnClickBtn(this.OnClickSupport));
            // Detaches the dialog's own handlers too, pairing with the Init call in InitEvent.
            this.mSupportDlg.UnInit();
            ClientEventMgr.GetInstance().UnsubscribeClientEvent(ClientEvent.CE_CROSS_LOCAL_INFO_UPDATE, new ClientEventMgr.ClientEventFunc(this.OnLocalInfoUpdate));
            Game.GetInstance().UnsubscribeNetNotify(0x4cf7, new Game.DataReplyDelegate(this.HandleServerData));
        }

        /// <summary>
        /// Support dialog shown over the window; it keeps the chosen camp and amount between
        /// openings and sends the bet when OK is pressed.
        /// </summary>
        public class UISupportDlg
        {
            public GameObject mGameObject;
            /// <summary>
            /// Set to 0 or 1 by the camp checkboxes and sent as the camp index; it starts at 0
            /// until a checkbox turns on.
            /// </summary>
            public uint mSupportCamp;
            private UICheckbox mCheckBoxCamp0;
            private UICheckbox mCheckBoxCamp1;
            private UIButton mBtnSub;
            private UIButton mBtnAdd;
            private UIButton mBtnClose;
            private UIButton mBtnSupport;
            private UILabel mLabelMoney;
            /// <summary>
            /// Amount in displayed units, kept between 100 and 1000 in steps of 100; OnOK
            /// multiplies it by 0x2710 (10000) to get the silver sent.
            /// </summary>
            private int mSilver;

            [MethodImpl(MethodImplOptions.NoInlining)]
            private void OnClickAdd()
            {
                int mSilver = this.mSilver;
                // Adds only while below 0x3e8 (1000); from 900 a press gives 1000, and at 1000
                // nothing changes.
                if (mSilver < 0x3e8)
                {
                    mSilver += 100;
                    this.mLabelMoney.text = mSilver.ToString() + "万银币";
                    this.mSilver = mSilver;
                }
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            private void OnClickClose()
            {
                this.mGameObject.SetActive(false);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            private void OnClickSub()
            {
                int mSilver = this.mSilver;
                // Subtracts only while above 100, so the amount cannot drop below 100; from 200 a
                // press gives 100.
                if (mSilver > 100)
                {
                    mSilver -= 100;
                    this.mLabelMoney.text = mSilver.ToString() + "万银币";
                    this.mSilver = mSilver;
                }
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            private void OnOK()
            {
                // Checks the player's silver against the full amount, for example 300 units times
                // 10000 is 3000000; if it is short, a notice is shown and no request is sent.
                if (DBActor.LocalActorInfo.silver < (this.mSilver * 0x2710))
                {
                    UIManager.GetInstance().ShowNoticeDlg("银币不足!");
                }
                else
                {
                    ReqCrossWarGuessWinCamp camp = new ReqCrossWarGuessWinCamp {
                        cmap_idx = (byte) this.mSupportCamp,
                        silver = (uint) (this.mSilver * 0x2710)
                    };
                    Net.NetClient.GetInstance().SendData(camp.ToBin());
                    // Closes the dialog right after sending, without waiting for a reply; the
                    // window's button changes only when ResetSupportUI runs again.
                    this.mGameObject.SetActive(false);
                }
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            private void OnStateChangeCamp0(bool state)
            {
                // Only the box being switched on changes the camp; switching it off keeps the last
                // choice.
                if (state)
                {
                    this.mSupportCamp = 0;
                }
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            private void OnStateChangeCamp1(bool state)
            {
                if (state)
                {
                    this.mSupportCamp = 1;
                }
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void Init()
            {
                // Each control is searched below the dialog's root, so mGameObject must already be
                // set.
                Transform transform = UIManager.FindChildInHierarchy(this.mGameObject.transform, "CheckboxCamp0");
                this.mCheckBoxCamp0 = transform.GetComponent<UICheckbox>();
                transform = UIManager.FindChildInHierarchy(this.mGameObject.transform, "CheckboxCamp1");
                this.mCheckBoxCamp1 = transform.GetComponent<UICheckbox>();
                transform = UIManager.FindChildInHierarchy(this.mGameObject.transform, "ButtonSub");
                this.mBtnSub = transform.GetComponent<UIButton>();
                transform = UIManager.FindChildInHierarchy(this.mGameObject.transform, "ButtonAdd");
                this.mBtnAdd = transform.GetComponent<UIButton>();
                transform = UIManager.FindChildInHierarchy(this.mGameObject.transform, "LabelMoney");
                this.mLabelMoney = transform.GetComponent<UILabel>();
                transform = UIManager.FindChildInHierarchy(this.mGameObject.transform, "ButtonClose");
                this.mBtnClose = transform.GetComponent<UIButton>();
                transform = UIManager.FindChildInHierarchy(this.mGameObject.transform, "ButtonOK");
                this.mBtnSupport = transform.GetComponent<UIButton>();
                UICheckbox mCheckBoxCamp = this.mCheckBoxCamp0;
                mCheckBoxCamp.onStateChange = (UICheckbox.OnStateChange) Delegate.Combine(mCheckBoxCamp.onStateChange, new UICheckbox.OnStateChange(this.OnStateChangeCamp0));
                UICheckbox mCheckBoxCamp1 = this.mCheckBoxCamp1;
                mCheckBoxCamp1.onStateChange = (UICheckbox.OnStateChange) Delegate.Combine(mCheckBoxCamp1.onStateChange, new UICheckbox.OnStateChange(this.OnStateChangeCamp1));
                UIButton mBtnSub = this.mBtnSub;
                mBtnSub.mOnClickBtn = (UIButton.OnClickBtn) Delegate.Combine(mBtnSub.mOnClickBtn, new UIButton.OnClickBtn(this.OnClickSub));
                UIButton mBtnAdd = this.mBtnAdd;
                mBtnAdd.mOnClickBtn = (UIButton.OnClickBtn) Delegate.Combine(mBtnAdd.mOnClickBtn, new UIButton.OnClickBtn(this.OnClickAdd));
                UIButton mBtnClose = this.mBtnClose;
                mBtnClose.mOnClickBtn = (UIButton.OnClickBtn) Delegate.Combine(mBtnClose.mOnClickBtn, new UIButton.OnClickBtn(this.OnClickClose));
                UIButton mBtnSupport = this.mBtnSupport;
                mBtnSupport.mOnClickBtn = (UIButton.OnClickBtn) Delegate.Combine(mBtnSupport.mOnClickBtn, new UIButton.OnClickBtn(this.OnOK));
                // Every Init starts the amount at 100 units and shows it on the label.
                this.mSilver = 100;
                this.mLabelMoney.text = this.mSilver.ToString() + "万银币";
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void UnInit()
            {
                UICheckbox mCheckBoxCamp = this.mCheckBoxCamp0;
                mCheckBoxCamp.onStateChange = (UICheckbox.OnStateChange) Delegate.Remove(mCheckBoxCamp.onStateChange, new UICheckbox.OnStateChange(this.OnStateChangeCamp0));
                UICheckbox mCheckBoxCamp1 = this.mCheckBoxCamp1;
                mCheckBoxCamp1.onStateChange = (UICheckbox.OnStateChange) Delegate.Remove(mCheckBoxCamp1.onStateChange, new UICheckbox.OnStateChange(this.OnStateChangeCamp1));
                UIButton mBtnSub = this.mBtnSub;
                mBtnSub.mOnClickBtn = (UIButton.OnClickBtn) Delegate.Remove(mBtnSub.mOnClickBtn, new UIButton.OnClickBtn(this.OnClickSub));
                UIButton mBtnAdd = this.mBtnAdd;
                mBtnAdd.mOnClickBtn = (UIButton.OnClickBtn) Delegate.Remove(mBtnAdd.mOnClickBtn, new UIButton.OnClickBtn(this.OnClickAdd));
                UIButton mBtnClose = this.mBtnClose;
                mBtnClose.mOnClickBtn = (UIButton.OnClickBtn) Delegate.Remove(mBtnClose.mOnClickBtn, new UIButton.OnClickBtn(this.OnClickClose));
                UIButton mBtnSupport = this.mBtnSupport;
                // Removal needs delegates equal to those added in Init, meaning the same method on
                // the same instance.
                mBtnSupport.mOnClickBtn = (UIButton.OnClickBtn) Delegate.Remove(mBtnSupport.mOnClickBtn, new UIButton.OnClickBtn(this.OnOK));
            }
        }
    }
}
