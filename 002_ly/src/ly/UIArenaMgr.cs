/*
 * Keeps the client-side arena state that arrives from the server: opponent entries, the lottery
 * box reward with its countdown, and a short list of battle reports. A single instance, created on
 * the first GetInstance call, registers HandleServerData for five protocol ids. That handler
 * decodes each message, stores the result and fires a client event so windows can re-read it
 * through the properties. The reward countdown writes into whatever label was passed to
 * SetRewardTime. Reset drops the reports, label and timer but leaves the opponent and reward data
 * in place.
 */
namespace ly
{
    using zenvodor.app.arena;
    using zenvodor.app.unit;
    using static zenvodor.protocol.ss2c;
    using UnityEngine;

    public class UIArenaMgr
    {
        private static UIArenaMgr mInstance;
        private ArenaObjectInfo[] mRobotInfo;
        private ReqLotteryBoxUpdate mRewardInfo;
        public Game.UnitCacheInfo mRobotUnitInfo;
        public PlayerAttr[] ArenaPlayersData;
        private UILabel mTimeLabel;
        /// <summary>
        /// Countdown started for each reward message, and OnTimeUpdate reads its remaining time.
        /// Any previous timer is destroyed before a new one replaces it.
        /// </summary>
        private Timer mRewardTime;
        /// <summary>
        /// Battle reports, kept to at most six entries by both report handlers and emptied by
        /// Reset.
        /// </summary>
        private System.Collections.Generic.List<RepNoticePVPReportListElem> mReportList;

        public UIArenaMgr()
        {
            // All five ids go to the same handler, which tells them apart by its protocol
            // argument.
            Game.GetInstance().SubscribeNetNotify(0x4a89, new Game.DataReplyDelegate(this.HandleServerData));
            Game.GetInstance().SubscribeNetNotify(0x4a8a, new Game.DataReplyDelegate(this.HandleServerData));
            Game.GetInstance().SubscribeNetNotify(0x4a95, new Game.DataReplyDelegate(this.HandleServerData));
            Game.GetInstance().SubscribeNetNotify(0x4a9d, new Game.DataReplyDelegate(this.HandleServerData));
            Game.GetInstance().SubscribeNetNotify(0x4a9e, new Game.DataReplyDelegate(this.HandleServerData));
            this.mReportList = new System.Collections.Generic.List<RepNoticePVPReportListElem>();
            this.mTimeLabel = null;
            this.mRewardTime = null;
        }

        ~UIArenaMgr()
        {
            Game.GetInstance().UnsubscribeNetNotify(0x4a89, new Game.DataReplyDelegate(this.HandleServerData));
            Game.GetInstance().UnsubscribeNetNotify(0x4a8a, new Game.DataReplyDelegate(this.HandleServerData));
            Game.GetInstance().UnsubscribeNetNotify(0x4a95, new Game.DataReplyDelegate(this.HandleServerData));
            Game.GetInstance().UnsubscribeNetNotify(0x4a9d, new Game.DataReplyDelegate(this.HandleServerData));
            Game.GetInstance().UnsubscribeNetNotify(0x4a9e, new Game.DataReplyDelegate(this.HandleServerData));
            this.mTimeLabel = null;
            if (this.mRewardTime != null)
            {
                this.mRewardTime.Destroy();
                this.mRewardTime = null;
            }
        }

        /// <summary>
        /// Wraps the payload in a ByteArray and branches on the protocol id, ignoring ids outside
        /// the five cases. Each case fires its event only after the stored data is updated, so
        /// listeners read the new values.
        /// </summary>
        private void HandleServerData(ushort protocol, byte[] data)
        {
            Net.ByteArray msg = new Net.ByteArray(data);
            switch (protocol)
            {
                case 0x4a89:
                {
                    CharacterArenaInfo info = new CharacterArenaInfo();
                    info.FromBin(msg);
                    this.mRobotInfo = info.arena_objs;
                    ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_CHALLENGEINFOUPDATE, new CEventBaseArgs());
                    break;
                }
                case 0x4a8a:
                {
                    CharacterArenaInfoUpdate update = new CharacterArenaInfoUpdate();
                    update.FromBin(msg);
                    // A slot at or beyond the end of the stored array is dropped without firing an
                    // event. This case reads mRobotInfo, so it needs a full 0x4a89 message to have
                    // been stored before it.
                    int length = this.mRobotInfo.GetLength(0);
                    if (update.slot < length)
                    {
                        ArenaObjectInfo arenaObjectInfo = this.mRobotInfo[(int) update.slot];
                        arenaObjectInfo.rank_no = update.rank_no;
                        arenaObjectInfo.level = update.level;
                        arenaObjectInfo.power_value = update.power_value;
                        ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_CHALLENGEINFOUPDATE, new CEventBaseArgs());
                    }
                    break;
                }
                case 0x4a95:
                {
                    ReqLotteryBoxUpdate reward = new ReqLotteryBoxUpdate();
                    reward.FromBin(msg);
                    this.mRewardInfo = reward;
                    if (this.mRewardTime != null)
                    {
                        this.mRewardTime.Destroy();
                    }
                    // The seconds field is multiplied by 1000 before it is passed on, so 90
                    // becomes 90000. OnTimeUpdate is the tick callback.
                    this.mRewardTime = new Timer(((int) reward.have_second_send_loot) * 0x3e8, false, 1000f, new Timer.DetalCallback(this.OnTimeUpdate));
                    // The event carries the reward status as its integer argument.
                    ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_LOTTERYBOXUPDATE, new CEventBaseArgs((int) reward.status));
                    break;
                }
                case 0x4a9d:
                {
                    RepNoticePVPReportList list = new RepNoticePVPReportList();
                    list.FromBin(msg);
                    this.mReportList.Clear();
                    int size = list.reportList.GetLength(0);
                    // Only the last six reports are kept. With nine entries, indices 3 to 8 are
                    // copied in order.
                    if (size <= 6)
                    {
                        for (int i = 0; i < size; i++)
                        {
                            this.mReportList.Add(list.reportList[i]);
                        }
                    }
                    else
                    {
                        for (int i = 0; i < 6; i++)
                        {
                            this.mReportList.Add(list.reportList[(size - 6) + i]);
                        }
                    }
                    ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_BATTLEARCHIVEUPDATE, new CEventBaseArgs());
                    break;
                }
                case 0x4a9e:
                {
                    RepNoticePVPReportUpdate update = new RepNoticePVPReportUpdate();
                    update.FromBin(msg);
                    RepNoticePVPReportListElem[] oldelem = update.reportList;
                    int updatesize = oldelem.GetLength(0);
                    int existsize = this.mReportList.Count;
                    // Appending would pass six, so a new six-entry list is built from the tail of
                    // the old entries plus the new ones, and it replaces the stored list.
                    if ((existsize + updatesize) > 6)
                    {
                        System.Collections.Generic.List<RepNoticePVPReportListElem> reportlist = new System.Collections.Generic.List<RepNoticePVPReportListElem>();
                        if (updatesize < 6)
                        {
                            // Keeps as many old entries as there is room for after the new ones.
                            // With five stored and three new, offset is 5 - 3 = 2, so old entries
                            // 2 to 4 are followed by the three new ones.
                            int offset = existsize - (6 - updatesize);
                            for (int i = 0; i < (6 - updatesize); i++)
                            {
                                reportlist.Add(this.mReportList[offset + i]);
                            }
                            for (int i = 0; i < updatesize; i++)
                            {
                                reportlist.Add(oldelem[i]);
                            }
                        }
                        else
                        {
                            // Six or more new entries push out every old one. With eight new
                            // entries, entries 2 to 7 are kept.
                            for (int i = 0; i < 6; i++)
                            {
                                reportlist.Add(oldelem[(updatesize - 6) + i]);
                            }
                        }
                        this.mReportList = reportlist;
                    }
                    else
                    {
                        // Within the limit the new entries are appended, so two stored plus three
                        // new gives five.
                        for (int i = 0; i < updatesize; i++)
                        {
                            this.mReportList.Add(oldelem[i]);
                        }
                    }
                    ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_BATTLEARCHIVEUPDATE, new CEventBaseArgs());
                    break;
                }
            }
        }

        /// <summary>
        /// Lazily creates the single shared instance, so the constructor's subscriptions happen on
        /// this first call.
        /// </summary>
        public static UIArenaMgr GetInstance()
        {
            if (mInstance == null)
            {
                mInstance = new UIArenaMgr();
            }
            return mInstance;
        }

        public ArenaObjectInfo[] RobotInfo
        {
            get
            {
                return this.mRobotInfo;
            }
        }

        public ReqLotteryBoxUpdate RewardInfo
        {
            get
            {
                return this.mRewardInfo;
            }
        }

        /// <summary>
        /// Scene id passed to EnterFakeScene by the GVG button in UIArenaWindow.
        /// </summary>
        public uint FakeSceneID
        {
            get
            {
                return 0x457;
            }
        }

        public System.Collections.Generic.List<RepNoticePVPReportListElem> BattleReportList
        {
            get
            {
                return this.mReportList;
            }
        }

        /// <summary>
        /// Timer tick callback. It does nothing until a label is set through SetRewardTime, and
        /// then it shows the timer's formatted remaining time.
        /// </summary>
        private void OnTimeUpdate(float remainTime)
        {
            if (this.mTimeLabel != null)
            {
                this.mTimeLabel.text = this.mRewardTime.GetFMTRemainTime();
            }
        }

        /// <summary>
        /// Clears the per-session report and countdown state. Opponent and reward data stay until
        /// the next server message.
        /// </summary>
        public void Reset()
        {
            // Destroys the timer before dropping the reference, like the finalizer and the
            // 0x4a95 handler.
            this.mReportList = new System.Collections.Generic.List<RepNoticePVPReportListElem>();
            this.mTimeLabel = null;
            if (this.mRewardTime != null)
            {
                this.mRewardTime.Destroy();
            }
            this.mRewardTime = null;
        }

        /// <summary>
        /// The label gets text only on the next timer tick, so it keeps its current text until
        /// then.
        /// </summary>
        public void SetRewardTime(UILabel label)
        {
            this.mTimeLabel = label;
        }
    }
}
