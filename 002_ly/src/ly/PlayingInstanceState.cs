/*
 * Runs one PVE instance as an outer FSM state that owns a nested child machine. The child machine
 * loads the level scene and monster assets, loads section resources and places players, counts
 * down, fights, waits for blood pickups, walks to the next section or level, and finishes. Server
 * notices arrive through HandleServerData and client events through the On* handlers; both mostly
 * set shared fields such as mGameEndRep, mPlayerInfoReady, mIsStepLoadRes, mbCanTransToNext and
 * mPauseReason, and call mMachine.React, while the child states' update functions poll those
 * fields each frame. Enter must run before any of this, because it rebuilds the fields, loads the
 * DBInstance table and subscribes the handlers; Exit unsubscribes them and tears the state down.
 * Section progress lives in SectionData, drop budgets in DropData and spawn throttling in
 * MonsterBrushData.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using fsm;
using Net;
using zenvodor.protocol;
using static zenvodor.protocol.ss2c;
using static zenvodor.protocol.c2ss;
using zenvodor.app.unit;
using ly.Maths;
using zenvodor.app.item;
using Instance = ly.DBInstance.Instance;

namespace ly
{
    /// <summary>
    /// 游戏状态:正在游戏.
    /// </summary>
    public class PlayingInstanceState : Machine.State
    {
        // 战斗状态
        private enum CombatStatus
        {
            /// <summary>
            /// OnSceneUnitInfoList compares these values against the sbyte game_state sent in the
            /// scene unit info list, so that comparison relies on the numbering from 0 upward; only
            /// INTO_COMBAT, GO_GO_GO and TRANSFER_NEXT_LEVEL are acted on there.
            /// </summary>
            COMBATSTATUS_INIT_COMBAT = 0, // 初始化战斗
                COMBATSTATUS_LOADING, // 加载中
                COMBATSTATUS_INTO_COMBAT, // 进入战斗
                COMBATSTATUS_GO_GO_GO, // GO GO GO
                COMBATSTATUS_TRANSFER_NEXT_LEVEL, // 进入下一关
                COMBATSTATUS_TIMEOVER_COMBAT, // 战斗结束可以拿奖励
                COMBATSTATUS_GAMEOVER_COMBAT, // 战斗失败
        };

        // 掉落次数
        private const int DropRandom = 40;
        private const int DropOneRandom = 70;
        /// <summary>
        /// RandomDropRes compares a second 1..99 roll against these thresholds: 10 or less gives
        /// three drop kinds, 11 to 30 gives two, and above 30 gives one. DropRandom is the gate
        /// used both there and in OnMonsterDead.
        /// </summary>
        private const int DropTwoRandom = 20;
        private const int DropThreeRandom = 10;

        // 状态
        private Machine.State mInitChildState;
        /// <summary>
        /// Cached lazily from MainInterface by several handlers and by the LoadRes state. The
        /// walking, waiting and InPlay states dereference it directly, so they rely on it being set
        /// before they run.
        /// </summary>
        private LocalPlayer mLocalPlayer;
        private Transform mPlayerTransform;
        /// <summary>
        /// Every PlayerAttr received in the game start or unit info list messages, keyed by UID.
        /// Add requires each UID to arrive once per Enter..Exit span. Used to place players on the
        /// first LoadRes and to detect multi-player ArenaTransfer for the low-signal hint.
        /// </summary>
        private Dictionary<UnitID, PlayerAttr> mPlayersData;
        /// <summary>
        /// Walk targets for robots, keyed by their hole index. Rebuilt on each entry to
        /// WalkingToNext when this client is host in ArenaTransfer or Tunnel instances.
        /// </summary>
        private Dictionary<byte, Vector3> mkRobotMovePos;

        /// <summary>
        /// The instance table, fetched in Enter; the level loading state returns early while it is
        /// still null.
        /// </summary>
        private DBInstance mDb;
        /// <summary>
        /// Level and difficulty records for the current position. GetNextSection and GetNextLevel
        /// advance them, and the monster counting and last-monster checks read them.
        /// </summary>
        private DBInstance.Instance.Hard.Level mCurLevelData;
        private DBInstance.Instance.Hard mCurHardData;
        /// <summary>
        /// Runtime state of the section being played: its config record, live and created monster
        /// counts, the two air walls and the spawned cross objects. InitVar replaces it with a new
        /// SectionData on every Enter, and ReleaseVar nulls it.
        /// </summary>
        private SectionData mCurSectionData;
        /// <summary>
        /// Per-section spawn ID counter and a one-second throttle for UpdateMonsterBrush.
        /// </summary>
        private MonsterBrushData mMonsterBrushData;

        // Resource
        private GameObject mPortalObj; // Next Level Portal obj
        /// <summary>
        /// Ready countdown timer from ReadyCountdown; destroyed when LoadRes exits or when a new
        /// countdown replaces it.
        /// </summary>
        private Timer mReadyDelayTime;
        private Timer mWalkWaitTime;
        private Timer mVictoryUITime;

        // GameEnd
        private RepGameEnd mGameEndRep;
        /// <summary>
        /// When a pause for player death or time over is entered, mGameEndRep and this reason are
        /// handed to the reward window, then both are cleared so the window is filled once.
        /// mGameEndRep also acts as a flag: WaitServer waits for it, and the Update drop check runs
        /// while it is set.
        /// </summary>
        private ui.UIInstRewardWindow.FailReason mEndReason;

        /// <summary>
        /// Stories for this instance, keyed by the byte value of their DialogType; while it is null
        /// no story lookups return anything.
        /// </summary>
        private Dictionary<byte, DBStory.Story> mInstStorys;

        /// <summary>
        /// Destination the local player runs to during WalkingToNext: either the next section's
        /// start position for its hole, or the spot beside the level-exit portal.
        /// </summary>
        private Vector3 mNextPos; // 进入条件后过场的坐标点
        /// <summary>
        /// True when LoadRes is loading a later section rather than the first one. It selects
        /// between sending ReqPVEGameSceneOrder and running the first-entry story or countdown.
        /// </summary>
        private bool mIsStepLoadRes; // 是否继续加载进入下一关
        /// <summary>
        /// When true, LoadRes places all players at the section's start positions. When false, it
        /// only re-clamps the camera, as after walking into the next section.
        /// </summary>
        private bool mNeedResetStepPos; // 是否需要重新设置位置
        /// <summary>
        /// Set when the local player's resources, or the server's transfer notice, say LoadRes may
        /// proceed. LoadRes clears it after acting, so its main body runs once per signal.
        /// </summary>
        private bool mPlayerInfoReady; // 角色初始信息已收到
        /// <summary>
        /// True while the walk leads to another section of the same level, false when it leads to
        /// the level-exit portal. LoadRes spawns section monsters and crosses only when it is
        /// false, because WalkingToNext already spawned them in the next-section case.
        /// </summary>
        private bool mHasNextSection;
        /// <summary>
        /// Whether this client drives monsters and offline robots. Only OnGameSceneMainAI changes
        /// it, and only when the host assignment differs.
        /// </summary>
        private bool mIsMainMachine;
        /// <summary>
        /// Lets Update drive PingTime. Set by the load-finish notice in ArenaTransfer and cleared
        /// by the exit-instance event.
        /// </summary>
        private bool mCanPing;
        /// <summary>
        /// Deferred pause request. __pause sets it when React(PIS_PAUSE) reports false, and
        /// StateUpdate_InPlay turns it into a real pause on its next frame.
        /// </summary>
        private bool mDoPause;
        /// <summary>
        /// Whether the local player is under AI control (trust mode). OnPlayerTrust toggles it, and
        /// pause, completion and death switch it off.
        /// </summary>
        private bool mInTrust;
        /// <summary>
        /// Set when the pass-type-2 boss dies in an ArenaProtect instance; the next Update clears
        /// it and kills every remaining non-boss monster.
        /// </summary>
        private bool mBossDied;
        /// <summary>
        /// Time.time at which ReqPVEGameSceneLoaded was sent, zero until then. LoadRes uses it to
        /// show the low-signal hint after 4.5 seconds without a reply.
        /// </summary>
        private float mfSendLoadedTime;

        /// <summary>
        /// Scene type ID of the instance, used as the key into DBInstance, DBStory and DBMap.
        /// </summary>
        private uint mInstanceID;

        /// <summary>
        /// Why the InPause state was entered; StateEnter_InPause reads it to decide which window to
        /// show and whether the countdown keeps running.
        /// </summary>
        private enum PauseReason
        {
            REASON_INVAILD = -1,
            REASON_TIMEOVER = 0,
            REASON_PLAYERDEAD = 1,
            REASON_INSTSTORY = 2,
        }

        private PauseReason mPauseReason;
        /// <summary>
        /// DialogType of the story behind a REASON_INSTSTORY pause. BOSS_CRERTE and BOSS_DIE
        /// stories leave the instance timer running during that pause.
        /// </summary>
        private DBStory.DialogType mPauseStoryType;

        // 过关走路
        private float fWalkNextTime;
        /// <summary>
        /// Spacing in seconds between retries of TryRunTo during the walk; fWalkNextTime holds the
        /// time of the next allowed retry.
        /// </summary>
        private float fWalkDetalTime;
        private float fWalkCurTime;

        // 当前关卡ID
        private int mTotalLevel;
        /// <summary>
        /// Level index within the first difficulty and section index within that level, both
        /// 0-based. Set from server messages and advanced locally by GetNextSection and
        /// GetNextLevel.
        /// </summary>
        private int mCurLevelID;
        private int mCurSectionID;
        /// <summary>
        /// Set when a unit info list says the fight was already in progress. The next section
        /// LoadRes then goes straight to InPlay instead of asking the server for a scene order.
        /// </summary>
        private bool mIsCenterEnter;

        // 过关机制
        private bool mbIsLocalPlayerDead;

        // 战斗状态
        private bool mHavenRecvSystemChange;
        private byte mGameState;
        private Dictionary<sbyte, Machine.State> mGameStates;
        /// <summary>
        /// Last monster count logged by Update; starts at -1 so the first frame always logs.
        /// </summary>
        private int mCurMonsterNum;
        /// <summary>
        /// Relives left, read from the DBMoneyTree row for the player's VIP level when the level
        /// loads. The relive reply decrements it, clamped at zero, and OnPlayerDead offers the
        /// relive window while it is above zero.
        /// </summary>
        private int mReliveCount;
        /// <summary>
        /// Remaining time purchases, passed to the time-over failure window. Each successful
        /// purchase decrements it, clamped at zero.
        /// </summary>
        private int mBuyTimeCount;
        /// <summary>
        /// Instance countdown. __start creates it when the difficulty is time-limited, relives and
        /// time purchases replace it, and it is paused while walking, paused or finished.
        /// </summary>
        private Timer mRemainTime;
        /// <summary>
        /// Instance type copied from Game on Enter; most branches switch on ArenaProtect,
        /// ArenaTransfer or Tunnel.
        /// </summary>
        private byte mCurInstanceType;
        /// <summary>
        /// LastMonsterDead accumulates mfLastMonsterDeadTime from Time.deltaTime and reacts
        /// PIS_WAIT once it reaches the 0.8 second need time.
        /// </summary>
        private float mfLastMonsterDeadNeedTime;
        private float mfLastMonsterDeadTime;
        private Actor mTmpActor;
        /// <summary>
        /// Whether the walk to the level exit may finish. The game start and scene order notices
        /// set it false; it becomes true again once the local player triggers the reset-level
        /// portal.
        /// </summary>
        private bool mbCanTransToNext;
        /// <summary>
        /// Set when the monster and skill-effect batches of the level loading state have finished,
        /// or at once when there is nothing to load.
        /// </summary>
        private bool mActorAssetLoaded;
        /// <summary>
        /// The first LoadRes creates players with SetPlayerByConfig; later ones only move them.
        /// Cleared once creation succeeds.
        /// </summary>
        private bool mbIsFirstLoadRes;

        // 杀怪奖励额度
        public DropData mDropData;

        /// <summary>
        /// Latch so the local player's readiness is reported to LoadRes only once; Exit resets it.
        /// </summary>
        private bool mbLoadingPlayerEffect;
        /// <summary>
        /// Whether the series prerequisite task for this instance was already finished when the
        /// first section loaded. GetStoryByType uses it to decide whether the end stories play
        /// again.
        /// </summary>
        private bool mInstHasFinished;
        #region 界面逻辑
        /// <summary>
        /// Created once and reused. WalkWait resets it to 10, and only WalkWait's update function
        /// advances it.
        /// </summary>
        private CycleCallBackTimer mkWalkWaitCheckTimer;
        /// <summary>
        /// Trust state saved on entering pause, so exiting pause can restore it.
        /// </summary>
        private bool mPreTrustState;
        /// <summary>
        /// Set by OnAllSkillResLoad after every player's skill effects have loaded; LoadRes waits
        /// on it together with mPlayerInfoReady.
        /// </summary>
        private bool mbAllSkillResLoaded;
        
        // Property
        public Vector2 SectionClamp
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Returns the x positions of the left and right air walls as (x, y). A missing
                // wall or section leaves float.MinValue or float.MaxValue in its place. The pair
                // is swapped so x is never larger than y: walls at x = 30 and x = 10 give (10,
                // 30).
                Vector2 kRet;
                kRet.x = float.MinValue;
                kRet.y = float.MaxValue;
                if (mCurSectionData != null)
                {
                    if (mCurSectionData.leftPlane != null)
                    {
                        kRet.x = mCurSectionData.leftPlane.transform.position.x;
                    }
                    if (mCurSectionData.rightPlane != null)
                    {
                        kRet.y = mCurSectionData.rightPlane.transform.position.x;
                    }

                    if (kRet.x > kRet.y)
                    {
                        float kTmp = kRet.x;
                        kRet.x = kRet.y;
                        kRet.y = kTmp;
                    }
                }
                return kRet;
            }
        }

        /// <summary>
        /// Returns one of the section's unpicked cross objects, or null when none are left. Callers
        /// use it only to ask whether any cross remains; Dictionary enumeration order decides which
        /// object is returned.
        /// </summary>
        public GameObject CrossObj
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { 
                if (mCurSectionData == null)
                {
                    return null;
                }
                if (mCurSectionData.mCrossObjects.Count > 0)
                {
                    GameObject ret = null;
                    foreach (GameObject o in mCurSectionData.mCrossObjects.Values)
                    {
                        ret = o;
                        break;
                    }
                    return ret;
                }

                return null;
            }
        }
        #endregion

        // 方法

        [MethodImpl(MethodImplOptions.NoInlining)]
        private Actor CreateMonster(uint monsterID, uint typeId, Vector3 monsterPos, bool createAI, bool sendMsg)
        {
            // Builds a monster at the given position with an explicit object index. Local
            // instances create it through CreateLocalMonster with optional AI, others through
            // CreateRemoteMonster. The actor is looked up and returned either way, but only a
            // successful creation bumps the brush ID counter and the section's created and live
            // counts that the clear checks rely on.
            Game.UnitCacheInfo kCacheInfo = new Game.UnitCacheInfo();
            kCacheInfo.UnitID.type = (byte)Unit.UnitType.UT_Monster;
            kCacheInfo.UnitID.obj_idx = monsterID;
            kCacheInfo.AOIMonster.type_idx = typeId;
            kCacheInfo.PosBorn = monsterPos;
            // The hole index is the low byte of the monster ID, so ID 300 gives hole 44.
            kCacheInfo.HoleIndex = (byte)monsterID;
            bool createSucceed = false;
            if (Game.GetInstance().IsLocalInstance())
            {
                createSucceed = Game.GetInstance().MainInterface.CreateLocalMonster(kCacheInfo, Quaternion.identity, createAI );
            }
            else
            {
                createSucceed = Game.GetInstance().MainInterface.CreateRemoteMonster(kCacheInfo, Quaternion.identity);
            }

            Actor mon = Game.GetInstance().MainInterface.GetActor(kCacheInfo.UnitID);
            if (!createSucceed)
            {
                return mon;
            }

            // 容器以及计数预处理:
            mMonsterBrushData.IncreaseMonsterNum();
            mCurSectionData.monsterCreatedNum++;
            mCurSectionData.monsterCurNum++;

            if (sendMsg)
            {
                ReqPVEAddMonster msg = new ReqPVEAddMonster();
                msg.unit_id = kCacheInfo.UnitID;
                msg.target_unit_id = kCacheInfo.UnitID;
                msg.type_id = kCacheInfo.AOIMonster.type_idx;
                msg.order_id = 1;
                msg.dir = (byte)Maths.Random_.Range(0, 2);
                msg.position.x = (int)(kCacheInfo.PosBorn.x) * 100;
                msg.position.y = (int)(kCacheInfo.PosBorn.z) * 100;

                NetClient.GetInstance().SendData(msg.ToBin());
            }

            // 出现boss剧情弹窗
            if (mInstStorys != null)
            {
                // When a BOSS_CRERTE story applies and names this monster type, the story window
                // is filled and the instance pauses with REASON_INSTSTORY. The end report and
                // reason are cleared first, so the pause does not open the failure window.
                DBStory.Story tmpStory = null;
                tmpStory = GetStoryByType(DBStory.DialogType.BOSS_CRERTE);
                if (tmpStory != null && tmpStory.boos_id == typeId)
                {
                    ui.UIBaseWindow plot_ui = ui.UIManager.GetInstance().GetWindow("UIInstStoryWindow");
                    if (plot_ui == null)
                    {
                        plot_ui = ui.UIManager.GetInstance().CreateWindow("UIInstStoryWindow");
                    }
                    if (plot_ui != null)
                    {
                        ((ui.UIInstStoryWindow)plot_ui).SetStoryData(tmpStory);
                    }
                    mGameEndRep = null;
                    mEndReason = null;
                    mPauseReason = PauseReason.REASON_INSTSTORY;
                    mPauseStoryType = DBStory.DialogType.BOSS_CRERTE;
                    __pause();
                }
            }
            
            return mon;
        }

        /// <summary>
        /// Sets the per-monster and maximum drop amounts for one section from config. Tunnel
        /// instances budget from the level's team values, all others from the first difficulty's
        /// values. Each per-monster amount is the budget divided by (monster count + max on-screen
        /// count + 5). A missing instance, level or section record leaves mDropData as ResetValue
        /// left it, all zero.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BrushMonsterDropData(uint instanceidx, int levelidx, int sectionidx)
        {          
           
           //根据掉落信息 顺便刷出怪物掉落额度
            DBInstance.Instance inst;
            mDb.Instances.TryGetValue(instanceidx, out inst);
            if (inst != null)
            {
                DBInstance.Instance.Hard hard = inst.mHards[0];
                if (hard != null)
                {
                    //获取这个副本的最大掉落额度
                    int hardEXP = hard.player_exp;
                    int hardSilver = hard.silver;
                    int hardHonor = hard.honor;
                    //获取关卡的最大掉落额度
                    DBInstance.Instance.Hard.Level level;
                    hard.mLevels.TryGetValue(levelidx, out level);
                    if (level != null)
                    {
                        int levelEXP = level.team_exp;
                        int levelHonor = level.team_honor;
                        int levelSilver = level.team_silver;
                        //获取第几小关扁平值的这个小关卡的最大掉落额度
                        
                        DBInstance.Instance.Hard.Level.Section section;
                        level.mSections.TryGetValue(sectionidx, out section);
                        if (section != null)
                        {
                            int sectionCreateMonsterNum = section.mMonsterCount;
                            int sectionCreateMonsterMaxNum = section.mMonsterMaxCreate;
                            if (mCurInstanceType == (byte)Instance.Type.IT_Tunnel)
                            {
                                mDropData.mMaxDropSilver = levelSilver;
                                mDropData.mMaxDropExp = levelEXP;
                                mDropData.mMaxDropHonor = levelHonor;

                                //刷出初始的单怪掉落固定额度
                                int perSmallEXP = levelSilver / (sectionCreateMonsterNum + sectionCreateMonsterMaxNum+5);
                                // For a budget of 1000 with 10 monsters and 5 on screen: 1000 /
                                // (10 + 5 + 5) = 50 per drop; integer division discards any
                                // remainder.
                                int perMoney = levelEXP / (sectionCreateMonsterNum + sectionCreateMonsterMaxNum+5);
                                int perHonor = levelHonor / (sectionCreateMonsterNum + sectionCreateMonsterMaxNum+5);
                                mDropData.mPerDropExp = perMoney;
                                mDropData.mPerDropSilver = perSmallEXP;
                                mDropData.mPerDropHonor = perHonor;
                                
                            }
                            else
                            {
                                // Non-tunnel instances take their budget from the difficulty,
                                // which is shared across all its levels.
                                mDropData.mMaxDropSilver = hardSilver;
                                mDropData.mMaxDropExp = hardEXP;
                                mDropData.mMaxDropHonor = hardHonor;
                                //刷出初始的单怪掉落固定额度
                                int perSmallEXP = hardSilver / (sectionCreateMonsterNum + sectionCreateMonsterMaxNum+5);
                                int perMoney = hardEXP / (sectionCreateMonsterNum + sectionCreateMonsterMaxNum+5);
                                int perHonor = hardHonor / (sectionCreateMonsterNum + sectionCreateMonsterMaxNum + 5);
                                mDropData.mPerDropExp = perMoney;
                                mDropData.mPerDropSilver = perSmallEXP;
                                mDropData.mPerDropHonor = perHonor;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns how many drop kinds a kill yields. A 1..99 roll of 40 or less gives 0. Otherwise
        /// a second 1..99 roll gives 3 for 1..10, 2 for 11..30 and 1 for 31..99. Unity's integer
        /// Range excludes its upper bound, so 100 is never rolled. A first roll of 41 and a second
        /// of 25 give 2.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int RandomDropRes()
        {
            int random = UnityEngine.Random.Range(1, 100);
            if (random > DropRandom)
            {
                int threerand = UnityEngine.Random.Range(1, 100);
                if (threerand <= DropThreeRandom)
                {
                    return 3;
                }
                if (threerand > DropThreeRandom && threerand <= DropThreeRandom + DropTwoRandom)
                {
                    return 2;
                }
                if (threerand > DropThreeRandom + DropTwoRandom)
                {
                    return 1;
                }
            }
            return 0;
        }

        /// <summary>
        /// Returns a 1..99 roll that OnMonsterDead splits into thirds to pick a single drop kind.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int RandomOneTwoThree()
        {
            int random2 = UnityEngine.Random.Range(1, 100);
            return random2;
        }

        /// <summary>
        /// Scale in percent for a silver drop; Unity's integer Range gives 80 through 119.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int RandomDropNearMoneyValue()
        {
            //增加怪物掉落的浮动额度（80%到120%）
            int random = UnityEngine.Random.Range(80, 120);
            return random;
        }

        /// <summary>
        /// Per-frame spawn and clear check for InPlay. Returns 1 after asking the server to move on
        /// with ReqPVEGo, 2 when the final section of the final level has been cleared, and 0
        /// otherwise. Only the host in ArenaProtect runs the spawn or clear logic, and both run at
        /// most once per second through CanUpdate.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int UpdateMonsterBrush()
        {
            // Room to spawn is the smaller of monsters not yet created and free on-screen slots.
            // Total 20 with 12 created gives 8; a maximum of 6 on screen with 4 alive gives 2; so
            // 2 more may spawn.
            int monsterTotalCanCreateNum = mCurSectionData.monsterTotalNum - mCurSectionData.monsterCreatedNum;
            int monsterCanCreatedNum = mCurSectionData.monsterMaxDisNum - mCurSectionData.monsterCurNum;
            mCurSectionData.monsterCanCreate = Mathf.Min(monsterTotalCanCreateNum, monsterCanCreatedNum);

            if (mMonsterBrushData.CanUpdate())
            {
                // 凑怪数量
                if (mCurSectionData.monsterCanCreate > 0 && !mBossDied && mIsMainMachine && 
                    (mCurInstanceType == (byte)Instance.Type.IT_ArenaProtect ) &&
                     mCurInstanceType != (byte)Instance.Type.IT_ArenaTransfer  &&
                    mCurInstanceType != (byte)Instance.Type.IT_Tunnel )
                {
                    // Taken together, the type tests mean the spawn branch runs only for
                    // ArenaProtect, on the host, while mBossDied is unset and room remains; one
                    // monster spawns per throttled tick. IDs count up from monsterStartID, so
                    // after a reset the first spawns get 100, 101 and so on.
                    uint nextMonsterNum = (uint)(mCurSectionData.monsterStartID + mMonsterBrushData.CurMonsterInsID);

                    DBInstance.Instance.Hard.Level.Section.Camp camp;
                    mCurSectionData.section.mCamps.TryGetValue((int)DBInstance.Instance.Hard.Level.Section.Camp.CampType.Monster, out camp);
                    // Assumes the section has a Monster camp with at least one add-spawn position.
                    // The position, and the type ID when types are listed, are picked through
                    // Random_.Range over the list indices.
                    int index = camp.mAddMonstersPos.Count;
                    Vector2 monsterPos = camp.mAddMonstersPos[Random_.Range(0, index)];
                    Vector3 monsterPos3 = Game.GetInstance().MainInterface.GetPosition(monsterPos.x, monsterPos.y);
                    // With no listed add types, the monster is created with type 0.
                    uint typeId = 0;
                    if(camp.mAddMonsterTypeIDs.Count > 0)
                    {
                        int monsterIndex = Random_.Range(0, camp.mAddMonsterTypeIDs.Count);
                        typeId = camp.mAddMonsterTypeIDs[monsterIndex];
                    }
                    
                    // Created with AI on and without reporting to the server.
                    CreateMonster(nextMonsterNum, typeId, monsterPos3, true, false);
                }

                // 判断有没有死光
                if (mIsMainMachine && mCurInstanceType == (byte)Instance.Type.IT_ArenaProtect && mCurSectionData.monsterCreatedNum >= mCurSectionData.monsterTotalNum
                    && mCurSectionData.monsterCurNum == 0)
                {
                    // Clear condition: every planned monster has been created and none is alive.
                    // Damage is switched off before the next step is requested.
                    SetAttackDamage(false);
                    // Any level but the last, or any section but the last of the last level, sends
                    // ReqPVEGo. With 3 levels, levels 0 and 1 always send, and level 2 sends only
                    // before its last section.
                    if (mCurLevelID < mTotalLevel - 1)
                    {
                        ReqPVEGo req = new ReqPVEGo();
                        NetClient.GetInstance().SendData(req.ToBin());
                        Game.GetInstance().Log("<<<ReqPVEGo");
                        return 1;

                    }
                    else if (mCurSectionID < mCurLevelData.GetSectionCount() - 1)
                    {
                        ReqPVEGo req = new ReqPVEGo();
                        NetClient.GetInstance().SendData(req.ToBin());
                        Game.GetInstance().Log("<<<ReqPVEGo");
                        return 1;
                    }
                    else
                    {
                        // 最后一关最后一个小关的怪通关了
                        return 2;
                    }
                }
            }

            // Also returned on frames skipped by the one-second throttle.
            return 0;
        }

        /// <summary>
        /// Both constructors set up the same containers and flags and then build the child state
        /// machine through Init; the second one also passes an owner state to the base.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public PlayingInstanceState(uint id, Machine machine)
            : base(id, machine)
        {
            mkRobotMovePos = new Dictionary<byte, Vector3>();
            mGameStates = new Dictionary<sbyte, Machine.State>();
            mbCanTransToNext = true;
            mbIsFirstLoadRes = true;

            // Init ends by calling InitVar, so all fields are valid right after construction;
            // Enter runs InitVar again.
            Init();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public PlayingInstanceState(uint id, Machine machine, Machine.State owner)
            : base(id, machine, owner)
        {
            mkRobotMovePos = new Dictionary<byte, Vector3>();
            mGameStates = new Dictionary<sbyte, Machine.State>();
            mbCanTransToNext = true;
            mbIsFirstLoadRes = true;

            Init();
        }

        /// <summary>
        /// Creates twelve child states, wires their enter, update and exit callbacks, and declares
        /// which event moves from which state to which; the level loading state becomes the initial
        /// child. Main flow: LOADLEVEL goes to LOADRES on NEXTLOADRES, and LOADRES goes to INPLAY
        /// on READYGO. From INPLAY, START_WAITING goes to WALKWAIT, START_NEXTLEVEL to
        /// WALKINGTONEXT, CLEAR_ENEMIES to LASTMONSTERDEAD and PAUSE to INPAUSE.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Init()
        {
            // 加载关卡
            Machine.State level_ls = new Machine.State((uint)PlayingInstanceStateID.PIS_LOADLEVEL, mMachine, this);

            // 加载资源
            Machine.State load_ls = new Machine.State((uint)PlayingInstanceStateID.PIS_LOADRES, mMachine, this);

            // 正常战斗
            Machine.State cp_ls = new Machine.State((uint)PlayingInstanceStateID.PIS_INPLAY, mMachine, this);

            // 走路等待加载
            Machine.State wtl_ls = new Machine.State((uint)PlayingInstanceStateID.PIS_WALKINGTONEXT, mMachine, this);

            // 砸墙
            Machine.State wwl_ls = new Machine.State((uint)PlayingInstanceStateID.PIS_WALKWAIT, mMachine, this);

            // 暂停
            Machine.State pal_ls = new Machine.State((uint)PlayingInstanceStateID.PIS_INPAUSE, mMachine, this);            

            // 等待服务器验证
            Machine.State wts_ls = new Machine.State((uint)PlayingInstanceStateID.PIS_WAITSERVER, mMachine, this);

            // 最后一个怪死了
            Machine.State lmd_ls = new Machine.State((uint)PlayingInstanceStateID.PIS_LASTMONSTERDEAD, mMachine, this);

            // 完成战斗
            Machine.State complete_ls = new Machine.State((uint)PlayingInstanceStateID.PIS_COMPLETE, mMachine, this);

            // 增加中间状态,一进入中间关
            Machine.State center_inplay_ls = new Machine.State((uint)PlayingInstanceStateID.PIS_CENTERINPLAY, mMachine, this);

            // 增加中间状态,走到门口，不拆墙
            Machine.State center_gogogo = new Machine.State((uint)PlayingInstanceStateID.PIS_CENTER_GO_GO_GO, mMachine, this);

            // 增加中间状态,准备进入下一关卡
            Machine.State center_transferlvl = new Machine.State((uint)PlayingInstanceStateID.PIS_CENTER_TRANSFERNEXTLEVEL, mMachine, this);


            mGameStates.Add((sbyte)CombatStatus.COMBATSTATUS_INTO_COMBAT, cp_ls);
            mGameStates.Add((sbyte)CombatStatus.COMBATSTATUS_GO_GO_GO, wtl_ls);
            mGameStates.Add((sbyte)CombatStatus.COMBATSTATUS_TRANSFER_NEXT_LEVEL, load_ls);

            // 过程:进入副本后发送进入加载事件到Loadlevel状态，当关卡加载完成后，发送NextLoadRes事件到LoadRes状态，
            // 等待CountDown结束后，发送ReadyGo事件到Inplay状态
            level_ls.SetEnterFunction(StateEnter_Loadlevel);
            level_ls.SetUpdateFunction(StateUpdate_Loadlevel);
            load_ls.SetEnterFunction(StateEnter_LoadRes);
            load_ls.SetUpdateFunction(StateUpdate_LoadRes);
            load_ls.SetExitFunction(StateExit_LoadRes);
            cp_ls.SetEnterFunction(StateEnter_InPlay);
            cp_ls.SetUpdateFunction(StateUpdate_InPlay);
            cp_ls.SetExitFunction(StateExit_InPlay);
            pal_ls.SetEnterFunction(StateEnter_InPause);
            pal_ls.SetExitFunction(StateExit_InPause);
            wtl_ls.SetEnterFunction(StateEnter_WalkingToNext);
            wtl_ls.SetUpdateFunction(StateUpdate_WalkingToNext);
            wtl_ls.SetExitFunction(StateExit_WalkingToNext);
            wwl_ls.SetEnterFunction(StateEnter_WalkiWait);
            wwl_ls.SetUpdateFunction(StateUpdate_WalkiWait);
            wwl_ls.SetExitFunction(StateExit_WalkiWait);
            wts_ls.SetEnterFunction(StateEnter_WaitServer);
            wts_ls.SetUpdateFunction(StateUpdate_WaitServer);
            wts_ls.SetExitFunction(StateExit_WaitServer);

            // 中间状态
            center_inplay_ls.SetEnterFunction(StateCenterEnter_InPlay);
            center_inplay_ls.SetUpdateFunction(StateCenterUpdate_InPlay);
            center_inplay_ls.SetExitFunction(StateCenterExit_InPlay);
            center_gogogo.SetEnterFunction(StateCenterEnter_GoGoGo);
            center_gogogo.SetUpdateFunction(StateCenterUpdate_GoGoGo);
            center_gogogo.SetExitFunction(StateCenterExit_GoGoGo);
            center_transferlvl.SetEnterFunction(StateCenterEnter_TransferNextLevel);
            center_transferlvl.SetUpdateFunction(StateCenterUpdate_TransferNextLevel);
            center_transferlvl.SetExitFunction(StatCentereExit_TransferNextLevel);

            // 通关 清扫战场
            lmd_ls.SetEnterFunction(StateEnter_LastMonsterDead);
            lmd_ls.SetUpdateFunction(StateUpdate_LastMonsterDead);
            lmd_ls.SetExitFunction(StateExit_LastMonsterDead);
            complete_ls.SetEnterFunction(StateEnter_Complete);
            complete_ls.SetUpdateFunction(StateUpdate_Complete);
            complete_ls.SetExitFunction(StateExit_Complete);

            // Only the events listed for a state move it. __pause treats a false result from React
            // as a refused event and defers the pause instead.
            level_ls.AddTransition((uint)PlayingInstanceStateID.PIS_NEXTLOADRES, load_ls);
            load_ls.AddTransition((uint)PlayingInstanceStateID.PIS_READYGO, cp_ls);
            // RESET returns to level loading from every state, including level loading itself.
            load_ls.AddTransition((uint)PlayingInstanceStateID.PIS_RESET, level_ls);
            // Level loading carries the same exits as InPlay, so a resync notice that arrives
            // during loading can move straight to walking, waiting, ending or pausing.
            level_ls.AddTransition((uint)PlayingInstanceStateID.PIS_START_NEXTLEVEL, wtl_ls);
            level_ls.AddTransition((uint)PlayingInstanceStateID.PIS_START_WAITING, wwl_ls);
            level_ls.AddTransition((uint)PlayingInstanceStateID.PIS_FINISH_INSTANCE, complete_ls);
            level_ls.AddTransition((uint)PlayingInstanceStateID.PIS_CLEAR_ENEMIES, lmd_ls);
            level_ls.AddTransition((uint)PlayingInstanceStateID.PIS_WAIT, wts_ls);
            level_ls.AddTransition((uint)PlayingInstanceStateID.PIS_PAUSE, pal_ls);
            level_ls.AddTransition((uint)PlayingInstanceStateID.PIS_RESET, level_ls);

            cp_ls.AddTransition((uint)PlayingInstanceStateID.PIS_START_NEXTLEVEL, wtl_ls);
            cp_ls.AddTransition((uint)PlayingInstanceStateID.PIS_START_WAITING, wwl_ls);
            cp_ls.AddTransition((uint)PlayingInstanceStateID.PIS_FINISH_INSTANCE, complete_ls);
            cp_ls.AddTransition((uint)PlayingInstanceStateID.PIS_CLEAR_ENEMIES, lmd_ls);
            cp_ls.AddTransition((uint)PlayingInstanceStateID.PIS_WAIT, wts_ls);
            cp_ls.AddTransition((uint)PlayingInstanceStateID.PIS_PAUSE, pal_ls);
            cp_ls.AddTransition((uint)PlayingInstanceStateID.PIS_RESET, level_ls);

            // Pause resumes only into InPlay, whatever state it was entered from. A story pause
            // raised from WaitServer therefore comes back to InPlay.
            pal_ls.AddTransition((uint)PlayingInstanceStateID.PIS_RESUME, cp_ls);
            pal_ls.AddTransition((uint)PlayingInstanceStateID.PIS_RESET, level_ls);

            // Both walk endings go back to resource loading; the flags set before reacting decide
            // what LoadRes then does.
            wtl_ls.AddTransition((uint)PlayingInstanceStateID.PIS_RESTNEXTRES, load_ls);
            wtl_ls.AddTransition((uint)PlayingInstanceStateID.PIS_NEXTNEXTRES, load_ls);
            wtl_ls.AddTransition((uint)PlayingInstanceStateID.PIS_RESET, level_ls);

            // WalkWait leaves only by START_TRANSFER, which its cycle timer fires.
            wwl_ls.AddTransition((uint)PlayingInstanceStateID.PIS_START_TRANSFER, wtl_ls);
            wwl_ls.AddTransition((uint)PlayingInstanceStateID.PIS_RESET, level_ls);

            // WaitServer can pause for the end story, resume into InPlay, go on to the next level
            // or finish.
            wts_ls.AddTransition((uint)PlayingInstanceStateID.PIS_PAUSE, pal_ls);
            wts_ls.AddTransition((uint)PlayingInstanceStateID.PIS_RESUME, cp_ls);
            wts_ls.AddTransition((uint)PlayingInstanceStateID.PIS_START_NEXTLEVEL, wtl_ls);
            wts_ls.AddTransition((uint)PlayingInstanceStateID.PIS_FINISH_INSTANCE, complete_ls);
            wts_ls.AddTransition((uint)PlayingInstanceStateID.PIS_RESET, level_ls);

            lmd_ls.AddTransition((uint)PlayingInstanceStateID.PIS_WAIT, wts_ls);
            lmd_ls.AddTransition((uint)PlayingInstanceStateID.PIS_RESET, level_ls);

            // Complete leaves only by RESET.
            complete_ls.AddTransition((uint)PlayingInstanceStateID.PIS_RESET, level_ls);

            // Kept so Enter can restart at level loading each time the outer state is entered.
            mInitChildState = level_ls;
            SetChild(level_ls);
            InitVar();
        }

        /// <summary>
        /// Puts every per-run field back to its starting value and allocates fresh containers.
        /// Called from Init and again from Enter, because ReleaseVar nulls them on Exit.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitVar()
        {
            mLocalPlayer = null;
            mPlayerTransform = null;
            mPlayersData = new Dictionary<UnitID, PlayerAttr>();
            mDb = null;
            mCurLevelData = null;
            mCurHardData = null;
            mCurSectionData = new SectionData();
            mMonsterBrushData = new MonsterBrushData();
            mPortalObj = null;
            mReadyDelayTime = null;
            mWalkWaitTime = null;
            mVictoryUITime = null;
            mGameEndRep = null;
            mEndReason = null;
            mInstStorys = null;
            mNextPos = new Vector3();
            mIsStepLoadRes = false;
            mNeedResetStepPos = false;
            mPlayerInfoReady = false;
            mHasNextSection = false;
            mIsMainMachine = false;
            mbIsFirstLoadRes = true;
            mbIsLocalPlayerDead = false;
            mIsCenterEnter = false;
            mHavenRecvSystemChange = false;
            mCanPing = false;
            mDoPause = false;
            mInTrust = false;
            mBossDied = false;
            mPauseReason = PauseReason.REASON_INVAILD;
            mPauseStoryType = DBStory.DialogType.TYPE_INVALID;
            mInstanceID = 0;
            fWalkNextTime = 0.0f;
            // Walk retry spacing of one second.
            fWalkDetalTime = 1.0f;
            fWalkCurTime = 0.0f;
            mTotalLevel = 0;
            mCurLevelID = 0;
            mCurSectionID = 0;
            mCurMonsterNum = -1;
            mCurInstanceType = 0;
            // The relive count is overwritten from DBMoneyTree when the level starts loading; the
            // buy-time count keeps this starting value of 3.
            mReliveCount = 3;
            mBuyTimeCount = 3;
            mRemainTime = null;
            mfLastMonsterDeadNeedTime = 0.8f;
            mfLastMonsterDeadTime = 0.0f;
            mTmpActor = null;
            mfSendLoadedTime = 0.0f;
            mDropData = new DropData();
        }

        /// <summary>
        /// Runs from Exit: clears flags, drops references, destroys the four Timer fields and
        /// empties the drop and effect managers, so nothing from this run carries into the next
        /// Enter.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReleaseVar()
        {
            mCanPing = false;
            mDoPause = false;
            mInTrust = false;
            mBossDied = false;
            mPauseReason = PauseReason.REASON_INVAILD;
            mPauseStoryType = DBStory.DialogType.TYPE_INVALID;

            mLocalPlayer = null;
            mPlayerTransform = null;
            mPlayersData = null;
            mDb = null;
            mCurLevelData = null;
            mCurHardData = null;
            mCurSectionData = null;
            mMonsterBrushData = null;
            mPortalObj = null;

            // timer destroy
            if (mReadyDelayTime != null)
            {
                mReadyDelayTime.Destroy();
                mReadyDelayTime = null;
            }
            if (mWalkWaitTime != null)
            {
                mWalkWaitTime.Destroy();
                mWalkWaitTime = null;
            }
            if (mVictoryUITime != null)
            {
                mVictoryUITime.Destroy();
                mVictoryUITime = null;
            }

            mGameEndRep = null;
            mEndReason = null;
            mInstStorys = null;

            mTmpActor = null;

            // PVE机制
            mReliveCount = 0;
            // Relive and buy counts drop to zero here; InitVar sets them back on the next Enter.
            mBuyTimeCount = 0;
            if (mRemainTime != null)
            {
                mRemainTime.Destroy();
                mRemainTime = null;
            }

            mbIsLocalPlayerDead = false;
            mIsCenterEnter = false;
            mHavenRecvSystemChange = false;

            mDropData = null;
            // Drop entities and effects live in global managers, so they are cleared here.
            DropEntityManager.GetInstance().Clear();
            EffectManager.GetInstance().ClearAllEffect();
            EffectManager.GetInstance().ClearAllEffectEmitter();
        }
        
        /// <summary>
        /// Runs the child state first through base.Update, then the per-frame work shared by all
        /// child states: unit cache, ping, monster count logging, the end-of-run drop pickup and
        /// the boss-death sweep.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Update()
        {
            base.Update();

            // 摄像机存在时才去更新单位头顶信息缓存
            if (Game.GetInstance().MainInterface.GetComponent<CameraControl>() != null)
            {
                // The unit cache is updated only once a CameraControl component exists on
                // MainInterface.
                Game.GetInstance().UpdateUnitCache(false);
            }

            if (mCanPing)
            {
                PingTime.GetInstance().Update();
            }

            // 当数量变了的时候（刷怪）
            if (mCurMonsterNum != mCurSectionData.monsterCurNum)
            {
                // Logs each change of the live monster count. mCurSectionData must be non-null
                // here, which holds between Enter and Exit.
                mCurMonsterNum = mCurSectionData.monsterCurNum;
                Game.GetInstance().Log("Monster Num:" + mCurMonsterNum);
            }

            // 掉落检测
            if (mGameEndRep != null)
            {
                // Once an end report is stored, each frame on which HasDropEntityEmpty returns
                // true picks up all money and returns early, so the boss sweep below waits until
                // that call returns false.
                DropEntityManager bm = DropEntityManager.GetInstance();
                if (bm.HasDropEntityEmpty())
                {
                    bm.PickAllMoney();
                    return;
                }
            }

            // 拆墙怪死后。砸死其他怪（主机）
            if (mBossDied)
            {
                // The flag is cleared before the sweep, so the kill runs once per boss death.
                // Every Monster-tagged actor whose type is not the difficulty's boss gets zero
                // life and Kill(false).
                mBossDied = false;
                GameObject[] monsters = GameObject.FindGameObjectsWithTag("Monster");
                foreach (var obj in monsters)
                {
                    Actor kActor = obj.GetComponent<Actor>();
                    if (kActor != null && kActor.TypeIdx != mCurHardData.boss)
                    {
                        kActor.CurLife = 0;
                        kActor.Kill(false);
                    }
                }
            }
        }

        /// <summary>
        /// Restarts the child machine at level loading, resets all fields and loads the instance
        /// table. It then subscribes the client-event and network handlers, reads the instance type
        /// and stories, clears counters and enables damage; base.Enter runs last, after all of that
        /// setup.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Enter()
        {
            // 外部状态切换到InplayState的时候,如果这个子状态没有赋值，那么会报错
            if (mInitChildState != null)
            {
                SetChild(mInitChildState);
            }
            else
            {
                UnityEngine.Debug.LogError("PlayingInstanceState's Child State is null.");
            }

            // InitVar runs before any handler is subscribed, so the first notice already finds
            // fresh containers.
            InitVar();

            mDb = (DBInstance)DBManager.GetInstance().GetDB(typeof(DBInstance).Name);

            // 注册监听ClientEvent
            ClientEventMgr.GetInstance().SubscribeClientEvent(ClientEvent.CE_MONSTERDEAD, OnMonsterDead);
            ClientEventMgr.GetInstance().SubscribeClientEvent(ClientEvent.CE_REMOTEMONSTECREATEED, OnRemoterMonsterCreate);
            ClientEventMgr.GetInstance().SubscribeClientEvent(ClientEvent.CE_LEAVEAOI, OnLeaveAOI);
            ClientEventMgr.GetInstance().SubscribeClientEvent(ClientEvent.CE_PLAYERDEAD, OnPlayerDead);
            ClientEventMgr.GetInstance().SubscribeClientEvent(ClientEvent.CE_TRANSFER, OnEnterPortal);
            ClientEventMgr.GetInstance().SubscribeClientEvent(ClientEvent.CE_PLAYERTRUST, OnPlayerTrust);
            ClientEventMgr.GetInstance().SubscribeClientEvent(ClientEvent.CE_STORYEND, OnStoryEnd);
            ClientEventMgr.GetInstance().SubscribeClientEvent(ClientEvent.CE_GUIDEEND, OnGuideEnd);
            ClientEventMgr.GetInstance().SubscribeClientEvent(ClientEvent.CE_CROSS_BREAK, OnCrossBucketBreak);
            ClientEventMgr.GetInstance().SubscribeClientEvent(ClientEvent.CE_EXITINSTANCE, OnExitInstance);

            // IDX
            Game.GetInstance().SubscribeNetNotify(kMSGIDX_RES_LOAD_FINISH, HandleServerData);
            // Every network notice below goes to the single HandleServerData dispatcher, which
            // switches on the protocol ID.
            Game.GetInstance().SubscribeNetNotify(kMSGIDX_REP_PVE_GAME_START, HandleServerData);
            Game.GetInstance().SubscribeNetNotify(kMSGIDX_REP_NOTIFY_SCENE_UNIT_INFO_LIST, HandleServerData);
            Game.GetInstance().SubscribeNetNotify(kMSGIDX_REP_PVE_GAME_SCENE_MAIN_AI, HandleServerData); // MainAI
            Game.GetInstance().SubscribeNetNotify(kMSGIDX_REP_PVE_GAME_SCENE_LOADED, HandleServerData); // Loaded

            Game.GetInstance().SubscribeNetNotify(kMSGIDX_REP_PVE_GO, HandleServerData);
            Game.GetInstance().SubscribeNetNotify(kMSGIDX_REP_PVE_GAME_SCENE_ORDER, HandleServerData);
            Game.GetInstance().SubscribeNetNotify(kMSGIDX_REP_PVE_TRANSFER_NEXT_LEVEL, HandleServerData); // Transfer
            Game.GetInstance().SubscribeNetNotify(kMSGIDX_REP_GAME_END, HandleServerData); // GameEnd
            Game.GetInstance().SubscribeNetNotify(kMSGIDX_NOTIFY_SYSTEM_CONTROLER_CHANGE, HandleServerData); // System_Change

            Game.GetInstance().SubscribeNetNotify(kMSGIDX_NOTIFY_INSTANCE_REWARD_RESULT, HandleServerData); // Instance Chest

            Game.GetInstance().SubscribeNetNotify(kMSGIDX_REP_PLAYER_RELIVE, HandleServerData); // relive
            Game.GetInstance().SubscribeNetNotify(kMSGIDX_REP_BUY_TIME, HandleServerData); // buytime
            Game.GetInstance().SubscribeNetNotify(kMSGIDX_NOTIFY_TIME_OVER, HandleServerData); // timeover
            Game.GetInstance().SubscribeNetNotify(kMSGIDX_NOTIFY_CLEAR_CROSS, HandleServerData); // destroy cross
            Game.GetInstance().SubscribeNetNotify(kMSGIDX_NOTIFY_CROSS_BROKEN, HandleServerData); // bucket break

            mCurInstanceType = Game.GetInstance().CurInstanceType;
            // 存储剧情
            mInstanceID = Game.GetInstance().CurSceneTypeID;
            DBStory kDBStory = DBManager.GetInstance().GetDB<DBStory>();
            // The story map drives the BOSS_CRERTE, BOSS_DIE, INSTANCE_START and INSTANCE_END
            // popups through GetStoryByType; a null map turns them all off.
            mInstStorys = kDBStory.GetInstStory(mInstanceID);

            CounterManager.ClearAllCounter();       //清除计数器
            // Damage is on from the start. The walking, waiting, pause and end states turn it off,
            // and InPlay turns it back on.
            SetAttackDamage(true);

            base.Enter();
        } // Enter()

        /// <summary>
        /// Undoes Enter. base.Exit runs first, then the same handlers are unsubscribed, fields are
        /// released and input is rebalanced. Normal time scale, damage and AI are restored, and the
        /// two load latches are cleared.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Exit()
        {
            base.Exit();

            // 解绑定ClientEvent
            ClientEventMgr.GetInstance().UnsubscribeClientEvent(ClientEvent.CE_MONSTERDEAD, OnMonsterDead);
            ClientEventMgr.GetInstance().UnsubscribeClientEvent(ClientEvent.CE_REMOTEMONSTECREATEED, OnRemoterMonsterCreate);
            ClientEventMgr.GetInstance().UnsubscribeClientEvent(ClientEvent.CE_LEAVEAOI, OnLeaveAOI);
            ClientEventMgr.GetInstance().UnsubscribeClientEvent(ClientEvent.CE_PLAYERDEAD, OnPlayerDead);
            ClientEventMgr.GetInstance().UnsubscribeClientEvent(ClientEvent.CE_TRANSFER, OnEnterPortal);
            ClientEventMgr.GetInstance().UnsubscribeClientEvent(ClientEvent.CE_PLAYERTRUST, OnPlayerTrust);
            ClientEventMgr.GetInstance().UnsubscribeClientEvent(ClientEvent.CE_STORYEND, this.OnStoryEnd);
            ClientEventMgr.GetInstance().UnsubscribeClientEvent(ClientEvent.CE_GUIDEEND, this.OnGuideEnd);
            ClientEventMgr.GetInstance().UnsubscribeClientEvent(ClientEvent.CE_CROSS_BREAK, this.OnCrossBucketBreak);
            ClientEventMgr.GetInstance().UnsubscribeClientEvent(ClientEvent.CE_EXITINSTANCE, this.OnExitInstance);

            // IDX
            Game.GetInstance().UnsubscribeNetNotify(kMSGIDX_RES_LOAD_FINISH, HandleServerData);
            Game.GetInstance().UnsubscribeNetNotify(kMSGIDX_REP_PVE_GAME_START, HandleServerData);
            Game.GetInstance().UnsubscribeNetNotify(kMSGIDX_REP_NOTIFY_SCENE_UNIT_INFO_LIST, HandleServerData);
            Game.GetInstance().UnsubscribeNetNotify(kMSGIDX_REP_PVE_GAME_SCENE_MAIN_AI, HandleServerData); // MainAI
            Game.GetInstance().UnsubscribeNetNotify(kMSGIDX_REP_PVE_GAME_SCENE_LOADED, HandleServerData); // Loaded

            Game.GetInstance().UnsubscribeNetNotify(kMSGIDX_REP_PVE_GO, HandleServerData);
            Game.GetInstance().UnsubscribeNetNotify(kMSGIDX_REP_PVE_GAME_SCENE_ORDER, HandleServerData);
            Game.GetInstance().UnsubscribeNetNotify(kMSGIDX_REP_PVE_TRANSFER_NEXT_LEVEL, HandleServerData); // Transfer
            Game.GetInstance().UnsubscribeNetNotify(kMSGIDX_REP_GAME_END, HandleServerData); // GameEnd
            Game.GetInstance().UnsubscribeNetNotify(kMSGIDX_NOTIFY_SYSTEM_CONTROLER_CHANGE, HandleServerData); // System_Change

            Game.GetInstance().UnsubscribeNetNotify(kMSGIDX_NOTIFY_INSTANCE_REWARD_RESULT, HandleServerData); // Instance Chest

            Game.GetInstance().UnsubscribeNetNotify(kMSGIDX_REP_PLAYER_RELIVE, HandleServerData); // relive
            Game.GetInstance().UnsubscribeNetNotify(kMSGIDX_REP_BUY_TIME, HandleServerData); // buytime
            Game.GetInstance().UnsubscribeNetNotify(kMSGIDX_NOTIFY_TIME_OVER, HandleServerData); // timeover
            Game.GetInstance().UnsubscribeNetNotify(kMSGIDX_NOTIFY_CLEAR_CROSS, HandleServerData); // destroy cross
            Game.GetInstance().UnsubscribeNetNotify(kMSGIDX_NOTIFY_CROSS_BROKEN, HandleServerData); // bucket break

            ReleaseVar();

            // For the value returned by GetInputRef, a positive count gets one EnableInput(true)
            // per unit and a negative count one EnableInput(false) per unit; a count of -2
            // triggers two false calls.
            int iInputRef = Game.GetInstance().GetInputRef();
            for (var i = 0; i < iInputRef; i++)
            {
                Game.GetInstance().EnableInput(true);
            }
            for (; iInputRef < 0; iInputRef++)
            {
                Game.GetInstance().EnableInput(false);
            }

            // Slow motion from the last kill may still be active. The physics step is rescaled
            // with it, at 0.02 times the time scale.
            Time.timeScale = 1;
            Time.fixedDeltaTime = 0.02f * Time.timeScale;
            SetAttackDamage(true);

            // AI.SAllEnable is a global switch that the walk turns off; it is forced back on here.
            AI.SAllEnable = true;
            mbLoadingPlayerEffect = false;
            mbAllSkillResLoaded = false;
        } // Exit()

        // 实现State
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StateEnter_Loadlevel(Machine.State s)
        {
            // Enter of level loading. Reads the relive count, finishes the instance window's
            // intro, then queues every monster prefab of this instance and their skill effects for
            // batch loading. mActorAssetLoaded becomes true when the effect batch reports done, or
            // at once when no monster prefab path was found.
            DBCSV DBMoneyTree = DBManager.GetInstance().GetDB("DBMoneyTree") as DBCSV;
            // DBMoneyTree is looked up by the player's VIP level in the instance_relive_times
            // column, and the cell is parsed as an int.
            mReliveCount = int.Parse(DBMoneyTree.Table.Select(DBActor.LocalActorInfo.vip_level.ToString(), "instance_relive_times"));

            // 先加载地图和角色[进入的时候清除所有关卡进入动画]
            ui.UIInstanceWindow kInst = (ui.UIInstanceWindow)ui.UIManager.GetInstance().GetWindow("UIInstanceWindow");
            if (kInst != null)
            {
                kInst.Finish();
            }
            mActorAssetLoaded = false;
            
            List<string> resPath = new List<string>();
            // Without the instance table or a monster list, the method returns with
            // mActorAssetLoaded still false, so StateUpdate_Loadlevel keeps waiting.
            if (mDb == null)
            {
                return;
            }
            List<uint> mapMonsterIds = mDb.GetInstanceMonsterTypeIDs(mInstanceID);
            if (mapMonsterIds == null)
            {
                return;
            }
            SkillManager kManager = SkillManager.GetInstance();
            List<string> kBundles = new List<string>();
            List<uint> kSkillIDs = new List<uint>();
            for (int i = 0; i < mapMonsterIds.Count; ++i)
            {
                uint monsterTypeID = mapMonsterIds[i];
                string resName = Game.GetInstance().MainInterface.GetPrefabName(monsterTypeID);
                // Monster types without a prefab name are skipped.
                if (resName.Length == 0)
                {
                    continue;
                }
                resPath.Add("resources/" + resName);
                resName = resName + ".prefab";
                resName = AssetManager.GetBundleName(resName);
                // Skills are gathered once per asset bundle. A second monster type whose prefab
                // lives in a bundle already listed adds no skill IDs.
                if (!kBundles.Contains(resName))
                {
                    kBundles.Add(resName);
                    kManager.GetActorSkills(monsterTypeID, kSkillIDs);
                }
            }
            
            List<string> allPrefabNames = new List<string>();
            List<string> allHotEffect = new List<string>();
            // allPrefabNames receives the skill effect prefabs and allHotEffect the hot effects.
            // The two lists are merged into one batch, while allPrefabNames alone is passed as
            // user data so the callback can build emitters for those prefabs.
            kManager.GetAllSkillEffects(kSkillIDs.ToArray(), allPrefabNames, allHotEffect);
            resPath.Remove(string.Empty);
            allHotEffect.AddRange(allPrefabNames);
            if (resPath.Count > 0)
            {
                // Monster prefabs load without a callback; only the second batch sets
                // mActorAssetLoaded, so completion is judged by the effect batch alone.
                Game.GetInstance().MainInterface.GetAssetManager().LoadBatchAsset(resPath, null, null, true);
                Game.GetInstance().MainInterface.GetAssetManager().LoadBatchAsset(allHotEffect, OnSkillEffectLoaded, allPrefabNames, true);
            }
            else
            {
                mActorAssetLoaded = true;
            }
        } // StateEnter_Loadlevel(Machine.State s)

        /// <summary>
        /// Callback of the effect batch. Creates an emitter for each skill effect prefab, passing
        /// its path without the first ten characters, then marks the level's assets as loaded.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnSkillEffectLoaded(string name, object userData)
        {
            List<string> allEffects = userData as List<string>;
            foreach (var i in allEffects)
            {
                EffectManager.GetInstance().GetEffectEmitter(i.Substring(10));
            }
            mActorAssetLoaded = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void _allLoaded(string lastAsset, object userData)
        {
            mActorAssetLoaded = true;
        }

        /// <summary>
        /// Polls until the scene's async load has completed and the monster assets are in. It then
        /// moves to resource loading, tells the server in net mode, and switches to the instance
        /// UI.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StateUpdate_Loadlevel(Machine.State s)
        {
            // No async operation yet means the scene load has not started, so it keeps waiting.
            if (Game.GetInstance().GetLoadAsyncOp() == null)
            {
                return;
            }

            if (Game.GetInstance().GetLoadAsyncOp().isDone && mActorAssetLoaded)
            {
                // First resource pass: it is not a section step, and players must be placed.
                mIsStepLoadRes = false;
                mNeedResetStepPos = true;
                mMachine.React((uint)PlayingInstanceStateID.PIS_NEXTLOADRES);

                if ((Game.GetInstance().GameMode & Game.EGameMode.GM_Net) == Game.EGameMode.GM_Net)
                {
                    // The loaded notice is built by hand: the message ID followed by two zero
                    // values.
                    ByteArray kMsg = new ByteArray();
                    kMsg.Put((ushort)MsgIDSceneCS.kMSGIDX_SCENE_RES_LOADED);
                    kMsg.Put(0);
                    kMsg.Put(0);
                    NetClient.GetInstance().SendData(kMsg.GetData());
                    Game.GetInstance().Log("<<<kMSGIDX_SCENE_RES_LOADED");
                }
                ui.UIManager.GetInstance().SwitchUI("UIInstanceWindow");
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateLevelInfo()
        {
            ui.UIInstanceWindow kInst = ui.UIManager.GetInstance().GetWindow<ui.UIInstanceWindow>();
            if (kInst != null)
            {
                // Shows the level number 1-based, so level index 0 is shown as 1.
                kInst.SetLevel(mCurLevelID+1);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StateEnter_LoadRes(Machine.State s)
        {
            // Input stays off for the whole resource phase; StateExit_LoadRes turns it back on.
            Game.GetInstance().EnableInput(false);

            // 单机才弹出人
            if (!Game.GetInstance().IsNetMode())
            {
                //加载单机角色的时候，会把AI设置到本地角色身上。不然，会出现getai为null的情况。
                Game.UnitCacheInfo kCacheInfo = new Game.UnitCacheInfo();
                // Offline only: queues creation of the local player at a fixed spawn point, so it
                // has an AI before it is used.
                kCacheInfo.UnitID = Game.GetInstance().LocalPlayerID;
                kCacheInfo.CacheType = Game.UnitCacheInfo.EType.ET_Create;
                //如果有设置角色出生点，从其中取出放在这里
                kCacheInfo.PosBorn = new UnityEngine.Vector3(5.0f, 2.0f, 3.0f);
                kCacheInfo.IsMoving = false;
                Game.GetInstance().PushUnitCacheData(kCacheInfo);
            }
        } // StateEnter_LoadRes(Machine.State s)

        /// <summary>
        /// Async callback for one cross prefab. Instantiates it at the cross position, turns its
        /// Cross child into a PT_Cross trigger carrying the cross ID, and records it in the
        /// section's cross table. A failed load only logs an error.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnCrossObjLoaded(string name, AssetBundle bundle, UnityEngine.Object obj, object userData)
        {
            UnityEngine.Object prefab = obj;
            if (prefab == null)
            {
                Debug.LogError("血瓶资源加载失败");
                return;
            }
            else
            {
                CrossData crossData = (CrossData)userData;
                GameObject cross = (GameObject)UnityEngine.Object.Instantiate(prefab, crossData.pos, Quaternion.identity);
                // The prefab must contain a child named Cross with a PortalColliderComponent.
                PortalColliderComponent pcc = cross.transform.FindChild("Cross").GetComponent<PortalColliderComponent>();

                PortalArgs kArgs = new PortalArgs();
                pcc.mkArgs = kArgs;
                kArgs.Type = PortalType.PT_Cross;
                kArgs.PortalData = new DBMap.PortalData(); 
                // TargetID carries the cross ID, which OnEnterPortal uses to find the cross config
                // and its aura.
                pcc.TargetID = crossData.crossId;
                pcc.mkTriggerCB = Main.OnPortalTrigger;
                // Cross IDs must be unique within a section, because Dictionary.Add rejects a key
                // that is already present.
                mCurSectionData.mCrossObjects.Add(crossData.crossId, cross);
            }
        }

        /// <summary>
        /// Waits until player info is ready and every skill effect is loaded, then does one pass.
        /// It hides the loading background, places players or re-clamps the camera, spawns the
        /// section's initial monsters and crosses when needed, and rebuilds the air walls. It then
        /// recomputes drop budgets and either asks the server for the next section or starts the
        /// first-entry story or countdown. Until then it polls whether the local player's resources
        /// and effects are loaded.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StateUpdate_LoadRes(Machine.State s)
        {
            // 等待资源加载完成，可以执行倒数
            if (mPlayerInfoReady && mbAllSkillResLoaded)
            {
                ui.UIManager.GetInstance().UIMain.ShowLoadingBK(false);
                
                // A section step after walking keeps players where they are and only moves the
                // camera limits to the new section.
                if (!mNeedResetStepPos)
                {
                    SetCameraClamp(mCurSectionData.section.mRangeMin, mCurSectionData.section.mRangeMax);
                }
                else
                {
                    // 定位主角和设置摄像机
                    List<Vector2> kPosSet = mCurSectionData.section.mPosSet;
                    if (mbIsFirstLoadRes)
                    {
                        // The first pass creates everyone from mPlayersData at the configured
                        // positions. If that fails, the method returns before clearing
                        // mPlayerInfoReady, so the whole pass retries next frame.
                        bool isCreateSuccess = Game.GetInstance().MainInterface.SetPlayerByConfig(kPosSet, mPlayersData, true);
                        if (!isCreateSuccess)
                        {
                            return;
                        }
                        mbIsFirstLoadRes = false;
                    }
                    else
                    {
                        // Later passes, such as after a death reset, only move existing players to
                        // the configured positions.
                        Game.GetInstance().MainInterface.SetPlayerPosByConfig(kPosSet, null);
                    }

                    SetCameraClamp(mCurSectionData.section.mRangeMin, mCurSectionData.section.mRangeMax);
                    // 本地主角如果死了，再给他赋值没有意义
                    if (Game.GetInstance().MainInterface.GetLocalPlayer() != null &&
                        !Game.GetInstance().MainInterface.GetLocalPlayer().IsDead())
                    {
                        Game.GetInstance().MainInterface.GetCameraControl().Target = Game.GetInstance().MainInterface.GetLocalPlayer().transform;
                    }
                    else
                    {
                        Transform tr = Game.GetInstance().MainInterface.GetCameraControl().Target;
                        if (tr != null)
                        {
                            Game.GetInstance().MainInterface.GetCameraControl().Target = tr;
                        }
                    }
                }

                // Consumes the readiness signal, so this block does not repeat on the next frame.
                mPlayerInfoReady = false;

                if (mLocalPlayer == null)
                {
                    mLocalPlayer = Game.GetInstance().MainInterface.GetLocalPlayer();
                }

                // 中间怪（剧情怪）
                if (!mHasNextSection)
                {
                    // 无预刷怪
                    if (mCurInstanceType != (byte)Instance.Type.IT_ArenaTransfer &&
                        mCurInstanceType != (byte)Instance.Type.IT_Tunnel)
                    {
                        // Spawn IDs restart at monsterStartID for each section: the first initial
                        // monster gets 100 and the next 101, because CreateMonster bumps the
                        // counter after each success. Assumes the section has a Monster camp.
                        mMonsterBrushData.ResetMonsterNum();
                        DBInstance.Instance.Hard.Level.Section.Camp kCamp;
                        mCurSectionData.section.mCamps.TryGetValue((int)DBInstance.Instance.Hard.Level.Section.Camp.CampType.Monster, out kCamp);
                        for (int i = 0; i < kCamp.mInitMonsters.Count; ++i)
                        {
                            Vector2 kBornPos = kCamp.mInitMonsters[i].mBornPos;
                            Vector3 kBornPos3 = Game.GetInstance().MainInterface.GetPosition(kBornPos.x, kBornPos.y);

                            uint monsterNum = (uint)(mCurSectionData.monsterStartID + mMonsterBrushData.CurMonsterInsID);
                            CreateMonster(monsterNum, kCamp.mInitMonsters[i].mTypeID, kBornPos3, false, false);
                        }
                    }

                    //销毁前面关卡的血瓶
                    foreach (GameObject i in mCurSectionData.mCrossObjects.Values)
                    {
                        Main.DestroyObjImmediate(i);
                    }
                    // Crosses from the previous section are destroyed and the table emptied before
                    // new ones are requested; the new ones appear later through OnCrossObjLoaded.
                    mCurSectionData.mCrossObjects.Clear();

                    if (mCurSectionData.section.mCrosses.Count > 0)
                    {
                        foreach (DBInstance.Instance.Hard.Level.Section.Cross i in mCurSectionData.section.mCrosses)
                        {
                            Vector3 kCrossPos3 = new Vector3(i.pos.x, 0f, i.pos.y);
                            CrossData crossData = new CrossData();
                            crossData.pos = kCrossPos3;
                            crossData.crossId = i.ID;
                            // Each cross loads its own copy of the breakable prefab. The CrossData
                            // object carries its position, with y fixed at 0, and its ID to the
                            // callback.
                            Game.GetInstance().MainInterface.GetAssetManager().LoadAssetAndDepend("base/Effects/Tong/Breakable.prefab",
                                OnCrossObjLoaded, null, crossData);
                        }
                    }
                }

                // 左右墙位置设置
                float fLeft = mCurSectionData.section.mRangeMin;
                // Air walls sit at the section's range ends, at height 4 and z 1, rotated 90 and
                // 270 degrees about z. Old walls are destroyed first, so a section never has two
                // pairs.
                float fRight = mCurSectionData.section.mRangeMax;
                Vector3 kLeftPos = new Vector3(fLeft, 4f, 1f);
                Vector3 kRightPos = new Vector3(fRight, 4f, 1f);
                Quaternion kLeftRot = Quaternion.Euler(0, 0, 90);
                Quaternion kRightRot = Quaternion.Euler(0, 0, 270);
                if (mCurSectionData.leftPlane != null)
                {
                    Main.DestroyObjImmediate(mCurSectionData.leftPlane);
                }
                if (mCurSectionData.rightPlane != null)
                {
                    Main.DestroyObjImmediate(mCurSectionData.rightPlane);
                }
                // Both walls go on the AirWall layer, and SectionClamp later reads their x
                // positions.
                mCurSectionData.leftPlane = Game.GetInstance().MainInterface.CreateObject("CollidePlane", kLeftPos, kLeftRot);
                mCurSectionData.leftPlane.layer = LayerMask.NameToLayer("AirWall");

                // 右边墙是墙
                mCurSectionData.rightPlane = Game.GetInstance().MainInterface.CreateObject("CollidePlane", kRightPos, kRightRot);
                mCurSectionData.rightPlane.layer = LayerMask.NameToLayer("AirWall");

                //重置并刷新已刷怪物，掉落额度数据
                mDropData.ResetValue();
                // Drop budgets are zeroed and recomputed for the current level and section before
                // any kill in this section can drop.
                BrushMonsterDropData(mInstanceID, mCurLevelID, mCurSectionID);

                // 下一小关加载
                if (mIsStepLoadRes)
                {
                    // 下一小关
                    if (!mIsCenterEnter)
                    {
                        // Normal section step: asks the server to order the next section. The
                        // server's reply, handled in HandleServerData, fires READYGO.
                        ReqPVEGameSceneOrder req = new ReqPVEGameSceneOrder();
                        req.section_idx = (byte)mCurSectionID;
                        NetClient.GetInstance().SendData(req.ToBin());
                        Game.GetInstance().Log("<<<ReqPVEGameSceneOrder");
                    }
                    else
                    {
                        // Rejoin during an active fight: no scene order is requested. The portal
                        // flag and end report are reset, the countdown resumes and InPlay starts
                        // directly.
                        mIsCenterEnter = false;
                        mbCanTransToNext = false;
                        mGameEndRep = null;

                        // 恢复计时
                        if (mRemainTime != null)
                        {
                            mRemainTime.Pause = false;
                        }

                        mMachine.React((uint)PlayingInstanceStateID.PIS_READYGO);
                        ui.UIInstanceWindow kInst = (ui.UIInstanceWindow)ui.UIManager.GetInstance().GetWindow("UIInstanceWindow");

                        if (kInst != null && mCurInstanceType == (byte)Instance.Type.IT_ArenaTransfer)
                        {
                            kInst.SetLowSignle(false);
                        }
                    }
                }
                // 第一关加载
                else
                {
                    // First section of the run.
                    mInstHasFinished = false;

                    DBInstance mDBInstance = DBManager.GetInstance().GetDB<DBInstance>();
                    DBInstance.Instance mInst = mDBInstance.GetInstance(mInstanceID);
                    DBMap mDBMap = DBManager.GetInstance().GetDB<DBMap>();
                    uint bigHole, smallHole;
					//检查系列副本前置任务情况
                    if (mDBMap.GetInstHole(mInst.mID, out bigHole, out smallHole))
                    {
						// mInstHasFinished records whether the series prerequisite was already
						// done. GetStoryByType uses it so BOSS_DIE and INSTANCE_END stories repeat
						// only while it is false.
						mInstHasFinished = TaskManager.GetInstance().InstHasFinish(bigHole, smallHole);
                    }
                    // With an INSTANCE_START story, the story window opens and the control panel
                    // hides; the countdown starts later from OnStoryEnd or OnGuideEnd. Without
                    // one, the countdown starts now.
                    DBStory.Story tmpStory = GetStoryByType(DBStory.DialogType.INSTANCE_START);
                    if (tmpStory != null)
                    {
                        ui.UIBaseWindow plot_ui = ui.UIManager.GetInstance().GetWindow("UIInstStoryWindow");
                        if (plot_ui == null)
                        {
                            plot_ui = ui.UIManager.GetInstance().CreateWindow("UIInstStoryWindow");
                        }
                        if (plot_ui != null)
                        {
                            ((ui.UIInstStoryWindow)plot_ui).SetStoryData(tmpStory);
                            plot_ui.Show();
                        }
                        plot_ui = ui.UIManager.GetInstance().GetWindow("UIInstanceWindow");
                        if (plot_ui != null)
                        {
                            ((ui.UIInstanceWindow)plot_ui).SetControlPanelVisible(false);
                        }
                    }
                    else
                    {
                        ReadyCountdown();
                    }
                }
            }else
            {
                // Not ready yet. Once the local player's resources and effects report loaded,
                // player info is marked ready; mbLoadingPlayerEffect latches this so it happens
                // once per run.
                if (!mbLoadingPlayerEffect)
                {
                    Actor kActor = Game.GetInstance().GetLocalPlayer();
                    if (kActor != null && kActor.IsResLoaded && kActor.mbIsEffectLoaded)
                    {
                        mPlayerInfoReady = true;
                        mbLoadingPlayerEffect = true;
                    }
                }
            }

            // Multi-player ArenaTransfer shows the low-signal hint when more than 4.5 seconds have
            // passed since ReqPVEGameSceneLoaded while still in this state; sent at 10.0 and now
            // 14.6 shows it. __start, the scene order reply and a center-enter step clear it.
            if (mCurInstanceType == (byte)Instance.Type.IT_ArenaTransfer && mPlayersData != null && mPlayersData.Count > 1
                && (mfSendLoadedTime > 0) && Mathf.Abs(Time.time - mfSendLoadedTime) > 4.5f)
            {
                ui.UIInstanceWindow kInst = (ui.UIInstanceWindow)ui.UIManager.GetInstance().GetWindow("UIInstanceWindow");
                if (kInst != null)
                {
                    kInst.SetLowSignle(true);
                }
            }

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AllPlayerEffectLoaded(string strLastFile, object kData)
        {
            mPlayerInfoReady = true;
        }
        /// <summary>
        /// Shows the ready animation and starts the ready timer. Any earlier ready timer is
        /// destroyed first, so only one can fire OnReadyTimeUpdate.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReadyCountdown()
        {
            // update ui
            ui.UIInstanceWindow kInst = (ui.UIInstanceWindow)ui.UIManager.GetInstance().GetWindow("UIInstanceWindow");
            if (kInst != null )
            {
                kInst.Ready();
            }

            // wait delay and swith state through timer
            if (mReadyDelayTime != null)
            {
                mReadyDelayTime.Destroy();
                mReadyDelayTime = null;
            }

            // OnReadyTimeUpdate receives the remaining time and sends ReqPVEGameSceneLoaded once
            // it reaches zero.
            mReadyDelayTime = new Timer(2500, false, 1000, OnReadyTimeUpdate);
        }

        /// <summary>
        /// Returns the instance story of a dialog type only for ArenaProtect instances, and null
        /// for all others. With no hole mapping, the story always plays. With a mapping, it plays
        /// while the prerequisite task is unfinished; once that task is finished, only BOSS_DIE and
        /// INSTANCE_END stories play, and only if mInstHasFinished was false at the first section.
        /// A missing story of that type gives null.
        /// </summary>
        DBStory.Story GetStoryByType(DBStory.DialogType dialogType) { 
            DBStory.Story tmpStory = null;
            if(mInstStorys != null && mInstStorys.TryGetValue((byte)dialogType, out tmpStory)){
                DBInstance mDBInstance = DBManager.GetInstance().GetDB<DBInstance>();
                DBInstance.Instance mInst = mDBInstance.GetInstance(mInstanceID);
                if (mInst != null && mInst.mType == (byte)Instance.Type.IT_ArenaProtect)
                {
                    DBMap mDBMap = DBManager.GetInstance().GetDB<DBMap>();
                    uint bigHole, smallHole;
                    if (mDBMap.GetInstHole(mInst.mID, out bigHole, out smallHole))
                    {
						//检查系列副本前置任务情况
                        if (!TaskManager.GetInstance().InstHasFinish(bigHole, smallHole))
                        {
                            return tmpStory;
                        }
                        //过关需要先播最后对话再弹出过关窗口
                        if ((dialogType == DBStory.DialogType.BOSS_DIE || dialogType == DBStory.DialogType.INSTANCE_END) &&
                            !mInstHasFinished)
                        {
                            return tmpStory;
                        }
                    }
                    else
                    {
                        return tmpStory;
                    }
                }
            }
            return null;    
        }

        // 实现State
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StateExit_LoadRes(Machine.State s)
        {
            // Pairs with the EnableInput(false) on entering LoadRes, and kills the ready timer if
            // the state is left before the timer fired.
            Game.GetInstance().EnableInput(true);
            if (mReadyDelayTime != null)
            {
                mReadyDelayTime.Destroy();
                mReadyDelayTime = null;
            }
        }

        /// <summary>
        /// Starts the walk out of a cleared section. It freezes AI, input and damage, pauses the
        /// countdown, and either prepares the next section of this level or spawns the level-exit
        /// portal and advances to the next level. It then sends the local player running toward
        /// mNextPos.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StateEnter_WalkingToNext(Machine.State s)
        {
            // AI.SAllEnable is global; StateEnter_InPlay and Exit turn it back on.
            AI.SAllEnable = false;
            //goto the next portalpos
            if(mRemainTime != null)
            {
                // Pauses the countdown for the walk.
                mRemainTime.Pause = true;
            }

            ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_PVEINST_PAUSE, new CEventBaseArgs());
            Game kGame = Game.GetInstance();

            // When a next section exists, GetNextSection also advances mCurSectionID and resets
            // the section's monster counts.
            DBInstance.Instance.Hard.Level.Section kNextSection = GetNextSection();
            CameraControl kCameraControl = kGame.MainInterface.GetCameraControl();
            if (kNextSection != null)
            {
                // Only the right wall is removed, so the player can walk forward into the next
                // section.
                if (mCurSectionData.rightPlane != null)
                {
                    Main.DestroyObjImmediate(mCurSectionData.rightPlane);
                }
                Vector2 kTmp = GetPlayerConfigPos();
                mPlayerTransform = mLocalPlayer.transform;
                Vector3 kPos = mPlayerTransform.position;
                // The target keeps the player's current height and takes x and z from the
                // section's start position for the local hole.
                mNextPos = new Vector3(kTmp.x, kPos.y, kTmp.y);
                mHasNextSection = true;
                // The camera's lower limit is pushed far left so it can follow the walk; LoadRes
                // sets the real limits later.
                kCameraControl.MinX = -1000000;

                // The next section's initial monsters spawn as the walk starts, which is why
                // LoadRes skips spawning when mHasNextSection is true. ArenaTransfer and Tunnel
                // get no pre-spawned monsters.
                if (mCurInstanceType != (byte)Instance.Type.IT_ArenaTransfer && 
                    mCurInstanceType != (byte)Instance.Type.IT_Tunnel)
                {
                    mMonsterBrushData.ResetMonsterNum();
                    DBInstance.Instance.Hard.Level.Section.Camp kCamp;
                    mCurSectionData.section.mCamps.TryGetValue((int)DBInstance.Instance.Hard.Level.Section.Camp.CampType.Monster, out kCamp);
                    for (int i = 0; i < kCamp.mInitMonsters.Count; ++i)
                    {
                        Vector2 kBornPos = kCamp.mInitMonsters[i].mBornPos;
                        Vector3 kBornPos3 = Game.GetInstance().MainInterface.GetPosition(kBornPos.x, kBornPos.y);

                        uint monsterNum = (uint)(mCurSectionData.monsterStartID + mMonsterBrushData.CurMonsterInsID);
                        CreateMonster(monsterNum, kCamp.mInitMonsters[i].mTypeID, kBornPos3, false, false);
                    }
                }

                //销毁前面关卡的血瓶
                foreach (GameObject i in mCurSectionData.mCrossObjects.Values)
                {
                    Main.DestroyObjImmediate(i);
                }
                mCurSectionData.mCrossObjects.Clear();

                if (mCurSectionData.section.mCrosses.Count > 0)
                {
                    foreach (DBInstance.Instance.Hard.Level.Section.Cross i in mCurSectionData.section.mCrosses)
                    {
                        Vector3 kCrossPos3 = new Vector3(i.pos.x, 0f, i.pos.y);
                        CrossData crossData = new CrossData();
                        crossData.pos = kCrossPos3;
                        crossData.crossId = i.ID;
                        kGame.MainInterface.GetAssetManager().LoadAssetAndDepend("base/Effects/Tong/Breakable.prefab", 
                            OnCrossObjLoaded, null, crossData);
                    }
                }

                //机器人过关
                if ((kGame.CurInstanceType == (byte)Instance.Type.IT_ArenaTransfer || kGame.CurInstanceType == (byte)Instance.Type.IT_Tunnel )
                    && mIsMainMachine)
                {
                    // Host in ArenaTransfer or Tunnel: each robot gets the start position of its
                    // own hole in the new section as its walk target.
                    mkRobotMovePos.Clear();
                    //根据站位判断机器人的目标位置
                    foreach (Actor i in kGame.MainInterface.PlayerSet.Values)
                    {
                        if (i is Robot)
                        {
                            Robot robot = i as Robot;
                            Vector2 pos2d = GetConfigPos(robot.HoleIndex);
                            //计算一下目标位置
                            Vector3 pos3d = kGame.MainInterface.GetPosition(pos2d.x, pos2d.y);
                            mkRobotMovePos.Add(robot.HoleIndex, pos3d);
                        }
                    }
                }
            }
            else // 最后一关到头了
            {
                // No further section: the portal goes 2 units past the section's right end in x,
                // clamped into [xMin, xMax - 1] of the instance range, and 1.2 above yMin in z,
                // clamped into the range. With xMax 50 and a section end of 49, x = clamp(51) =
                // 49.
                float fLeft = mCurSectionData.section.mRangeMax;
                mPlayerTransform = mLocalPlayer.transform;
                Vector3 kPos = mPlayerTransform.position;

                Rect kRange = Game.GetInstance().CurInstanceRange;
                float fUndou = Mathf.Clamp(kRange.yMin + 1.2f, kRange.yMin, kRange.yMax);
                float fRight = Mathf.Clamp(fLeft + 2f, kRange.xMin, kRange.xMax - 1);
                Vector3 kPortalPos = new Vector3(fRight, 0, fUndou);
                mNextPos = new Vector3(fRight, kPos.y, fUndou);

                mPortalObj = Game.GetInstance().MainInterface.CreateObject("PortalCollider", kPortalPos, Quaternion.identity);
                PortalColliderComponent colComp = mPortalObj.GetComponent<PortalColliderComponent>();
                PortalArgs kArgs = new PortalArgs();
                colComp.mkArgs = kArgs;
                // A PT_ResetLevel portal triggers on enter; OnEnterPortal sets mbCanTransToNext
                // when the local player touches it.
                kArgs.Type = PortalType.PT_ResetLevel;
                kArgs.PortalData = new DBMap.PortalData();
                colComp.trigerType = PortalColliderComponent.TriggerType.TRIGGER_ENTER;
                colComp.mkTriggerCB = Main.OnPortalTrigger;
                mHasNextSection = false;

                // Advances to the next level now, so its first section becomes current before the
                // walk completes.
                GetNextLevel();
            }
            Game.GetInstance().EnableInput(false);
            SetAttackDamage(false);
            // Zero makes the first update re-issue the run order immediately.
            fWalkNextTime = 0.0f;

            mLocalPlayer.MoveCtrl.TryRunTo(mNextPos);

            // CE_GONOTICEUPDATE is fired with true at the start of the walk and with false when it
            // ends.
            ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_GONOTICEUPDATE, new CEventBaseArgs(true));
        }

        /// <summary>
        /// Each frame checks whether the walk is over, and re-issues run orders at most once per
        /// fWalkDetalTime. A next-section walk ends when the local player has arrived or died and
        /// every living host-driven robot has reached its target. A level-exit walk ends on the
        /// local player's death, or on arrival once the portal has been touched.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StateUpdate_WalkingToNext(Machine.State s)
        {

            Game kGame = Game.GetInstance();
            // 走路检查
            fWalkCurTime = Time.time;
            // With the next retry due at 12.0 and Time.time at 12.3, the retry fires and the next
            // one moves to 13.3.
            bool bIsTime = fWalkCurTime > fWalkNextTime;
            if (bIsTime)
            {
                fWalkNextTime = fWalkCurTime + fWalkDetalTime;
            }

            if (mHasNextSection)
            {
                // Stays true unless a living robot listed in mkRobotMovePos is still short of its
                // target.
                bool bIs = true;
                    //机器人过关
                if (kGame.CurInstanceType == (byte)Instance.Type.IT_ArenaTransfer || kGame.CurInstanceType == (byte)Instance.Type.IT_Tunnel )
                {
                    if (mIsMainMachine)
                    {
                        foreach (Actor i in kGame.MainInterface.PlayerSet.Values)
                        {
                            if (i != null && i is Robot && !i.IsDead())
                            {
                                Robot robot = i as Robot;
                                Vector3 pos3d;
                                if (mkRobotMovePos.TryGetValue(robot.HoleIndex, out pos3d))
                                {
                                    if (!robot.MoveCtrl.HasReachedPos(pos3d))
                                    {
                                        bIs = false;
                                        if (bIsTime)
                                        {
                                            robot.MoveCtrl.TryRunTo(pos3d);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // A dead local player counts as arrived, so a death does not stall the step.
                if (mLocalPlayer.MoveCtrl.HasReachedPos(mNextPos) || mLocalPlayer.IsDead())
                {
                    if (bIs)
                    {
                        ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_GONOTICEUPDATE, new CEventBaseArgs(false));

                        mLocalPlayer.MoveCtrl.TryWalkAlongStop();

                        // Section step into LoadRes: player info counts as ready and positions are
                        // not reset, so LoadRes only re-clamps the camera and normally sends
                        // ReqPVEGameSceneOrder.
                        mPlayerInfoReady = true;
                        mIsStepLoadRes = true;
                        mNeedResetStepPos = false;
                        mMachine.React((uint)PlayingInstanceStateID.PIS_NEXTNEXTRES);
                    }
                }
                else if (bIsTime)
                {
                    mLocalPlayer.MoveCtrl.TryRunTo(mNextPos);
                }
            }
            else
            {
                // 波后步骤:转到下一关
                if (mLocalPlayer.IsDead())
                {
                    // Dead during the exit walk: go to LoadRes with positions to be reset, ask the
                    // server for the scene order at once, and remove the portal.
                    mPlayerInfoReady = false;
                    mIsStepLoadRes = true;
                    mNeedResetStepPos = true;
                    mMachine.React((uint)PlayingInstanceStateID.PIS_RESTNEXTRES);
                    ReqPVEGameSceneOrder kReq = new ReqPVEGameSceneOrder();
                    kReq.section_idx = (byte)mCurSectionID;
                    NetClient.GetInstance().SendData(kReq.ToBin());
                    Debug.Log("<<<ReqPVEGameSceneOrder");

                    // destroy door and weigth, or it will made a crash
                    if (mPortalObj != null)
                    {
                        Main.DestroyObjImmediate(mPortalObj);
                        mPortalObj = null;
                    }
                    
                    ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_GONOTICEUPDATE, new CEventBaseArgs(false));
                }
                else
                {
                    if (!mLocalPlayer.MoveCtrl.HasReachedPos(mNextPos))
                    {
                        if (bIsTime)
                        {
                            mLocalPlayer.MoveCtrl.TryRunTo(mNextPos);
                        }
                        //机器人过关
                        if ((kGame.CurInstanceType == (byte)Instance.Type.IT_ArenaTransfer || kGame.CurInstanceType == (byte)Instance.Type.IT_Tunnel)
                            && mIsMainMachine)
                        {
                            foreach (Actor i in kGame.MainInterface.PlayerSet.Values)
                            {
                                if (i is Robot)
                                {
                                    Robot robot = i as Robot;
                                    if (!robot.MoveCtrl.HasReachedPos(mNextPos))
                                    {
                                        if (bIsTime)
                                        {
                                            robot.MoveCtrl.TryRunTo(mNextPos);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else if (mbCanTransToNext)
                    {
                        // Tunnel instances also wait for the end report before leaving.
                        if (mCurInstanceType == (byte)Instance.Type.IT_Tunnel && mGameEndRep == null)
                        {
                            return;
                        }
                        // Portal touched and target reached: same path as the death case. LoadRes
                        // then has to get readiness from the transfer notice or, if it has not yet
                        // fired, from its one-time player resource check.
                        mPlayerInfoReady = false;
                        mIsStepLoadRes = true;
                        mNeedResetStepPos = true;
                        mMachine.React((uint)PlayingInstanceStateID.PIS_RESTNEXTRES);
                        ReqPVEGameSceneOrder kReq = new ReqPVEGameSceneOrder();
                        kReq.section_idx = (byte)mCurSectionID;
                        NetClient.GetInstance().SendData(kReq.ToBin());
                        Debug.Log("<<<ReqPVEGameSceneOrder");

                        // destroy door and weigth, or it will made a crash
                        if (mPortalObj != null)
                        {
                            Main.DestroyObjImmediate(mPortalObj);
                            mPortalObj = null;
                        }

                        ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_GONOTICEUPDATE, new CEventBaseArgs(false));
                    }
                }
            }
        }

        /// <summary>
        /// Undoes the pauses of the walk: the countdown runs again, a resume event with -1 is
        /// fired, and input is enabled.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StateExit_WalkingToNext(Machine.State s)
        {
            if(mRemainTime != null)
            {
                mRemainTime.Pause = false;
            }

            ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_PVEINST_RESUME, new CEventBaseArgs(-1));

            Game.GetInstance().EnableInput(true);
        }

        /// <summary>
        /// Waits after a wave so the player can pick up blood. Starts the wait timer, disables
        /// damage, warns when unpicked crosses remain, and tells the local PlayerAI to go for them.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StateEnter_WalkiWait(Machine.State s)
        {
            WalkWaitCountdown();
            SetAttackDamage(false);
            if(CrossObj != null)
            {
                ui.UINotifyMessageManager.GetInstance().ShowMessage("当前关卡中还有血瓶未拾取");
            }
            //本地角色停止攻击，并且找血瓶
            PlayerAI localplayerAI = mLocalPlayer.GetAI() as PlayerAI;
            // Applies only when the local player's AI is a PlayerAI.
            if(localplayerAI != null)
                localplayerAI.PickBlood = true;
            

        }

        /// <summary>
        /// The wait timer advances only here, so it is frozen whenever another state is active.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StateUpdate_WalkiWait(Machine.State s)
        {
            if (mkWalkWaitCheckTimer != null)
            {
                mkWalkWaitCheckTimer.Update(Time.deltaTime);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StateExit_WalkiWait(Machine.State s)
        {
        }

        /// <summary>
        /// The timer is created once with a 3 second cycle and given OnWalkWaitTimeup and
        /// OnWalkWaitTimeUpdate; every entry resets it to 10. mfCycle may have been lowered to 1
        /// during an earlier wait, and it is set only at creation here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void WalkWaitCountdown()
        {
            if (mkWalkWaitCheckTimer == null)
            {
                mkWalkWaitCheckTimer = new CycleCallBackTimer(OnWalkWaitTimeup, null, OnWalkWaitTimeUpdate, null);
                mkWalkWaitCheckTimer.mfCycle = 3f;
            }

            mkWalkWaitCheckTimer.Reset(10f);
        }

        // 胜利timeupdate
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void VictoryUICountdown()
        {
            if (mVictoryUITime != null)
            {
                mVictoryUITime.Destroy();
                mVictoryUITime = null;
            }

            mVictoryUITime = new Timer(10 * 69 + 9, false, 100, OnVictoryWaitTimeUpdate);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnVictoryWaitTimeUpdate(float remainTime)
        {
            if (remainTime > 0)
            {
                return;
            }

            Time.timeScale = 1.0f;
            Time.fixedDeltaTime = 0.02f * Time.timeScale;

            if (mVictoryUITime != null)
            {
                mVictoryUITime.Destroy();
                mVictoryUITime = null;
            }
            mMachine.React((uint)PlayingInstanceStateID.PIS_WAIT);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StateEnter_WaitServer(Machine.State s)
        {
            // The slow motion from the last kill ends when the server wait begins.
            Time.timeScale = 1.0f;
            Time.fixedDeltaTime = 0.02f * Time.timeScale;
        }

        /// <summary>
        /// Waits for the server's end report and for the local player to be dead, waiting or
        /// absent, then shows the end story or the result window. A team level result moves on to
        /// the next level; otherwise the instance completes and its timer and UI are paused.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StateUpdate_WaitServer(Machine.State s)
        {
            if (mGameEndRep == null)
            {
                return;
            }

            // 等待主角死亡
            Actor kActor = Game.GetInstance().GetLocalPlayer();
            // A living local player that is not waiting keeps this state waiting.
            if (kActor != null && !kActor.IsDead() && !kActor.IsWaiting())
            {
                return;
            }

            // 有剧情就播放剧情
            if (mGameEndRep.result == 1)
            {
                // A win with an INSTANCE_END story plays the story first; OnStoryEnd then shows
                // the reward window and finishes the instance.
                if (mInstStorys != null && GetStoryByType(DBStory.DialogType.INSTANCE_END) != null)
                {
                    PlayStroy();
                    return;
                }
                else if (mGameEndRep.is_team_level_result == 0)
                {
                    // A win on the final result with no story hides the HUD and plays the victory
                    // animation for the local player's group.
                    ui.UIInstanceWindow kBaseWindow = (ui.UIInstanceWindow)ui.UIManager.GetInstance().GetWindow("UIInstanceWindow");
                    if (kBaseWindow != null)
                    {
                        kBaseWindow.Hide();
                    }
                    // 赢了震屏
                    ShowEveryBoddyVictory(1);
                }
            }

            // 弹出结果界面
            ui.UIInstRewardWindow kRewardWnd = (ui.UIInstRewardWindow)ui.UIManager.GetInstance().GetWindow("UIInstRewardWindow");
            if (kRewardWnd == null)
            {
                kRewardWnd = (ui.UIInstRewardWindow)ui.UIManager.GetInstance().CreateWindow("UIInstRewardWindow");
            }

            // setdata
            if (mGameEndRep.result == 1)
            {
                kRewardWnd.SetBattleResult(mGameEndRep);
            }
            else
            {
                // Losses go to the window with an OVER reason and parameter 0.
                ui.UIInstRewardWindow.FailReason kReason = new ui.UIInstRewardWindow.FailReason();
                kReason.reasonType = ui.UIInstRewardWindow.ReasonType.OVER;
                kReason.reasonParam = 0;
                kRewardWnd.SetBattleResult(mGameEndRep, kReason);
            }

            kRewardWnd.Show(); 

            if (mGameEndRep.is_team_level_result == 0)
            {
                mMachine.React((uint)PlayingInstanceStateID.PIS_FINISH_INSTANCE);

                //过关以后暂停计时
                if (mRemainTime != null)
                {
                    mRemainTime.Pause = true;
                }
                ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_PVEINST_PAUSE, new CEventBaseArgs());
            }
            else
            {
                mMachine.React((uint)PlayingInstanceStateID.PIS_START_NEXTLEVEL);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StateExit_WaitServer(Machine.State s)
        {
            Game.GetInstance().EnableInput(true);
        }

        /// <summary>
        /// Starts or resumes fighting: damage and AI go on, any result window closes if the player
        /// is alive, and every Monster-tagged object gets its control role. The host in
        /// ArenaProtect drives monsters locally with AI, other host types use GVE local monsters,
        /// and non-hosts get remote monsters.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StateEnter_InPlay(Machine.State s)
        {

            SetAttackDamage(true);
            AI.SAllEnable = true;

            if (!mLocalPlayer.IsDead())
            {
                ui.UIInstRewardWindow plot_ui = ui.UIManager.GetInstance().GetWindow<ui.UIInstRewardWindow>();
                if (plot_ui != null)
                {
                    plot_ui.Hide();
                }
            }

            GameObject[] monsters = GameObject.FindGameObjectsWithTag("Monster");
            int count = monsters.GetLength(0);
            for (int i = 0; i < count; ++i)
            {
                Monster monster = monsters[i].GetComponent<Monster>();
                if (monster != null)
                {
                    if (mIsMainMachine)
                    {
                        if (mCurInstanceType == (byte)Instance.Type.IT_ArenaProtect)
                        {
                            monster.SetMonsterType(Monster.MonsterType.LocalMonster);
                            monster.ActiveAI(true);
                        }
                        else
                        {
                            monster.SetMonsterType(Monster.MonsterType.GVELocalMonster);
                        }
                    }
                    else
                    {
                        monster.SetMonsterType(Monster.MonsterType.RemoterMonster);
                    }
                }
            }
        }

        /// <summary>
        /// Turns a deferred pause into a real one first, then runs the spawn and clear checks. When
        /// an ArenaProtect section is cleared, the player waits for blood if hurt and alive, and
        /// otherwise walks on.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StateUpdate_InPlay(Machine.State s)
        {
            // 暂停需要
            if (mDoPause)
            {
                mDoPause = false;
                mMachine.React((uint)PlayingInstanceStateID.PIS_PAUSE);
                return;
            }

            // 先检查过关机制
            int iRet = UpdateMonsterBrush();
            if (iRet == 1)
            {
                // 血量不满时先等待拾取血瓶
                if (mCurInstanceType == (byte)Instance.Type.IT_ArenaProtect)
                {
                    if (mLocalPlayer.CurLife < mLocalPlayer.FullLife && !mLocalPlayer.IsDead())
                    {
                        mMachine.React((uint)PlayingInstanceStateID.PIS_START_WAITING);
                    }
                    else
                    {
                        mMachine.React((uint)PlayingInstanceStateID.PIS_START_NEXTLEVEL);
                    }
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StateExit_InPlay(Machine.State s)
        {
        }

        /// <summary>
        /// Freezes the fight. It leaves trust mode but remembers it, disables input, stops monster
        /// AI and stops the local player. It then opens the window for the pause reason and, unless
        /// a boss story is showing, pauses the countdown.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StateEnter_InPause(Machine.State s)
        {
            LocalPlayer kLocalPlayer = Game.GetInstance().GetLocalPlayer() as LocalPlayer;
            mPreTrustState = mInTrust;
            // Trust is remembered in mPreTrustState and switched off, so the player is not driven
            // by AI while paused.
            if (mInTrust && kLocalPlayer != null)
            {
                kLocalPlayer.ActiveAI(false);
                mInTrust = false;
                Game.GetInstance().EnableInput(true);
                ui.UIBaseWindow kBaseWindow = ui.UIManager.GetInstance().GetWindow("UIInstanceWindow");
                if (kBaseWindow != null)
                {
                    ((ui.UIInstanceWindow)(kBaseWindow)).SetTrustStatus(false);
                }
            }

            Game.GetInstance().EnableInput(false);

            // 暂停怪物
            GameObject[] monsters = GameObject.FindGameObjectsWithTag("Monster");
            foreach (var obj in monsters)
            {
                Monster kActor = obj.GetComponent<Monster>();
                kActor.SetAIEnable(false);
                // ArenaProtect monsters are also stopped in place; others only lose their AI.
                if (mCurInstanceType == (byte)Instance.Type.IT_ArenaProtect)
                {
                    kActor.Stop();
                }
            }
            Game.GetInstance().GetLocalPlayer().Stop();

            bool pauseDo = true;
            // Death and time-over pauses show the stored report and reason once, then clear them.
            // If either is missing, nothing is shown.
            if (mPauseReason == PauseReason.REASON_PLAYERDEAD || mPauseReason == PauseReason.REASON_TIMEOVER)
            {
                ui.UIInstRewardWindow kRewardWnd = (ui.UIInstRewardWindow)ui.UIManager.GetInstance().GetWindow("UIInstRewardWindow");
                if (kRewardWnd == null)
                {
                    kRewardWnd = (ui.UIInstRewardWindow)ui.UIManager.GetInstance().CreateWindow("UIInstRewardWindow");
                }
                if (kRewardWnd != null && mGameEndRep != null && mEndReason != null)
                {
                    kRewardWnd.SetBattleResult(mGameEndRep, mEndReason);
                    kRewardWnd.Show();

                    mGameEndRep = null;
                    mEndReason = null;
                }
            }
            else if (mPauseReason == PauseReason.REASON_INSTSTORY)
            {
                ui.UIBaseWindow plot_ui = ui.UIManager.GetInstance().GetWindow("UIInstStoryWindow");
                if (plot_ui != null)
                {
                    plot_ui.Show();
                }

                ui.UIInstanceWindow kInst = (ui.UIInstanceWindow)ui.UIManager.GetInstance().GetWindow("UIInstanceWindow");
                if (kInst != null)
                {
                    kInst.SetControlPanelVisible(false);
                }

                //因为怪物出现的剧情和boss死亡的剧情需要继续计时，所以这里不暂停计时
                if (mPauseStoryType == DBStory.DialogType.BOSS_CRERTE || mPauseStoryType == DBStory.DialogType.BOSS_DIE)
                {
                    // Boss appearance and boss death stories let the countdown keep running; other
                    // stories pause it.
                    pauseDo = false;
                }
            }

            if (pauseDo)
            {
                if (mRemainTime != null)
                {
                    mRemainTime.Pause = true;
                }
                ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_PVEINST_PAUSE, new CEventBaseArgs());
            }
            SetAttackDamage(false);
        }     

        /// <summary>
        /// Reverses the pause. Restores trust if it was on when pausing, enables input and monster
        /// AI, hides the result window, and turns damage back on.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StateExit_InPause(Machine.State s)
        {
            LocalPlayer kLocalPlayer = Game.GetInstance().GetLocalPlayer() as LocalPlayer;
            if (!mInTrust && mPreTrustState && kLocalPlayer != null)
            {
                kLocalPlayer.ActiveAI(true);
                mInTrust = true;
                Game.GetInstance().EnableInput(false);
                ui.UIBaseWindow kBaseWindow = ui.UIManager.GetInstance().GetWindow("UIInstanceWindow");
                if (kBaseWindow != null)
                {
                    ((ui.UIInstanceWindow)(kBaseWindow)).SetTrustStatus(true);
                }
            }

            Game.GetInstance().EnableInput(true);
            // 激活怪物
            GameObject[] monsters = GameObject.FindGameObjectsWithTag("Monster");
            foreach (var obj in monsters)
            {
                obj.GetComponent<Monster>().SetAIEnable(true);
            }

            // 释放工作
            ui.UIBaseWindow pWindow = ui.UIManager.GetInstance().GetWindow("UIInstRewardWindow");
            if (pWindow != null)
            {
                pWindow.Hide();
            }
            SetAttackDamage(true);
        }

        /// <summary>
        /// Start of the post-kill delay: damage, camera input and player input go off, and the
        /// delay timer restarts.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StateEnter_LastMonsterDead(Machine.State s)
        {
            CameraControl mCameraControl = Game.GetInstance().MainInterface.GetCameraControl();
            // Without a camera controller, nothing is disabled and the timer is not reset.
            if (mCameraControl == null)
            {
                return;
            }

            SetAttackDamage(false);

            // 关闭摄像机输入并关闭输入
            mCameraControl.SetInputEnable(false);
            Game.GetInstance().EnableInput(false);

            mfLastMonsterDeadTime = 0f;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StateUpdate_LastMonsterDead(Machine.State s)
        {
            // Time.deltaTime is scaled by the slow motion, so at a time scale of 0.35 the 0.8
            // second wait lasts about 2.3 real seconds.
            if (mfLastMonsterDeadTime < mfLastMonsterDeadNeedTime)
            {
                mfLastMonsterDeadTime = mfLastMonsterDeadTime + Time.deltaTime;
            }
            else
            {
                // go
                mfLastMonsterDeadTime = 0f;
                mMachine.React((uint)PlayingInstanceStateID.PIS_WAIT);
            }
        } 

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StateExit_LastMonsterDead(Machine.State s)
        {

        }

        /// <summary>
        /// Final state of a finished instance: ends trust mode, stops all monster AI, and leaves
        /// input and damage off until RESET.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StateEnter_Complete(Machine.State s)
        {
            LocalPlayer kLocalPlayer = Game.GetInstance().GetLocalPlayer() as LocalPlayer;
            if (mInTrust && kLocalPlayer != null)
            {
                kLocalPlayer.ActiveAI(false);
                mInTrust = false;
                Game.GetInstance().EnableInput(true);
                ui.UIBaseWindow kBaseWindow = ui.UIManager.GetInstance().GetWindow("UIInstanceWindow");
                if (kBaseWindow != null)
                {
                    ((ui.UIInstanceWindow)(kBaseWindow)).SetTrustStatus(false);
                }
            }

            // 停止怪物
            GameObject[] monsters = GameObject.FindGameObjectsWithTag("Monster");
            foreach (var obj in monsters)
            {
                obj.GetComponent<Monster>().SetAIEnable(false);
            }
           
            Game.GetInstance().EnableInput(false);

            SetAttackDamage(false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StateUpdate_Complete(Machine.State s)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StateExit_Complete(Machine.State s)
        {
            // Leaving completion hides the result window and gives input back.
            ui.UIBaseWindow pWindow = ui.UIManager.GetInstance().GetWindow("UIInstRewardWindow");
            if (pWindow != null)
            {
                pWindow.Hide();
            }
            Game.GetInstance().EnableInput(true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StateCenterEnter_InPlay(Machine.State s)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StateCenterUpdate_InPlay(Machine.State s)
        {

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StateCenterExit_InPlay(Machine.State s)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StateCenterEnter_GoGoGo(Machine.State s)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StateCenterUpdate_GoGoGo(Machine.State s)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StateCenterExit_GoGoGo(Machine.State s)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StateCenterEnter_TransferNextLevel(Machine.State s)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StateCenterUpdate_TransferNextLevel(Machine.State s)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StatCentereExit_TransferNextLevel(Machine.State s)
        {
        }

        /// <summary>
        /// Single dispatcher for every subscribed network notice. It wraps the payload in a
        /// ByteArray, decodes the message matching the protocol ID, and routes it to a handler or a
        /// state event. IDs without a case are ignored.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandleServerData(ushort protocol, byte[] data)
        {
            ByteArray ba = new ByteArray(data);

            switch (protocol)
            {
                case (ushort)MsgIDSceneSC.kMSGIDX_RES_LOAD_FINISH:
                    // Ping measurement runs only in ArenaTransfer instances.
                    if (mCurInstanceType == (byte)Instance.Type.IT_ArenaTransfer)
                    {
                        mCanPing = true;
                    }
                    Game.GetInstance().Log(">>>kMSGIDX_RES_LOAD_FINISH");
                    break;
                case (ushort)MsgIDSceneSC.kMSGIDX_REP_PVE_GAME_START:
                    Game.GetInstance().Log(">>>kMSGIDX_REP_PVE_GAME_START");
                    // 进入游戏
                    RepPVEGameStart repStart = new RepPVEGameStart();
                    repStart.FromBin(ba);
                    // A new game forbids the level-exit walk from completing until the portal is
                    // touched, and drops any old end report.
                    mbCanTransToNext = false;
                    mGameEndRep = null;
                    OnGameStart(repStart);
                    UpdateLevelInfo();
                    break;

                // Full snapshot of units and progress, used when joining an instance already in
                // progress.
                case (ushort)MsgIDSceneSC.kMSGIDX_REP_NOTIFY_SCENE_UNIT_INFO_LIST:
                    // 关卡更新
                    RepNotifySceneUnitInfoListBase repList = new RepNotifySceneUnitInfoListBase();
                    repList.FromBin(ba);
                    OnSceneUnitInfoList(repList);
                    UpdateLevelInfo();
                    Game.GetInstance().Log(">>>kMSGIDX_REP_NOTIFY_SCENE_UNIT_INFO_LIST");
                    break;
                case (ushort)MsgIDSceneSC.kMSGIDX_REP_PVE_GAME_SCENE_MAIN_AI:
                    // 通知主角总AI
                    RepPVEGameSceneMainAI repAI = new RepPVEGameSceneMainAI();
                    repAI.FromBin(ba);
                    OnGameSceneMainAI(repAI);
                    break;

                case (ushort)MsgIDSceneSC.kMSGIDX_NOTIFY_SYSTEM_CONTROLER_CHANGE:
                    // 通知总AI切换
                    RepNotifySystemControlerChange repCtlChange = new RepNotifySystemControlerChange();
                    repCtlChange.FromBin(ba);
                    OnGameSceneSystemChange(repCtlChange);
                    Game.GetInstance().Log(">>>kMSGIDX_NOTIFY_SYSTEM_CONTROLER_CHANGE");
                    break;
                case (ushort)MsgIDSceneSC.kMSGIDX_REP_PVE_GAME_SCENE_LOADED:
                    Game.GetInstance().Log(">>>kMSGIDX_REP_PVE_GAME_SCENE_LOADED");
                    // Server confirmed the load: LoadRes moves to InPlay, __start starts the
                    // countdown timer, and other listeners learn that the instance has started.
                    mMachine.React((uint)PlayingInstanceStateID.PIS_READYGO);
                    __start();
                    ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_INSTANCESTART, new CEventBaseArgs(mInstanceID));
                    break;

                case (ushort)MsgIDSceneSC.kMSGIDX_REP_PVE_GO:
                    Game.GetInstance().Log(">>>kMSGIDX_REP_PVE_GO");
                    // Server allows moving on. With no cross left, the wait state runs and
                    // transfers once its cycle check finds no cross. With crosses left, a hurt
                    // living player waits to pick them up; otherwise the walk starts at once.
                    if (CrossObj == null)
                    {
                        mMachine.React((uint)PlayingInstanceStateID.PIS_START_WAITING);
                    }
                    else if(mLocalPlayer.CurLife < mLocalPlayer.FullLife && !mLocalPlayer.IsDead())
                    {
                        mMachine.React((uint)PlayingInstanceStateID.PIS_START_WAITING);
                    }
                    else
                    {
                        mMachine.React((uint)PlayingInstanceStateID.PIS_START_NEXTLEVEL);
                    }
                    break;

                case (ushort)MsgIDSceneSC.kMSGIDX_REP_PVE_GAME_SCENE_ORDER:
                    // 通知进下关切换
                    mbCanTransToNext = false;
                    mGameEndRep = null;
                    Game.GetInstance().Log(">>>kMSGIDX_REP_PVE_GAME_SCENE_ORDER");

                    RepPVEGameSceneOrder repOrder = new RepPVEGameSceneOrder();
                    repOrder.FromBin(ba);

                    // recover time
                    if (mRemainTime != null)
                    {
                        mRemainTime.Pause = false;
                    }

                    // have_second is multiplied by 1000, so 45 is sent as 45000.
                    ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_PVEINST_RESUME, new CEventBaseArgs(repOrder.have_second * 1000));
                    mMachine.React((uint)PlayingInstanceStateID.PIS_READYGO);
                    ui.UIInstanceWindow kInst = (ui.UIInstanceWindow)ui.UIManager.GetInstance().GetWindow("UIInstanceWindow");
                    if (kInst != null && mCurInstanceType == (byte)Instance.Type.IT_ArenaTransfer)
                    {
                        kInst.SetLowSignle(false);
                    }
                    break;

                case (ushort)MsgIDSceneSC.kMSGIDX_REP_PVE_TRANSFER_NEXT_LEVEL:
                    Game.GetInstance().Log(">>>kMSGIDX_REP_PVE_TRANSFER_NEXT_LEVEL");
                    // Lets LoadRes proceed after a level transfer. A dead local player with
                    // relives left gets the relive window again, with a new losing report.
                    mPlayerInfoReady = true;
                    ui.UIManager.GetInstance().UIMain.ShowBlackScreen(true,1.0f);
                    UpdateLevelInfo();

                    if (!mLocalPlayer.IsDead() || mReliveCount <= 0)
                    {
                        break;
                    }
                    // 继续创建复活按钮
                    RepGameEnd kRep = new RepGameEnd();
                    kRep.result = 0;
                    ShowReliveWindow(kRep);
                    break;

                case (ushort)MsgIDSceneSC.kMSGIDX_REP_GAME_END:
                    Game.GetInstance().Log(">>>kMSGIDX_REP_GAME_END");

                    RepGameEnd repEnd = new RepGameEnd();
                    repEnd.FromBin(ba);
                    OnGameEnd(repEnd);
                    break;

                case (ushort)MsgIDSceneSC.kMSGIDX_NOTIFY_INST_REWARD_RESULT:
                    NotifyInstanceRewardResult rewardIndxResult = new NotifyInstanceRewardResult();
                    rewardIndxResult.FromBin(ba);
                    ui.UIInstRewardWindow rewardWnd = (ui.UIInstRewardWindow)ui.UIManager.GetInstance().GetWindow("UIInstRewardWindow");
                    if (rewardWnd == null)
                    {
                        rewardWnd = (ui.UIInstRewardWindow)ui.UIManager.GetInstance().CreateWindow("UIInstRewardWindow");
                    }
                    if (rewardWnd != null)
                    {
                        rewardWnd.SetRewardResultIndex(rewardIndxResult.item_index);
                    }

                    break;

                // Relive reply for any player. For the local player, a success uses up one relive,
                // restarts the countdown with the granted time and resumes from the pause.
                // Positions come in hundredths, so pos.x 1250 places the player at 12.5, except in
                // ArenaProtect where the player revives in place.
                case (ushort)MsgIDSceneSC.kMSGIDX_REP_PLAYER_RELIVE:
                    RepPlayerRelive kReliveRep = new RepPlayerRelive();
                    kReliveRep.FromBin(ba);
                    if (kReliveRep.unit_idx.obj_idx == Game.GetInstance().LocalPlayerID.obj_idx)
                    {
                        if (kReliveRep.is_success == 0)
                        {
                            ui.UINotifyMessageManager.GetInstance().ShowMessage("复活失败");
                            break;
                        }

                        mReliveCount--;
                        if (mReliveCount < 0)
                        {
                            mReliveCount = 0;
                        }

                        if (mRemainTime != null)
                        {
                            mRemainTime.Destroy();
                            mRemainTime = null;
                        }

                        // The old countdown is destroyed and a new one started from add_time
                        // seconds converted to milliseconds, so 30 becomes 30000.
                        mRemainTime = new Timer((int)(kReliveRep.add_time * 1000), false);
                        ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_PVEINST_RESUME, new CEventBaseArgs(kReliveRep.add_time * 1000));

                        ui.UIBaseWindow kReliveWnd = ui.UIManager.GetInstance().GetWindow("UIInstRewardWindow");
                        if (kReliveWnd != null)
                        {
                            kReliveWnd.Hide();
                        }
                        
                        // Resumes from the death pause into InPlay.
                        mMachine.React((uint)PlayingInstanceStateID.PIS_RESUME);

                        Actor kLocalPlayer = Game.GetInstance().GetLocalPlayer();
                        if (kLocalPlayer != null)
                        {
                            kLocalPlayer.gameObject.SetActive(true);
                            if (mCurInstanceType != (byte)Instance.Type.IT_ArenaProtect)
                            {
                                // 设置位置
                                kLocalPlayer.transform.position = Game.GetInstance().MainInterface.GetPosition(kReliveRep.pos.x / 100.0f, kReliveRep.pos.y / 100.0f);
                            }
                            
                            kLocalPlayer.Relive();
                            kLocalPlayer.AuraCtrl.OnRelive();
                            kLocalPlayer.Stop();
                            Game.GetInstance().MainInterface.GetCameraControl().Target = kLocalPlayer.transform;
                        }
                        if (mCurInstanceType == (byte)Instance.Type.IT_ArenaProtect)
                        {
                            // ArenaProtect turned damage off on death, so it is restored here.
                            SetAttackDamage(true);
                        }
                    }
                    else
                    {
                        Actor kPeer = Game.GetInstance().MainInterface.GetActor(kReliveRep.unit_idx);
                        if (kPeer != null)
                        {
                            kPeer.gameObject.SetActive(true);
                            if (mCurInstanceType != (byte)Instance.Type.IT_ArenaProtect)
                            {
                                kPeer.transform.position = Game.GetInstance().MainInterface.GetPosition(kReliveRep.pos.x / 100.0f, kReliveRep.pos.y / 100.0f);
                            }
                            kPeer.Relive();
                            kPeer.AuraCtrl.OnRelive();
                            kPeer.Stop();
                        }
                    }

                    break;

                // Successful time purchase: one purchase is used, clamped at zero, and the
                // countdown restarts with the bought time through __resume.
                case (ushort)MsgIDSceneSC.kMSGIDX_REP_PVE_BUY_TIME:
                    RepBuyTime kBuyTimeRep = new RepBuyTime();
                    kBuyTimeRep.FromBin(ba);
                    if (kBuyTimeRep.is_success == 0)
                    {
                        ui.UINotifyMessageManager.GetInstance().ShowMessage("购买时间失败");
                        break;
                    }

                    mBuyTimeCount--;
                    if (mBuyTimeCount < 0)
                    {
                        mBuyTimeCount = 0;
                    }

                    __resume((int)(kBuyTimeRep.add_time * 1000));
                    break;

                // Time ran out while the local player is alive: a losing report with a TIMEOVER
                // reason, carrying the remaining purchases, is stored, then the pause lets
                // StateEnter_InPause show it. A dead or missing player ignores the notice.
                case (ushort)MsgIDSceneSC.kMSGIDX_NOTIFY_TIME_OVER:
                    Game.GetInstance().Log(">>>kMSGIDX_NOTIFY_TIME_OVER");
                    Actor localplayer = Game.GetInstance().GetLocalPlayer();
                    if (localplayer == null || localplayer.IsDead())
                    {
                        break;
                    }

                    NotifyTimeOver kTimeOver = new NotifyTimeOver();
                    kTimeOver.FromBin(ba);

                    RepGameEnd kEndRep = new RepGameEnd();
                    kEndRep.result = 0;
                    
                    ui.UIInstRewardWindow.FailReason kFailReason = new ui.UIInstRewardWindow.FailReason();
                    kFailReason.reasonType = ui.UIInstRewardWindow.ReasonType.TIMEOVER;
                    kFailReason.reasonParam = mBuyTimeCount;
                    mGameEndRep = kEndRep;
                    mEndReason = kFailReason;
                    
                    mPauseReason = PauseReason.REASON_TIMEOVER;
                    __pause();

                    break;

                // Server removed a cross. Its Cross trigger child is destroyed at once so it can
                // no longer be picked up, the entry leaves the table, and the rest of the object
                // is destroyed 2.2 seconds later.
                case (ushort)MsgIDSceneSC.kMSGIDX_NOTIFY_CLEAR_CROSS:
                    NotifyClearCross kClearCrossNotify = new NotifyClearCross();
                    kClearCrossNotify.FromBin(ba);
                    if (mCurSectionData != null && mCurSectionData.mCrossObjects.ContainsKey(kClearCrossNotify.cross_idx))
                    {
                        GameObject kCrossObj = mCurSectionData.mCrossObjects[kClearCrossNotify.cross_idx];
                        Main.DestroyObjImmediate(kCrossObj.transform.FindChild("Cross").gameObject);
                        mCurSectionData.mCrossObjects.Remove(kClearCrossNotify.cross_idx);

                        DestroyByTimeComponent tempCmpnt = kCrossObj.AddComponent<DestroyByTimeComponent>();
                        tempCmpnt.TimeCount = 2.2f;
                    }
                    break;

                // Server reports a cross broken: the break plays on its Breakable child, and the
                // entry stays in the table.
                case (ushort)MsgIDSceneSC.kMSGIDX_NOTIFY_CROSS_BROKEN:
                    NotifyCrossBroken kNotifyCrossBroken = new NotifyCrossBroken();
                    kNotifyCrossBroken.FromBin(ba);
                    if (mCurSectionData != null && mCurSectionData.mCrossObjects.ContainsKey(kNotifyCrossBroken.cross_idx))
                    {
                        GameObject kBrokenCrossObj = mCurSectionData.mCrossObjects[kNotifyCrossBroken.cross_idx];
                        kBrokenCrossObj.transform.FindChild("Breakable").GetComponent<BreakableCompnent>().Break();
                    }
                    break;
            }
        }

        /// <summary>
        /// Stores the end report for WaitServer and as DBActor's last battle result, then starts
        /// the post-kill delay that leads to WaitServer.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnGameEnd(RepGameEnd rep)
        {
            mGameEndRep = rep;
            //存储战况
            DBActor kDBActor = DBActor.GetInstance();
            kDBActor.LastBattleResult = rep;
            kDBActor.LastInstanceID = Game.GetInstance().CurSceneTypeID;
            mMachine.React((uint)PlayingInstanceStateID.PIS_CLEAR_ENEMIES);
        }

        /// <summary>
        /// Decides host status from whether the named unit is the local player and publishes it on
        /// Game. Only when the status changed does it reassign every monster's control and, in
        /// ArenaTransfer and Tunnel, every robot's control. Robots become locally driven only on
        /// the host and only when their creator is offline.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnGameSceneMainAI(RepPVEGameSceneMainAI rep)
        {
            if (mLocalPlayer == null)
            {
                mLocalPlayer = Game.GetInstance().MainInterface.GetLocalPlayer();
            }

            // 设置是否是主机
            bool isMainMachine;
            if (rep.unit_idx.obj_idx == mLocalPlayer.UID.obj_idx)
            {
                isMainMachine = true;
                Game.GetInstance().Log(">>>kMSGIDX_REP_PVE_GAME_SCENE_MAIN_AI MainMachine");

            }
            else
            {
                isMainMachine = false;
                Game.GetInstance().Log(">>>kMSGIDX_REP_PVE_GAME_SCENE_MAIN_AI RemoteMachine");
            }

            Game.GetInstance().IsMainMachine = isMainMachine;
            // mIsMainMachine starts false, so a first notice naming another unit changes nothing
            // here.
            if (mIsMainMachine != isMainMachine)
            {
                mIsMainMachine = isMainMachine;
                foreach (var kActor in Game.GetInstance().MainInterface.ActorSet.Values)
                {
                    if (!(kActor is Monster))
                    {
                        var str = "actor is not monster " + kActor.Name;
                        Debug.Log(str);
                        continue;
                    }
                    Monster mon = kActor as Monster;
                    if (mon != null)
                    {
                        // 设置主机
                        if (mIsMainMachine)
                        {
                            // Host roles match StateEnter_InPlay: ArenaProtect monsters run local
                            // AI, and other types are GVE local monsters with AI off.
                            if (mCurInstanceType == (byte)Instance.Type.IT_ArenaProtect)
                            {
                                // 主控怪物
                                mon.SetMonsterType(Monster.MonsterType.LocalMonster);
                                mon.ActiveAI(true);
                            }
                            else
                            {
                                mon.SetMonsterType(Monster.MonsterType.GVELocalMonster);
                                mon.ActiveAI(false);
                            }
                        }
                        else
                        {
                            mon.SetMonsterType(Monster.MonsterType.RemoterMonster);
                            mon.ActiveAI(false);
                        }
                    }
                    else
                    {
                        Debug.Log("mon is null *********** ");
                    }
                }

                // 其他玩家
                Robot tmpRobot;
                if (mCurInstanceType == (byte)Instance.Type.IT_ArenaTransfer ||  mCurInstanceType == (byte)Instance.Type.IT_Tunnel)
                {
                    foreach (var kActor in Game.GetInstance().MainInterface.PlayerSet.Values)
                    {
                        if (kActor is Robot)
                        {
                            tmpRobot = kActor as Robot;
                            if (mIsMainMachine && tmpRobot.IsCreaterOnline == 0)
                            {
                                tmpRobot.SwitchType(Robot.RobotType.RT_GVELocal);
                                tmpRobot.ActiveAI(true);
                            }
                            else
                            {
                                tmpRobot.SwitchType(Robot.RobotType.RT_Remote);
                                tmpRobot.ActiveAI(false);
                            }
                        }
                    }
                }
            }
        }

        // 受到进入战场消息
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnGameStart(RepPVEGameStart msg)
        {
            {
                // Handles the start notice. It retypes the local player as UT_OtherPlayer wherever
                // it is listed, destroys existing UT_Player copies of other players, records all
                // player attributes, and loads the level, first section config and map bounds. It
                // then creates or reconfigures robots and starts loading every player's skill
                // effects for LoadRes.
                Game.GetInstance().LocalPlayerID.type = (byte)Unit.UnitType.UT_OtherPlayer;
                Game.GetInstance().GetLocalPlayer().mUintID.type = (byte)Unit.UnitType.UT_OtherPlayer;
                // The type is changed on the ID held by Game, on the actor itself, and on matching
                // entries in both actor sets, matched by object index.
                foreach (var kActor in Game.GetInstance().MainInterface.PlayerSet.Values)
                {
                    if (kActor.mUintID.obj_idx == Game.GetInstance().LocalPlayerID.obj_idx)
                    {
                        kActor.mUintID.type = (byte)Unit.UnitType.UT_OtherPlayer;
                    }
                }

                foreach (var kActor in Game.GetInstance().MainInterface.ActorSet.Values)
                {
                    if (kActor.mUintID.obj_idx == Game.GetInstance().LocalPlayerID.obj_idx)
                    {
                        kActor.mUintID.type = (byte)Unit.UnitType.UT_OtherPlayer;
                    }
                }

                int nIndex = 0;
                foreach (var kAttr in msg.players)
                {
                    // Another player listed as UT_OtherPlayer is shown as a robot, so any
                    // UT_Player actor with the same object and serial index is destroyed from both
                    // sets first.
                    if (kAttr.UID.type == (byte)Unit.UnitType.UT_OtherPlayer && kAttr.UID.obj_idx != Game.GetInstance().LocalPlayerID.obj_idx)
                    {
                        UnitID kIdx = new UnitID();
                        kIdx.obj_idx = kAttr.UID.obj_idx;
                        // nIndex advances in step with the loop, so msg.players[nIndex] is the
                        // current kAttr.
                        kIdx.serial_idx = msg.players[nIndex].UID.serial_idx;
                        kIdx.type = (byte)Unit.UnitType.UT_Player;
                        Actor kPeer = null;
                        if (Game.GetInstance().MainInterface.PlayerSet.TryGetValue(kIdx, out kPeer))
                        {
                            Game.GetInstance().MainInterface.DestroyActor(kIdx);
                        }
                        Actor kActor = null;
                        if (Game.GetInstance().MainInterface.ActorSet.TryGetValue(kIdx, out kActor))
                        {
                            Game.GetInstance().MainInterface.DestroyActor(kIdx);
                        }
                    }

                    ++nIndex;

                    // 存储角色信息
                    mPlayersData.Add(kAttr.UID, kAttr);
                }
                
                // The game starts at the given level and its first section.
                mCurLevelID = msg.level_idx;
                mCurSectionID = 0;

                DBInstance.Instance kInstance;
                mDb.Instances.TryGetValue(mInstanceID, out kInstance);
                if (kInstance != null)
                {
                    Main kMain = Main.GetInstance();
                    if (kMain != null)
                    {
                        kMain.InitCollision(kInstance.mActiveCollision);
                        // Map bounds come from the instance rectangle: x 0, y 0, width 100, height
                        // 20 gives min (0, 0) and max (100, 20).
                        kMain.MapSizeMin.x = kInstance.mRange.x;
                        kMain.MapSizeMin.y = kInstance.mRange.y;
                        kMain.MapSizeMax.x = kInstance.mRange.x + kInstance.mRange.width;
                        kMain.MapSizeMax.y = kInstance.mRange.y + kInstance.mRange.height;
                    }
                    // count: 难度数量
                    DBInstance.Instance.Hard kHard = kInstance.mHards[0]; // 一般一个副本只有一个难度
                    // Only the first difficulty of the instance is used.
                    this.mCurHardData = kHard;
                    if (this.mCurHardData != null)
                    {
                        DBInstance.Instance.Hard.Level level;
                        kHard.mLevels.TryGetValue((int)msg.level_idx, out level); // msg.level_idx 关卡序号
                        // mTotalLevel is the number of levels; UpdateMonsterBrush uses it to
                        // recognise the last level.
                        mTotalLevel = kHard.mLevels.Count;

                        if (level != null)
                        {
                            mCurLevelData = level;
                            DBInstance.Instance.Hard.Level.Section kSection;
                            level.mSections.TryGetValue(mCurSectionID, out kSection);
                            if (kSection != null)
                            {
                                mCurSectionData.section = kSection;
                                mCurSectionData.monsterMaxDisNum = kSection.mMonsterMaxCreate;
                                mCurSectionData.monsterTotalNum = kSection.mMonsterCount;
                                mCurSectionData.monsterCurNum = 0;
                                mCurSectionData.monsterCreatedNum = 0;
                            }
                        }
                    }

                    if (kInstance != null)
                    {
                        UIPlayerStatusManager kStatus = Game.GetInstance().MainInterface.ActorStatus;
                        Game kGame = Game.GetInstance();
                        // 需要区分对待
                        foreach (var kAttr in msg.players)
                        {
                            if (kAttr.creater_idx == Game.GetInstance().LocalPlayerID.obj_idx )
                            {
                                // 主角因为已经创建在场景了所以不用进来
                                continue;
                            }

                            if (kAttr.UID.type == (byte)Unit.UnitType.UT_OtherPlayer)
                            {
                                // Other players appear as robots. An existing robot is reused;
                                // otherwise one is created at its hole's position in the current
                                // section. Control follows mIsMainMachine at this moment, and
                                // OnGameSceneMainAI reassigns it when host status changes.
                                Robot tmpRobot = kGame.MainInterface.GetPlayerOrRobot(kAttr.UID) as Robot;
                                if (tmpRobot == null)
                                {
                                    tmpRobot = InitRobotByPlayerAttr(kAttr, this.mCurSectionData);
                                }

                                if (mIsMainMachine)
                                {
                                    tmpRobot.SwitchType(Robot.RobotType.RT_GVELocal);
                                    tmpRobot.ActiveAI(true);
                                }
                                else
                                {
                                    tmpRobot.SwitchType(Robot.RobotType.RT_Remote);
                                    tmpRobot.ActiveAI(false);
                                }

                            }
                        }
                    }
                }
                AI.SAllEnable = true;
                // mbAllSkillResLoaded is cleared before the load, so LoadRes waits for
                // OnAllSkillResLoad.
                mbAllSkillResLoaded = false;
                LoadPlayerSkillEffects(msg.players, OnAllSkillResLoad, null);
            }
        }

        // 读取第一次关卡数据
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetSectionData(int levelidx)
        {
            // Loads config for the given level and for the section already held in mCurSectionID,
            // and resets the section's monster counts, so callers set mCurSectionID first. Missing
            // records leave the previous values.
            DBInstance.Instance kInstance;
            mDb.Instances.TryGetValue(mInstanceID, out kInstance);
            if (kInstance != null)
            {
                // count: 难度数量
                DBInstance.Instance.Hard kHard = kInstance.mHards[0]; // 一般一个副本只有一个难度
                this.mCurHardData = kHard;
                if (this.mCurHardData != null)
                {
                    DBInstance.Instance.Hard.Level level;
                    kHard.mLevels.TryGetValue(levelidx, out level);
                    mTotalLevel = kHard.mLevels.Count;

                    if (level != null)
                    {
                        mCurLevelData = level;
                        DBInstance.Instance.Hard.Level.Section kSection;
                        level.mSections.TryGetValue(mCurSectionID, out kSection);
                        if (kSection != null)
                        {
                            mCurSectionData.section = kSection;
                            mCurSectionData.monsterMaxDisNum = kSection.mMonsterMaxCreate;
                            mCurSectionData.monsterTotalNum = kSection.mMonsterCount;
                            mCurSectionData.monsterCurNum = 0;
                            mCurSectionData.monsterCreatedNum = 0;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies a snapshot's player list. It resets the status panel, positions robots that
        /// already exist at the listed x and y, and applies the local player's battle attributes
        /// and camera. Other robots are created if needed, registered and assigned control, and
        /// those marked dead are killed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetPlayerDataInfo(PlayerAttr[] players)
        {
            DBInstance.Instance kInstance;
            mDb.Instances.TryGetValue(mInstanceID, out kInstance);
            if (kInstance != null)
            {
                UIPlayerStatusManager kStatus = Game.GetInstance().MainInterface.ActorStatus;
                kStatus.Init();
                Game kGame = Game.GetInstance();
                foreach (var kAttr in players)
                {
                    Robot tmpRobot = kGame.MainInterface.GetPlayerOrRobot(kAttr.UID) as Robot;
                    if (tmpRobot != null)
                    {
                        // Existing robots are placed at the listed coordinates, facing direction
                        // 0.
                        Vector2 pos2d = new Vector2(kAttr.x, kAttr.y);
                        byte dir = 0;
                        InitActorInstanceInfo(tmpRobot, kAttr, pos2d, dir);
                    }

                    if (kAttr.creater_idx == Game.GetInstance().LocalPlayerID.obj_idx)
                    {
                        kGame.MainInterface.GetLocalPlayer().SetActorAttribute(kAttr.battle_attr);
                        // 主机
                        if (kGame.MainInterface.GetLocalPlayer() != null && !kGame.MainInterface.GetLocalPlayer().IsDead())
                        {
                            kGame.MainInterface.GetCameraControl().Target = kGame.MainInterface.GetLocalPlayer().transform;
                        }
                        else
                        {
                            Transform tr = kGame.MainInterface.GetCameraControl().Target;
                            if (tr != null)
                            {
                                kGame.MainInterface.GetCameraControl().Target = tr;
                            }
                        }

                        // 添加角色信息
                        kStatus.Add(kGame.MainInterface.GetLocalPlayer());
                    }
                    else if (kAttr.UID.type == (byte)Unit.UnitType.UT_OtherPlayer)
                    {
                        if (tmpRobot == null)
                        {
                            // Robots created here are placed at their hole position in the section
                            // that SetSectionData loaded.
                            tmpRobot = InitRobotByPlayerAttr(kAttr, this.mCurSectionData);

                        }

                        // 添加角色信息
                        kStatus.Add(tmpRobot);
                        if (mIsMainMachine)
                        {
                            tmpRobot.SwitchType(Robot.RobotType.RT_GVELocal);
                            tmpRobot.ActiveAI(true);
                        }
                        else
                        {
                            tmpRobot.SwitchType(Robot.RobotType.RT_Remote);
                            tmpRobot.ActiveAI(false);
                        }

                        // is_dead 1 means the robot joins already dead.
                        if (kAttr.is_dead == 1)
                        {
                            tmpRobot.Kill();
                        }
                    }
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetPlayerDataInfo(Dictionary<UnitID, PlayerAttr> players)
        {
            DBInstance.Instance kInstance;
            mDb.Instances.TryGetValue(mInstanceID, out kInstance);
            if (kInstance != null)
            {
                Game kGame = Game.GetInstance();
                foreach (var kAttr in players.Values)
                {
                    if (kAttr.creater_idx == Game.GetInstance().LocalPlayerID.obj_idx)
                    {
                        continue;
                    }

                    // 这个是机器人不需要依赖名字加入状态UI
                    if (kAttr.UID.type == (byte)Unit.UnitType.UT_OtherPlayer)
                    {
                        Robot tmpRobot = kGame.MainInterface.GetPlayerOrRobot(kAttr.UID) as Robot;
                        if (tmpRobot == null)
                        {
                            tmpRobot = InitRobotByPlayerAttr(kAttr, this.mCurSectionData);
                        }

                        if (mIsMainMachine)
                        {
                            tmpRobot.SwitchType(Robot.RobotType.RT_GVELocal);
                            tmpRobot.ActiveAI(true);
                        }
                        else
                        {
                            tmpRobot.SwitchType(Robot.RobotType.RT_Remote);
                            tmpRobot.ActiveAI(false);
                        }
                    }
                }
            }
        }

        // 设置怪 
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CreateAndSetMonsterType(PlayerAttr[] players, bool ismainmachine)
        {
            // Recreates the snapshot's monsters with their server object indices and types,
            // without AI. It then sets every monster to GVE local on the host or remote otherwise,
            // all with AI off.
            mMonsterBrushData.ResetMonsterNum();
            int nMonsterNumCount = 0;
            DBInstance.Instance.Hard.Level.Section.Camp kCamp;
            this.mCurSectionData.section.mCamps.TryGetValue((int)DBInstance.Instance.Hard.Level.Section.Camp.CampType.Monster, out kCamp);
            // 刷出怪物
            foreach (var kAttr in players)
            {
                if (kAttr.UID.type == (byte)Unit.UnitType.UT_Monster)
                {
                    Vector2 pos2d = new Vector2(kAttr.x, kAttr.y);
                    Vector3 pos3d = Game.GetInstance().MainInterface.GetPosition(pos2d.x, pos2d.y);
                    // Here the server's object index is used as the monster ID, not monsterStartID
                    // plus the counter.
                    uint nMonsterNum = kAttr.UID.obj_idx;
                    Game.GetInstance().Log(">>>kMSGIDX_NOTIFY_SYSTEM_CONTROLER_CHANGE" + nMonsterNum.ToString());
                    CreateMonster(nMonsterNum, kAttr.type_idx, pos3d, false, false);
                    ++nMonsterNumCount;
                }
            }
            
            // 设置不是主机的情况下，属于远端怪(由服务器同步)
            foreach (var kActor in Game.GetInstance().MainInterface.ActorSet.Values)
            {
                if (!(kActor is Monster))
                {
                    string str = "actor is not monster " + kActor.Name;
                    Debug.Log(str);
                    continue;
                }
                Monster mon = kActor as Monster;
                if (mon != null)
                {
                    if (mIsMainMachine)
                    {
                        mon.SetMonsterType(Monster.MonsterType.GVELocalMonster);
                        mon.ActiveAI(false);
                    }
                    else
                    {
                        mon.SetMonsterType(Monster.MonsterType.RemoterMonster);
                        mon.ActiveAI(false);
                    }
                }
                else
                {
                    Debug.Log("mon is null *********** ");
                }
            }
        }

        /// <summary>
        /// Rejoin path. It adopts the server's level, section and game state, retypes the local
        /// player, records every player, and recomputes relives for a dead local player. It then
        /// loads skill effects, rebuilds players and monsters, and moves the child machine
        /// according to the game state.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnSceneUnitInfoList(RepNotifySceneUnitInfoListBase msg)
        {
            sbyte gameState = msg.game_state;
            mCurLevelID = msg.level_idx;
            mCurSectionID = msg.section_idx;
            SetSectionData(mCurLevelID);
            if (mLocalPlayer == null)
            {
                mLocalPlayer = Game.GetInstance().MainInterface.GetLocalPlayer();
            }

            {
                Game.GetInstance().LocalPlayerID.type = (byte)Unit.UnitType.UT_OtherPlayer;
                Game.GetInstance().GetLocalPlayer().mUintID.type = (byte)Unit.UnitType.UT_OtherPlayer;
                foreach (var kActor in Game.GetInstance().MainInterface.PlayerSet.Values)
                {
                    if (kActor.mUintID.obj_idx == Game.GetInstance().LocalPlayerID.obj_idx)
                    {
                        kActor.mUintID.type = (byte)Unit.UnitType.UT_OtherPlayer;
                    }
                }
                foreach (var kActor in Game.GetInstance().MainInterface.ActorSet.Values)
                {
                    if (kActor.mUintID.obj_idx == Game.GetInstance().LocalPlayerID.obj_idx)
                    {
                        kActor.mUintID.type = (byte)Unit.UnitType.UT_OtherPlayer;
                    }
                }

                int nIndex = 0;
                foreach (var kAttr in msg.players)
                {
                    if (kAttr.UID.obj_idx == Game.GetInstance().LocalPlayerID.obj_idx && kAttr.is_dead == 1)
                    {
                        DBCSV DBMoneyTree = DBManager.GetInstance().GetDB("DBMoneyTree") as DBCSV;
                        // Relives left are the VIP allowance minus lives already bought: an
                        // allowance of 3 with 1 bought leaves 2.
                        mReliveCount = int.Parse(DBMoneyTree.Table.Select(DBActor.LocalActorInfo.vip_level.ToString(), "instance_relive_times")) - kAttr.battle_buy_life_count;
                        // Marks the local player dead, so the control-change notice kills it once
                        // the scene is set up.
                        mbIsLocalPlayerDead = true;
                    }
                    Game.GetInstance().Log(">>>kMSGIDX_REP_NOTIFY_SCENE_UNIT_INFO_LIST" + kAttr.UID.type.ToString() + kAttr.UID.obj_idx.ToString());
                    // 如果是机器人就销毁
                    if (kAttr.UID.type == (byte)Unit.UnitType.UT_OtherPlayer && kAttr.UID.obj_idx != Game.GetInstance().LocalPlayerID.obj_idx)
                    {
                        UnitID kIdx = new UnitID();
                        kIdx.obj_idx = kAttr.UID.obj_idx;
                        kIdx.serial_idx = msg.players[nIndex].UID.serial_idx;
                        kIdx.type = (byte)Unit.UnitType.UT_Player;
                        Actor kPeer = null;
                        if (Game.GetInstance().MainInterface.PlayerSet.TryGetValue(kIdx, out kPeer))
                        {
                            Game.GetInstance().MainInterface.DestroyActor(kIdx);
                        }
                        Actor kActor = null;
                        if (Game.GetInstance().MainInterface.ActorSet.TryGetValue(kIdx, out kActor))
                        {
                            Game.GetInstance().MainInterface.DestroyActor(kIdx);
                        }
                    }

                    ++nIndex;

                    // 存储角色信息
                    mPlayersData.Add(kAttr.UID, kAttr);
                }

                AI.SAllEnable = true;
                mbAllSkillResLoaded = false;
                // Marks the next LoadRes as a section step, so it does not run the first-entry
                // story or countdown.
                mIsStepLoadRes = true;
                LoadPlayerSkillEffects(msg.players, OnAllSkillResLoad, null);
                SetPlayerDataInfo(msg.players);

                CreateAndSetMonsterType(msg.players, false);

                // INTO_COMBAT makes the next section LoadRes enter InPlay directly, GO_GO_GO
                // starts the walk, and TRANSFER_NEXT_LEVEL moves on to resource loading. Any other
                // state waits for further notices.
                if (gameState == (int)CombatStatus.COMBATSTATUS_INTO_COMBAT)
                {
                    mIsCenterEnter = true;                    
                }
                else if (gameState == (int)CombatStatus.COMBATSTATUS_GO_GO_GO)
                {
                    mMachine.React((uint)PlayingInstanceStateID.PIS_START_NEXTLEVEL);
                }
                else if (gameState == (int)CombatStatus.COMBATSTATUS_TRANSFER_NEXT_LEVEL)
                {
                    mMachine.React((uint)PlayingInstanceStateID.PIS_NEXTLOADRES);
                }
            }
        }

        // 通知控制权切换
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnGameSceneSystemChange(RepNotifySystemControlerChange rep)
        {
            // A control change naming the local player while a snapshot has marked it dead kills
            // the player, facing its current direction, and stops there. The flag is cleared, so
            // this happens once.
            if (rep.unit_idx.obj_idx == Game.GetInstance().LocalPlayerID.obj_idx && mbIsLocalPlayerDead)
            {
                Game.GetInstance().GetLocalPlayer().TurnDir(Game.GetInstance().GetLocalPlayer().Direction);
                Game.GetInstance().GetLocalPlayer().Kill();
                mbIsLocalPlayerDead = false;
                return;
            }
            mHavenRecvSystemChange = true;
            if (mLocalPlayer == null)
            {
                mLocalPlayer = Game.GetInstance().MainInterface.GetLocalPlayer();
            }
            Game.GetInstance().Log(">>>kMSGIDX_NOTIFY_SYSTEM_CONTROLER_CHANGE" + rep.unit_idx.type.ToString() + rep.unit_idx.obj_idx.ToString());

            // 机器人处理
            Game kGame = Game.GetInstance();
            // Robot handling runs only when Game says this client is the host. A robot whose
            // controller is online becomes remote, one whose controller is offline is driven
            // locally, and one with no controller (index 0) becomes remote.
            Robot tmpRobot = kGame.MainInterface.GetPlayerOrRobot(rep.unit_idx) as Robot;
            if (tmpRobot != null && kGame.IsMainMachine)
            {
                if (rep.controler_idx != 0)
                {
                    if (rep.is_controler_online != 0)    // 制控者在线
                    {
                        // 变为远程对手
                        tmpRobot.SwitchType(Robot.RobotType.RT_Remote);
                        tmpRobot.ActiveAI(false);
                    }
                    else
                    {
                        // 变为本地视野
                        tmpRobot.SwitchType(Robot.RobotType.RT_GVELocal);
                        tmpRobot.ActiveAI(true);
                    }
                }
                else if (rep.controler_idx == 0 )
                {
                        // 变为远程对手
                        tmpRobot.SwitchType(Robot.RobotType.RT_Remote);
                        tmpRobot.ActiveAI(false);
                }
            }

            // Afterwards every monster is set to GVE local on the host or remote otherwise, all
            // with AI off.
            AI.SAllEnable = true;
            string str;
            foreach (var kActor in Game.GetInstance().MainInterface.ActorSet.Values)
            {
                if (!(kActor is Monster))
                {
                    str = "actor is not monster " + kActor.Name;
                    Debug.Log(str);
                    continue;
                }
                Monster mon = kActor as Monster;
                if (mon != null)
                {
                    // 设置主机
                    if (mIsMainMachine)
                    {
                        mon.SetMonsterType(Monster.MonsterType.GVELocalMonster);
                        mon.ActiveAI(false);
                    }
                    else
                    {
                        mon.SetMonsterType(Monster.MonsterType.RemoterMonster);
                        mon.ActiveAI(false);
                    }
                }
                else
                {
                    Debug.Log("mon is null *********** ");
                }
            }
        }

        #region 加载同屏玩家技能光效

        /// <summary>
        /// Collects the unique skill IDs of all player-type entries, resolves their effect prefabs
        /// and batch-loads them, then builds emitters and calls kCallback. With no skills, or when
        /// GetAllSkillEffects returns false, the callback runs at once with an empty list, so
        /// callers are not left waiting on a load.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void LoadPlayerSkillEffects(PlayerAttr[] kPlayers, Quabeto.TnAssetLoader.AllLoadedCallback kCallback, object kData)
        {
            // 加载所有当前场景玩家技能光效
            Main kMain = Game.GetInstance().MainInterface;
            if (kMain == null)
            {
                Debug.LogError("错误：不存在Main");
                return;
            }
            AssetManager kAssetManager = kMain.GetAssetManager();
            if (kAssetManager == null)
            {
                Debug.LogError("错误：不存在AssetManager");
                return;
            }

            List<uint> allSkillId = new List<uint>();
            if (kPlayers != null)
            {
                foreach (PlayerAttr p in kPlayers)
                {
                    for (int i = 0; i < p.skill_count; ++i)
                    {
                        // Monster entries contribute no skills, and the Contains check drops
                        // duplicates, so two players sharing a skill load its effect once.
                        if ((p.UID.type == (byte)Unit.UnitType.UT_Player || p.UID.type == (byte)Unit.UnitType.UT_OtherPlayer) && !allSkillId.Contains(p.skills[i]))
                        {
                            allSkillId.Add(p.skills[i]);
                        }
                    }
                }
            }

            SkillManager skillManager = SkillManager.GetInstance();
            List<string> kAllPlayerSkillEffect = new List<string>();
            List<string> kAllHotEffect = new List<string>();
            if (allSkillId.Count > 0 && skillManager.GetAllSkillEffects(allSkillId.ToArray(), kAllPlayerSkillEffect, kAllHotEffect))
            {
                kAllHotEffect.AddRange(kAllPlayerSkillEffect);
                // The lambda ignores the batch's last asset name and passes the batch user data
                // through.
                kAssetManager.LoadBatchAsset(kAllHotEffect, (last, userData) =>
                    {
                        OnEffectLoaded(kAllPlayerSkillEffect, kCallback, userData);
                    }, kData, true);
            }
            else
            {
                OnEffectLoaded(kAllPlayerSkillEffect, kCallback, kData);
            }
        }

        /// <summary>
        /// Creates an emitter for each skill effect prefab from its path minus the first ten
        /// characters, then invokes the callback with a null name and the caller's data.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void OnEffectLoaded(List<string> kAllPlayerSkillEffect, Quabeto.TnAssetLoader.AllLoadedCallback kCallback, object kData)
        {
            foreach (string i in kAllPlayerSkillEffect)
            {
                EffectManager.GetInstance().GetEffectEmitter(i.Substring(10));
            }
            if (kCallback != null)
            {
                kCallback.Invoke(null, kData);
            }
        }

        /// <summary>
        /// Callback for the players' skill effects; it releases the LoadRes wait.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void OnAllSkillResLoad(string strName, object kArgs)
        {
            mbAllSkillResLoaded = true;
        }

        #endregion

        #region 静态方法：机器人数据初始化

        /// <summary>
        /// Creates a robot and places it using the arena's per-hole position and direction, indexed
        /// by the player's Pos.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Robot InitRobotByPlayerAttr(PlayerAttr kPlayerAttr, DBInstance.ArenaInstance inst)
        {
            Robot tmpRobot = InitRobotInfo(kPlayerAttr);

            InitActorInstanceInfo(tmpRobot, kPlayerAttr, inst.mPos[(int)kPlayerAttr.Pos], inst.mDir[(int)kPlayerAttr.Pos]);

            return tmpRobot;
        }

        /// <summary>
        /// Creates a robot at the start position of its hole in the given section, or at the origin
        /// when no section is given, facing direction 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Robot InitRobotByPlayerAttr(PlayerAttr kPlayerAttr, SectionData kCurrentSection)
        {
            Robot tmpRobot = InitRobotInfo(kPlayerAttr);

            Vector2 pos2d = Vector2.zero;
            // 从关卡读取站位
            if (kCurrentSection != null)
            {
                pos2d = kCurrentSection.section.mPosSet[kPlayerAttr.Pos];
            }
            byte dir = 0;
            InitActorInstanceInfo(tmpRobot, kPlayerAttr, pos2d, dir);

            return tmpRobot;
        }

        /// <summary>
        /// Builds the cache record with the player's appearance, name, type, hole and creator
        /// status, creates the robot at the origin through MainInterface, and attaches its pet.
        /// InitActorInstanceInfo sets the position afterwards.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Robot InitRobotInfo(PlayerAttr kPlayerAttr)
        {
            Game.UnitCacheInfo kCacheInfo = new Game.UnitCacheInfo();
            kCacheInfo.UnitID = kPlayerAttr.UID;
            //如果有设置角色出生点，从其中取出放在这里
            kCacheInfo.PosBorn = Vector3.zero;
            kCacheInfo.AOIPlayer.weapon_idx = kPlayerAttr.weapon_idx;
            kCacheInfo.AOIPlayer.loricae_idx = kPlayerAttr.loricae_idx;
            kCacheInfo.AOIPlayer.weapon_face_level = kPlayerAttr.weapon_face_level;
            kCacheInfo.AOIPlayer.pet_avatar_idx = kPlayerAttr.pet_avatar_idx;
            kCacheInfo.AOIPlayer.name = kPlayerAttr.Name;
            kCacheInfo.AOIPlayer.type_idx = kPlayerAttr.type_idx;
            kCacheInfo.HoleIndex = kPlayerAttr.Pos;
            kCacheInfo.is_creater_online = kPlayerAttr.is_creater_online;
            Game kGame = Game.GetInstance();
            Robot tmpRobot = kGame.MainInterface.CreateRobot(kCacheInfo, Quaternion.identity, false) as Robot;
            PetManager.GetInstance().InitActorPet(tmpRobot, kCacheInfo.AOIPlayer.pet_avatar_idx );
            return tmpRobot;
        }

        /// <summary>
        /// Applies instance data to an actor: camp as group, hole index, mana fixed at 100 of 100,
        /// battle attributes, online flag and skills. It then stops the actor, places it and turns
        /// it; direction 0 faces -1 and any other value faces 1.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void InitActorInstanceInfo(Actor kActor, PlayerAttr kAttr, Vector2 pos2d, byte dir)
        {
            kActor.SetGroup((Actor.EActorGroup)(kAttr.Camp));

            kActor.HoleIndex = kAttr.Pos;

            // Mana is set on the original attributes before SetActorAttribute applies the server
            // values.
            kActor.ActorAttributeOriginal.mp = (SafeInteger)100;
            kActor.ActorAttributeOriginal.mp_max = (SafeInteger)100;

            kActor.SetActorAttribute(kAttr.battle_attr);
            kActor.SetActorCreateOnLine(kAttr.is_creater_online);

            for (int i = 0; i < kAttr.skill_count; ++i)
            {
                kActor.AddSkillCastInfo(kAttr.skills[i]);
            }

            kActor.Stop();

            // 位置信息
            kActor.transform.position = Game.GetInstance().MainInterface.GetPosition(pos2d.x, pos2d.y);
            kActor.TurnDir((sbyte)(dir == 0 ? -1 : 1));
        }

        #endregion

        /// <summary>
        /// Shows the INSTANCE_END story and pauses with REASON_INSTSTORY; OnStoryEnd completes the
        /// instance when the story closes. Without a story, nothing happens.
        /// </summary>
        public void PlayStroy()
        {
            DBStory.Story pTmp = GetStoryByType(DBStory.DialogType.INSTANCE_END);
            if (pTmp != null)
            {
                ui.UIBaseWindow plot_ui = ui.UIManager.GetInstance().GetWindow("UIInstStoryWindow");
                if (plot_ui == null)
                {
                    plot_ui = ui.UIManager.GetInstance().CreateWindow("UIInstStoryWindow");
                }
                if (plot_ui != null)
                {
                    ((ui.UIInstStoryWindow)plot_ui).SetStoryData(pTmp);
                }
                mPauseReason = PauseReason.REASON_INSTSTORY;
                mPauseStoryType = DBStory.DialogType.INSTANCE_END;
                __pause();
            }
        }

        // 震屏
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ShowEveryBoddyVictory(byte btWin)
        {
            // Plays the victory animation for the local player's group when btWin is non-zero, and
            // for the other group when it is 0. The flip keeps only the inverted low bit, so group
            // 0 maps to 1 and group 1 maps to 0. The local player also gets a hook that resets the
            // time scale when its victory state updates.
            var kCacheLocalPlayer = Game.GetInstance().MainInterface.GetLocalPlayer();
            if (kCacheLocalPlayer != null)
            {
                var _main = Game.GetInstance().MainInterface;
                Actor.EActorGroup nDesActionGroup = kCacheLocalPlayer.Group;
                if (btWin == 0)
                {
                    // 失败震友军
                    nDesActionGroup = (Actor.EActorGroup)((~(byte)nDesActionGroup) & 0x01);
                }

                foreach (Actor i in _main.ActorSet.Values)
                {
                    if (i.Group == nDesActionGroup)
                    {
                        if (i is LocalPlayer)
                        {
                            i.FSM.SubscribeStateEvent((uint)StateID.SID_VICTORY, fsm.Machine.State.StateEvent.SE_UPDATE_BEGIN, OnLocalPlayerShowVictory);
                        }
                        i.ShowVictory();
                    }
                }
            }
        }

        /// <summary>
        /// Ends slow motion when the local player's victory state starts updating.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void OnLocalPlayerShowVictory(CEventBaseArgs kArgs)
        {
            Time.timeScale = 1.0f;
            Time.fixedDeltaTime = 0.02f * Time.timeScale;
        }

        /// <summary>
        /// Two static switches, one for all attack instances and one for all actor damage, so they
        /// apply to every actor.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetAttackDamage(bool isDamage)
        {
            AttackInstanceComponent.SDisableAllAttackInstance = !isDamage;
            Actor.SDamageEnable = isDamage;
        }

        /// <summary>
        /// Advances to the next section of the current level when one exists, loading its config
        /// and zeroing its monster counts, and returns it. At the end of the level it returns null
        /// and leaves the index alone. The section-change event fires either way, with the index
        /// possibly unchanged: with 3 sections, section 1 moves to 2, and section 2 stays at 2.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private DBInstance.Instance.Hard.Level.Section GetNextSection()
        {
            DBInstance.Instance.Hard.Level.Section ret = null;
            ret = mCurLevelData.GetSection(mCurSectionID + 1);
            if (ret != null)
            {
                // 更换地图和角色
                this.mCurSectionData.section = ret;
                this.mCurSectionData.monsterMaxDisNum = ret.mMonsterMaxCreate;
                this.mCurSectionData.monsterTotalNum = ret.mMonsterCount;
                this.mCurSectionData.monsterCurNum = 0;
                this.mCurSectionData.monsterCreatedNum = 0;

                mCurSectionID++;
            }
            ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_CUR_INSTANCE_LEVEL_SECTION_CHANGE, new CEventBaseArgs(mCurSectionID));

            return ret;
        }

        /// <summary>
        /// Moves to the next level's first section and fires the section and level change events:
        /// level 0 becomes 1 and the section resets to 0. It requires a difficulty to be loaded;
        /// without one it returns null and changes nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private DBInstance.Instance.Hard.Level GetNextLevel()
        {
            DBInstance.Instance.Hard.Level ret = null;
            if (mCurHardData != null)
            {
                mCurLevelID = mCurLevelID + 1;
                mCurHardData.mLevels.TryGetValue(mCurLevelID, out ret);
                mCurLevelData = ret;
                mCurSectionID = 0;
                DBInstance.Instance.Hard.Level.Section curSectionData = null;
                curSectionData = mCurLevelData.GetSection(mCurSectionID);
                if (curSectionData != null)
                {
                    // 更换地图和角色
                    this.mCurSectionData.section = curSectionData;
                    this.mCurSectionData.monsterMaxDisNum = curSectionData.mMonsterMaxCreate;
                    this.mCurSectionData.monsterTotalNum = curSectionData.mMonsterCount;
                    this.mCurSectionData.monsterCurNum = 0;
                    this.mCurSectionData.monsterCreatedNum = 0;
                }
                ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_CUR_INSTANCE_LEVEL_SECTION_CHANGE, new CEventBaseArgs(mCurSectionID));
                ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_CUR_INSTANCE_LEVEL_CHANGE, new CEventBaseArgs(mCurLevelID));
            }
            return ret;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetCurrentLevel(int iID, int iSectionID)
        {
            DBInstance.Instance.Hard.Level ret = null;
            if (mCurHardData != null)
            {
                mCurLevelID = mCurLevelID + 1;
                mCurHardData.mLevels.TryGetValue(mCurLevelID, out ret);
                mCurLevelData = ret;
                mCurSectionID = 0;
                DBInstance.Instance.Hard.Level.Section curSectionData = null;
                curSectionData = mCurLevelData.GetSection(mCurSectionID);
                if (curSectionData != null)
                {
                    // 更换地图和角色
                    this.mCurSectionData.section = curSectionData;
                    this.mCurSectionData.monsterMaxDisNum = curSectionData.mMonsterMaxCreate;
                    this.mCurSectionData.monsterTotalNum = curSectionData.mMonsterCount;
                    this.mCurSectionData.monsterCurNum = 0;
                    this.mCurSectionData.monsterCreatedNum = 0;
                }
            }
        }

        /// <summary>
        /// Start position of the local player's hole in the current section. Returns zero without a
        /// local player or positions, and uses hole 0 with an error log when the hole index is out
        /// of range: 4 positions and hole 5 give position 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Vector2 GetPlayerConfigPos()
        {
            if (mLocalPlayer == null)
            {
                return new Vector2(0.0f, 0.0f);
            }
            List<Vector2> kPosSet = mCurSectionData.section.mPosSet;
            if (kPosSet.Count < 1)
            {
                return new Vector2(0.0f, 0.0f);
            }
            int nIndex = mLocalPlayer.HoleIndex;
            if (nIndex >= kPosSet.Count)
            {
                nIndex = 0; // 避免服务器网络同步问题
                UnityEngine.Debug.LogError("GetPlayerConfigPos: Get Player's PosIndex Error.");
            }
            Vector2 kPos = kPosSet[nIndex];
            return new Vector2(kPos.x, kPos.y);
        }

        /// <summary>
        /// Start position for a robot's hole, or zero with an error log when the section has too
        /// few positions.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Vector2 GetConfigPos(byte btHoleIdx)
        {
            List<Vector2> kPosSet = mCurSectionData.section.mPosSet;
            if (kPosSet.Count <= btHoleIdx)
            {
                UnityEngine.Debug.LogError("获取了section里面不存在的位置:" + btHoleIdx);
                return new Vector2(0.0f, 0.0f);
            }

            return kPosSet[btHoleIdx];
        }

        /// <summary>
        /// Intersects the line through linePos along lineDir with the plane through planePos with
        /// normal planeDir, returning x, y and z, or null when the line is parallel to the plane.
        /// The line parameter is n·(P − L) / n·d. A line from (2, 0, 5) along (0, 0, −1) meets the
        /// plane z = 1 at t = −4 / −1 = 4, giving (2, 0, 1).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private float[] LineCrossPlanePoint(Vector3 linePos, Vector3 lineDir, Vector3 planePos, Vector3 planeDir)
        {
            // planePos and planeDir on the plane
            float V1 = Vector3.Dot(lineDir, planeDir);
            if (V1 == 0)
            {
                return null;
            }

            float[] kRet = new float[3];
            float V2 = planeDir.x * (planePos.x - linePos.x) + planeDir.y * (planePos.y - linePos.y) + planeDir.z * (planePos.z - linePos.z);
            V2 = V2 / V1;
            kRet[0] = linePos.x + lineDir.x * V2;
            kRet[1] = linePos.y + lineDir.y * V2;
            kRet[2] = linePos.z + lineDir.z * V2;

            return kRet;
        }


        /// <summary>
        /// Limits camera x for a section spanning fLeft to fRight. Rays from the camera through the
        /// bottom-left and bottom-right screen corners give two directions. Lines along them,
        /// starting from each wall at the instance's far z edge, are intersected with the plane at
        /// the camera's starting z, and the two x values become the camera limits.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetCameraClamp(float fLeft, float fRight)
        {
            CameraControl kControl = Game.GetInstance().MainInterface.GetCameraControl();
            if (kControl == null)
            {
                return;
            }
            // 设定这个副本的其实范围
            Rect kIsntRange = Game.GetInstance().CurInstanceRange;
            Camera cam = kControl.gameObject.GetComponent<Camera>();
            // ScreenToWorldPoint at depth 10 gives a point on the corner ray; subtracting the
            // camera position gives the ray direction.
            Vector3 kPos1 = cam.ScreenToWorldPoint(new Vector3(0.0f, 0.0f, 10.0f));
            Vector3 kStep = kPos1 - cam.transform.position;
            Vector3 kTmpWallPos = new Vector3(fLeft, 0, kIsntRange.yMax);
            float[] Ret1 = LineCrossPlanePoint(kTmpWallPos, kStep, new Vector3(0, 0, kControl.InitPos.z), new Vector3(0, 0, 1));

            // A parallel ray gives no intersection, and the limits fall back to the walls widened
            // by 6.5: MinX = fRight + 6.5 and MaxX = fLeft − 6.5.
            if (Ret1 == null)
            {
                kControl.MinX = fRight + 6.5f;
                kControl.MaxX = fLeft - 6.5f;
                return;
            }

            float fMin = Ret1[0];

            kPos1 = cam.ScreenToWorldPoint(new Vector3(Screen.width, 0.0f, 10.0f));
            kStep = kPos1 - cam.transform.position;
            kTmpWallPos = new Vector3(fRight, 0, kIsntRange.yMax);
            float[] Ret3 = LineCrossPlanePoint(kTmpWallPos, kStep, new Vector3(0, 0, kControl.InitPos.z), new Vector3(0, 0, 1));
            if (Ret3 == null)
            {
                kControl.MinX = fRight + 6.5f;
                kControl.MaxX = fLeft - 6.5f;
                return;
            }

            float fMax1 = Ret3[0];

            // If the left-wall value is below the right-wall value, it is raised to it, so MaxX
            // here is never smaller than MinX.
            if (fMin < fMax1)
            {
                fMin = fMax1;
            }

            kControl.MaxX = fMin;
            kControl.MinX = fMax1;

            // Map x bounds are widened to -1000..1000 after the camera is clamped.
            Game.GetInstance().MainInterface.MapSizeMin.x = -1000.0f;
            Game.GetInstance().MainInterface.MapSizeMax.x = +1000.0f;
        }

        /// <summary>
        /// Starts the fight UI and countdown when the server confirms loading: plays Go and clears
        /// the low-signal hint. For time-limited difficulties it replaces the countdown with
        /// use_time seconds in milliseconds, so 300 gives 300000. The start event carries that
        /// time, or -1 for no limit. mCurHardData must already be loaded.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void __start()
        {
            ui.UIInstanceWindow kInst = (ui.UIInstanceWindow)ui.UIManager.GetInstance().GetWindow("UIInstanceWindow");
            if (kInst != null)
            {
                kInst.Go();
            }
            ui.UIInstanceWindow kWindow = (ui.UIInstanceWindow)ui.UIManager.GetInstance().GetWindow("UIInstanceWindow");
            if (kWindow != null && mCurInstanceType == (byte)Instance.Type.IT_ArenaTransfer)
            {
                kWindow.SetLowSignle(false);
            }

            int remainTime;
            if (mCurHardData.is_time_limit)
            {
                // countdown
                if (mRemainTime != null)
                {
                    mRemainTime.Destroy();
                    mRemainTime = null;
                }

                remainTime = mCurHardData.use_time * 1000;
                mRemainTime = new Timer(remainTime, false);
            }
            else
            {
                remainTime = -1; // means this instance has not time limited
            }

            ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_PVEINST_START, new CEventBaseArgs(remainTime));
        }

        /// <summary>
        /// Pauses through the PAUSE event. When the current child state does not accept it, the
        /// request is deferred through mDoPause and handled by the next InPlay update.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void __pause()
        {
            bool bRet = mMachine.React((uint)PlayingInstanceStateID.PIS_PAUSE);
            if (!bRet)
            {
                // React fail, then by msg
                mDoPause = true;
            }
        }

        /// <summary>
        /// A time other than -1 replaces the countdown with that many milliseconds; -1 unpauses the
        /// existing one. The resume event carries the same value, then RESUME is fired, and a
        /// failure is only logged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void __resume(int time)
        {
            if (time != -1)
            {
                if (mRemainTime != null)
                {
                    mRemainTime.Destroy();
                    mRemainTime = null;
                }
                mRemainTime = new Timer(time, false);
            }
            else
            {
                if (mRemainTime != null)
                {
                    mRemainTime.Pause = false;
                }
            }

            ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_PVEINST_RESUME, new CEventBaseArgs(time));

            bool bRet = mMachine.React((uint)PlayingInstanceStateID.PIS_RESUME);
            if (!bRet)
            {
                UnityEngine.Debug.LogError("Resume Inst Failed.");
            }
        }

        /// <summary>
        /// Ready timer tick. Does nothing while time remains, then sends ReqPVEGameSceneLoaded and
        /// stamps mfSendLoadedTime for the low-signal check. The timer itself is destroyed when
        /// LoadRes exits or a new countdown starts.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void OnReadyTimeUpdate(float remainTime)
        {
            Game.GetInstance().Log("<<<StateUpdate_LoadRes ReadyCountdown 333");
            if (remainTime > 0)
            {
                return;
            }

            ReqPVEGameSceneLoaded kMsg = new ReqPVEGameSceneLoaded();
            NetClient.GetInstance().SendData(kMsg.ToBin());
            mfSendLoadedTime = Time.time;
            Game.GetInstance().Log("<<<ReqPVEGameSceneLoaded");
        }

        /// <summary>
        /// Periodic check during WalkWait. While HasDropEntityEmpty returns true, it picks up all
        /// money and shortens the cycle to 1 second; otherwise it moves on once no cross remains.
        /// </summary>
        private void OnWalkWaitTimeUpdate(SingleTimer kArgs)
        {
            DropEntityManager bm = DropEntityManager.GetInstance();
            if (bm.HasDropEntityEmpty())
            {
                bm.PickAllMoney();
                if (mkWalkWaitCheckTimer != null)
                {
                    mkWalkWaitCheckTimer.mfCycle = 1f;
                }
                return;
            }

            if(CrossObj == null)
            {
                mMachine.React((uint)PlayingInstanceStateID.PIS_START_TRANSFER);
            }
        }

        /// <summary>
        /// WalkWait timeout: moves on even if crosses remain.
        /// </summary>
        private void OnWalkWaitTimeup(SingleTimer kArgs)
        {
            mMachine.React((uint)PlayingInstanceStateID.PIS_START_TRANSFER);
        }

        #region 掉落物

        /// <summary>
        /// Pickup callback for silver. Shows the amount stored on the entity, plays the coin effect
        /// on the local player, and plays a pickup sound if it loads.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void MonsterDeadMoneyPicked(DropEntityBase kEntity)
        {
            int data = (int)kEntity.mkData;
            ui.UIManager.GetInstance().UIMain.ShowPickedEntityCount(DropType.SILVER, (uint)data);
            // effect
            EffectEmitter kEmitter = EffectManager.GetInstance().GetEffectEmitter(
               "base/effects/jinbi/jinbi1_2_p.prefab");
            kEmitter.CreateInstance(PickMoneyEffectInitCB);

            // sound
            AudioClip pSound1 = Resources.Load("UI/Sound/pick01") as AudioClip;
            if (null != pSound1)
            {
                NGUITools.PlaySound(pSound1);
            }
        }

        /// <summary>
        /// Attaches the effect to the local player at its origin with unit scale and no rotation,
        /// and destroys it after 5 seconds.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PickMoneyEffectInitCB(GameObject go)
        {
            if (go == null)
            {
                return;
            }

            go.transform.parent = Game.GetInstance().GetLocalPlayer().transform;
            go.transform.localPosition = Vector3.zero;
            go.transform.localScale = Vector3.one;
            go.transform.localRotation = Quaternion.identity;

            DestroyByTimeComponent kDestroyByTime = go.AddComponent<DestroyByTimeComponent>();
            if (kDestroyByTime != null)
            {
                kDestroyByTime.TimeCount = 5.0f;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void MonsterDeadExpPicked(DropEntityBase kEntity)
        {

            int data = (int)kEntity.mkData;
            // Tunnel instances count exp as team exp, others as player exp.
            if (Game.GetInstance().CurInstanceType == (byte)Instance.Type.IT_Tunnel)
            {
                ui.UIManager.GetInstance().UIMain.ShowPickedEntityCount(DropType.TEAM_EXP, (uint)data);
            }
            else
            {
                ui.UIManager.GetInstance().UIMain.ShowPickedEntityCount(DropType.EXP, (uint)data);
            }
            
            ui.UIInstanceWindow kWindow = ui.UIManager.GetInstance().GetWindow<ui.UIInstanceWindow>();
            kWindow.ShowExpPickedEffect();
            AudioClip pSound2 = Resources.Load("UI/Sound/pick02") as AudioClip;
            if (null != pSound2)
            {
                NGUITools.PlaySound(pSound2);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void MonsterDeadHonorPicked(DropEntityBase kEntity)
        {
            int data = (int)kEntity.mkData;
            // Tunnel instances count honor as team honor.
            if (Game.GetInstance().CurInstanceType == (byte)Instance.Type.IT_Tunnel)
            {
                ui.UIManager.GetInstance().UIMain.ShowPickedEntityCount(DropType.TEAM_HONOR, (uint)data);
            }
            else
            {
                ui.UIManager.GetInstance().UIMain.ShowPickedEntityCount(DropType.HONOR, (uint)data);
            }

            AudioClip pSound2 = Resources.Load("UI/Sound/pick02") as AudioClip;
            if (null != pSound2)
            {
                NGUITools.PlaySound(pSound2);
            }
        }

        // 杀怪后掉落银币
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void MonsterDeadAddMoneyEntity(Actor act)
        {
            // Drops silver only while the total so far plus 1.2 times the per-drop amount stays
            // under the cap; since a drop is at most 119% of the base, the running total stays
            // below the cap. With a cap of 1000 and 50 per drop: at 930 dropped, 930 + 60 = 990
            // allows a drop; at 950, 1010 does not.
            if (mDropData.mHavenDropSilver + mDropData.mPerDropSilver * 1.2f < mDropData.mMaxDropSilver)
            {
                // The amount is scaled by 80 to 119 percent with integer division: 50 at 113
                // percent gives 56.
                int RealVlaue = (mDropData.mPerDropSilver * RandomDropNearMoneyValue()) / 100 ;

                DropEntityManager.GetInstance().AddDropEntity(DropType.SILVER, act.transform.position, MonsterDeadMoneyPicked, RealVlaue);
                mDropData.mHavenDropSilver += RealVlaue;
               
            }
        }

        #endregion

        // 当某个actor死亡处理
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnMonsterDead(CEventBaseArgs arg)
        {
            // Handles a monster death. Schedules the actor's removal in 3 seconds, lowers the live
            // count, spawns drops, and checks for the instance's end, the boss's death and the
            // boss-death story.
            CEventObjectArgs kArgs = (CEventObjectArgs)arg;
            UnitID kUnitID = kArgs.UID;
            Actor monster = Game.GetInstance().MainInterface.GetActor(kUnitID);
            if (monster != null)
            {
                // AI is detached at once, so the dying actor stops acting during the 3-second
                // removal delay.
                monster.SetAI(null);
                Game.GetInstance().MainInterface.DestroyActor(kUnitID, 3.0f);

                // 减当前刷怪行为的视野内的怪物
                mCurSectionData.monsterCurNum--;
                // The live count is clamped at zero with a log.
                if( mCurSectionData.monsterCurNum < 0 )
                {
                    Debug.Log("Monster num can not less zero.");
                    mCurSectionData.monsterCurNum = 0;
                }

                #region 怪物刷新掉落控制
                // Rolled for every kill but used only for non-boss monsters.
                int randomscale = RandomDropRes();

                #region 杀死怪一定掉的

                // The difficulty's boss always drops silver, subject to the cap, plus exp and
                // honor.
                if (mCurHardData.boss == monster.TypeIdx)
                {
                    MonsterDeadAddMoneyEntity(monster);
                    DropEntityManager.GetInstance().AddDropEntity(DropType.EXP, monster.transform.position, MonsterDeadExpPicked, mDropData.mPerDropExp);
                    DropEntityManager.GetInstance().AddDropEntity(DropType.HONOR, monster.transform.position, MonsterDeadHonorPicked, mDropData.mPerDropHonor);
                }

                #endregion


                #region 杀死怪之后的概率掉落

                else
                {
                    int random1 = UnityEngine.Random.Range(1, 100);
                    // Non-boss monsters: a 1..99 roll of 40 or less allows drops, and the earlier
                    // RandomDropRes roll then sets how many kinds; a scale of 0 drops nothing. The
                    // two rolls are independent, so a kill drops something with chance 40/99 ×
                    // 59/99.
                    if (random1 <= DropRandom)
                    {
                        int random2 = RandomOneTwoThree();

                        if (randomscale == 1)
                        {
                            // One kind: 1..33 gives silver, 34..67 exp, 68..99 honor.
                            if (random2 <= 33)
                            {
                                MonsterDeadAddMoneyEntity(monster);
                            }
                            else if (random2 > 33 && random2 <= 67)
                            {
                                DropEntityManager.GetInstance().AddDropEntity(DropType.EXP, monster.transform.position, MonsterDeadExpPicked, mDropData.mPerDropExp);
                            }
                            else
                            {
                                DropEntityManager.GetInstance().AddDropEntity(DropType.HONOR, monster.transform.position, MonsterDeadHonorPicked, mDropData.mPerDropHonor);
                            }
                        }
                        else if (randomscale == 2)
                        {
                            MonsterDeadAddMoneyEntity(monster);
                            DropEntityManager.GetInstance().AddDropEntity(DropType.EXP, monster.transform.position, MonsterDeadExpPicked, mDropData.mPerDropExp);
                        }

                        else if (randomscale == 3)
                        {
                            MonsterDeadAddMoneyEntity(monster);
                            DropEntityManager.GetInstance().AddDropEntity(DropType.EXP, monster.transform.position, MonsterDeadExpPicked, mDropData.mPerDropExp);
                            DropEntityManager.GetInstance().AddDropEntity(DropType.HONOR, monster.transform.position, MonsterDeadHonorPicked, mDropData.mPerDropHonor);
                        }
                    }
                }

                #endregion


                #endregion

                // 最后的怪死亡后保持结算的状态
                if (mCurLevelID == mCurHardData.mLevels.Count - 1 &&
                    mCurSectionID == mCurLevelData.mSections.Count - 1 &&
                    mCurSectionData.monsterCreatedNum == mCurSectionData.monsterTotalNum && mCurSectionData.monsterCurNum == 0 && 
                    Game.GetInstance().CurInstanceType == (byte)Instance.Type.IT_ArenaProtect)
                {
                    // Last level, last section, all planned monsters created and none alive, in
                    // ArenaProtect: slow motion at 0.35 with the physics step rescaled to 0.007
                    // seconds, then the post-kill delay.
                    Time.timeScale = 0.35f;
                    Time.fixedDeltaTime = 0.02f * Time.timeScale;

                    // 状态切换到最后一个怪死亡
                    mMachine.React((uint)PlayingInstanceStateID.PIS_CLEAR_ENEMIES);
                }

                // boss死后
                if (mCurHardData.pass_type == 2 && mCurHardData.boss == monster.TypeIdx 
                    && Game.GetInstance().CurInstanceType == (byte)Instance.Type.IT_ArenaProtect)
                {                    
                    // A pass type 2 difficulty also ends the fight when its boss dies; Update then
                    // kills the remaining monsters.
                    mBossDied = true;
                    Time.timeScale = 0.35f;
                    Time.fixedDeltaTime = 0.02f * Time.timeScale;

                    // 状态切换到最后一个怪死亡
                    mMachine.React((uint)PlayingInstanceStateID.PIS_CLEAR_ENEMIES);
                }

                mTmpActor = monster;

                // NPC死亡出剧情弹窗
                if (mInstStorys != null)
                {
                    // A BOSS_DIE story naming this monster type opens the story window and pauses;
                    // the timer keeps running during that pause.
                    DBStory.Story tmpStory = GetStoryByType(DBStory.DialogType.BOSS_DIE);
                    if (tmpStory != null && tmpStory.boos_id == monster.TypeIdx)
                    {
                        ui.UIBaseWindow plot_ui = ui.UIManager.GetInstance().GetWindow("UIInstStoryWindow");
                        if (plot_ui == null)
                        {
                            plot_ui = ui.UIManager.GetInstance().CreateWindow("UIInstStoryWindow");
                        }
                        if (plot_ui != null)
                        {
                            ((ui.UIInstStoryWindow)plot_ui).SetStoryData(tmpStory);
                        }
                        mGameEndRep = null;
                        mEndReason = null;
                        mPauseReason = PauseReason.REASON_INSTSTORY;
                        mPauseStoryType = DBStory.DialogType.BOSS_DIE;
                        __pause();
                    }
                }
            }
        }

        /// <summary>
        /// Counts a monster created from a remote notice toward the section's live and created
        /// totals. On the host in ArenaTransfer it becomes a GVE local monster. The actor must be a
        /// Monster.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnRemoterMonsterCreate(CEventBaseArgs arg)
        {
            CEventObjectArgs kArgs = (CEventObjectArgs)arg;
            UnitID kUnitID = kArgs.UID;
            Monster monster = (Monster)Game.GetInstance().MainInterface.GetActor(kUnitID);
            if (mIsMainMachine && mCurInstanceType == (byte)Instance.Type.IT_ArenaTransfer)
            {
                monster.SetMonsterType(Monster.MonsterType.GVELocalMonster);
            }

            mCurSectionData.monsterCurNum++;
            mCurSectionData.monsterCreatedNum++;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnLeaveAOI(CEventBaseArgs arg)
        {
            CEventObjectArgs kArgs = (CEventObjectArgs)arg;
            // Forgets a player's attributes when it leaves the area of interest; ignored when
            // nothing is recorded.
            if (mPlayersData == null || mPlayersData.Count < 1)
            {
                return;
            }
            PlayerAttr pAttr = null;
            if (mPlayersData.TryGetValue(kArgs.UID, out pAttr))
            {
                mPlayersData.Remove(kArgs.UID);
            }
        }

        // 当某个角色死亡处理
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnPlayerDead(CEventBaseArgs arg)
        {
            // For the local player: ends trust mode, pauses the countdown, and either offers a
            // relive while any remain or reports the player over and shows the failure window. For
            // any player, the camera moves off the dead actor to another living player.
            CEventObjectArgs kArgs = (CEventObjectArgs)arg;
            UnitID kUnitID = kArgs.UID;
            Game kGame = Game.GetInstance();

            // 如果死了是主角
            if (kUnitID.obj_idx == Game.GetInstance().LocalPlayerID.obj_idx)
            {
                LocalPlayer kLocalPlayer = Game.GetInstance().GetLocalPlayer() as LocalPlayer;
                if (mInTrust && kLocalPlayer != null)
                {
                    kLocalPlayer.ActiveAI(false);
                    mInTrust = false;
                    Game.GetInstance().EnableInput(true);
                    ui.UIBaseWindow kBaseWindow = ui.UIManager.GetInstance().GetWindow("UIInstanceWindow");
                    if (kBaseWindow != null)
                    {
                        ((ui.UIInstanceWindow)(kBaseWindow)).SetTrustStatus(false);
                    }
                }

                // 暂停计时
                if (mRemainTime != null)
                {
                    mRemainTime.Pause = true;
                }
                // ArenaProtect also fires the pause event and stops damage; other types keep both.
                if (kGame.CurInstanceType == (byte)Instance.Type.IT_ArenaProtect)
                {
                    ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_PVEINST_PAUSE, new CEventBaseArgs());
                    SetAttackDamage(false);
                }

                if (mReliveCount > 0)
                {
                    RepGameEnd kRep = new RepGameEnd();
                    kRep.result = 0;

                    {
                        // The losing report is stored as the last battle result before the relive
                        // window opens.
                        var kDBActor = DBActor.GetInstance();
                        kDBActor.LastBattleResult = kRep;
                        kDBActor.LastInstanceID = Game.GetInstance().CurSceneTypeID;
                    }

                    ShowReliveWindow(kRep);
                }
                else
                {
                    // No relives left: the server gets ReqPlayerOver with the count of hits taken,
                    // then the failure window opens with reason OVER.
                    ReqPlayerOver kMsg = new ReqPlayerOver();
                    kMsg.under_attack_count = BeattackCounter.GetInstance().Count;
                    NetClient.GetInstance().SendData(kMsg.ToBin());

                    RepGameEnd kRep = new RepGameEnd();
                    kRep.result = 0;
                    ui.UIInstRewardWindow.FailReason kReason = new ui.UIInstRewardWindow.FailReason();
                    kReason.reasonType = ui.UIInstRewardWindow.ReasonType.OVER;
                    kReason.reasonParam = 0;
                    ShowFaildWnd(kRep, kReason);
                }
            }

            Actor kActor = Game.GetInstance().MainInterface.GetActor(kUnitID);
            if (kActor != null)
            {
                if (!kActor.IsDead())
                {
                    Game.GetInstance().Log("Stupid! Why the player is not dead?");
                }

                Transform targetTransform = kGame.MainInterface.GetCameraControl().Target;
                if (targetTransform == null)
                {
                    return;
                }
                Player kCamPlayer = targetTransform.GetComponent<Player>();
                if (kCamPlayer == null)
                {
                    return;
                }

                // When the camera follows the dead actor, it switches to a living player. Each
                // match overwrites the last, so the last living player enumerated wins.
                if (kCamPlayer.UID.obj_idx == kActor.UID.obj_idx)
                {
                    // 换摄像头目标
                    Dictionary<UnitID, Actor> kPlayerSet = Game.GetInstance().MainInterface.PlayerSet;
                    foreach (var kPlayer in kPlayerSet.Values)
                    {
                        if (!kPlayer.IsDead() && kPlayer.UID.obj_idx != kActor.UID.obj_idx)
                        {
                            Game.GetInstance().MainInterface.GetCameraControl().Target = kPlayer.transform;
                        }
                    }
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ShowReliveWindow(RepGameEnd kRep)
        {
            ui.UIInstRewardWindow.FailReason kReason = new ui.UIInstRewardWindow.FailReason();
            kReason.reasonType = ui.UIInstRewardWindow.ReasonType.DEAD;
            // Failure window with reason DEAD and the relives left as its parameter.
            kReason.reasonParam = mReliveCount;
            ShowFaildWnd(kRep, kReason);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowFaildWnd(RepGameEnd kRep, ui.UIInstRewardWindow.FailReason kReason)
        {
            // Reuses or creates the reward window and shows it with the report and reason.
            ui.UIInstRewardWindow kRewardWnd = (ui.UIInstRewardWindow)ui.UIManager.GetInstance().GetWindow("UIInstRewardWindow");
            if (kRewardWnd == null)
            {
                kRewardWnd = (ui.UIInstRewardWindow)ui.UIManager.GetInstance().CreateWindow("UIInstRewardWindow");
            }
            kRewardWnd.SetBattleResult(kRep, kReason);
            kRewardWnd.Show();
        }

        #region 传送相关

        /// <summary>
        /// Handles portal triggers. A reset-level portal touched by the local player allows the
        /// level-exit walk to finish. A cross is applied locally in ArenaProtect, or requested from
        /// the server in ArenaTransfer and Tunnel.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnEnterPortal(CEventBaseArgs args)
        {
            CEventTransferArgs kArgs = (CEventTransferArgs)args;
            if (kArgs.Type == PortalType.PT_ResetLevel)
            {
                if (kArgs.TargetActor is LocalPlayer)
                {
                    mbCanTransToNext = true;
                }
            }
            else if (kArgs.Type == PortalType.PT_Cross)
            {
                if(mCurInstanceType == (byte)Instance.Type.IT_ArenaProtect)
                {
                    var kActor = kArgs.TargetActor;
                    uint kUID = kArgs.TargetID;
                    // Only crosses still in the table count. The actor gets the aura of the first
                    // cross config with that ID, then the trigger child is removed and the object
                    // destroyed after 2.2 seconds, as for a server clear.
                    if (mCurSectionData != null && mCurSectionData.mCrossObjects.ContainsKey(kUID))
                    {
                        foreach (DBInstance.Instance.Hard.Level.Section.Cross i in mCurSectionData.section.mCrosses)
                        {
                            if (i.ID == kUID)
                            {
                                kActor.AuraCtrl.AddAura(kActor.UID, i.aura_id);
                                break;
                            }
                        }

                        GameObject kCrossObj = mCurSectionData.mCrossObjects[kUID];
                        Main.DestroyObjImmediate(kCrossObj.transform.FindChild("Cross").gameObject);
                        mCurSectionData.mCrossObjects.Remove(kUID);

                        DestroyByTimeComponent tempCmpnt = kCrossObj.AddComponent<DestroyByTimeComponent>();
                        tempCmpnt.TimeCount = 2.2f;
                    }
                }
                else if (mCurInstanceType == (byte)Instance.Type.IT_ArenaTransfer || mCurInstanceType == (byte)Instance.Type.IT_Tunnel)
                {
                    // Networked types ask the server, whose clear-cross notice then removes the
                    // object.
                    ReqPickupCross kReq = new ReqPickupCross();
                    kReq.unit_idx = kArgs.TargetActor.UID;
                    kReq.cross_idx = kArgs.TargetID;
                    NetClient.GetInstance().SendData(kReq.ToBin());
                }
            }
        }

        #endregion

        /// <summary>
        /// Toggles trust mode only while the outer machine's current state has InPlay as its active
        /// child. Turning it on hands the local player to its AI and disables input; turning it off
        /// does the reverse, and the instance window shows the status.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnPlayerTrust(CEventBaseArgs data)
        {
            LocalPlayer kLocalPlayer = Game.GetInstance().GetLocalPlayer() as LocalPlayer;
            if (kLocalPlayer != null && mMachine.GetCurState().GetChild().GetID() == (uint)PlayingInstanceStateID.PIS_INPLAY)
            {
                // 托管切换
                if (mInTrust)
                {
                    kLocalPlayer.ActiveAI(false);
                    mInTrust = false;
                    Game.GetInstance().EnableInput(true);
                    ui.UIBaseWindow kBaseWindow = ui.UIManager.GetInstance().GetWindow("UIInstanceWindow");
                    if (kBaseWindow != null)
                    {
                        ((ui.UIInstanceWindow)(kBaseWindow)).SetTrustStatus(false);
                    }
                }
                else
                {
                    kLocalPlayer.ActiveAI(true);
                    mInTrust = true;
                    Game.GetInstance().EnableInput(false);
                    ui.UIBaseWindow kBaseWindow = ui.UIManager.GetInstance().GetWindow("UIInstanceWindow");
                    if (kBaseWindow != null)
                    {
                        ((ui.UIInstanceWindow)(kBaseWindow)).SetTrustStatus(true);
                    }
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnStoryEnd(CEventBaseArgs data)
        {
            // Restores the control panel and continues by story type. The start story leads to its
            // guide or the countdown, boss stories resume from the pause, and the end story shows
            // the result and completes the instance.
            ui.UIBaseWindow kInst2 = ui.UIManager.GetInstance().GetWindow("UIInstanceWindow");
            if (kInst2 != null)
            {
                ((ui.UIInstanceWindow)kInst2).SetControlPanelVisible( true );
            }

            DBStory.Story pStory = (DBStory.Story)data.arg;
            switch (pStory.dialog_type)
            { 
                case (byte)DBStory.DialogType.INSTANCE_START:
                case (byte)DBStory.DialogType.OPEN_INSTANCE_GUIDE:
                    DBGuide pGuide = DBManager.GetInstance().GetDB<DBGuide>();
                    // A TT_INSTANCE guide triggered by this story runs first; OnGuideEnd starts
                    // the countdown when it ends.
                    DBGuide.Guide kGuide = pGuide.GetGuideByTriger((byte)DBGuide.TrigeType.TT_INSTANCE, pStory.id);
                    if (kGuide != null)
                    {
                        GuideManager.GetInstance().AddHintGuide(kGuide);
                    }
                    else
                    {
                        ReadyCountdown();
                    }
                    break;
                case (byte)DBStory.DialogType.BOSS_CRERTE:
                case (byte)DBStory.DialogType.BOSS_DIE:
                    // 断开pause
                    __resume(-1);
                    break;
                case (byte)DBStory.DialogType.INSTANCE_END:
                    // mGameEndRep must be set, as it is when WaitServer played this story.
                    if (mGameEndRep.result == 1)
                    {
                        ui.UIInstanceWindow kBaseWindow = (ui.UIInstanceWindow)ui.UIManager.GetInstance().GetWindow("UIInstanceWindow");
                        if (kBaseWindow != null)
                        {
                            kBaseWindow.Hide();
                        }
                        // 赢了震屏
                        ShowEveryBoddyVictory(1);
                    }

                    // Resuming leaves the story pause for InPlay, from which FINISH_INSTANCE below
                    // reaches Complete.
                    __resume(-1);

                    // 弹出结果界面
                    ui.UIInstRewardWindow kRewardWnd = (ui.UIInstRewardWindow)ui.UIManager.GetInstance().GetWindow("UIInstRewardWindow");
                    if (kRewardWnd == null)
                    {
                        kRewardWnd = (ui.UIInstRewardWindow)ui.UIManager.GetInstance().CreateWindow("UIInstRewardWindow");
                    }
                    if (kRewardWnd != null)
                    {
                        Time.timeScale = 1.0f;
                        Time.fixedDeltaTime = 0.02f * Time.timeScale;
                        kRewardWnd.SetBattleResult(mGameEndRep);
                        kRewardWnd.Show();

                    }

                    mMachine.React((uint)PlayingInstanceStateID.PIS_FINISH_INSTANCE);

                    //过关以后暂停计时
                    if (mRemainTime != null)
                    {
                        mRemainTime.Pause = true;
                    }
                    ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_PVEINST_PAUSE, new CEventBaseArgs());

                    break;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnGuideEnd(CEventBaseArgs data)
        {
            DBGuide.Guide pGuide = (DBGuide.Guide)data.arg;
            // Only guides triggered by the instance start the ready countdown; a null guide is
            // ignored.
            if (pGuide == null)
            {
                return;
            }
            switch (pGuide.triger_type)
            {            
                case (byte)DBGuide.TrigeType.TT_INSTANCE:
                    ReadyCountdown();
                    break;
                default:
                    break;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnCrossBucketBreak(CEventBaseArgs data)
        {
            CEventBreakableparam breakInfo = (data as CEventBreakableparam);
            uint uiUID = breakInfo.muiBreakableID;
            // In ArenaProtect a broken cross bucket breaks locally; other types report it and wait
            // for the server's broken notice.
            if (mCurInstanceType == (byte)Instance.Type.IT_ArenaProtect)
            {
                if (mCurSectionData != null && mCurSectionData.mCrossObjects.ContainsKey(uiUID))
                {
                    GameObject kCrossObj = mCurSectionData.mCrossObjects[uiUID];
                    kCrossObj.transform.FindChild("Breakable").GetComponent<BreakableCompnent>().Break();
                }
            }
            else
            {
                ReqCrossBroken kReq = new ReqCrossBroken();
                kReq.cross_idx = uiUID;
                NetClient.GetInstance().SendData(kReq.ToBin());
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnExitInstance(CEventBaseArgs data)
        {
            // Leaving the instance stops ping updates.
            mCanPing = false;        
        }

        #region 数据抽象

        // 这些数据结构暂时支持1人进入的状态
        public class SectionData
        {
            /// <summary>
            /// Config record of the section being played.
            /// </summary>
            public DBInstance.Instance.Hard.Level.Section section;
            /// <summary>
            /// Planned monsters for the section and the on-screen maximum, both from config.
            /// </summary>
            public int monsterTotalNum;
            public int monsterMaxDisNum;
            /// <summary>
            /// Monsters alive and created so far. CreateMonster and remote creations raise both,
            /// and deaths lower the live count.
            /// </summary>
            public int monsterCurNum;
            public int monsterCreatedNum;
            /// <summary>
            /// Spawn room computed by UpdateMonsterBrush.
            /// </summary>
            public int monsterCanCreate;
            /// <summary>
            /// Base ID for locally spawned monsters; the brush counter is added to it.
            /// </summary>
            public uint monsterStartID = 100;
            public GameObject leftPlane; // 走的地图左挡墙
            public GameObject rightPlane; // 走的地图右挡墙
            /// <summary>
            /// Spawned cross objects keyed by cross ID; entries leave on pickup or on a server
            /// clear.
            /// </summary>
            public Dictionary<uint, GameObject> mCrossObjects;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public SectionData()
            {
                monsterTotalNum = 0;
                monsterMaxDisNum = 0;
                monsterCurNum = 0;
                monsterCreatedNum = 0;
                monsterCanCreate = 0;
                monsterStartID = 100;
                leftPlane = null;
                rightPlane = null;
                mCrossObjects = new Dictionary<uint, GameObject>();
            }
        }

        /// <summary>
        /// Counter for monster IDs within a section, plus a throttle that lets UpdateMonsterBrush
        /// act at most once per second.
        /// </summary>
        private class MonsterBrushData
        {
            private float fCurTime;
            private float fNextTime;
            private float fDetalTime ;
            private int mCurMonsterInsID; // 怪唯一ID
            public int CurMonsterInsID
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get { return mCurMonsterInsID; }
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public MonsterBrushData()
            {
                fCurTime = Time.time;
                fNextTime = 0.0f;
                fDetalTime = 1.0f;
                mCurMonsterInsID = 0;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void IncreaseMonsterNum()
            {
                mCurMonsterInsID++;
            }


            [MethodImpl(MethodImplOptions.NoInlining)]
            public void ResetMonsterNum()
            {
                mCurMonsterInsID = 0;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public bool CanUpdate()
            {
                fCurTime = Time.time;
                // True at most once per fDetalTime: a call at 5.2 sets the next allowed time to
                // 6.2, so calls before then return false.
                if (fCurTime > fNextTime)
                {
                    fNextTime = fCurTime + fDetalTime;
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Drop amounts for the current section: per-drop base values, running totals and caps from
        /// BrushMonsterDropData. Only the silver total is checked against its cap.
        /// </summary>
        public class DropData
        {
            public int mPerDropExp;
            public int mPerDropSilver;
            public int mPerDropHonor;
            public int mHavenDropExp;
            public int mHavenDropSilver;
            public int mHavenDropHonor;
            public int mMaxDropExp;
            public int mMaxDropSilver;
            public int mMaxDropHonor;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public DropData()
            {
                mPerDropExp = 0;
                mPerDropSilver = 0;
                mPerDropHonor = 0;
                mHavenDropExp = 0;
                mHavenDropSilver = 0;
                mHavenDropHonor = 0;
                mMaxDropExp = 0;
                mMaxDropSilver = 0;
                mMaxDropHonor = 0;
            }

            /// <summary>
            /// Zeroes everything; LoadRes calls it before recomputing the budgets for each section.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void ResetValue()
            {
                mPerDropExp = 0;
                mPerDropSilver = 0;
                mPerDropHonor = 0;
                mHavenDropExp = 0;
                mHavenDropSilver = 0;
                mHavenDropHonor = 0;
                mMaxDropExp = 0;
                mMaxDropSilver = 0;
                mMaxDropHonor = 0;
            }
        }

        /// <summary>
        /// User data passed with an async cross prefab load: where to place the cross and which
        /// cross it is.
        /// </summary>
        private class CrossData
        {
            public Vector3 pos;
            public uint crossId;
        }

        #endregion
    }
}
