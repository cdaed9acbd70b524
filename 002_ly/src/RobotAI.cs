/*
 * Drives a combat robot Actor through a state machine of waiting, wandering, standing, chasing,
 * fighting, waiting for a cast to finish, fleeing and dying. The constructor splits the actor's
 * skills into normal attacks and other skills, groups the others by cooldown type, and builds the
 * machine so it starts in the wait state. Active ticks the machine once per call. OnEnable and
 * OnDisabel keep a list of castable skills in step with the cooldown controller's add and remove
 * events, and skill selection reads that list to set mSkillId and the attack distance band.
 * BeAttack and each state's update method raise events on the machine, while m_curTarget, the
 * timers and the destination fields carry data from one state to the next.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using ly;
using fsm;
using static ly.FunctionEncapsulation;
using zenvodor.app.unit;

public class RobotAI : AI
{
    /// <summary>
    /// Built by InitStateMachine; every state change goes through React on this machine, whether it
    /// comes from BeAttack or from a state update.
    /// </summary>
    private Machine mMachine;
    /// <summary>
    /// Enemy being pursued or attacked. Entering wait clears it, chase clears it when the target
    /// leaves the section bounds, and UpdateTarget or BeAttack sets it.
    /// </summary>
    private Actor m_curTarget;
    /// <summary>
    /// Time.time when the current timed state was entered; each update compares Time.time minus
    /// this against m_fStayTime to detect the timeout.
    /// </summary>
    private float m_fBeginTime;
    /// <summary>
    /// Duration of the current state before its timeout event: 2 s for walkaround, 0.1 to 0.2 s for
    /// stand, 5 s for chase, and 3 to 7 s or 10 s for fight.
    /// </summary>
    private float m_fStayTime;
    /// <summary>
    /// Interval between repeated move or attack orders; m_fNextTime is pushed forward by this
    /// amount each time an order is issued.
    /// </summary>
    private float m_fDeltaTime;
    /// <summary>
    /// Earliest Time.time at which the next order may be issued. States reset it to 0 on entry so
    /// the first update acts at once.
    /// </summary>
    private float m_fNextTime;
    /// <summary>
    /// Radius of the circle around the target in which walkaround picks its random destinations.
    /// </summary>
    private float mWalkaroundRange = 2.0f;
    /// <summary>
    /// Last destination sent to the move controller; a new move order is issued only when the
    /// computed point differs from it.
    /// </summary>
    private Vector3 m_fDestPoint = Vector3.zero;
    /// <summary>
    /// Set once TryWalkAlongStop reports success in the stand state, so the stop request is not
    /// sent again on later updates.
    /// </summary>
    private bool mIsStanded;
    /// <summary>
    /// The selection methods and the rigidity handler overwrite both bounds from a skill's attack
    /// range, as min = range.x and max = range.x + range.y.
    /// </summary>
    private float attackMinDis = 1f;//小于此距离会走向敌人发动攻击
    private float attackMaxDis = 2f;//大于此距离会走向敌人发动攻击
    /// <summary>
    /// Chase sends no move order when the new destination lies within this distance of the robot's
    /// current position.
    /// </summary>
    private float walkMinLimit = 0.1f;//移动的最小距离
    /// <summary>
    /// Largest z gap between robot and target that still counts as in range. Chase also treats
    /// getting this close to its destination as having arrived.
    /// </summary>
    private float attackZMinDis = 1f;
    /// <summary>
    /// Set in fight when the chosen skill is the normal attack and the robot is not a monster. In
    /// that mode a single cast is made, the machine waits in WaitFightEnd, and a rigidity handler
    /// chains the skill.
    /// </summary>
    private bool mDoThreeAttack = false;
    public Actor mRobot;
    /// <summary>
    /// Skill that fight will cast next. During normal-skill selection UInt32.MaxValue means no
    /// skill has been picked yet.
    /// </summary>
    private UInt32 mSkillId;
    /// <summary>
    /// IDs of skills whose IsNormalAttack is true.
    /// </summary>
    private List<UInt32> mNormalSkillIDs = null;
    /// <summary>
    /// IDs of all other valid skills; these are the only ones placed in the cooldown map.
    /// </summary>
    private List<UInt32> mComSkillIDs = null;
    /// <summary>
    /// The subset of mComSkillIDs not currently cooling down. OnEnable rebuilds it, the cooldown
    /// events maintain it, and OnDisabel sets it to null.
    /// </summary>
    private List<UInt32> mkActiveSkillIDs = null;
    /// <summary>
    /// Maps a cooldown type ID to every skill that shares it, so one cooldown event updates the
    /// whole group at once.
    /// </summary>
    private Dictionary<UInt32, List<UInt32>> mkCDToSkillIDs = null;
    /// <summary>
    /// Scratch list reused by UpdateTarget and emptied after every selection.
    /// </summary>
    protected List<Actor> mkTargetList = new List<Actor>();
    private Transform mTransform;

    // 事件定义
    public enum EMonsterEvent
    {
        GE_WalkAct = 0, // 任务：开始游荡
        GE_StandAct = 1, // 任务：开始站立不动
        GE_ChaseAct = 2, // 任务：开始追击玩家
        GE_WalkTimeout = 3, // 事件：游荡时间已到(结束)
        GE_StandTimeout = 4, // 事件：站立时间已到
        GE_InFightRange = 5, // 事件：已进入攻击范围
        GE_ChaseTimeout = 6, // 事件：追击超时
        GE_HpLow = 7, // 事件：HP低于某个阈值
        GE_HpZero = 8, // 事件：HP已归零
        GE_TargetDie = 9, // 事件：目标已死亡
        GE_TargetOutRange = 10, // 事件：目标目前已离开攻击范围
        GE_OutTargetFightRange = 11, // 事件：目标离开战斗区
        GE_BeAttackInRange = 12,//事件：被攻击后在打击距离内
        GE_BeAttackOutRange = 13,//事件：被攻击后在打击距离外
        GE_TargetLost = 14,//事件:目标丢失
        GE_LeaveFight = 15,//事件:离开战斗
        GE_WaitFightEnd = 16,//事件:等待释放技能结束
    };

    // 状态定义
    public enum EMonsterState : int
    {
        /// <summary>
        /// These values are the IDs given to each Machine.State, and BeAttack compares against
        /// them.
        /// </summary>
        GS_Wait = 0,
        GS_WalkAround = 1,
        GS_Stand = 2,
        GS_Chase = 3,
        GS_Fight = 4,
        GS_WaitFightEnd = 5,
        GS_Flee = 6,
        GS_Die = 7,
    };

    /// <summary>
    /// Skill indices with an ID of UInt32.MaxValue or with no Skill object are skipped. For
    /// example, if index 1 is the normal attack out of three skills, it goes to mNormalSkillIDs and
    /// the other two go to mComSkillIDs and the cooldown map. mkActiveSkillIDs stays null until
    /// OnEnable runs.
    /// </summary>
    public RobotAI(Actor mon)
    {
        mRobot = mon;
        // The transform is cached because every state reads the robot's position from it.
        mTransform = mRobot.transform;

        int skillCount = mRobot.GetSkillCount();

        mNormalSkillIDs = new List<uint>();
        mComSkillIDs = new List<uint>();
        mkCDToSkillIDs = new Dictionary<uint, List<uint>>();

        for (int i = 0; i < skillCount; ++i)
        {
            UInt32 skillID = (UInt32)mRobot.GetSkillIDByIndex(i);

            if (skillID == UInt32.MaxValue)
            {
                continue;
            }

            Skill tmpSkill = mRobot.GetSelfSkill(skillID);
            if (tmpSkill == null)
            {
                continue;
            }

            if (tmpSkill.IsNormalAttack())
            {
                mNormalSkillIDs.Add(skillID);
            }
            else
            {
                mComSkillIDs.Add(skillID);
                AddCDMapSkill(tmpSkill);
            }
        }

        // The machine is built last so the skill lists already exist.
        InitStateMachine();
    }

    /// <summary>
    /// The cooldown type is read from the skill's first action only. Skills with the same type
    /// share one list; for example, two skills of type 5 both end up in mkCDToSkillIDs[5].
    /// </summary>
    private void AddCDMapSkill(Skill kSkill)
    {
        List<uint> kls = null;
        UInt32 uiTypeCDID = kSkill.GetAction(0).mkActionData.mkSkillInfo.muiCDTypeID;
        if (!mkCDToSkillIDs.TryGetValue(uiTypeCDID, out kls))
        {
            kls = new List<uint>();
            mkCDToSkillIDs.Add(uiTypeCDID, kls);
        }
        kls.Add(kSkill.SkillID);
    }

    /// <summary>
    /// Rebuilds the active list from scratch, keeping each non-normal skill whose first action is
    /// not in cooldown. It then subscribes to cooldown add and remove events so the list tracks
    /// later changes. It must run before selection reads mkActiveSkillIDs.
    /// </summary>
    public override void OnEnable()
    {
        mkActiveSkillIDs = new List<uint>();
        foreach (var skillID in mComSkillIDs)
        {
            ly.Skill kSkill = mRobot.GetSelfSkill(skillID);
            if (kSkill == null)
            {
                continue;
            }
            if (kSkill.GetAction(0).IsInCD())
            {
                continue;
            }

            mkActiveSkillIDs.Add(skillID);
        }

        mRobot.CDCtrl.mkEventCtrl.SubscribeEvent(CooldownCtrl.CDEvent.CDE_AddCD, OnCDStart);
        mRobot.CDCtrl.mkEventCtrl.SubscribeEvent(CooldownCtrl.CDEvent.CDE_RemoveCD, OnCDEnd);
    }

    /// <summary>
    /// Empties and nulls the active list and removes the same two handlers that OnEnable
    /// subscribed.
    /// </summary>
    public override void OnDisabel()
    {
        mkActiveSkillIDs.Clear();
        mkActiveSkillIDs = null;
        mRobot.CDCtrl.mkEventCtrl.UnSubscribeEvent(CooldownCtrl.CDEvent.CDE_AddCD, OnCDStart);
        mRobot.CDCtrl.mkEventCtrl.UnSubscribeEvent(CooldownCtrl.CDEvent.CDE_RemoveCD, OnCDEnd);
    }

    /// <summary>
    /// The event argument is unboxed as a uint cooldown type ID, and every skill in that group
    /// becomes castable again. IDs missing from the map are ignored.
    /// </summary>
    void OnCDEnd(System.Object kID)
    {
        List<uint> kls = null;
        if (mkCDToSkillIDs.TryGetValue((uint)kID, out kls))
        {
            foreach (var ID in kls)
            {
                mkActiveSkillIDs.Add(ID);
            }
        }
    }

    /// <summary>
    /// Removes every skill of the cooling group from the active list, so RandomComSkill cannot pick
    /// any of them until OnCDEnd adds them back.
    /// </summary>
    void OnCDStart(System.Object kID)
    {
        List<uint> kls = null;
        if (mkCDToSkillIDs.TryGetValue((uint)kID, out kls))
        {
            foreach (var ID in kls)
            {
                mkActiveSkillIDs.Remove(ID);
            }
        }
    }

    /// <summary>
    /// Each call runs one update of the current state, which may in turn raise events through
    /// React.
    /// </summary>
    public override void Active()
    {
        mMachine.Update();
    }

    //*************************************
    //响应外部状态机报告的事件
    public override void BeAttack(ly.Skill.Damage dam)
    {
        // Hits from the robot's own group are ignored. The method reacts only in wait, walkaround,
        // stand, chase and fight; in waitFightEnd, flee and die it does nothing.
        if (dam.src.Group == mRobot.Group)
        {
            return;
        }

        // The current state's ID decides whether this hit may redirect the robot.
        Machine.State curState = mMachine.GetCurState();
        uint curStateID = curState.GetID();
        if (curStateID == (uint)EMonsterState.GS_WalkAround
            || curStateID == (uint)EMonsterState.GS_Stand
            || curStateID == (uint)EMonsterState.GS_Wait
            || curStateID == (uint)EMonsterState.GS_Chase
            || curStateID == (uint)EMonsterState.GS_Fight)
        {
            int transBase;
            //各自内部当前为空,直接更换目标
            if (m_curTarget == null)
            {
                m_curTarget = dam.src;
            }
            //当前不为null,目标不是玩家
            else if (m_curTarget != dam.src)
            {
                // Archers and mages that already have a different target keep it and never raise a
                // reaction here.
                if (mRobot.VocationID == Actor.EVocationType.EVT_ARCHER
                    ||mRobot.VocationID == Actor.EVocationType.EVT_MAGE)
                {
                    return;
                }
                transBase = ly.Maths.Random_.Range(0, 1024);//判定概率为50%
                if (transBase < 512)//概率不中,放弃换目标
                {
                    return;
                }
                m_curTarget = dam.src;
            }
            // Positions are flattened to y = 0 so the distance is horizontal. For example, with
            // min 1 and max 2, a robot at (0,0,0) and a target at (1.5,3,0.5) are about 1.58 apart
            // with a z gap of 0.5, so GE_BeAttackInRange moves the robot to fight.
            Vector3 curPos = this.mTransform.position;
            Vector3 tagPos = m_curTarget.transform.position;
            curPos.y = tagPos.y = 0f;
            //在攻击范围内立即攻击
            float dis = Vector3.Distance(curPos, tagPos);
            if (dis >= attackMinDis && dis <= attackMaxDis
                && Mathf.Abs(curPos.z - tagPos.z) <= attackZMinDis)
            {
                mMachine.React((uint)EMonsterEvent.GE_BeAttackInRange);
                return;
            }
            else
            {
                mMachine.React((uint)EMonsterEvent.GE_BeAttackOutRange);
            }
        }
    }
    //////////////////////////////////////////////////////////////////////////
    //状态机初始化
    private void InitStateMachine()
    {
        // Creates one state per EMonsterState and wires each event to its target state. Only
        // waitFightEnd has an exit function. The flee and die states are reached only through
        // GE_HpLow and GE_HpZero from fight, or GE_HpZero from flee.
        mMachine = new Machine();

        Machine.State wait = new Machine.State((UInt32)EMonsterState.GS_Wait, mMachine);
        Machine.State walkaround = new Machine.State((UInt32)EMonsterState.GS_WalkAround, mMachine);
        Machine.State stand = new Machine.State((UInt32)EMonsterState.GS_Stand, mMachine);
        Machine.State chase = new Machine.State((UInt32)EMonsterState.GS_Chase, mMachine);
        Machine.State fight = new Machine.State((UInt32)EMonsterState.GS_Fight, mMachine);
        Machine.State waitFightEnd = new Machine.State((UInt32)EMonsterState.GS_WaitFightEnd, mMachine);
        Machine.State flee = new Machine.State((UInt32)EMonsterState.GS_Flee, mMachine);
        Machine.State die = new Machine.State((UInt32)EMonsterState.GS_Die, mMachine);

        // 状态转换串联
        wait.AddTransition((UInt32)EMonsterEvent.GE_WalkAct, walkaround);
        // Of wait's exits, only chase is raised by UpdateState_Wait; the hit events come from
        // BeAttack.
        wait.AddTransition((UInt32)EMonsterEvent.GE_StandAct, stand);
        wait.AddTransition((UInt32)EMonsterEvent.GE_ChaseAct, chase);
        wait.AddTransition((UInt32)EMonsterEvent.GE_BeAttackInRange, fight);
        wait.AddTransition((UInt32)EMonsterEvent.GE_BeAttackOutRange, chase);

        // Walkaround ends by timing out back to wait, by reaching range and moving to fight, or by
        // losing its target.
        walkaround.AddTransition((UInt32)EMonsterEvent.GE_WalkTimeout, wait);
        walkaround.AddTransition((UInt32)EMonsterEvent.GE_InFightRange, fight);
        walkaround.AddTransition((UInt32)EMonsterEvent.GE_BeAttackInRange, fight);
        walkaround.AddTransition((UInt32)EMonsterEvent.GE_BeAttackOutRange, chase);
        walkaround.AddTransition((UInt32)EMonsterEvent.GE_TargetLost, wait);

        // Stand has no GE_TargetLost edge, although UpdateState_Stand raises that event.
        stand.AddTransition((UInt32)EMonsterEvent.GE_StandTimeout, wait);
        stand.AddTransition((UInt32)EMonsterEvent.GE_InFightRange, fight);
        stand.AddTransition((UInt32)EMonsterEvent.GE_BeAttackInRange, fight);
        stand.AddTransition((UInt32)EMonsterEvent.GE_BeAttackOutRange, chase);

        // Chase maps GE_BeAttackOutRange back onto itself, so a hit from outside range keeps the
        // robot chasing.
        chase.AddTransition((UInt32)EMonsterEvent.GE_ChaseTimeout, wait);
        chase.AddTransition((UInt32)EMonsterEvent.GE_InFightRange, fight);
        chase.AddTransition((UInt32)EMonsterEvent.GE_BeAttackInRange, fight);
        chase.AddTransition((UInt32)EMonsterEvent.GE_BeAttackOutRange, chase);
        chase.AddTransition((UInt32)EMonsterEvent.GE_TargetLost, wait);

        // Every exit from fight that does not lead to flee, die or waitFightEnd returns to wait,
        // which clears the target.
        fight.AddTransition((UInt32)EMonsterEvent.GE_HpLow, flee);
        fight.AddTransition((UInt32)EMonsterEvent.GE_HpZero, die);
        fight.AddTransition((UInt32)EMonsterEvent.GE_TargetDie, wait);
        fight.AddTransition((UInt32)EMonsterEvent.GE_TargetOutRange, wait);
        fight.AddTransition((UInt32)EMonsterEvent.GE_TargetLost, wait);
        fight.AddTransition((UInt32)EMonsterEvent.GE_LeaveFight, wait);
        fight.AddTransition((UInt32)EMonsterEvent.GE_WaitFightEnd, waitFightEnd);

        // The robot leaves waitFightEnd when a new hit arrives or when the cast ends and
        // UpdateState_WaitFightEnd raises GE_LeaveFight.
        waitFightEnd.AddTransition((UInt32)EMonsterEvent.GE_BeAttackInRange,fight);
        waitFightEnd.AddTransition((UInt32)EMonsterEvent.GE_BeAttackOutRange, chase);
        waitFightEnd.AddTransition((UInt32)EMonsterEvent.GE_LeaveFight, wait);

        flee.AddTransition((UInt32)EMonsterEvent.GE_OutTargetFightRange, wait);
        flee.AddTransition((UInt32)EMonsterEvent.GE_HpZero, die);
        flee.AddTransition((UInt32)EMonsterEvent.GE_TargetLost, wait);

        // Enter functions reset timers and flags; update functions run on every Active call.
        wait.SetEnterFunction(EnterState_Wait);
        wait.SetUpdateFunction(UpdateState_Wait);

        walkaround.SetEnterFunction(EnterState_WalkAround);
        walkaround.SetUpdateFunction(UpdateState_WalkAround);

        stand.SetEnterFunction(EnterState_Stand);
        stand.SetUpdateFunction(UpdateState_Stand);

        chase.SetEnterFunction(EnterState_Chase);
        chase.SetUpdateFunction(UpdateState_Chase);

        fight.SetEnterFunction(EnterState_Fight);
        fight.SetUpdateFunction(UpdateState_Fight);

        waitFightEnd.SetEnterFunction(EnterState_WaitFightEnd);
        waitFightEnd.SetUpdateFunction(UpdateState_WaitFightEnd);
        // The exit function removes the rigidity handler added in UpdateState_Fight.
        waitFightEnd.SetExitFunction(ExitState_WaitFightEnd);

        flee.SetEnterFunction(EnterState_Flee);
        flee.SetUpdateFunction(UpdateState_Flee);

        die.SetEnterFunction(EnterState_Die);
        die.SetUpdateFunction(UpdateState_Die);

        // The robot starts in wait, so its first updates search for enemies.
        mMachine.SetCurState(wait);
    }

    //////////////////////////////////////////////////////////////////////////
    //本地实现
    public void EnterState_Wait(fsm.Machine.State s)
    {
        // Dropping the target here makes UpdateTarget pick a fresh one on the next wait update.
        m_curTarget = null;
    }

    //函数抄自Game脚本又小改下写
    public void UpdateState_Wait(fsm.Machine.State s)
    {
        // Counts living enemies of other groups that are standing, without applying the section
        // bounds. When any exist, a skill is picked first so the attack band is set, then a target
        // is chosen and chase begins. If UpdateTarget finds nobody inside the bounds, chase
        // reports GE_TargetLost and the robot returns here.
        Dictionary<UnitID, Actor> mCacheActor = Game.GetInstance().MainInterface.ActorSet;
        List<Actor> mTargetList = new List<Actor>();
        foreach (var tagActor in mCacheActor.Values)
        {
            if (tagActor != null
            && !(tagActor.IsDead() || tagActor.IsFallDown())
            && tagActor.Group != mRobot.Group)
            {
                mTargetList.Add(tagActor);
            }
        }
        var count = mTargetList.Count;
        if (count >= 1)
        {
            RandomSelectSkill();
            UpdateTarget();
            int r = 0;
            switch (r)
            {
                case 0:
                    {
                        mMachine.React((UInt32)EMonsterEvent.GE_ChaseAct);
                        break;
                    }
                case 1:
                    {
                        mMachine.React((UInt32)EMonsterEvent.GE_WalkAct);
                        break;
                    }
            }
        }
    }

    /// <summary>
    /// Keeps a living target. Otherwise it collects living, standing enemies whose x lies strictly
    /// inside the section bounds and picks one of them at random. If none qualify, m_curTarget is
    /// left as it was.
    /// </summary>
    private void UpdateTarget()
    {
        if (m_curTarget == null
            || m_curTarget.IsDead() == true)
        {
            // x holds the minimum and y the maximum world x. The bounds are unlimited unless the
            // game is in the playing-instance state.
            var height = new Vector2(float.MinValue, float.MaxValue);
            var state = Game.GetInstance().GetFSM().GetCurState();
            if ((uint)Game.EGameState.GS_Playing_Instance == state.GetID() && state is PlayingInstanceState)
            {
                PlayingInstanceState pis = state as PlayingInstanceState;
                height = pis.SectionClamp;
            }
            // 选择目标
            Dictionary<UnitID, Actor> mCacheActor = Game.GetInstance().MainInterface.ActorSet;
            foreach (var tagActor in mCacheActor.Values)
            {
                if (tagActor != null
                && !tagActor.IsDead()
                && tagActor.Group != mRobot.Group
                && (!tagActor.IsFallDown())
                && tagActor.transform.position.x > height.x
                && tagActor.transform.position.x < height.y)
                {
                    mkTargetList.Add(tagActor);
                }
            }
            if (mkTargetList.Count > 0)
            {
                int r = ly.Maths.Random_.Range(0, mkTargetList.Count - 1);// 随机选择
                m_curTarget = mkTargetList[r];
            }
            {
                // Emptied every time so stale candidates never carry over into the next call.
                mkTargetList.Clear();
            }
        }
    }

    public void EnterState_WalkAround(fsm.Machine.State s)
    {
        // Wandering lasts 2 s with a new destination every 1 s. Setting m_fNextTime to 0 makes the
        // first update send a move order at once.
        m_fBeginTime = Time.time;
        m_fNextTime = 0f;
        m_fStayTime = 2f;
        m_fDeltaTime = 1f;
        m_fDestPoint = Vector3.zero;
    }

    public void UpdateState_WalkAround(fsm.Machine.State s)
    {
        // Without a living target the robot returns to wait through GE_TargetLost.
        if (m_curTarget == null
            || m_curTarget.IsDead() == true)
        {
            mMachine.React((UInt32)EMonsterEvent.GE_TargetLost);
            return;
        }
        // Once the stay time is up, the in-range test decides between fight and wait.
        if (Time.time - m_fBeginTime > m_fStayTime)
        {
            Vector3 curPos = mTransform.position;
            Vector3 tagPos = m_curTarget.transform.position;
            curPos.y = tagPos.y = 0f;
            float dis = Vector3.Distance(curPos, tagPos);
            if (dis >= attackMinDis && dis <= attackMaxDis
                && Mathf.Abs(curPos.z - tagPos.z) <= attackZMinDis)
            {
                mMachine.React((UInt32)EMonsterEvent.GE_InFightRange);
            }
            else
            {
                mMachine.React((UInt32)EMonsterEvent.GE_WalkTimeout);
            }
            return;
        }
        if (Time.time > m_fNextTime)
        {
            m_fNextTime = Time.time + m_fDeltaTime;

            // The point is random within mWalkaroundRange of the target. For example, a target at
            // (10,0,4) with radius 2 could give (11.2,0,3.5), which is then clamped into the
            // instance rectangle.
            var destPos = this.GetRandomPoint(mWalkaroundRange);
            destPos = ClampInstanceRange(destPos);
            if (destPos != m_fDestPoint)
            {
                m_fDestPoint = destPos;

                mRobot.MoveCtrl.TryWalkTo(m_fDestPoint);
            }
        }
    }

    public void EnterState_Stand(fsm.Machine.State s)
    {
        m_fBeginTime = Time.time;
        // A very short pause of 0.1 to 0.2 s before the stand state times out.
        m_fStayTime = UnityEngine.Random.Range(0.1F, 0.2F);
        mIsStanded = false;
    }

    public void UpdateState_Stand(fsm.Machine.State s)
    {
        if (m_curTarget == null
            || m_curTarget.IsDead() == true)
        {
            mMachine.React((UInt32)EMonsterEvent.GE_TargetLost);
            return;
        }
        if (Time.time - m_fBeginTime > m_fStayTime)
        {
            Vector3 curPos = mTransform.position;
            Vector3 tagPos = m_curTarget.transform.position;
            curPos.y = tagPos.y = 0f;
            float dis = Vector3.Distance(curPos, tagPos);
            if (dis >= attackMinDis && dis <= attackMaxDis
                && Mathf.Abs(curPos.z - tagPos.z) <= attackZMinDis)
            {
                mMachine.React((UInt32)EMonsterEvent.GE_InFightRange);
            }
            else
            {
                mMachine.React((UInt32)EMonsterEvent.GE_StandTimeout);
            }
            return;
        }
        else if (!mIsStanded && mRobot.CanWalk())
        {
            mIsStanded = mRobot.MoveCtrl.TryWalkAlongStop();
        }
    }

    public void EnterState_Chase(fsm.Machine.State s)
    {
        // Chasing gives up after 5 s and recomputes its destination every 0.5 s. The
        // float.MinValue seed makes the first computed attack point always count as new.
        m_fBeginTime = Time.time;
        m_fStayTime = 5f;
        m_fNextTime = 0f;
        m_fDeltaTime = 0.5f;
        m_fDestPoint = new Vector3(float.MinValue, float.MinValue, float.MinValue);
    }

    /// <summary>
    /// Returns false when there is no target or when the target's x sits on or beyond a section
    /// bound. For example, with SectionClamp (0,20), a target at x = 20 cannot be chased.
    /// </summary>
    private bool TargetPosCanChase()
    {
        if (m_curTarget == null)
        {
            return false;
        }
        var height = new Vector2(float.MinValue, float.MaxValue);
        var state = Game.GetInstance().GetFSM().GetCurState();
        if ((uint)Game.EGameState.GS_Playing_Instance == state.GetID() && state is PlayingInstanceState)
        {
            PlayingInstanceState pis = state as PlayingInstanceState;
            height = pis.SectionClamp;
        }
        if (m_curTarget.transform.position.x <= height.x)
        {
            return false;
        }
        if (m_curTarget.transform.position.x >= height.y)
        {
            return false;
        }
        return true;
    }

    public void UpdateState_Chase(fsm.Machine.State s)
    {
        // Clearing the target here makes the next check raise GE_TargetLost.
        if (TargetPosCanChase() == false)
        {
            m_curTarget = null;
        }
        if (m_curTarget == null
            || m_curTarget.IsDead() == true)
        {
            mMachine.React((UInt32)EMonsterEvent.GE_TargetLost);
            return;
        }

        // The timeout is checked before any move, so an expired chase issues no further orders.
        if (Time.time - m_fBeginTime > m_fStayTime)
        {
            mMachine.React((UInt32)EMonsterEvent.GE_ChaseTimeout);
            return;
        }
        if (Time.time > m_fNextTime
            && mRobot.CanWalk())
        {
            m_fNextTime = Time.time + m_fDeltaTime;

            // A new order is sent only for a changed point that lies more than walkMinLimit away.
            // The robot runs when the actor has a run animation and walks otherwise.
            Vector3 destPos = this.GetAttackPoint();
            if (destPos != m_fDestPoint)
            {
                m_fDestPoint = destPos;
                if (Vector3.Distance(mTransform.position, m_fDestPoint) > walkMinLimit)
                {
                    if (mRobot.DoesAnimationExist(Actor.EAnimation.run))
                    {
                        mRobot.MoveCtrl.TryRunTo(m_fDestPoint);
                    }
                    else
                    {
                        mRobot.MoveCtrl.TryWalkTo(m_fDestPoint);
                    }
                }
            }
        }
        //已到达目标点则立即攻击
        Vector3 curPos = mTransform.position;
        // This writes y = 0 into the stored destination as well. Reaching within attackZMinDis of
        // the destination counts as in range even if the target has moved. Before the first move
        // order the seeded x of float.MinValue keeps this check false.
        curPos.y = m_fDestPoint.y = 0f;
        float dis = Vector3.Distance(curPos, m_fDestPoint);
        if (dis <= attackZMinDis)
        {
            mMachine.React((UInt32)EMonsterEvent.GE_InFightRange);
            return;
        }
        //在攻击范围内立即攻击
        Vector3 tagPos = m_curTarget.transform.position;
        // This is the same band-and-z test that BeAttack uses, applied to the target's current
        // position.
        curPos.y = tagPos.y = 0f;
        dis = Vector3.Distance(curPos, tagPos);
        if (dis >= attackMinDis && dis <= attackMaxDis
            && Mathf.Abs(curPos.z - tagPos.z) <= attackZMinDis)
        {
            mMachine.React((UInt32)EMonsterEvent.GE_InFightRange);
        }
    }

    public void EnterState_Fight(fsm.Machine.State s)
    {
        // Repeated attacks are spaced 0.5 s apart.
        m_fNextTime = 0f;
        m_fDeltaTime = 0.5f;
        m_fBeginTime = Time.time;
        // The normal attack on a non-monster uses single-cast mode with a 10 s limit. Every other
        // case repeats attacks for a random 3 to 7 s.
        if (mSkillId == mRobot.NormalAttackID
            && mRobot.UnitType != EUnitType.UNITTYPE_MONSTER)
        {
            mDoThreeAttack = true;
            m_fStayTime = 10;
        }
        else
        {
            mDoThreeAttack = false;
            m_fStayTime = ly.Maths.Random_.Range(3f, 7f);
        }
    }

    /// <summary>
    /// Subscribed after a single cast succeeds, this handler runs before the skill's next action.
    /// It resets the attack band from that action's range; for example, a range of (1.5, 2) gives
    /// min 1.5 and max 3.5. If the living target lies in the facing x band, it caches the same
    /// skill so the combo continues.
    /// </summary>
    private void OnAttackUpdateRigidityPre(System.Object kArgs)
    {
        ly.Skill curSkill = mRobot.GetCurSkill();
        int nextIndex = curSkill.CurIndex + 1;
        if (curSkill != null 
            && nextIndex < curSkill.GetSkillActionCount())
        {
            Vector2 range = curSkill.GetAttackRange(nextIndex);
            attackMinDis = range.x;
            attackMaxDis = range.x + range.y;
            if (m_curTarget != null 
                && !m_curTarget.IsDead() 
                && this.IsTargetInRange())
            {
                mRobot.AttackCtrl.SetCacheSkill(mSkillId, true);
            }
        }
    }

    /// <summary>
    /// Checks run in this order: target lost or fallen, target out of band, fight timeout, ranged
    /// robot too close, and then the attack itself.
    /// </summary>
    public void UpdateState_Fight(fsm.Machine.State s)
    {
        if (m_curTarget == null
            || m_curTarget.IsDead() == true
            || m_curTarget.IsFallDown())
        {
            mMachine.React((UInt32)EMonsterEvent.GE_TargetLost);
            return;
        }

        Vector3 curPos = mTransform.position;
        Vector3 tagPos = m_curTarget.transform.position;
        curPos.y = tagPos.y = 0f;
        float dis = Vector3.Distance(curPos, tagPos);
        // 普通攻击不需要判断距离
        if (mSkillId != mRobot.NormalAttackID)
        {
            // The maximum gets 20% slack to keep the robot from flickering at the edge. With a max
            // of 2, the robot leaves fight only beyond 2.4. Normal attacks skip this check.
            if (dis < attackMinDis || dis > attackMaxDis * 1.2f
                || Mathf.Abs(curPos.z - tagPos.z) > attackZMinDis)
            {
                mMachine.React((UInt32)EMonsterEvent.GE_TargetOutRange);
                return;
            }
        }

        if (Time.time - m_fBeginTime > m_fStayTime)
        {
            mMachine.React((UInt32)EMonsterEvent.GE_LeaveFight);
            return;
        }

        // Archers and mages back off when the target is closer than half their maximum range,
        // capped at 5. For example, a max of 3 means they leave when the target is under 1.5 away,
        // and a max of 12 gives 5.
        var minFTime = Mathf.Min(this.attackMaxDis * 0.5f, 5);
        if (mRobot.VocationID == Actor.EVocationType.EVT_ARCHER
            || mRobot.VocationID == Actor.EVocationType.EVT_MAGE)
        {
            if ((tagPos - curPos).sqrMagnitude < minFTime * minFTime)
            {
                mMachine.React((UInt32)EMonsterEvent.GE_LeaveFight);
                return;
            }
        }

         // 技能是否释放完成
        if (mDoThreeAttack)
        {
            // Single-cast mode never advances m_fNextTime, so the check passes every update and
            // the robot casts as soon as no skill is running. It turns to face the target when the
            // target is more than 90° off its facing, and it waits if it cannot walk. A successful
            // cast hooks the rigidity handler and moves to waitFightEnd; a failed cast returns to
            // wait.
            if (Time.time > m_fNextTime)
            {
                var skill = mRobot.GetCurSkill();
                if (skill == null)
                {
                    Vector3 dir = tagPos - curPos;
                    Vector3 facing = mTransform.forward;
                    if (dir != Vector3.zero && Vector3.Angle(dir, facing) > 90f)
                    {
                        if (mRobot.MoveCtrl.CanWalk())
                        {
                            mRobot.TurnDir(dir);
                        }
                        else
                        {
                            return;
                        }
                    }

                    if (mRobot.AttackCtrl.Attack(this.mSkillId))
                    {
                        mRobot.AttackCtrl.mkEventCtrl.SubscribeEvent(AttackCtrl.AttackEvent.AE_SkillUpdateRigidity_Pre,
                                                                     OnAttackUpdateRigidityPre);
                        mMachine.React((UInt32)EMonsterEvent.GE_WaitFightEnd);
                    }
                    else
                    {
                        mMachine.React((UInt32)EMonsterEvent.GE_LeaveFight);
                    }
                }
            }
        }
        else if (Time.time > m_fNextTime)
        {
            // Repeat mode casts when the robot is idle or when the running skill accepts a cached
            // follow-up. It then picks a new random skill, which also updates the attack band used
            // by the next range check.
            var skill = mRobot.GetCurSkill();
            if (skill == null
                || skill.IsCanCacheNext())
            {
                m_fNextTime = Time.time + m_fDeltaTime;

                Vector3 dir = tagPos - curPos;
                Vector3 facing = mTransform.forward;
                if (dir != Vector3.zero && Vector3.Angle(dir, facing) > 90f)
                {
                    if (mRobot.MoveCtrl.CanWalk())
                    {
                        mRobot.TurnDir(dir);
                    }
                    else
                    {
                        return;
                    }
                }

                mRobot.AttackCtrl.Attack(this.mSkillId);
                this.RandomSelectSkill();
            }
        }
    }

    private void EnterState_WaitFightEnd(fsm.Machine.State s)
    {

    }

    /// <summary>
    /// Once no skill is running, GE_LeaveFight returns the robot to wait.
    /// </summary>
    public void UpdateState_WaitFightEnd(fsm.Machine.State s)
    {
        if (mRobot.GetCurSkill() == null)
        {
            mMachine.React((UInt32)EMonsterEvent.GE_LeaveFight);
        }
    }

    private void ExitState_WaitFightEnd(fsm.Machine.State s)
    {
        // The handler was subscribed only in single-cast mode, so it is removed only when that
        // mode was active.
        if (mDoThreeAttack)
        {
            mDoThreeAttack = false;
            mRobot.AttackCtrl.mkEventCtrl.UnSubscribeEvent(AttackCtrl.AttackEvent.AE_SkillUpdateRigidity_Pre,
                                                            OnAttackUpdateRigidityPre);
        }
    }

    public void EnterState_Flee(fsm.Machine.State s)
    {

    }

    /// <summary>
    /// The robot runs to a point 8 units past the target along x on its own side, keeping its
    /// current z. For example, a robot at x 5 with a target at x 3 heads for x 11. Once farther
    /// than 8 units, it returns to wait.
    /// </summary>
    public void UpdateState_Flee(fsm.Machine.State s)
    {
        if (m_curTarget == null
            || m_curTarget.IsDead() == true)
        {
            mMachine.React((UInt32)EMonsterEvent.GE_TargetLost);
            return;
        }
        Vector3 curPos = mTransform.position;
        Vector3 tagPos = m_curTarget.transform.position;
        curPos.y = tagPos.y = 0f;
        float dis = Vector3.Distance(curPos, tagPos);
        if (dis > 8f)
        {
            mMachine.React((UInt32)EMonsterEvent.GE_OutTargetFightRange);
            return;
        }
        //第二遍判定玩家距离,未超过直接修改目标坐标
        Vector3 fleePos;
        fleePos.y = 0f;
        fleePos.z = curPos.z;
        if (curPos.x > tagPos.x)
        {
            fleePos.x = tagPos.x + 8f;
        }
        else
        {
            fleePos.x = tagPos.x - 8f;
        }

        // The flee point is clamped into the instance rectangle, so near an edge the robot can end
        // up closer than 8 units.
        fleePos = ClampInstanceRange(fleePos);
        if (mRobot.DoesAnimationExist(Actor.EAnimation.run))
        {
            mRobot.MoveCtrl.TryRunTo(fleePos);
        }
        else
        {
            mRobot.MoveCtrl.TryWalkTo(fleePos);
        }
    }

    public void EnterState_Die(fsm.Machine.State s)
    {

    }

    public void UpdateState_Die(fsm.Machine.State s)
    {

    }

    //////////////////////////////////////////////////////////////////////////
    //其它函数
    private Vector3 GetRandomPoint(float roundRadius)
    {
        // Returns the origin when there is no target. A radius of 0 gives the target's own x and
        // z. Otherwise the result is the target plus a random offset inside a circle of that
        // radius, always with y = 0.
        if (m_curTarget == null)
        {
            return new Vector3(0, 0, 0);
        }
        Vector3 selfPos;
        if (roundRadius == 0f)
        {
            selfPos.x = m_curTarget.transform.position.x;
            selfPos.y = 0f;
            selfPos.z = m_curTarget.transform.position.z;
            return selfPos;
        }
        Vector2 circlePos = ly.Maths.Random_.insideUnitCircle * roundRadius;
        if (circlePos.x == 0f || circlePos.y == 0f)
        {
            GetRandomPoint(roundRadius);
        }
        selfPos.x = m_curTarget.transform.position.x + circlePos.x;
        selfPos.y = 0f;
        selfPos.z = m_curTarget.transform.position.z + circlePos.y;
        return selfPos;
    }

    private Vector3 GetXPoint(float roundRadius)
    {
        // Chooses an x at the given distance from the target on the robot's side, keeping the
        // target's z. The bounds come from the section clamp or, outside the playing-instance
        // state, from the instance rectangle. If that side overflows, the other side is tried,
        // then attackMinDis, then the bound less 0.1.
        if (m_curTarget == null)
        {
            return new Vector3(0, 0, 0);
        }
        if (roundRadius == 0f)
        {
            Vector3 targetPos;
            targetPos.x = m_curTarget.transform.position.x;
            targetPos.y = 0f;
            targetPos.z = m_curTarget.transform.position.z;
            return targetPos;
        }
        float distance = roundRadius;
        var height = new Vector2(float.MinValue, float.MaxValue);
        var state = Game.GetInstance().GetFSM().GetCurState();
        if ((uint)Game.EGameState.GS_Playing_Instance == state.GetID() && state is PlayingInstanceState)
        {
            PlayingInstanceState pis = state as PlayingInstanceState;
            height = pis.SectionClamp;
        }
        else 
        {
            var range=Game.GetInstance().CurInstanceRange;
            height.x= range.xMin;
            height.y = range.xMax;
        }

        // Example: with bounds (0,20), a robot at x 19, a target at x 18 and a distance of 3, 21
        // overflows the upper bound, so the result is the other side at 15.
        float x = 0;
        if (mTransform.position.x > m_curTarget.transform.position.x)
        {
            x = m_curTarget.transform.position.x + distance;
            if (x >= height.y)
            {
                x = m_curTarget.transform.position.x - distance;
                if (x <= height.x)
                {
                    x = m_curTarget.transform.position.x + attackMinDis;
                    if (x >= height.y)
                    {
                        x = height.y - 0.1f;
                    }
                }
            }
            else if(x<=height.x)
            {
                x = height.x + 0.1f;
            }
        }
        else
        {
            x = m_curTarget.transform.position.x - distance;
            if (x <= height.x)
            {
                x = m_curTarget.transform.position.x + distance;
                if (x >= height.y)
                {
                    x = m_curTarget.transform.position.x - attackMinDis;
                    if (x <= height.x)
                    {
                        x = height.x +0.1f;
                    }
                }
            }
            else if(x>=height.y)
            {
                x = height.y - 0.1f;
            }
        }

        Vector3 selfPos;
        selfPos.x = x;
        selfPos.y = 0f;
        selfPos.z = m_curTarget.transform.position.z;
        return selfPos;
    }

    /// <summary>
    /// Returns a point at a random distance within the current attack band. Archers and mages use
    /// only the upper half of the band; for example, min 1 and max 5 become a distance between 3
    /// and 5. The result is limited to 0 to 8 before GetXPoint places it.
    /// </summary>
    private Vector3 GetAttackPoint()
    {
        if (m_curTarget == null)
        {
            return new Vector3(0, 0);
        }
        float min = this.attackMinDis;
        float max = this.attackMaxDis;
        if (mRobot.VocationID == Actor.EVocationType.EVT_ARCHER
            || mRobot.VocationID == Actor.EVocationType.EVT_MAGE)
        {
            min += (max - min) * 0.5f;
        }
        float distance = ly.Maths.Random_.Range(min, max);
        if (distance > 8)
        {
            distance = 8;
        }
        else if (distance < 0f)
        {
            distance =0;
        }
        return GetXPoint(distance);
    }

    /// <summary>
    /// Tests x only, over the band stretched in front of the robot along its facing sign. For
    /// example, with self x 10, a dir of -1, min 1 and max 3, the target must lie within [7, 9].
    /// The swap keeps minX below maxX for negative directions.
    /// </summary>
    private bool IsTargetInRange()
    {
        if (m_curTarget == null)
        {
            return false;
        }
        float min = this.attackMinDis;
        float max = this.attackMaxDis;
        if (mRobot.VocationID == Actor.EVocationType.EVT_ARCHER
            || mRobot.VocationID == Actor.EVocationType.EVT_MAGE)
        {
            min += (max - min) * 0.5f;
        }
        Vector3 selfPos = mRobot.transform.position;
        Vector3 tagPos = m_curTarget.transform.position;
        sbyte dir = mRobot.GetActorDir();
        float minX = selfPos.x + dir * min;
        float maxX = selfPos.x + dir * max;
        if (minX > maxX)
        {
            float temp = minX;
            minX = maxX;
            maxX = temp;
        }
        if (minX <= tagPos.x && tagPos.x <= maxX)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// The rectangle's x limits clamp world x and its y limits clamp world z; the position's y is
    /// left unchanged.
    /// </summary>
    private Vector3 ClampInstanceRange(Vector3 pos)
    {
        Vector3 retpos = pos;
        var range = ly.Game.GetInstance().CurInstanceRange;
        if (retpos.x < range.xMin)
        {
            retpos.x = range.xMin;
        }
        else if (retpos.x > range.xMax)
        {
            retpos.x = range.xMax;
        }
        if (retpos.z < range.yMin)
        {
            retpos.z = range.yMin;
        }
        else if (retpos.z > range.yMax)
        {
            retpos.z = range.yMax;
        }
        return retpos;
    }

    //随机普通技能开始释放
    private void RandomNormalSkill()
    {
        // Builds cumulative rates; for example, rates of 30, 50 and 20 become 30, 80 and 100, and
        // a roll of 45 picks the second skill. A roll is made only when the rates total exactly
        // 100; otherwise the robot's NormalAttackID is used. The attack band is then set from the
        // chosen skill's first action.
        if (mRobot == null)
        {
            return;
        }
        int normalCount = mNormalSkillIDs.Count;
        if (normalCount <= 0)
        {
            return;
        }
        byte odds;
        byte[] tempOdds = new byte[normalCount];
        byte current = 0;

        for (int i = 0; i < normalCount; ++i)
        {
            odds = mRobot.GetSkillRate(mNormalSkillIDs[i]);
            tempOdds[i] = (byte)(current + odds);
            current += odds;
        }

        // Reset so the fallback below applies whenever no bucket is hit.
        mSkillId = UInt32.MaxValue; // 无效的技能ID

        if (current == 100)
        {
            int rand = ly.Maths.Random_.Range(0,100);

            for (int i = 0; i < normalCount; ++i)
            {
                if (rand < tempOdds[i])
                {
                    mSkillId = mNormalSkillIDs[i];
                    break;
                }
            }
        }

        Skill kTempSkill;
        if (mSkillId != UInt32.MaxValue)
        {
            kTempSkill = mRobot.GetSelfSkill(mSkillId);
        }
        else
        {
            mSkillId = mRobot.NormalAttackID;
            kTempSkill = mRobot.GetSelfSkill(mSkillId);
        }
        if (kTempSkill != null)
        {
            Vector2 range = kTempSkill.GetAttackRange(0);
            attackMinDis = range.x;
            attackMaxDis = range.x + range.y;
        }
    }

    //随机修真者技能开始释放
    private void RandomComSkill()
    {
        // Picks a skill uniformly from the active list. If the attack controller says that skill
        // cannot be cast now, normal-skill selection takes over, and its result sets the attack
        // band.
        if (mRobot == null)
        {
            return;
        }
        // When every non-normal skill is cooling down, a normal skill is picked instead.
        var count = mkActiveSkillIDs.Count;
        if (count <= 0)
        {
            RandomNormalSkill();
            return;
        }
        var index = ly.Maths.Random_.Range(0,count);
        mSkillId = mkActiveSkillIDs[index];

        Skill kTempSkill;
        if (mSkillId != UInt32.MaxValue)
        {
            kTempSkill = mRobot.GetSelfSkill(mSkillId);
            if (!mRobot.AttackCtrl.IsSkillCanCast(kTempSkill, 0))
            {
                RandomNormalSkill();
                return;
            }
        }
        else
        {
            mSkillId = mRobot.NormalAttackID;
            kTempSkill = mRobot.GetSelfSkill(mSkillId);
        }
        if (kTempSkill != null)
        {
            Vector2 range = kTempSkill.GetAttackRange(0);
            attackMinDis = range.x;
            attackMaxDis = range.x + range.y;
        }
    }

    private void RandomSelectSkill()
    {
        // Non-normal skills take priority whenever the robot has any; RandomComSkill itself falls
        // back to normal attacks when every one of them is cooling down.
        int comCount = mComSkillIDs.Count;
        if (comCount > 0)
        {
            RandomComSkill();
            return;
        }
        else
        {
            RandomNormalSkill();
            return;
        }
    }
}
