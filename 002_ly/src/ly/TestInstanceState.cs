/*
 * Runs a scripted combat instance as a parent state machine state. Enter looks up the instance's
 * first difficulty, level 0 and section 0 in the instance database and copies that section's
 * monster limits into shared counters. Init builds child states that run in this order: wait for
 * the scene load, place the player and initial monsters, spawn monsters while playing, auto-walk
 * to the next section or level, and finish. CreateMonster raises the alive and created counts, and
 * OnMonsterDead lowers the alive count through a client event. UpdateMonsterBrush reads both
 * counts to decide when a section is cleared and which transition fires next.
 */
using UnityEngine;
using System;
using System.Runtime.CompilerServices;
using zenvodor.app.unit;
using static ly.Game;
using ly.ui;
using ly.Maths;
using System.Collections.Generic;

namespace ly {
    public class TestInstanceState : fsm.Machine.State
    {
        /// <summary>
        /// Holds the counters for the current section. The same object is reused for every section:
        /// GetNextSection and GetNextLevel overwrite its section, limits and counts in place. The
        /// plane references stay set so the next resource load can destroy the old barriers.
        /// </summary>
        public class SectionData 
        {
            public GameObject               leftPlane;
            public GameObject               rightPlane;
            public DBInstance.Instance.Hard.Level.Section section;
            /// <summary>
            /// monsterTotalNum is the section's total spawn quota, taken from mMonsterCount.
            /// monsterMaxDisNum caps how many monsters may be alive at once, taken from
            /// mMonsterMaxCreate.
            /// </summary>
            public int                      monsterTotalNum;
            public int                      monsterMaxDisNum;
            public int                      monsterCurNum;
            public int                      monsterCreatedNum;
            /// <summary>
            /// Recomputed on every UpdateMonsterBrush call as min(quota left, free alive slots).
            /// </summary>
            public int                      monsterCanCreate;
            /// <summary>
            /// Base for monster instance IDs: each ID is this value plus the brush counter. The
            /// counter is reset on each resource load, so IDs restart from this base in every
            /// section.
            /// </summary>
            public uint                     monsterStartID;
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
            }
        }
        /// <summary>
        /// Throttles monster spawning to one tick per fDetalTime seconds and supplies the offset
        /// used in monster instance IDs.
        /// </summary>
        public class MonsterBrushData
        {
            float                          fCurTime;
            float                          fNextTime;
            float                          fDetalTime;
            int                            mCurMonsterInsID;

            public int CurMonsterInsID{
                get {
                    return mCurMonsterInsID;
                }
            }

            /// <summary>
            /// fNextTime starts at 0, so the first CanUpdate call succeeds as soon as Time.time is
            /// above zero.
            /// </summary>
            public MonsterBrushData()
            {
                fCurTime = Time.time;
                fNextTime = 0;
                fDetalTime = 1;
                mCurMonsterInsID = 0;
            }
            public void IncreaseMonsterNum()
            {
                mCurMonsterInsID++;
            }
            public void ResetMonsterNum()
            {
                mCurMonsterInsID = 0;
            }
            /// <summary>
            /// Each call reads the clock and, once the deadline has passed, pushes it fDetalTime
            /// ahead and returns true. Example: at time 3.2 with deadline 3.0 it returns true and
            /// sets the deadline to 4.2; every call before 4.2 then returns false.
            /// </summary>
            public bool CanUpdate()
            {
                fCurTime = Time.time;
                if (fCurTime > fNextTime)
                {
                    fNextTime = fCurTime + fDetalTime;
                    return true;
                }
                return false;
            }
        }
        /// <summary>
        /// The load-level child. Enter restores it as the active child, so every entry starts again
        /// from loading.
        /// </summary>
        fsm.Machine.State                           mInitChildState;
        LocalPlayer                                 mLocalPlayer;
        Transform                                   mPlayerTransform;
        private Dictionary<zenvodor.app.unit.UnitID, zenvodor.app.unit.PlayerAttr> mPlayersData;
        DBInstance                                  mDb;
        Vector3                                     mNextPos;
        DBInstance.Instance.Hard.Level              mCurLevelData;
        SectionData                                 mCurSectionData;
        MonsterBrushData                            mMonsterBrushData;
        List<GameObject>                            mMonsterList;
        /// <summary>
        /// When true, the next resource load places the player from section config. It is set after
        /// a scene load or a level change and cleared after a section change, where the player
        /// keeps the position it walked to.
        /// </summary>
        bool                                        mNeedResetStepPos;
        /// <summary>
        /// Set when walking starts; read on arrival to choose TR_NextSection or TR_NextLevel.
        /// </summary>
        bool                                        mHasNextSection;
        /// <summary>
        /// Only when this is true does UpdateMonsterBrush spawn monsters or report a cleared
        /// section; InitVar sets it to true.
        /// </summary>
        bool                                        mIsMainMachine; //是否主机
        uint                                        mInstanceID;
        /// <summary>
        /// Retry timer for the walk: TryRunTo is issued again every fWalkDetalTime seconds until
        /// the target is reached.
        /// </summary>
        float                                       fWalkNextTime;
        float                                       fWalkDetalTime;
        float                                       fWalkCurTime;
        int                                         mTotalLevel;
        int                                         mCurLevelID;
        int                                         mCurSectionID;
        /// <summary>
        /// Height used for every spawned monster. Config positions are 2D, and their y component
        /// becomes world z.
        /// </summary>
        float                                       mMonsterYPos;
        /// <summary>
        /// Queues a local monster of unit type 1 with the given ID and position. HoleIndex keeps
        /// only the low 8 bits of the ID, so 300 becomes 44. Counters and the list change only when
        /// creation succeeds.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CreateMonster(UInt32 monsterID, Vector3 monsterPos, bool createAI)
        {
            UnitCacheInfo sCache2 = new UnitCacheInfo();
            sCache2.UnitID.type = 1;
            sCache2.UnitID.obj_idx = monsterID;
            sCache2.AOIMonster.type_idx = 10001u;
            sCache2.PosBorn = monsterPos;
            sCache2.HoleIndex = (byte)monsterID;
            bool bSuccess = Game.GetInstance().MainInterface.CreateLocalMonster(sCache2, Quaternion.identity, createAI);
            if (bSuccess == false)
                return;
            Monster monster = (Monster)Game.GetInstance().MainInterface.GetActor(sCache2.UnitID);
            monster.CurLife = 10;
            // Kept in the list so KillAllMonster can destroy it later.
            mMonsterList.Add(monster.gameObject);
            mMonsterBrushData.IncreaseMonsterNum();
            // The created count drives the section quota; the alive count goes down again in
            // OnMonsterDead.
            mCurSectionData.monsterCreatedNum += 1;
            mCurSectionData.monsterCurNum += 1;
        }
        /// <summary>
        /// Returns 0 to keep playing, 1 to advance, and 2 when the whole run is finished. Example:
        /// quota 8, created 5, max alive 3, alive 2 gives 3 left and 1 free slot, so one monster
        /// can be created.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		public int UpdateMonsterBrush() {
            int leftMonsterNum = mCurSectionData.monsterTotalNum - mCurSectionData.monsterCreatedNum;
            int distance = mCurSectionData.monsterMaxDisNum - mCurSectionData.monsterCurNum;
            mCurSectionData.monsterCanCreate = Mathf.Min(leftMonsterNum, distance);
            // CanUpdate gates both the spawn and the cleared check, so at most one monster appears
            // per tick.
            if (mMonsterBrushData.CanUpdate())
            {
                if (mCurSectionData.monsterCanCreate > 0 && mIsMainMachine)
                {
                    uint monsterInsID = mCurSectionData.monsterStartID + (uint)mMonsterBrushData.CurMonsterInsID;
                    DBInstance.Instance.Hard.Level.Section.Camp sectionCamp;
                    // Spawn positions come from camp key 1 of the current section; a random entry
                    // is chosen.
                    mCurSectionData.section.mCamps.TryGetValue(1, out sectionCamp);
                    int nRandom = sectionCamp.mAddMonstersPos.Count;
                    Vector3 vecPos = (Vector3)sectionCamp.mAddMonstersPos[(int)ly.Maths.Random_.Range(0, nRandom)];
                    Vector3 pos = new Vector3(vecPos.x, mMonsterYPos, vecPos.y);
                    CreateMonster(monsterInsID, pos, true);
                }

                // The section counts as cleared only when its whole quota has been created and
                // none of those monsters are alive.
                if (mIsMainMachine && mCurSectionData.monsterCreatedNum >= mCurSectionData.monsterTotalNum && mCurSectionData.monsterCurNum == 0)
                {
                    // Returns 1 while any later level exists, even on the level's last section;
                    // StateEnter_WalkingToNext then tries the next section and falls back to the
                    // next level. On the final level it returns 1 only while sections remain, so 2
                    // comes only from the last section of the last level.
                    if (mCurLevelID < (mTotalLevel - 1))
                    {
                        return 1;
                    }
                    if (mCurSectionID < (mCurLevelData.mSections.Count - 1))
                    {
                        return 1;
                    }
                    UnityEngine.Debug.Log("<<<ReqPVEEnd");
                    return 2;
                }
            }
            return 0;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public TestInstanceState(UInt32 id, fsm.Machine machine) : base(id, machine) {
            Init();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public TestInstanceState(UInt32 id, fsm.Machine machine, fsm.Machine.State owner) : base(id, machine, owner) {
            Init();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        void Init()
        {
            // Each child shares this state's machine and has this state as its owner.
            fsm.Machine.State loadlevel = new fsm.Machine.State((uint)ECombatState.CS_LoadLevel, mMachine, this);
            fsm.Machine.State loadres   = new fsm.Machine.State((uint)ECombatState.CS_LoadRes, mMachine, this);
            fsm.Machine.State inPlay    = new fsm.Machine.State((uint)ECombatState.CS_InPlay, mMachine, this);
            fsm.Machine.State walknext  = new fsm.Machine.State((uint)ECombatState.CS_WaningToNext, mMachine, this);
            fsm.Machine.State gameComplete  = new fsm.Machine.State((uint)ECombatState.CS_COMPLETE, mMachine, this);

            loadlevel.SetEnterFunction(StateEnter_Loadlevel);
            loadlevel.SetUpdateFunction(StateUpdate_Loadlevel);

            loadres.SetEnterFunction(StateEnter_LoadRes);
            loadres.SetUpdateFunction(StateUpdate_LoadRes);

            inPlay.SetEnterFunction(StateEnter_InPlay);
            inPlay.SetUpdateFunction(StateUpdate_InPlay);

            walknext.SetEnterFunction(StateEnter_WalkingToNext);
            walknext.SetUpdateFunction(StateUpdate_WalkingToNext);

            gameComplete.SetEnterFunction(StateEnter_Complete);
            gameComplete.SetUpdateFunction(StateUpdate_Complete);
           
            // Both TR_NextSection and TR_NextLevel lead back to loadres, so every new section is
            // set up by the resource-load update. The complete state has no outgoing transition.
            loadlevel.AddTransition((uint)ETransition.TR_LoadRes, loadres);
            loadres.AddTransition((uint)ETransition.TR_InPlay, inPlay);
            inPlay.AddTransition((uint)ETransition.TR_WaningToNext, walknext);
            inPlay.AddTransition((uint)ETransition.TR_COMPLETE, gameComplete);
            walknext.AddTransition((uint)ETransition.TR_NextSection, loadres);
            walknext.AddTransition((uint)ETransition.TR_NextLevel, loadres);

            mInitChildState = loadlevel;
            SetChild(mInitChildState);

            // InitVar runs here and again on every Enter, so each entry gets a new section record,
            // brush timer and monster list.
            InitVar();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        void InitVar()
        {
            mLocalPlayer            = null;
            mPlayerTransform        = null;
            mPlayersData            = null;
            mDb                     = null;
            mNextPos                = new Vector3();
            mCurLevelData           = null;
            mCurSectionData         = new SectionData();
            mMonsterBrushData       = new MonsterBrushData();
            mMonsterList            = new List<GameObject>();
            mNeedResetStepPos       = false;
            mHasNextSection         = false;
            mIsMainMachine          = true;
            mInstanceID             = 20101;
            fWalkNextTime           = 0;
            fWalkDetalTime          = 2f;
            fWalkCurTime            = 0;
            mTotalLevel             = 0;
            mCurLevelID             = 0;
            mCurSectionID           = 0;
            mMonsterYPos            = 0.0200f;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        void ReleaseVar()
        {
            mLocalPlayer            = null;
            mPlayerTransform        = null;
            mPlayersData            = null;
            mDb                     = null;
            mCurLevelData           = null;
            mCurSectionData         = null;
            mMonsterBrushData       = null;
            mMonsterList            = null;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Update() {
            base.Update();
            if (Game.GetInstance().MainInterface.GetComponent<global::CameraControl>() != null)
            {
                Game.GetInstance().UpdateUnitCache(false);
            }
            if (sLastMonsterNum != mCurSectionData.monsterCurNum)
            {
                sLastMonsterNum = mCurSectionData.monsterCurNum;
                UnityEngine.Debug.Log("Monster Num:" + sLastMonsterNum.ToString());
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Enter() {
            if (mInitChildState != null)
            {
                SetChild(mInitChildState);
            }
            else
            {
                Debug.LogError("TestInstanceState's Child State is null.");
            }
            base.Enter();
            mInstanceID = Game.GetInstance().PendingSceneID;
            InitVar();

            // The death event is what lowers the alive count that UpdateMonsterBrush checks.
            ClientEventMgr.GetInstance().SubscribeClientEvent(ClientEvent.CE_MONSTERDEAD, OnMonsterDead);
            mDb = (DBInstance)DBManager.GetInstance().GetDB(typeof(DBInstance).Name);

            // The player map holds only the local player, keyed by a UID whose obj_idx is copied
            // from LocalPlayerID. It is passed to SetPlayerByConfig for placement.
            mPlayersData = new Dictionary<zenvodor.app.unit.UnitID, PlayerAttr>();
            zenvodor.app.unit.PlayerAttr unit1 = new zenvodor.app.unit.PlayerAttr();
            unit1.UID.obj_idx = Game.GetInstance().LocalPlayerID.obj_idx;
            mPlayersData[unit1.UID] = unit1;
            DBInstance.Instance instanceLevel;
            // Follows instance, first difficulty, level 0, then section 0. If any step is missing,
            // the chain stops and the counters stay at zero. mTotalLevel is set whenever the
            // difficulty exists.
            mDb.Instances.TryGetValue(mInstanceID, out instanceLevel);
            if (instanceLevel != null)
            {
                DBInstance.Instance.Hard hard = (DBInstance.Instance.Hard)instanceLevel.mHards[0];
                if (hard != null)
                {
                    DBInstance.Instance.Hard.Level level;
                    hard.mLevels.TryGetValue(0, out level);
                    mTotalLevel = hard.mLevels.Count;
                    if (level != null)
                    {
                        mCurLevelData = level;
                        DBInstance.Instance.Hard.Level.Section section;
                        level.mSections.TryGetValue(0, out section);
                        if (section != null)
                        {
                            mCurSectionData.section = section;
                            mCurSectionData.monsterMaxDisNum = section.mMonsterMaxCreate;
                            mCurSectionData.monsterTotalNum = section.mMonsterCount;
                            mCurSectionData.monsterCurNum = 0;
                            mCurSectionData.monsterCreatedNum = 0;
                        }
                    }
                }
            }
            // Level and section indices restart at 0 for the new run.
            mCurLevelID = 0;
            mCurSectionID = 0;

            ly.ui.UIManager.GetInstance().SwitchUI("UIInstanceWindow");

        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Exit() {
            base.Exit();
            ReleaseVar();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void StateEnter_Loadlevel(fsm.Machine.State s) {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void StateUpdate_Loadlevel(fsm.Machine.State s) {
            if (Game.GetInstance().GetLoadAsyncOp() == null)
                return;

            if (Game.GetInstance().GetLoadAsyncOp().isDone)
            {
                mNeedResetStepPos = true;
                mMachine.React((int)ETransition.TR_LoadRes);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void StateEnter_LoadRes(fsm.Machine.State s) {
            UnitCacheInfo sCache = new UnitCacheInfo();
            sCache.UnitID = Game.GetInstance().LocalPlayerID;
            sCache.CacheType = UnitCacheInfo.EType.ET_Create;
            sCache.PosBorn = new Vector3(5, 2, 3);
            sCache.IsMoving = false;
            sCache.UnitID.type = 0;
            sCache.AOIPlayer.type_idx = 0;
            Game.GetInstance().PushUnitCacheData(sCache);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void StateUpdate_LoadRes(fsm.Machine.State s) {
            if (!mNeedResetStepPos)
            {
                SetCameraClamp(mCurSectionData.section.mRangeMin, mCurSectionData.section.mRangeMax);
            }
            else
            {
                List<Vector2> vecPosSet = mCurSectionData.section.mPosSet;
                bool bSetSuccess = Game.GetInstance().MainInterface.SetPlayerByConfig(vecPosSet, mPlayersData);
                if (bSetSuccess == false)
                    return;
                SetCameraClamp(mCurSectionData.section.mRangeMin, mCurSectionData.section.mRangeMax);
                Game.GetInstance().MainInterface.GetCameraControl().Target =
                    Game.GetInstance().MainInterface.GetLocalPlayer().transform;
            }

            if (mLocalPlayer == null)
            {
                mLocalPlayer = Game.GetInstance().MainInterface.GetLocalPlayer();
            }
            // Resets the ID offset so this section's IDs start at monsterStartID.
            mMonsterBrushData.ResetMonsterNum();
            DBInstance.Instance.Hard.Level.Section.Camp sectionCamp;
            mCurSectionData.section.mCamps.TryGetValue(1, out sectionCamp);
            for (int i = 0; i < sectionCamp.mInitMonsters.Count; ++i)
            {
                Vector2 vecPos = sectionCamp.mInitMonsters[i].mBornPos;
                Vector3 pos = new Vector3(vecPos.x, mMonsterYPos, vecPos.y);
                // The offset only advances when CreateMonster succeeds, so a failed creation
                // leaves the same ID for the next monster.
                UInt32 monsterInstanceID = mCurSectionData.monsterStartID + (UInt32)mMonsterBrushData.CurMonsterInsID;
                CreateMonster(monsterInstanceID, pos, true);
            }
            float fleft = mCurSectionData.section.mRangeMin;
            float fright = mCurSectionData.section.mRangeMax;
            // The barriers sit at the section's min and max x, at height 4 and z 1, rotated 90 and
            // 270 degrees about z.
            Vector3 lPos = new Vector3(fleft, 4.0f, 1.0f);
            Vector3 rPos = new Vector3(fright, 4.0f, 1.0f);
            Quaternion rot = Quaternion.Euler(0, 0, 90);
            Quaternion rotR = Quaternion.Euler(0, 0, 270);
            // The previous section's barriers are removed before new ones are created at the new
            // range.
            if (mCurSectionData.leftPlane != null)
            {
                Main.DestroyObjImmediate(mCurSectionData.leftPlane);
            }
            if (mCurSectionData.rightPlane != null)
            {
                Main.DestroyObjImmediate(mCurSectionData.rightPlane);
            }
            //创建左右屏障
            mCurSectionData.leftPlane = Game.GetInstance().MainInterface.CreateObject("CollidePlane", lPos, rot);
            // Both planes go on the AirWall layer with their renderers enabled.
            mCurSectionData.leftPlane.layer = LayerMask.NameToLayer("AirWall");
            mCurSectionData.leftPlane.GetComponent<MeshRenderer>().enabled = true;
            mCurSectionData.rightPlane = Game.GetInstance().MainInterface.CreateObject("CollidePlane", rPos, rotR);
            mCurSectionData.rightPlane.layer = LayerMask.NameToLayer("AirWall");
            mCurSectionData.rightPlane.GetComponent<MeshRenderer>().enabled = true;

            mMachine.React((int)ETransition.TR_InPlay);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void StateEnter_WalkingToNext(fsm.Machine.State s) {
            DBInstance.Instance.Hard.Level.Section section = GetNextSection();
            CameraControl cameraControl = Game.GetInstance().MainInterface.GetComponent<CameraControl>();
            if (section != null)
            {
                if (mCurSectionData.rightPlane != null)
                {
                    Main.DestroyObjImmediate(mCurSectionData.rightPlane);
                }
                //去下一个section
                List<Vector2> posSet = mCurSectionData.section.mPosSet;
                // mCurSectionData.section already points to the new section at this point.
                Vector2 vecPos = posSet[0];
                mPlayerTransform = mLocalPlayer.transform;
                Vector3 vecCur = mPlayerTransform.position;
                mNextPos = new Vector3(vecPos.x, vecCur.y, vecCur.z);
                mHasNextSection = true;
                cameraControl.MinX = -1000000;
            }
            else
            {
                //去下一个level
                float fx = mCurSectionData.section.mRangeMax;
                mPlayerTransform = mLocalPlayer.transform;
                Vector3 vecCur = mPlayerTransform.position;
                mNextPos = new Vector3(fx + 1, vecCur.y, vecCur.z);
                mHasNextSection = false;
                GetNextLevel();
            }
            // Input stays disabled while walking; fWalkNextTime set to 0 makes the first update
            // issue the run command at once.
            Game.GetInstance().EnableInput(false);
            fWalkCurTime = Time.time;
            fWalkNextTime = 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void StateUpdate_WalkingToNext(fsm.Machine.State s) {
            if (mLocalPlayer.MoveCtrl.HasReachedPos(mNextPos))
            {
                Game.GetInstance().EnableInput(true);
                if (mHasNextSection)
                {
                    mNeedResetStepPos = false;
                    mMachine.React((int)ETransition.TR_NextSection);
                }
                else
                {
                    mNeedResetStepPos = true;
                    mMachine.React((int)ETransition.TR_NextLevel);
                    ly.ui.UIManager.GetInstance().UIMain.ShowBlackScreen(true, 1);
                }
            }
            else
            {
                fWalkCurTime = Time.time;
                if (fWalkCurTime > fWalkNextTime)
                {
                    mLocalPlayer.MoveCtrl.TryRunTo(mNextPos);
                    fWalkNextTime = fWalkCurTime + fWalkDetalTime;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void StateEnter_InPlay(fsm.Machine.State s) {
            mLocalPlayer = Game.GetInstance().MainInterface.GetLocalPlayer();
            mLocalPlayer.CurLife = 1000000;
            Game.GetInstance().EnableInput(true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void StateUpdate_InPlay(fsm.Machine.State s) {
            int result = UpdateMonsterBrush();
            if (result == 1)
            {
                mMachine.React((int)ETransition.TR_WaningToNext);
            }
            else if(result == 2)
            {
                mMachine.React((int)ETransition.TR_COMPLETE);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
         void StateEnter_Complete(fsm.Machine.State s) {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
         void StateUpdate_Complete(fsm.Machine.State s) {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private DBInstance.Instance.Hard.Level.Section GetNextSection()
        {
            DBInstance.Instance instanceLevel;
            mDb.Instances.TryGetValue(mInstanceID, out instanceLevel);

            DBInstance.Instance.Hard.Level.Section nextSection = null;
            mCurLevelData.mSections.TryGetValue(mCurSectionID + 1, out nextSection);
            if (nextSection != null)
            {
                mCurSectionData.section = nextSection;
                mCurSectionData.monsterMaxDisNum = nextSection.mMonsterMaxCreate;
                mCurSectionData.monsterTotalNum = nextSection.mMonsterCount;
                mCurSectionData.monsterCurNum = 0;
                mCurSectionData.monsterCreatedNum = 0;
                mCurSectionID++;
            }
            return nextSection;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private DBInstance.Instance.Hard.Level GetNextLevel()
        {
            DBInstance.Instance.Hard.Level nextLevel = null;
            DBInstance.Instance instanceLevel = null;
            mDb.Instances.TryGetValue(mInstanceID, out instanceLevel);
            if (instanceLevel != null)
            {
                DBInstance.Instance.Hard hard = (DBInstance.Instance.Hard)instanceLevel.mHards[0];
                if (hard != null)
                {
                    // The index is advanced before the lookup, so mCurLevelID names the level
                    // being loaded.
                    mCurLevelID += 1;
                    hard.mLevels.TryGetValue(mCurLevelID, out nextLevel);
                    mCurLevelData = nextLevel;

                    mCurSectionID = 0;
                    DBInstance.Instance.Hard.Level.Section nextSection = null;
                    mCurLevelData.mSections.TryGetValue(mCurSectionID, out nextSection);
                    if (nextSection != null)
                    {
                        mCurSectionData.section = nextSection;
                        mCurSectionData.monsterMaxDisNum = nextSection.mMonsterMaxCreate;
                        mCurSectionData.monsterTotalNum = nextSection.mMonsterCount;
                        mCurSectionData.monsterCurNum = 0;
                        mCurSectionData.monsterCreatedNum = 0;
                    }
                }
            }
            return nextLevel;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void SetCameraClamp(float fLeft, float fRight)
        {
            CameraControl cameraControl = Game.GetInstance().MainInterface.GetComponent<CameraControl>();
            cameraControl.MinX = fRight + 6.5f;     //让屏障离摄像机近一点，适合远景触发
            cameraControl.MaxX = fLeft - 6.5f;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void KillAllMonster()
        {
            for (int i = 0; i < mMonsterList.Count; ++i)
            {
                Main.DestroyObjImmediate(mMonsterList[i]);
            }
            mMonsterList.Clear();
            mCurSectionData.monsterCurNum = 0;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnMonsterDead(CEventBaseArgs arg)
        {
            CEventObjectArgs obj = (CEventObjectArgs)arg;
            UnitID unitID = obj.UID;
            Actor actor = (Actor)Game.GetInstance().MainInterface.GetActor(unitID);
            if (actor != null)
            {
                actor.SetAI(null);
                Game.GetInstance().MainInterface.DestroyActor(unitID, 5);
                mCurSectionData.monsterCurNum--;
                if(mCurSectionData.monsterCurNum < 0)
                {
                    UnityEngine.Debug.LogError("Monster num can not less zero.");
                }
            }
        }
        /// <summary>
        /// Shared by all instances of the class; starting at -1 makes the first Update always log.
        /// </summary>
        static int sLastMonsterNum = -1;
    }
}
