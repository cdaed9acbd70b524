/*
 * Keeps the client's view of a knockout bracket up to date from server notifications. The
 * constructor subscribes six protocol ids to one handler, HanderServerData. The handler decodes
 * each payload by id and rebuilds one slice of state: the pairings, the winners, the guess
 * entries, the stage counters or the room status. For the hall-time id it restarts a countdown
 * timer instead. After each state update it fires a client event, and windows then read the new
 * state through the read-only properties. The countdown pushes the remaining seconds into two
 * windows that it looks up by name. Reset clears the bracket data but leaves the stage counters,
 * the guess flag and the room state as they are.
 */
using System.Collections.Generic;
using UnityEngine;
using static zenvodor.protocol.ss2c;
using ly.ui;
using Net;
namespace ly
{
    public class CrossEliminateManager
    {
        /// <summary>
        /// One pairing of two bracket entries. When the server sends an odd number of entries,
        /// player1 of the last team ends up null.
        /// </summary>
        public class FightTeam
        {
            public zenvodor.app.cross_war.StrongInfo player0;
            public zenvodor.app.cross_war.StrongInfo player1;
            public FightTeam()
            {
                player0 = new zenvodor.app.cross_war.StrongInfo();
                player1 = new zenvodor.app.cross_war.StrongInfo();
            }
        }

        /// <summary>
        /// Created lazily on the first GetInstance call. Because the constructor does the
        /// subscribing, no notifications reach this class before that call.
        /// </summary>
        public static CrossEliminateManager mInstance;
        public static CrossEliminateManager GetInstance()
        {
            if (mInstance == null)
            {
                mInstance = new CrossEliminateManager();
            }
            return mInstance;
        }
        /// <summary>
        /// Pairings in server order: entries 2k and 2k+1 of the list message form team k.
        /// </summary>
        private FightTeam[] mFightTeams;
        public FightTeam[] FightTeams { get { return mFightTeams; } }
        /// <summary>
        /// Ids taken from the guess notification, each mapped to true. Callers should test for
        /// presence rather than read the value.
        /// </summary>
        private Dictionary<uint, bool> mGuessDatas;
        public Dictionary<uint, bool> GuessDatas { get { return mGuessDatas; } }
        /// <summary>
        /// Keyed by char_idx and holding winners only. A loser is absent from the dictionary rather
        /// than stored as false.
        /// </summary>
        private Dictionary<uint, bool> mFightResults;
        public Dictionary<uint, bool> FightResults { get { return mFightResults; } }
        /// <summary>
        /// Number of players still in the bracket for the current stage: 32, 16, 8, 4 or 2, and 0
        /// for any state the stage switch does not list.
        /// </summary>
        private int mStrongNum;
        public int StrongNum { get { return mStrongNum; } }
        private bool mCanGuess;
        public bool CanGuess { get { return mCanGuess; } }
        /// <summary>
        /// 1 for preliminary stages, 2 for final stages, 0 otherwise.
        /// </summary>
        private int mEliminateProcess;
        public int EliminateProcess { get { return mEliminateProcess; } }
        /// <summary>
        /// Points at the element of mFightTeams whose entry matches the local player's obj_idx. It
        /// is assigned only when a match is found and set back to null by Reset.
        /// </summary>
        private FightTeam mLocalPlayerTeam;
        public FightTeam LocalPlayerTeam { get { return mLocalPlayerTeam; } }
        // The room states of RoomState that the ready window tells apart (the values of CrossWarRoomStatus).
        public enum KroomState
        {
            KROOM_STATE_NULL = zenvodor.app.cross_war.CrossWarRoomStatus.CROSS_WAR_RANK_ROOM_STAT_NOT_BEGIN,
            KROOM_STATE_PREPARE = zenvodor.app.cross_war.CrossWarRoomStatus.CROSS_WAR_RANK_ROOM_STAT_WAIT_BATTLE,
            KROOM_STATE_FIGHT = zenvodor.app.cross_war.CrossWarRoomStatus.CROSS_WAR_RANK_ROOM_STAT_IN_BATTLE,
        }
        /// <summary>
        /// Raw status byte from UPDATE_ROOM_STATUS, meant to be compared against the KroomState
        /// values.
        /// </summary>
        private byte mRoomState;
        public byte RoomState { get { return mRoomState; } }
        /// <summary>
        /// Every field starts empty rather than null, so callers can read FightTeams, GuessDatas
        /// and FightResults before the first message arrives.
        /// </summary>
        public CrossEliminateManager()
        {
            Game.GetInstance().SubscribeNetNotify(zenvodor.protocol.ss2c.NOTIFY_CROSS_WAR_STRONG_PLAYER_LIST, HanderServerData);
            Game.GetInstance().SubscribeNetNotify(zenvodor.protocol.ss2c.NOTIFY_CROSS_WAR_MATCH_RESULT, HanderServerData);
            Game.GetInstance().SubscribeNetNotify(zenvodor.protocol.ss2c.NOTIFY_CROSS_WAR_GUESS_INFOS, HanderServerData);
            Game.GetInstance().SubscribeNetNotify(zenvodor.protocol.ss2c.NOTIFY_CROSS_WAR_STATE_CHANGE, HanderServerData);
            Game.GetInstance().SubscribeNetNotify(zenvodor.protocol.ss2c.UPDATE_ROOM_STATUS, HanderServerData);
            Game.GetInstance().SubscribeNetNotify(zenvodor.protocol.ss2c.NOTIFY_HALL_TIME, HanderServerData);

            mFightTeams = new FightTeam[0];
            mGuessDatas = new Dictionary<uint, bool>();
            mFightResults = new Dictionary<uint, bool>();
            mStrongNum = 0;
            mCanGuess = false;
            mEliminateProcess = 0;
            mLocalPlayerTeam = null;
            mCountdownTime = null;
            mHavenReRoomTime = false;
        }
        /// <summary>
        /// Removes the same six subscriptions and destroys any running countdown timer.
        /// </summary>
        ~CrossEliminateManager()
        {
			Game.GetInstance().UnsubscribeNetNotify(zenvodor.protocol.ss2c.NOTIFY_CROSS_WAR_STRONG_PLAYER_LIST, HanderServerData);
			Game.GetInstance().UnsubscribeNetNotify(zenvodor.protocol.ss2c.NOTIFY_CROSS_WAR_MATCH_RESULT, HanderServerData);
			Game.GetInstance().UnsubscribeNetNotify(zenvodor.protocol.ss2c.NOTIFY_CROSS_WAR_GUESS_INFOS, HanderServerData);
			Game.GetInstance().UnsubscribeNetNotify(zenvodor.protocol.ss2c.NOTIFY_CROSS_WAR_STATE_CHANGE, HanderServerData);
			Game.GetInstance().UnsubscribeNetNotify(zenvodor.protocol.ss2c.UPDATE_ROOM_STATUS, HanderServerData);
            Game.GetInstance().UnsubscribeNetNotify(zenvodor.protocol.ss2c.NOTIFY_HALL_TIME, HanderServerData);

            if (mCountdownTime != null)
            {
                mCountdownTime.Destroy();
                mCountdownTime = null;
            }
        }
        public void Update()
        {
        }
        /// <summary>
        /// Timer callback, given the remaining time on each tick. The ready window gets the value
        /// only while mHavenReRoomTime is false; the list window always gets it. Both windows are
        /// fetched by name on every tick and skipped when GetWindow returns null.
        /// </summary>
        private void OnCountdownUpdate(float remainTime)
        {
            if (!mHavenReRoomTime)
            {
                UICrossEliminateReadyWindow tmp = (UICrossEliminateReadyWindow)UIManager.GetInstance().GetWindow("UICrossEliminateReadyWindow");
                if (tmp != null)
                {
                    tmp.SetCountdownTime(remainTime);
                }
            }

            UICrossEliminateListWindow tmp2 = (UICrossEliminateListWindow)UIManager.GetInstance().GetWindow("UICrossEliminateListWindow");
            if (tmp2 != null)
            {
                tmp2.SetCountdownTime(remainTime);
            }

            mCountdownValue = remainTime;
        }
        /// <summary>
        /// Wraps the payload in a ByteArray, and each case decodes its own message type from it
        /// with FromBin.
        /// </summary>
        private void HanderServerData(ushort protocol, byte[] data)
        {
            ByteArray ba = new ByteArray(data);
            switch (protocol)
            {
                case zenvodor.protocol.ss2c.NOTIFY_CROSS_WAR_STRONG_PLAYER_LIST:
                {
                    Game.GetInstance().Log(">>>kMSGIDX_NOTIFY_CROSS_WAR_STRONG_PLAYER_LIST");
                    zenvodor.protocol.ss2c.NotifyCrossWarStrongPlayerList msg = new zenvodor.protocol.ss2c.NotifyCrossWarStrongPlayerList();
                    msg.FromBin(ba);

                    // Clears the old array's slots before a new array replaces it.
                    for (int i = 0; i < mFightTeams.GetLength(0); i++)
                    {
                        mFightTeams[i] = null;
                    }
                    // Rounds an odd entry count up to even so the last entry still gets a team.
                    // Example: 5 entries give tmpCount 6 and three teams; at i = 5 strongInfo
                    // stays null, so team 2 has a null player1.
                    int count = msg.strongInfos.GetLength(0);
                    int tmpCount = count;
                    if(tmpCount % 2 != 0)
                    {
                        tmpCount++;
                    }

                    uint charId = Game.GetInstance().LocalPlayerID.obj_idx;
                    mFightTeams = new FightTeam[tmpCount / 2];
                    for (int i = 0; i < tmpCount; i++)
                    {
                        zenvodor.app.cross_war.StrongInfo strongInfo = null;
                        if(i < count)
                        {
                            strongInfo = msg.strongInfos[i];
                        }

                        // A team is created on each even index. The StrongInfo objects its
                        // constructor makes are then overwritten by the slot assignments below.
                        if(mFightTeams[i/2] == null)
                        {
                            mFightTeams[i / 2] = new FightTeam();
                        }
                        if (i % 2 == 0)
                        {
                            mFightTeams[i/2].player0 = strongInfo;
                        }
                        else
                        {
                            mFightTeams[i/2].player1 = strongInfo;
                        }

                        // The null check skips the padding slot added for an odd count.
                        if(strongInfo != null && strongInfo.char_idx == charId)
                        {
                            mLocalPlayerTeam = mFightTeams[i/2];
                        }
                    }

                    // Fired only after the whole array is built, so listeners never see a
                    // half-filled bracket.
                    ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_CROSSELIMINATE_FIGHTLIST_CHANGE, new CEventBaseArgs());
                }
                break;
                case zenvodor.protocol.ss2c.NOTIFY_CROSS_WAR_MATCH_RESULT:
                {
                    Game.GetInstance().Log(">>>KMSGIDX_NOTIFY_CROSS_WAR_MATCH_RESULT");
                    zenvodor.protocol.ss2c.NotifyCrossWarMatchResult msg = new zenvodor.protocol.ss2c.NotifyCrossWarMatchResult();
                    msg.FromBin(ba);
                    
                    // The old results are cleared first and only entries with is_win == 1 are
                    // recorded. An empty result list therefore leaves no winners, yet the event
                    // still fires.
                    mFightResults.Clear();
                    if (msg.result.GetLength(0) > 0)
                    {
                        for (int i = 0; i < msg.result.GetLength(0); i++)
                        {
                            if (msg.result[i].is_win == 1)
                            {
                                mFightResults[msg.result[i].char_idx] = true;
                            }
                        }
                    }
                    else
                    {
                        Debug.Log("战斗结果数目为0");
                    }
                    ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_CROSSELIMINATE_FIGHTLIST_CHANGE, new CEventBaseArgs());
                }
                break;
                case zenvodor.protocol.ss2c.NOTIFY_CROSS_WAR_GUESS_INFOS:
                {
                    Game.GetInstance().Log(">>>KMSGIDX_NOTIFY_CROSS_WAR_GUESS_INFOS");
                    zenvodor.protocol.ss2c.NotifyCrossWarGuessInfos msg = new zenvodor.protocol.ss2c.NotifyCrossWarGuessInfos();
                    msg.FromBin(ba);
                    
                    mGuessDatas.Clear();
                    // At most four guess entries are accepted. With more, the dictionary stays
                    // empty but the change event is still fired.
                    if (msg.result.GetLength(0) <= 4)
                    {
                        for (int i = 0; i < msg.result.GetLength(0); i++)
                        {
                            mGuessDatas[msg.result[i]] = true;
                        }
                    }
                    else
                    {
                        Debug.Log("竞猜数据数目不正确");
                    }
                    ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_CROSSELIMINATE_GUESSDATA_CHANGE, new CEventBaseArgs());
                }
                break;
                case zenvodor.protocol.ss2c.NOTIFY_CROSS_WAR_STATE_CHANGE:
                {
                    zenvodor.protocol.ss2c.NotifyCrossWarStateChange msg = new zenvodor.protocol.ss2c.NotifyCrossWarStateChange();
                    msg.FromBin(ba);
                    Game.GetInstance().Log(">>>kMSGIDX_NOTIFY_CROSS_WAR_STATE_CHANGE " + msg.cross_war_state);

                    //拼一个状态
                    mStrongNum = 0;
                    mCanGuess = false;
                    mEliminateProcess = 0;
                    // The three fields were zeroed just above, so any unlisted state yields 0,
                    // false and 0. Example: PRELIMINARIES16_STTS gives process 1, strong 8 and no
                    // guessing. Guessing is enabled only in PRELIMINARIES64_PK and FINAL_TIP.
                    switch (msg.cross_war_state)
                    {
                        case zenvodor.app.cross_war.state.PRELIMINARIES64_PK:
                        case zenvodor.app.cross_war.state.PRELIMINARIES64_STTS:
                        case zenvodor.app.cross_war.state.PRELIMINARIES32_TIP:
                            mEliminateProcess = 1;
                            mStrongNum = 32;
                            if(msg.cross_war_state == zenvodor.app.cross_war.state.PRELIMINARIES64_PK)
                            {
                                mCanGuess = true;
                            }
                            break;
                        case zenvodor.app.cross_war.state.PRELIMINARIES32_TIP_END:
                        case zenvodor.app.cross_war.state.PRELIMINARIES16_PK:
                            mEliminateProcess = 1;
                            mStrongNum = 16;
                            break;
                        case zenvodor.app.cross_war.state.PRELIMINARIES16_STTS:
                        case zenvodor.app.cross_war.state.PRELIMINARIES16_TIP:
                            mEliminateProcess = 1;
                            mStrongNum = 8;
                            break;
                        case zenvodor.app.cross_war.state.FINAL_TIP:
                        case zenvodor.app.cross_war.state.FINAL_PK:
                        case zenvodor.app.cross_war.state.FINAL_STTS:
                            mEliminateProcess = 2;
                            mStrongNum = 4;
                            if (msg.cross_war_state == zenvodor.app.cross_war.state.FINAL_TIP)
                            {
                                mCanGuess = true;
                            }
                            break;
                        case zenvodor.app.cross_war.state.SUPER_FINAL_TIP:
                        case zenvodor.app.cross_war.state.SUPER_FINAL_PK:
                            mEliminateProcess = 2;
                            mStrongNum = 2;
                            break;
                    }
                    ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_CROSSELIMINATE_WARSTATE_CHANGE, new CEventBaseArgs());
                }
                break;
                case zenvodor.protocol.ss2c.UPDATE_ROOM_STATUS:
                {
                    zenvodor.protocol.ss2c.UpdateRoomStatus msg = new zenvodor.protocol.ss2c.UpdateRoomStatus();
                    msg.FromBin(ba);
                    Game.GetInstance().Log(">>>KMSGIDX_UPDATE_ROOM_STATUS " + msg.status);

                    // Stored as the raw byte, with no mapping to KroomState.
                    mRoomState = msg.status;

                    // Unlike the other events, this one carries the new status in its arguments,
                    // so listeners need not read RoomState.
                    ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_CROSSELIMINATE_ROOMSTATE_CHANGE, new CEventBaseArgs(msg.status));
                }
                break;
                case zenvodor.protocol.ss2c.NOTIFY_HALL_TIME:
                {
                    zenvodor.protocol.ss2c.NotifyHallTime msg = new zenvodor.protocol.ss2c.NotifyHallTime();
                    msg.FromBin(ba);
                    Game.GetInstance().Log(">>>KMSGIDX_NOTIFY_HALL_TIME " + msg.second);

                    // Destroying the previous timer first means only one countdown drives the
                    // windows at a time.
                    if(mCountdownTime != null)
                    {
                        mCountdownTime.Destroy();
                        mCountdownTime = null;
                    }
                    // Total duration in milliseconds with a 1000 interval driving
                    // OnCountdownUpdate. Example: second = 30 gives 30000.
                    mCountdownTime = new Timer((int)msg.second *1000, false, 1000f, OnCountdownUpdate);
                }
                break;
            }
        }
        /// <summary>
        /// Clears the bracket, guesses, winners, strong count and local team. mCanGuess,
        /// mEliminateProcess, mRoomState and the countdown timer are left untouched.
        /// </summary>
        public void Reset()
        {
            for (int i = 0; i < mFightTeams.GetLength(0); i++)
            {
                mFightTeams[i] = null;
            }
            mFightTeams = new FightTeam[0];
            mGuessDatas.Clear();
            mFightResults.Clear();
            mStrongNum = 0;
            mLocalPlayerTeam = null;
        }
        /// <summary>
        /// The single live countdown. It is replaced on each NOTIFY_HALL_TIME and destroyed in the
        /// finalizer.
        /// </summary>
        private Timer mCountdownTime;
        /// <summary>
        /// Last remaining time passed to OnCountdownUpdate.
        /// </summary>
        private float mCountdownValue;
        /// <summary>
        /// Starts false in the constructor. While it is true, OnCountdownUpdate stops updating the
        /// ready window but keeps updating the list window.
        /// </summary>
        public bool mHavenReRoomTime;
    }
}
