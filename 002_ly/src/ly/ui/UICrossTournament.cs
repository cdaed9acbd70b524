/*
 * Shows the cross-server tournament window, which has two states: picking an opponent, then
 * waiting to battle. When the state is picking, it places only the local player's model. Once the
 * server sends a room player list, it switches to waiting and places every player by camp, own
 * camp on the left and the opposing camp mirrored on the right. Labels are filled from the shared
 * CrossServerState. One timer counts down the hall time, and another asks the server for fresh
 * info. Model prefabs load asynchronously, and a tuple of placement data is passed through the
 * loader to the callback that spawns and animates each actor.
 */
using System;
using UnityEngine;

namespace ly.ui
{
    /// <summary>
    /// Window class; InitUI binds widgets by child name, InitEvent wires handlers, and
    /// ResetUI/ResetVar rebuild per-state content whenever SwitchState is called.
    /// </summary>
    public class UICrossTournament : UIBaseWindow
    {
        /// <summary>
        /// Drives which buttons, labels and actors are shown; also picks the "wait" or "Appearance"
        /// animation for spawned actors.
        /// </summary>
        public enum EState
        {
            ESelectOpponent,
            EReadyToBattle
        }

        public enum EMode
        {
            E1V1,
            E3V3,
            E5V5
        }

        /// <summary>
        /// Values double as array offsets: ELeft selects index 0 (or block 0-2 in 3v3), ERight
        /// index 1 (or block 3-5).
        /// </summary>
        private enum EGroup
        {
            ELeft = 0,
            ERight = 1,
        }

        private UIButton mBtnRight = null;
        private UIButton mBtnRank = null;
        private UIButton mBtnEncourage = null;
        private UIButton mBtnAddTime = null;
        private UIButton mBtnGuess = null;
        private UIButton mBtnClose = null;
        private UIButton mBtnReadme = null;
        private UIButton mBtnReadmeContent = null;
        private UIButton mBtnCloseRule = null;

        private UILabel mLabelMyScore = null;
        private UILabel mLabelOppScore = null;
        private UILabel mLabelMyCamp = null;
        private UILabel mLabelRemainCount = null;
        private UILabel mLabelTime = null;
        private UILabel mLabelLeftEncourage = null;
        private UILabel mLabelRightEncourage = null;

        /// <summary>
        /// Only the most recently opened child window is tracked, so opening another hides the
        /// previous one.
        /// </summary>
        private UIBaseWindow mChildWindow = null;
        private UIPanel mPanelReadme = null;
        private UILabel mLabelType = null;

        private UISpriteAnimation mEffectSelOpp = null;

        /// <summary>
        /// Countdown timer for the hall time; its UserData is the time label that OnTime writes
        /// into.
        /// </summary>
        private Timer mTimer = null;
        /// <summary>
        /// Periodic timer whose ticks make OnTime send a cross info update request.
        /// </summary>
        private Timer mRefreshInfoTimer = null;

        /// <summary>
        /// Cached from CrossServerState.GetState() in ResetUI and read by the click handlers and
        /// label updates.
        /// </summary>
        private CrossServerState mCrossState = null;
        /// <summary>
        /// Last room player list from the server, used to place actors and to sum per-camp score
        /// and encourage while waiting to battle.
        /// </summary>
        private zenvodor.app.cross_war.RoomPlayerInfo[] mPlayerList = null;
        private GameObject mLocalPlayerGO = null;

        /// <summary>
        /// Index 0 is the left spawn spot and index 1 the right; the x values are mirror images of
        /// each other.
        /// </summary>
        private Vector3[] mHoles1v1 =
        {
            new Vector3(-2.36f, .13f, -5f),
            new Vector3(2.36f, .13f, -5f),
        };
        /// <summary>
        /// Spawned actors, parallel to mHoles1v1, so each slot holds the model standing on the
        /// matching hole.
        /// </summary>
        private GameObject[] mPlayers1v1 = new GameObject[2];
        /// <summary>
        /// First three entries are the left camp's spots, last three the right camp's mirrored
        /// spots.
        /// </summary>
        private Vector3[] mHoles3v3 =
        {
            new Vector3(-1.3f, -.4f, -4.9f),
            new Vector3(-2.8f, -.7f, -5.4f),
            new Vector3(-2.63f, .14f, -4.28f),

            new Vector3(1.3f, -.4f, -4.9f),
            new Vector3(2.8f, -.7f, -5.4f),
            new Vector3(2.63f, .14f, -4.28f),
        };
        private GameObject[] mPlayers3v3 = new GameObject[6];

        /// <summary>
        /// Static, so one mode value serves every instance; any mode other than E1V1, including
        /// E5V5, uses the 3v3 holes and slots.
        /// </summary>
        public static EMode msMode = EMode.E1V1;
        private EState mState;

        private Vector3 GetHole1v1(EGroup g)
        {
            return mHoles1v1[(int)g];
        }
        /// <summary>
        /// Left group maps to 0..2 and right to 3..5; for example ERight with index 2 gives 1*3+2 =
        /// 5.
        /// </summary>
        private Vector3 GetHole3v3(EGroup g, int index)
        {
            return mHoles3v3[(int)g*3 + index];
        }

        public UICrossTournament()
        {
            this.mPrefabName = "UICrossTournament";
        }

        /// <summary>
        /// mState must be set first, because ResetUI and UpdateLocalInfo_UI branch on it. ResetVar
        /// then recreates the refresh timer before ResetUI rebuilds actors and labels.
        /// </summary>
        public void SwitchState(EState state)
        {
            this.mState = state;
            ResetVar();
            ResetUI();
        }

        protected override void InitUI()
        {
            base.InitUI();

            GameObject b = this.FindChild("ButtonRight");
            this.mBtnRight = b.GetComponent<UIButton>();

            b = this.FindChild("ButtonRank");
            this.mBtnRank = b.GetComponent<UIButton>();

            b = this.FindChild("ButtonClose");
            this.mBtnClose = b.GetComponent<UIButton>();

            b = this.FindChild("LabelLeftScore");
            this.mLabelMyScore = b.GetComponent<UILabel>();

            b = this.FindChild("LabelRightScore");
            this.mLabelOppScore = b.GetComponent<UILabel>();

            b = this.FindChild("LabeGroup");
            this.mLabelMyCamp = b.GetComponent<UILabel>();

            b = this.FindChild("LabeRemainCount");
            this.mLabelRemainCount = b.GetComponent<UILabel>();

            b = this.FindChild("LabelTimeRemain");
            this.mLabelTime = b.GetComponent<UILabel>();

            b = this.FindChild("LabelLeftEncourage");
            this.mLabelLeftEncourage = b.GetComponent<UILabel>();

            b = this.FindChild("LabelRightEncourage");
            this.mLabelRightEncourage = b.GetComponent<UILabel>();

            b = this.FindChild("ButtonEncourage");
            this.mBtnEncourage = b.GetComponent<UIButton>();

            b = this.FindChild("ButtonAddCount");
            this.mBtnAddTime = b.GetComponent<UIButton>();

            b = this.FindChild("ButtonGuess");
            this.mBtnGuess = b.GetComponent<UIButton>();

            b = this.FindChild("ButtonReadme");
            this.mBtnReadme = b.GetComponent<UIButton>();

            b = this.FindChild("LabelType");
            this.mLabelType = b.GetComponent<UILabel>();

            b = this.FindChild("SelectOppEffect");
            this.mEffectSelOpp = b.GetComponent<UISpriteAnimation>();

            // Instantiates the rule panel prefab and attaches it under the window root.
            UnityEngine.Object o = Resources.Load("ui/UICrossRulePanel");
            GameObject go = UnityEngine.Object.Instantiate(o) as GameObject;
            Vector3 v = go.transform.localPosition;
            Vector3 s = go.transform.localScale;
            Quaternion q = go.transform.localRotation;
            // Assigning a parent keeps the world transform and so changes local values; the saved
            // local position, rotation and scale are restored afterwards to keep the prefab's own
            // layout.
            go.transform.parent = this.mUIObject.transform;
            go.transform.localPosition = v;
            go.transform.localRotation = q;
            go.transform.localScale = s;
            this.mPanelReadme = go.GetComponent<UIPanel>();
            // The rule panel starts hidden and is toggled by the readme and rule-close buttons.
            go.SetActive(false);
            b = this.FindChild("RuleCloseBtn");
            this.mBtnCloseRule = b.GetComponent<UIButton>();
        }

        protected override void ResetUI()
        {
            base.ResetUI();

            // Destroys every actor spawned for an earlier state, so switching state never leaves
            // stale models in the holes.
            for (int i = 0; i < this.mPlayers1v1.Length; i++)
            {
                if (this.mPlayers1v1[i] != null) GameObject.Destroy(this.mPlayers1v1[i]);
                this.mPlayers1v1[i] = null;
            }

            for (int i = 0; i < this.mPlayers3v3.Length; i++)
            {
                if (this.mPlayers3v3[i] != null) GameObject.Destroy(this.mPlayers3v3[i]);
                this.mPlayers3v3[i] = null;
            }

            // If no state exists, it logs and stops; mCrossState then keeps whatever it held
            // before, and no labels or actors are refreshed.
            CrossServerState st = CrossServerState.GetState();
            if (st == null)
            {
                Debug.LogError("Error game state!");
                return;
            }
            this.mCrossState = st;

            UpdateLocalInfo_UI();

            // When picking an opponent, only the local player is built from the game's own AOI
            // info and put on the left 1v1 hole; otherwise the whole room list is placed.
            if (this.mState == EState.ESelectOpponent)
            {
                // 创建玩家角色
                Game.UnitCacheInfo info = new Game.UnitCacheInfo();
                info.UnitID = Game.GetInstance().LocalPlayerID;
                info.AOIPlayer = Game.GetInstance().LocalPlayerAOIInfo;
                info.PosBorn = GetHole1v1(EGroup.ELeft);
                // The AOI level is overwritten with the local actor's current level, narrowed to
                // short.
                int lvl = DBActor.LocalActorInfo.level;
                info.AOIPlayer.level = (short)lvl;
                string perfabPath = Game.GetInstance().MainInterface.GetPrefabName(info);
                // An empty prefab name means there is no model for this unit, so nothing is
                // placed.
                if (perfabPath == "") return;
                perfabPath += ".prefab";

                this.PlacePlayer(info, EGroup.ELeft, mPlayers1v1, 0);
            }
            else
            {
                this.PlacePlayers();
            }
        }

        /// <summary>
        /// Starts an asynchronous load of the unit's prefab; the actual spawn happens later in
        /// _ActorAssetLoaded.
        /// </summary>
        void PlacePlayer(Game.UnitCacheInfo info, EGroup grp, GameObject[] holesGO, int index)
        {
            string pfbPath = Game.GetInstance().MainInterface.GetPrefabName(info);
            if (pfbPath == "") return;
            pfbPath += ".prefab";

            // Packs everything the load callback needs, and _ActorAssetLoaded unpacks it by these
            // same positions. Slot 3 is the target slot array and slot 4 the index into it.
            object[] userData = new object[5];
            userData[0] = pfbPath;
            userData[1] = info;
            userData[2] = grp;
            userData[3] = holesGO;
            userData[4] = index;

            Game.GetInstance().MainInterface.GetAssetManager().LoadAssetAndDepend(pfbPath, _ActorAssetLoaded, null, userData);
        }

        void PlacePlayers()
        { 
            // Picks the hole and slot arrays for the current mode; right_idx is where the right
            // camp's block starts (1 for 1v1, 3 otherwise).
            Vector3[] holesArr   = msMode == EMode.E1V1 ? this.mHoles1v1 : this.mHoles3v3;
            GameObject[] goArray = msMode == EMode.E1V1 ? this.mPlayers1v1 : this.mPlayers3v3;
            int right_idx = msMode == EMode.E1V1 ? 1 : 3;

            // 创建玩家
            int lc=0, rc=0;
            // Players sharing the local camp fill left holes in list order through lc, and others
            // fill right holes through rc. For example, in 3v3, the second opponent goes to index
            // 3+1 = 4.
            foreach (var itr in mPlayerList)
            {
                Game.UnitCacheInfo info = new Game.UnitCacheInfo();
                info.AOIPlayer = new zenvodor.protocol.ss2c.UnitEnterAOI._Player();
                info.AOIPlayer.type_idx = itr.type_idx;
                info.AOIPlayer.name = TextEncode.Convert.Utf82Unicode(itr.char_name);
                info.AOIPlayer.loricae_idx = itr.loricae_idx;
                info.AOIPlayer.weapon_idx = itr.weapon_idx;
                info.AOIPlayer.level = (short)itr.level;

                Vector3 pos = Vector3.zero;
                int holeidx = 0;
                EGroup grp = EGroup.ELeft;
                // The camp test compares against the local player's camp, so the local side is
                // always drawn on the left.
                if (itr.camp == this.mCrossState.mCurScoreInfo.camp_idx)
                {
                    holeidx = lc;
                    pos = holesArr[holeidx];
                    lc++;
                    grp = EGroup.ELeft;
                }
                else
                {
                    holeidx = right_idx + rc;
                    pos = holesArr[holeidx];
                    rc++;
                    grp = EGroup.ERight;
                }
                info.PosBorn = pos;

                PlacePlayer(info, grp, goArray, holeidx);
            }
        }

        /// <summary>
        /// One callback serves both timers, so the timer ID decides which branch runs.
        /// </summary>
        void OnTime(float remainTime, Timer timer)
        {
            // Countdown branch: it formats the remaining time into the label, and at zero shows
            // 00:00 and enables the match button. Every tick also takes one off HallTime, which is
            // kept in seconds here (UpdateLocalInfo_UI multiplies it by 1000).
            if (this.mTimer != null && timer.ID == this.mTimer.ID)
            {
                UILabel lb = timer.UserData as UILabel;
                if (lb == null) return;
                if (remainTime > 0)
                {
                    lb.text = Timer.GetFMTTime2(remainTime);
                }
                else
                {
                    lb.text = "00:00";
                    // 倒计时结束了，可以点击挑选对手按钮
                    this.mBtnRight.enabled = true;
                    this.mBtnRight.isEnabled = true;
                }
                // 倒计时计数
                this.mCrossState.HallTime = this.mCrossState.HallTime - 1;
            }
            else if (this.mRefreshInfoTimer != null && timer.ID == this.mRefreshInfoTimer.ID)
            {
                // Refresh branch: asks the server for updated cross info, which is expected to
                // come back through the local info update event handled by OnLocalInfoUpdate.
                zenvodor.protocol.c2ss.ReqCrossInfoUpdate packet = new zenvodor.protocol.c2ss.ReqCrossInfoUpdate();
                Net.NetClient.GetInstance().SendData(packet.ToBin());
            }
        }

        protected override void ResetVar()
        {
            base.ResetVar();

            if(mRefreshInfoTimer != null)this.mRefreshInfoTimer.Destroy();
            // Any previous refresh timer is destroyed first so ticks do not double up. The period
            // is 5*60*1000 = 300000 ms, five minutes.
            this.mRefreshInfoTimer = new Timer(5*60*1000, true, 5*60*1000, OnTime, null);
        }

        /// <summary>
        /// Hooks button clicks, and subscribes to the room-time and player-list notifications plus
        /// the local info update event; UnInitEvent must remove exactly the same set.
        /// </summary>
        protected override void InitEvent()
        {
            base.InitEvent();
            // UI
            this.mBtnRight.mOnClickBtn += this.OnClickRandomOpponent;
            this.mBtnRank.mOnClickBtn += this.OnClickRank;
            this.mBtnEncourage.mOnClickBtn += this.OnClickEncourage;
            this.mBtnAddTime.mOnClickBtn += this.OnClickAddTime;
            this.mBtnGuess.mOnClickBtn += this.OnClickGuess;
            this.mBtnClose.mOnClickBtn += this.OnClickClose;
            this.mBtnReadme.mOnClickBtn += this.OnClickReadme;
            this.mBtnCloseRule.mOnClickBtn += this.OnClickReadmeContent;

            // 定时
            if (mTimer != null)
            {
                // Existing timers are destroyed here, before the network subscriptions are made.
                mTimer.Destroy();
            }
            if(mRefreshInfoTimer != null)
            {
                mRefreshInfoTimer.Destroy();
            }

            // 事件/协议监听
            Game.GetInstance().SubscribeNetNotify(zenvodor.protocol.ss2c.KMSGIDX_NOTIFY_ROOM_TIME, this.HandleServerData);
            Game.GetInstance().SubscribeNetNotify(zenvodor.protocol.ss2c.KMSGIDX_NOTIFY_CROSS_WAR_ROOM_PLAYER_LIST, this.HandleServerData);
            ClientEventMgr.GetInstance().SubscribeClientEvent(ClientEvent.CE_CROSS_LOCAL_INFO_UPDATE, this.OnLocalInfoUpdate);
        }

        /// <summary>
        /// Mirrors InitEvent, and additionally destroys and nulls both timers so no tick reaches a
        /// closed window.
        /// </summary>
        protected override void UnInitEvent()
        {
            base.UnInitEvent();
            this.mBtnRight.mOnClickBtn -= this.OnClickRandomOpponent;
            this.mBtnRank.mOnClickBtn -= this.OnClickRank;
            this.mBtnEncourage.mOnClickBtn -= this.OnClickEncourage;
            this.mBtnAddTime.mOnClickBtn -= this.OnClickAddTime;
            this.mBtnGuess.mOnClickBtn -= this.OnClickGuess;
            this.mBtnClose.mOnClickBtn -= this.OnClickClose;
            this.mBtnReadme.mOnClickBtn -= this.OnClickReadme;
            this.mBtnCloseRule.mOnClickBtn -= this.OnClickReadmeContent;

            Game.GetInstance().UnsubscribeNetNotify(zenvodor.protocol.ss2c.KMSGIDX_NOTIFY_ROOM_TIME, this.HandleServerData);
            Game.GetInstance().UnsubscribeNetNotify(zenvodor.protocol.ss2c.KMSGIDX_NOTIFY_CROSS_WAR_ROOM_PLAYER_LIST, this.HandleServerData);
            ClientEventMgr.GetInstance().UnsubscribeClientEvent(ClientEvent.CE_CROSS_LOCAL_INFO_UPDATE, this.OnLocalInfoUpdate);

            if (mTimer != null)
            {
                mTimer.Destroy();
                mTimer = null;
            }
            if (mRefreshInfoTimer != null)
            {
                mRefreshInfoTimer.Destroy();
                mRefreshInfoTimer = null;
            }
        }

        /// <summary>
        /// Matching is refused outside the battle sub-state or when no challenge attempts remain.
        /// Otherwise it sends a match request with flag 1, and the reply is the player list handled
        /// in HandleServerData.
        /// </summary>
        void OnClickRandomOpponent()
        {
            if (this.mCrossState.SubState != zenvodor.app.cross_war.CrossWarStatus.CROSS_SCORE_WAR_PERIOD_BATTLE)
            {
                UIManager.GetInstance().ShowNoticeDlg("挑战还没有开始，请耐心等待");
                return;
            }
            if (mCrossState.mCurScoreInfo.challenge_times == 0)
            {
                UIManager.GetInstance().ShowNoticeDlg("您已经没有挑战次数");
                return;
            }
            zenvodor.protocol.c2ss.ReqCrossWarMatchPlayer packet = new zenvodor.protocol.c2ss.ReqCrossWarMatchPlayer();
            packet.match_flag = 1;
            Net.NetClient.GetInstance().SendData(packet.ToBin());
            // The waiting dialog offers cancel; cancelling sends the same request with flag 0.
            UIManager.GetInstance().ShowNoticeDlg("匹配中，请稍后...", UINoticeDialog.FLAG_OKCANCEL, null, OnCancelRandomOpponent);
        }
        void OnCancelRandomOpponent(object param)
        {
            zenvodor.protocol.c2ss.ReqCrossWarMatchPlayer packet = new zenvodor.protocol.c2ss.ReqCrossWarMatchPlayer();
            packet.match_flag = 0;
            Net.NetClient.GetInstance().SendData(packet.ToBin());
        }

        /// <summary>
        /// Hides the currently tracked child before creating and showing the new one, then tracks
        /// the new one.
        /// </summary>
        void ShowChildWnd(string prefabName)
        {
            if (this.mChildWindow != null)
            {
                this.mChildWindow.Hide();
            }
            UIBaseWindow wnd = UIManager.GetInstance().CreateWindow(prefabName);
            wnd.Show();
            this.mChildWindow = wnd;
        }

        void OnClickEncourage()
        {
            ShowChildWnd("UICrossEncourageWindow");
        }

        /// <summary>
        /// Price grows by 5 every two purchases. With 0 bought, count is 1 and the price is (2/2)*5
        /// = 5; with 1 bought it is (3/2)*5 = 5; with 2 bought it is (4/2)*5 = 10.
        /// </summary>
        void OnClickAddTime()
        {
            int count = (int)mCrossState.mCurScoreInfo.buy_challenge_times + 1;
            int coin = ((count+1)/2) * 5;
            string msg = string.Format("增加挑战次数需要消耗[ffff00]{0}金币[-]", coin);
            UIManager.GetInstance().ShowNoticeDlg(msg, OnConfirmAddTime);
        }
        /// <summary>
        /// Buys one attempt per confirmation and shows a waiting notice, which UpdateLocalInfo_UI
        /// hides when refreshed info arrives.
        /// </summary>
        void OnConfirmAddTime(object param)
        {
            zenvodor.protocol.c2ss.ReqCrossWarAddChallengeTimes packet = new zenvodor.protocol.c2ss.ReqCrossWarAddChallengeTimes();
            packet.buy_count = 1;
            Net.NetClient.GetInstance().SendData(packet.ToBin());
            UIManager.GetInstance().ShowNoticeDlg("数据请求中，请稍后...");
        }

        void OnClickRank()
        {
            ShowChildWnd("UICrossTournamentRank");
        }

        void OnClickGuess()
        {
            // The guess window opens only while hall time remains; otherwise the click does
            // nothing.
            if(mCrossState != null && mCrossState.HallTime > 0)ShowChildWnd("UICrossTournamentGuess");
        }

        /// <summary>
        /// Closing stops the cross-server integration instead of just hiding this window.
        /// </summary>
        void OnClickClose()
        {
            CrossServerIntegration.GetInstance().Stop();
        }
        /// <summary>
        /// Hides any open child window first so the rule panel is not covered.
        /// </summary>
        void OnClickReadme()
        {
            if (this.mChildWindow != null)
            {
                this.mChildWindow.Hide();
            }
            this.mPanelReadme.gameObject.SetActive(true);   
        }

        void OnClickReadmeContent()
        {
            this.mPanelReadme.gameObject.SetActive(false);  
        }

        /// <summary>
        /// Only the room player list is handled; any other protocol id, including the room-time
        /// notification also routed here, reaches default and does nothing.
        /// </summary>
        void HandleServerData(ushort protocol, byte[] data)
        {
            Net.ByteArray ba = new Net.ByteArray(data);
            switch (protocol)
            {
                case zenvodor.protocol.ss2c.KMSGIDX_NOTIFY_CROSS_WAR_ROOM_PLAYER_LIST:
                    {
                        zenvodor.protocol.ss2c.NotifyCrossWarRoomPlayerList packet = new zenvodor.protocol.ss2c.NotifyCrossWarRoomPlayerList();
                        packet.FromBin(ba);
                        Debug.Log("Handle msg: KMSGIDX_NOTIFY_CROSS_WAR_ROOM_PLAYER_LIST");
                        // The list is stored before SwitchState, since ResetUI places actors and
                        // sums camp totals from it.
                        this.mPlayerList = packet.players;
                        UIManager.GetInstance().HideNoticeDlg();
                        // 成功开始了跨服大赛，去到战斗场景跟其他玩家配对/匹配
                        SwitchState(UICrossTournament.EState.EReadyToBattle);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Refreshes every label from mCrossState; it returns early when no state is cached.
        /// </summary>
        void UpdateLocalInfo_UI()
        {
            CrossServerState st = mCrossState;
            if (st == null) return;

            UIManager.GetInstance().HideNoticeDlg();

            this.mLabelMyScore.text = st.mCurScoreInfo.score.ToString();
            // Camp index 0 shows one camp name and any other value the other.
            this.mLabelMyCamp.text = (st.mCurScoreInfo.camp_idx==0) ? "寒冰" : "烈焰";
            this.mLabelRemainCount.text = st.mCurScoreInfo.challenge_times.ToString();
            this.mLabelLeftEncourage.text = st.mCurScoreInfo.encourage.ToString();
            if (msMode == EMode.E1V1)
            {
                this.mLabelType.text = "1v1";
            }
            else if (msMode == EMode.E3V3)
            {
                this.mLabelType.text = "3v3";
            }
            else
            {
                this.mLabelType.text = "";
            }

            // Picking state: shows the match button, the selection effect and the close button,
            // and clears the opponent labels. It also restarts the hall-time countdown.
            if (this.mState == EState.ESelectOpponent)
            {
                // 隐藏/显示UI
                this.mBtnRight.gameObject.SetActive(true);

                this.mEffectSelOpp.Reset();
                this.mEffectSelOpp.enabled = true;
                this.mEffectSelOpp.gameObject.SetActive(true);

                this.mBtnClose.gameObject.SetActive(true);

                // 对手信息
                this.mLabelOppScore.text = "";
                this.mLabelRightEncourage.text = "";

                // 活动时间
                if (this.mTimer != null)
                {
                    mTimer.Destroy();
                }

                // During the battle sub-state the clock shows zero and no countdown is created;
                // before it, a timer of HallTime seconds ticking every 1000 ms drives OnTime.
                if (st.SubState == zenvodor.app.cross_war.CrossWarStatus.CROSS_SCORE_WAR_PERIOD_BATTLE)
                {
                    this.mLabelTime.text = Timer.GetFMTTime2(0);
                }
                else
                {
                    this.mLabelTime.text = Timer.GetFMTTime2(st.HallTime * 1000);
                    this.mTimer = new Timer((int)st.HallTime * 1000, true, 1000, OnTime, this.mLabelTime);
                }
            }
            else
            {
                this.mBtnRight.gameObject.SetActive(false);

                this.mEffectSelOpp.Reset();
                this.mEffectSelOpp.enabled = false;
                this.mEffectSelOpp.gameObject.SetActive(false);

                this.mBtnClose.gameObject.SetActive(false);

                this.mLabelTime.text = Timer.GetFMTTime2(0);

                // Waiting-to-battle state: totals score and encourage per camp from the room list.
                // This replaces the own-score and own-encourage text set above with camp sums.
                int lScore= 0, rScore=0;
                uint lEn = 0, rEn = 0;
                foreach (var itr in this.mPlayerList)
                {
                    if(itr.camp == mCrossState.mCurScoreInfo.camp_idx)
                    {
                        lEn += itr.encourage;
                        lScore += itr.score;
                    }
                    else
                    {
                        rEn += itr.encourage;
                        rScore += itr.score;
                    }
                }
                this.mLabelMyScore.text = lScore.ToString();
                this.mLabelOppScore.text = rScore.ToString();
                this.mLabelLeftEncourage.text = lEn.ToString();
                this.mLabelRightEncourage.text = rEn.ToString();
            }

            // A nonzero box status shows a reward-already-claimed notice after every refresh.
            if (mCrossState.mCurScoreInfo.box_status != 0)
            {
                UIManager.GetInstance().ShowNoticeDlg("奖品已领取");
            }
        }

        /// <summary>
        /// Runs on the local info update event, so each server refresh redraws the labels.
        /// </summary>
        void OnLocalInfoUpdate(CEventBaseArgs arg)
        {
            UpdateLocalInfo_UI();
        }

        /// <summary>
        /// Asset loader callback: it spawns the actor into its slot and faces it toward the centre.
        /// Then it applies model and weapon, and either waits for those to load or plays the idle
        /// clip at once.
        /// </summary>
        void _ActorAssetLoaded(string name, AssetBundle bundle, UnityEngine.Object obj, object userData)
        {
            object[] dataArr = userData as object[];
            Game.UnitCacheInfo info = dataArr[1] as Game.UnitCacheInfo;

            uint modelId = info.AOIPlayer.loricae_idx;
            uint weaponId = info.AOIPlayer.weapon_idx;
            // Marks the local player by unit ID; room list entries leave UnitID unset, so they are
            // never treated as local.
            bool bLocalActor = (info.UnitID != null) &&
                                info.UnitID.Equals(Game.GetInstance().LocalPlayerID);
            EGroup grp = (EGroup)dataArr[2];
            GameObject[] holesGO = dataArr[3] as GameObject[];
            int index = (int)dataArr[4];

            UnityEngine.Object resObj = obj;
            // A failed load logs and returns, leaving the slot as it was.
            if (resObj == null)
            {
                Debug.LogError("角色模型加载失败:" + name);
                return;
            }

            // Any actor already in the slot is destroyed so a late or repeated load does not stack
            // models on one hole.
            GameObject old = holesGO[index];
            if (old != null)
            {
                GameObject.Destroy(old);
            }

            GameObject actorGameObj = UnityEngine.Object.Instantiate(
                resObj, info.PosBorn, Quaternion.identity) as GameObject;
            holesGO[index] = actorGameObj;

            // 角色的其他处理
           
            if (grp == EGroup.ELeft)
            {
                // Left camp faces +90 degrees on Y; the x scale multiply by 1 leaves it unchanged.
                actorGameObj.transform.localRotation = Quaternion.Euler(0, 90, 0);
                
                Vector3 scal = actorGameObj.transform.localScale;
                scal.x = scal.x * 1;
                actorGameObj.transform.localScale = scal;
            }
            else
            {
                // Right camp faces -90 degrees and has its x scale negated, mirroring the model
                // against the left side.
                actorGameObj.transform.localRotation = Quaternion.Euler(0, -90, 0);

                Vector3 scal = actorGameObj.transform.localScale;
                scal.x = scal.x * (-1);
                actorGameObj.transform.localScale = scal;
            }

            Actor actor = actorGameObj.AddComponent<Actor>();
            actor.Freeze(2);
            actor.InitActorData(info, false);
            actor.ShadowEnable = false;

            actor.AvatarCtrl = new AvatarCtrl(actor);

            //可能没有装备信息
            if (bLocalActor)
            {
                // For the local player the model and weapon come from the equipped items instead
                // of the AOI info, with slot 1 for the model and slot 0 for the weapon. Null
                // entries keep the AOI values.
                zenvodor.app.item.ItemObjectInfo[] equipments =
                    ItemManager.GetInstance().GetGroup(zenvodor.app.item.ItemStorageType.ITEM_STORAGE_TYPE_CHAR_EQUIPMENT);

                if (equipments != null && equipments.Length > 0)
                {
                    zenvodor.app.item.ItemObjectInfo me = equipments[1];
                    if (me != null)
                    {
                        modelId = me.type_idx;
                    }
                    zenvodor.app.item.ItemObjectInfo wp = equipments[0];
                    if (wp != null)
                    {
                        weaponId = wp.type_idx;
                    }
                }
            }

            actor.AvatarCtrl.SwitchModel(modelId);
            actor.AvatarCtrl.SwitchWeapon(weaponId);

            // When a weapon is set, the actor stays hidden until the weapon-switch event fires.
            // Otherwise a model id waits for the model-switch event, and with neither it plays its
            // clip immediately.
            if (weaponId != 0)
            {
                actor.Visible = false;
                actor.SubscribeActorEvent(Actor.ActorEvent.AE_SwitchWeapon, OnActorWeaponLoaded);
            }
            else if (modelId != 0)
            {
                actor.Visible = false;
                actor.SubscribeActorEvent(Actor.ActorEvent.AE_SwitchModel, OnActorModelLoaded);
            }
            else
            {
                actor.AvatarCtrl.Init();
                string clipStr = "";
                if (this.mState == EState.ESelectOpponent)
                {
                    clipStr = "wait";
                }
                else
                {
                    clipStr = "Appearance";
                }
                // The clip name follows the state: "wait" while picking, "Appearance" otherwise. A
                // missing clip throws MissingReferenceException naming the object and clip.
                AnimationState clip = actor.animation[clipStr];
                if (clip.clip == null)
                {
                    throw new MissingReferenceException(
                        string.Format("gameObject[{0}] animation[{1}]", actor.gameObject.name, clipStr));
                }

                actor.AnimationCtrl.PlayAnimation(clip);
            }
        }

        /// <summary>
        /// Model-switch handler: reveals the actor, plays the state's clip, then unsubscribes so it
        /// runs once per actor.
        /// </summary>
        void OnActorModelLoaded(ly.CEventBaseArgs kArgs)
        {
            CEventActorArgs kActorArgs = kArgs as CEventActorArgs;
            Actor kActor = kActorArgs.Act;
            if (kActor != null)
            {
                if (kActor.gameObject != null)
                {
                    kActor.Visible = true;
                    string clipStr = "";
                    if (this.mState == EState.ESelectOpponent)
                    {
                        clipStr = "wait";
                    }
                    else
                    {
                        clipStr = "Appearance";
                    }
                    AnimationState clip = kActor.animation[clipStr];
                    if (clip.clip == null)
                    {
                        throw new MissingReferenceException(
                            string.Format("gameObject[{0}] animation[{1}]", kActor.gameObject.name, clipStr));
                    }
                    
                    kActor.AnimationCtrl.PlayAnimation(clip);
                }
                kActor.UnsubscribeActorEvent(Actor.ActorEvent.AE_SwitchModel, OnActorModelLoaded);
            }
        }

        /// <summary>
        /// Weapon-switch handler with the same steps as OnActorModelLoaded; it is the one used
        /// whenever a weapon id was set.
        /// </summary>
        void OnActorWeaponLoaded(ly.CEventBaseArgs kArgs)
        {
            CEventActorArgs kActorArgs = kArgs as CEventActorArgs;
            Actor kActor = kActorArgs.Act;
            if (kActor != null)
            {
                if (kActor.gameObject != null)
                {
                    kActor.Visible = true;
                    string clipStr = "";
                    if (this.mState == EState.ESelectOpponent)
                    {
                        clipStr = "wait";
                    }
                    else
                    {
                        clipStr = "Appearance";
                    }
                    AnimationState clip = kActor.animation[clipStr];
                    if (clip.clip == null)
                    {
                        throw new MissingReferenceException(
                            string.Format("gameObject[{0}] animation[{1}]", kActor.gameObject.name, clipStr));
                    }

                    kActor.AnimationCtrl.PlayAnimation(clip);
                }
                // Unsubscribing after the first event keeps later weapon switches on this actor
                // from replaying the entry animation.
                kActor.UnsubscribeActorEvent(Actor.ActorEvent.AE_SwitchWeapon, OnActorWeaponLoaded);
            }
        }
    }
}
