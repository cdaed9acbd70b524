/*
 * Drives one monster's behavior through a state machine of waiting, wandering, standing, chasing,
 * fighting, fleeing and dying. The owner calls Active every frame, which updates the machine. Each
 * state's update function checks the current target, a set of shared timers and distances on the
 * XZ plane, then raises events that move the machine to another state. BeAttack feeds hits from
 * other groups into the same machine and may switch the target. Skill choice is rolled from
 * per-skill cast rates and sets the attack distance band, which both chase placement and the fight
 * range checks depend on.
 */
using UnityEngine;
using System.Collections.Generic;
using ly;
using ly.ui;
using ly.Maths;
using zenvodor.app.unit;

/// <summary>
/// Overrides the AI base's Active and BeAttack. The constructor dereferences the Monster's
/// transform, so it needs a live monster, and it rolls a skill before building the machine so the
/// attack distances are set before any state runs.
/// </summary>
public class MonsterAI : ly.AI
{
    /// <summary>
    /// State IDs, cast to uint for the fsm; InitStateMachine creates one state per value.
    /// </summary>
    public enum EMonsterState
    {
        GS_Wait,
        GS_WalkAround,
        GS_Stand,
        GS_Chase,
        GS_Fight,
        GS_Flee,
        GS_Die,
    }

    /// <summary>
    /// Event IDs passed to mMachine.React; the transitions for them are registered per state in
    /// InitStateMachine.
    /// </summary>
    public enum EMonsterEvent
    {
        GE_WalkAct,
        GE_StandAct,
        GE_ChaseAct,
        GE_WalkTimeout,
        GE_StandTimeout,
        GE_InFightRange,
        GE_ChaseTimeout,
        GE_HpLow,
        GE_HpZero,
        GE_TargetDie,
        GE_TargetOutRange,
        GE_OutTargetFightRange,
        GE_BeAttackInRange,
        GE_BeAttackOutRange,
        GE_TargetLost,
        GE_LeaveFight
    }

    fsm.Machine mMachine = null;
    /// <summary>
    /// Actor the monster wanders near, chases or fights; set by UpdateState_Wait or BeAttack and
    /// cleared on entering Wait.
    /// </summary>
    private Actor m_curTarget = null;
    /// <summary>
    /// Timers shared by every state and reset by each Enter function: m_fBeginTime plus m_fStayTime
    /// gives the state's timeout, and m_fNextTime and m_fDeltaTime pace repeated actions such as
    /// re-pathing or attacking.
    /// </summary>
    private float m_fBeginTime = 0.0f;
    private float m_fStayTime = 0.0f;
    private float m_fDeltaTime = 0.0f;
    private float m_fNextTime = 0.0f;

    /// <summary>
    /// Distance from the target passed to GetRandomPoint while wandering.
    /// </summary>
    private float mWalkaroundRange = 4.0f;
    /// <summary>
    /// Last destination sent to the movement controller, compared so the same point is not sent
    /// twice.
    /// </summary>
    private Vector3 m_fDestPoint = new Vector3();

    public Monster mMonster = null;
    /// <summary>
    /// Skill to use next in Fight, chosen by RandomNormalSkill.
    /// </summary>
    private uint mSkillId = 0;
    /// <summary>
    /// Whether the stop request in Stand has succeeded, so it is only sent until it returns true.
    /// </summary>
    private bool mIsStanded = false;
    private Transform mTransform = null;

    private ly.DBCSV mDbInstDialog = null;
    private ly.DBCSV mDbDialogContent = null;

    /// <summary>
    /// Attack distance band, overwritten by RandomNormalSkill from the chosen skill's range; these
    /// defaults hold only until a skill is found.
    /// </summary>
    private float attackMinDis = 1.0f;
    private float attackMaxDis = 2.0f;
    /// <summary>
    /// Chase skips a walk order when the destination is within this distance.
    /// </summary>
    private float walkMinLimit = 0.1f;

    /// <summary>
    /// Each Enter function skips talking when a roll of 0..1023 is above this value, so 200 lets
    /// 201 of 1024 rolls through, about 19.6 percent.
    /// </summary>
    private float talkRate = 200.0f;    // out of 1024
    private float talkDetalTime = 10.0f; // 怪物的说话间隔10秒
    /// <summary>
    /// Earliest state-entry time at which this monster may talk again, set to the entry time plus
    /// talkDetalTime.
    /// </summary>
    private float talkNextTime = 0.0f;  // 下次说话时间
    /// <summary>
    /// Checked against UIManager's bubble count, which spans all monsters.
    /// </summary>
    private int MaxBubbleDlgCount = 1; // 屏幕上出现几个怪物泡泡

    // 走动,站立,追逐概率 out of 100
    private byte[] SStateRate = new byte[3] {45, 20, 35};

    /// <summary>
    /// Rolls the next skill from the monster's skill list. Cast rates are summed into a running
    /// table, so rates 30, 50, 20 give 30, 80, 100 and a roll of 45 picks index 1. A roll happens
    /// only when the rates add up to exactly 100; otherwise, or if no entry is picked,
    /// NormalAttackID is used. The chosen skill's range vector sets the band from x to x+y, so a
    /// range of (1, 1.5) gives 1 to 2.5. With no monster or no skills, the previous skill and band
    /// are kept.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void RandomNormalSkill()
    {
        if(mMonster == null)
            return;
        int skillCount = mMonster.GetSkillCount();
        if(skillCount <= 0)
            return;
        Actor.SkillCastInfo skillInfo;
        byte[] skillRateArray = new byte[skillCount];
        byte nPrevRate = 0;
        for(int nSkillIndex = 0; nSkillIndex < skillCount; ++nSkillIndex)
        {
            skillInfo = mMonster.GetSkillIDByIndex(nSkillIndex);
            skillRateArray[nSkillIndex] = ( byte ) ( nPrevRate + skillInfo.mbtCastRate );
            nPrevRate += skillInfo.mbtCastRate;
        }
        // uint.MaxValue marks that no entry was picked, which sends control to the normal attack
        // fallback below.
        mSkillId = uint.MaxValue;
        if(nPrevRate == 100)
        {
            int rate = Random_.Range(0, 100);
            for(int nIndex = 0; nIndex < skillCount; ++nIndex)
            {
                if(rate < skillRateArray[nIndex])
                {
                    mSkillId = ( uint ) mMonster.GetSkillIDByIndex(nIndex);
                    break;
                }
            }
        }
        Skill skill;
        if(mSkillId != uint.MaxValue)
        {
            skill = mMonster.GetSelfSkill(mSkillId);
        }
        else
        {
            mSkillId = mMonster.NormalAttackID;
            skill = mMonster.GetSelfSkill(mSkillId);
        }
        if(skill != null)
        {
            Vector2 attackRange = skill.GetAttackRange(0);
            attackMinDis = attackRange.x;
            attackMaxDis = attackRange.x + attackRange.y;
        }
    }

    /// <summary>
    /// The skill roll fills attackMinDis and attackMaxDis before the machine is built, so every
    /// state function starts with a ready monster, transform, dialog tables and distance band.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public MonsterAI(Monster mon)
    {
        mMonster = mon;
        mTransform = mMonster.transform;
        mDbInstDialog = ( DBManager.GetInstance().GetDB("DBInstDialog") ) as DBCSV;
        mDbDialogContent = ( DBManager.GetInstance().GetDB("DBDialog") ) as DBCSV;
        RandomNormalSkill();
        this.InitStateMachine();
    }
    /// <summary>
    /// Runs the current state's update function through the machine once.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public override void Active()
    {
        mMachine.Update();
    }

    /// <summary>
    /// Reacts to a hit. Only Wait, WalkAround, Stand, Chase and Fight respond; Flee and Die ignore
    /// hits. A hit from a new attacker replaces the current target only on a roll of 512 or more. A
    /// second roll of 750 or more is then needed to raise any event, so most hits only update the
    /// target.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public override void BeAttack(Skill.Damage dam)
    {
        // Damage from the monster's own group is ignored entirely.
        if(dam.src.Group == mMonster.Group)
        {
            return;
        }

        fsm.Machine.State state = mMachine.GetCurState();
        if(state.GetID() == (uint) EMonsterState.GS_Wait ||
            state.GetID() == ( uint ) EMonsterState.GS_WalkAround ||
            state.GetID() == ( uint ) EMonsterState.GS_Stand ||
            state.GetID() == ( uint ) EMonsterState.GS_Chase ||
            state.GetID() == ( uint ) EMonsterState.GS_Fight)
        {
            // The first attacker becomes the target without a roll.
            if(m_curTarget == null)
            {
                m_curTarget = dam.src;
            }
            else if(m_curTarget != dam.src)
            {
                int ret = Random_.Range(0, 1024);
                if(ret < 512)
                {
                    return;
                }
                m_curTarget = dam.src;
            }

            int ret1 = Random_.Range(0, 1024);
            if(ret1 < 750)
            {
                return;
            }

            // Distance is measured with heights zeroed. In range means inside the skill band and,
            // for a monster that can move, within 0.5 of the target's z; a monster with MoveSpeed
            // 0 only needs the distance. In range leads to Fight, otherwise to Chase, and Fight
            // registers neither event.
            Vector3 pos1 = this.mTransform.position;
            Vector3 pos2 = m_curTarget.transform.position;
            pos1.y = pos2.y = 0.0f;
            float fDis = Vector3.Distance(pos1, pos2);
            // 在战斗距离就发动Fight，否则Chase
            if(fDis >= attackMinDis && fDis <= attackMaxDis && (mMonster.MoveSpeed == 0.0f || Mathf.Abs(pos1.z - pos2.z) <= 0.5f))
            {
                mMachine.React(( uint ) EMonsterEvent.GE_BeAttackInRange);
            }
            else
            {
                mMachine.React(( uint ) EMonsterEvent.GE_BeAttackOutRange);
            }
        }
    }

    /// <summary>
    /// Builds the states and their transitions, then starts in Wait. Every state but Die has a way
    /// back to Wait, which picks a new target and action. Die registers no transitions, so once
    /// entered it is final for this machine. Fight is reached from the idle states and from Chase,
    /// and it is left on a lost or out-of-range target, after its stay time, or to Flee on
    /// GE_HpLow.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void InitStateMachine()
    {
        mMachine = new fsm.Machine();
        fsm.Machine.State stateWait = new fsm.Machine.State(( uint ) EMonsterState.GS_Wait, mMachine);
        fsm.Machine.State stateWalkAround = new fsm.Machine.State(( uint ) EMonsterState.GS_WalkAround, mMachine);
        fsm.Machine.State stateStand = new fsm.Machine.State(( uint ) EMonsterState.GS_Stand, mMachine);
        fsm.Machine.State stateChase = new fsm.Machine.State(( uint ) EMonsterState.GS_Chase, mMachine);
        fsm.Machine.State stateFight = new fsm.Machine.State(( uint ) EMonsterState.GS_Fight, mMachine);
        fsm.Machine.State stateFlee = new fsm.Machine.State(( uint ) EMonsterState.GS_Flee, mMachine);
        fsm.Machine.State stateDie = new fsm.Machine.State(( uint ) EMonsterState.GS_Die, mMachine);

        // 等待状态转移设置
        stateWait.AddTransition(( uint ) EMonsterEvent.GE_WalkAct, stateWalkAround);
        stateWait.AddTransition(( uint ) EMonsterEvent.GE_StandAct, stateStand);
        stateWait.AddTransition(( uint ) EMonsterEvent.GE_ChaseAct, stateChase);
        stateWait.AddTransition(( uint ) EMonsterEvent.GE_BeAttackInRange, stateFight);
        stateWait.AddTransition(( uint ) EMonsterEvent.GE_BeAttackOutRange, stateChase);

        // 闲逛状态转移设置
        stateWalkAround.AddTransition(( uint ) EMonsterEvent.GE_WalkTimeout, stateWait);
        stateWalkAround.AddTransition(( uint ) EMonsterEvent.GE_InFightRange, stateFight);
        stateWalkAround.AddTransition(( uint ) EMonsterEvent.GE_BeAttackInRange, stateFight);
        stateWalkAround.AddTransition(( uint ) EMonsterEvent.GE_BeAttackOutRange, stateChase);
        stateWalkAround.AddTransition(( uint ) EMonsterEvent.GE_TargetLost, stateWait);

        // 站立状态转移设置
        stateStand.AddTransition(( uint ) EMonsterEvent.GE_StandTimeout, stateWait);
        stateStand.AddTransition(( uint ) EMonsterEvent.GE_InFightRange, stateFight);
        stateStand.AddTransition(( uint ) EMonsterEvent.GE_BeAttackInRange, stateFight);
        stateStand.AddTransition(( uint ) EMonsterEvent.GE_BeAttackOutRange, stateChase);

        // 追逐状态转移设置
        stateChase.AddTransition(( uint ) EMonsterEvent.GE_ChaseTimeout, stateWait);
        stateChase.AddTransition(( uint ) EMonsterEvent.GE_InFightRange, stateFight);
        stateChase.AddTransition(( uint ) EMonsterEvent.GE_BeAttackInRange, stateFight);
        stateChase.AddTransition(( uint ) EMonsterEvent.GE_BeAttackOutRange, stateChase);
        stateChase.AddTransition(( uint ) EMonsterEvent.GE_TargetLost, stateWait);

        // 战斗状态转移设置
        stateFight.AddTransition(( uint ) EMonsterEvent.GE_HpLow, stateFlee);
        stateFight.AddTransition(( uint ) EMonsterEvent.GE_HpZero, stateDie);
        stateFight.AddTransition(( uint ) EMonsterEvent.GE_TargetDie, stateWait);
        stateFight.AddTransition(( uint ) EMonsterEvent.GE_TargetOutRange, stateWait);
        stateFight.AddTransition(( uint ) EMonsterEvent.GE_TargetLost, stateWait);
        stateFight.AddTransition(( uint ) EMonsterEvent.GE_LeaveFight, stateWait);

        // 逃跑状态转移设置
        stateFlee.AddTransition(( uint ) EMonsterEvent.GE_OutTargetFightRange, stateWait);
        stateFlee.AddTransition(( uint ) EMonsterEvent.GE_HpZero, stateDie);
        stateFlee.AddTransition(( uint ) EMonsterEvent.GE_TargetLost, stateWait);

        // 等待状态
        stateWait.SetEnterFunction(new fsm.Machine.State.StateFunction(EnterState_Wait));
        stateWait.SetUpdateFunction(new fsm.Machine.State.StateFunction(UpdateState_Wait));

        // 闲逛状态
        stateWalkAround.SetEnterFunction(new fsm.Machine.State.StateFunction(EnterState_WalkAround));
        stateWalkAround.SetUpdateFunction(new fsm.Machine.State.StateFunction(UpdateState_WalkAround));

        // 站立状态
        stateStand.SetEnterFunction(new fsm.Machine.State.StateFunction(EnterState_Stand));
        stateStand.SetUpdateFunction(new fsm.Machine.State.StateFunction(UpdateState_Stand));

        // 追逐状态
        stateChase.SetEnterFunction(new fsm.Machine.State.StateFunction(EnterState_Chase));
        stateChase.SetUpdateFunction(new fsm.Machine.State.StateFunction(UpdateState_Chase));

        // 战斗状态
        stateFight.SetEnterFunction(new fsm.Machine.State.StateFunction(EnterState_Fight));
        stateFight.SetUpdateFunction(new fsm.Machine.State.StateFunction(UpdateState_Fight));

        // 逃跑状态
        stateFlee.SetEnterFunction(new fsm.Machine.State.StateFunction(EnterState_Flee));
        stateFlee.SetUpdateFunction(new fsm.Machine.State.StateFunction(UpdateState_Flee));

        // 死亡状态
        stateDie.SetEnterFunction(new fsm.Machine.State.StateFunction(EnterState_Die));
        stateDie.SetUpdateFunction(new fsm.Machine.State.StateFunction(UpdateState_Die));

        // 设置初始状态
        mMachine.SetCurState(stateWait);
    }

    /// <summary>
    /// Clearing the target makes UpdateState_Wait choose again from the live players.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void EnterState_Wait(fsm.Machine.State s)
    {
        m_curTarget = null;
    }

    /// <summary>
    /// Picks a random live player as the target, rerolls the skill, then rolls the next action.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void UpdateState_Wait(fsm.Machine.State s)
    {
        Dictionary<zenvodor.app.unit.UnitID, Actor> actorBuffer;
        actorBuffer = Game.GetInstance().MainInterface.PlayerSet;
        List<Actor> targetsSet = new List<Actor>();

        foreach(Actor a in actorBuffer.Values)
        {
            if(a != null && !a.IsDead())
            {
                targetsSet.Add(a);
            }
        }

        int targetCount = targetsSet.Count;
        // With no live players the monster stays in Wait and retries on the next update without
        // rerolling its skill.
        if(targetCount < 1)
        {
            return;
        }

        // 每次进入等待状态的时候刷新技能数据，防止由于技能cd冷却等客观因素造成的错误，参考把cd时间设置为未触发，每次进入等待状态的时候不见得释放技能
        RandomNormalSkill();

        // Dividing by 1024 maps the roll to a player index; with 3 players randV lies in 0..3070
        // and the index in 0..2.
        int randV = Random_.Range(0, targetCount * 1024 - 1);
        int index = randV / 1024;
        m_curTarget = targetsSet[index];

        // The percentages 45, 20 and 35 are scaled by 10.24 and truncated, giving cumulative
        // thresholds of 460, 664 and 1022 out of 1024. A roll below 460 walks, below 664 stands
        // and up to 1022 chases; 1023 raises nothing, so Wait rolls again on the next update.
        int[] rate = new int[3];

        int sum = 0;
        for(int i = 0; i < 3; i++)
        {
            int rr = ( int ) ( SStateRate[i] * 10.24f );
            rate[i] = sum + rr;
            sum += rr;
        }

        int rd = Random_.Range(0, 1024);
        if(rd < rate[0])
        {
            mMachine.React(( uint ) EMonsterEvent.GE_WalkAct);
        }
        else if(rd < rate[1])
        {
            mMachine.React(( uint ) EMonsterEvent.GE_StandAct);
        }
        else if(rd <= rate[2])
        {
            mMachine.React(( uint ) EMonsterEvent.GE_ChaseAct);
        }
    }

    /// <summary>
    /// Wandering lasts 2 seconds and picks a new point every second. m_fNextTime 0 makes the first
    /// update pick one at once, and the zero destination is the value that first pick is compared
    /// with.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void EnterState_WalkAround(fsm.Machine.State s)
    {
        m_fBeginTime = Time.time;
        m_fNextTime = 0.0f;
        m_fStayTime = 2.0f;
        m_fDeltaTime = 1.0f;
        m_fDestPoint = Vector3.zero;

        // The talk attempt comes after the timers are set, so each early return still leaves the
        // state ready.
        if(UnityEngine.Random.Range(0, 1024) > this.talkRate)
        {
            return;
        }

        // 屏幕上的怪物说话提示框数量控制
        if(UIManager.GetInstance().BubbleDlgCount >= MaxBubbleDlgCount)
        {
            return;
        }

        // Dialog rows are keyed by the monster's type index. The count cell is read with
        // int.Parse, which throws if the cell is not an integer. The picked index selects a
        // walk_wordN cell, and that cell's value keys the content table.
        string key = mMonster.TypeIdx.ToString();
        if(!mDbInstDialog.Table.RecordExist(key))
            return;

        string s1 = mDbInstDialog.Table.Select(key, "walk_words_count");

        int walkWordsCount = int.Parse(s1);
        if(walkWordsCount > 0)
        {
            int id = Random.Range(0, walkWordsCount);

            string contentIndex = mDbInstDialog.Table.Select(key, string.Format("walk_word{0}", id));

            string str = mDbDialogContent.Table.Select(contentIndex, "content");
            if(str != "")
            {
                // The cooldown uses the entry time. With talkDetalTime 10, a monster that spoke on
                // entering at 12 seconds stays silent on later entries before 22 seconds.
                if(m_fBeginTime < this.talkNextTime)
                {
                    return;
                }

                this.talkNextTime = m_fBeginTime + this.talkDetalTime;
                UIManager.GetInstance().ShowBubbleDlg(mTransform, str);
            }
        }
    }

    /// <summary>
    /// Exits to Wait on a lost target or after m_fStayTime. Otherwise, while the controller allows
    /// walking, it sends a new clamped point around the target every m_fDeltaTime seconds and skips
    /// any point equal to the previous one.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void UpdateState_WalkAround(fsm.Machine.State s)
    {
        if(m_curTarget == null || m_curTarget.IsDead())
        {
            mMachine.React(( uint ) EMonsterEvent.GE_TargetLost);
            return;
        }
        if(Time.time - m_fBeginTime > m_fStayTime)
        {
            mMachine.React(( uint ) EMonsterEvent.GE_WalkTimeout);
            return;
        }

        if(Time.time > m_fNextTime && mMonster.MoveCtrl.CanWalk())
        {
            m_fNextTime = Time.time + m_fDeltaTime;
            Vector3 p = this.GetRandomPoint(mWalkaroundRange);
            p = ClampInstanceRange(p);
            if(p != m_fDestPoint)
            {
                m_fDestPoint = p;
                mMonster.MoveCtrl.TryWalkTo(m_fDestPoint);
            }
        }
    }

    /// <summary>
    /// Standing lasts a random 0.5 to 1 second. Resetting mIsStanded makes the update ask the
    /// controller to stop. The talk attempt that follows reads the stand_words columns.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void EnterState_Stand(fsm.Machine.State s)
    {
        m_fBeginTime = Time.time;
        m_fStayTime = Random.Range(0.5f, 1f);
        mIsStanded = false;

        if(UnityEngine.Random.Range(0, 1024) > this.talkRate)
        {
            return;
        }

        // 屏幕上的怪物说话提示框数量控制
        if(UIManager.GetInstance().BubbleDlgCount >= MaxBubbleDlgCount)
        {
            return;
        }

        string key = mMonster.TypeIdx.ToString();
        if(!mDbInstDialog.Table.RecordExist(key))
            return;

        string s1 = mDbInstDialog.Table.Select(key, "stand_words_count");

        int standWordsCount = int.Parse(s1);
        if(standWordsCount > 0)
        {
            int id = Random.Range(0, standWordsCount);

            string contentIndex = mDbInstDialog.Table.Select(key, string.Format("stand_word{0}", id));

            string str = mDbDialogContent.Table.Select(contentIndex, "content");
            if(str != "")
            {
                if(m_fBeginTime < this.talkNextTime)
                {
                    return;
                }

                this.talkNextTime = m_fBeginTime + this.talkDetalTime;
                UIManager.GetInstance().ShowBubbleDlg(mTransform, str);
            }
        }
    }

    /// <summary>
    /// The stop request is retried on each update while CanWalk is true, until TryWalkAlongStop
    /// reports true.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void UpdateState_Stand(fsm.Machine.State s)
    {
        if(m_curTarget == null || m_curTarget.IsDead())
        {
            this.mMachine.React(( uint ) EMonsterEvent.GE_TargetLost);
            return;
        }

        if(Time.time - m_fBeginTime > m_fStayTime)
        {
            this.mMachine.React(( uint ) EMonsterEvent.GE_StandTimeout);
            return;
        }

        if(!mIsStanded && this.mMonster.MoveCtrl.CanWalk())
        {
            mIsStanded = this.mMonster.MoveCtrl.TryWalkAlongStop();
        }
    }

    /// <summary>
    /// Chasing is limited to 5 seconds and re-paths every 2.5 seconds. The destination starts at
    /// float.MinValue on every axis, so the first attack point always counts as new and a walk
    /// order is sent.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void EnterState_Chase(fsm.Machine.State s)
    {
        m_fBeginTime = Time.time;
        m_fStayTime = 5.0f + 0.0f;
        m_fNextTime = 0.0f;
        m_fDeltaTime = 2.5f;
        m_fDestPoint = new Vector3(float.MinValue, float.MinValue, float.MinValue);

        if(UnityEngine.Random.Range(0, 1024) > this.talkRate)
        {
            return;
        }

        // 屏幕上的怪物说话提示框数量控制
        if(UIManager.GetInstance().BubbleDlgCount >= MaxBubbleDlgCount)
        {
            return;
        }

        // Chase talk reads the chase_words columns and shares the same talkNextTime cooldown with
        // wandering and standing.
        string key = mMonster.TypeIdx.ToString();
        if(!mDbInstDialog.Table.RecordExist(key))
            return;

        string s1 = mDbInstDialog.Table.Select(key, "chase_words_count");

        int chaseWordsCount = int.Parse(s1);
        if(chaseWordsCount > 0)
        {
            int id = Random.Range(0, chaseWordsCount);

            string contentIndex = mDbInstDialog.Table.Select(key, string.Format("chase_word{0}", id));

            string str = mDbDialogContent.Table.Select(contentIndex, "content");
            if(str != "")
            {
                if(m_fBeginTime < this.talkNextTime)
                {
                    return;
                }

                this.talkNextTime = m_fBeginTime + this.talkDetalTime;
                UIManager.GetInstance().ShowBubbleDlg(mTransform, str);
            }
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void UpdateState_Chase(fsm.Machine.State s)
    {
        if(m_curTarget == null || m_curTarget.IsDead())
        {
            mMachine.React(( uint ) EMonsterEvent.GE_TargetLost);
            return;
        }

        if(Time.time - m_fBeginTime > m_fStayTime)
        {
            mMachine.React(( uint ) EMonsterEvent.GE_ChaseTimeout);
            return;
        }

        // Every m_fDeltaTime seconds a fresh attack point is taken; the monster walks to it only
        // when the point is new and more than walkMinLimit away.
        if(Time.time > m_fNextTime && this.mMonster.MoveCtrl.CanWalk())
        {
            m_fNextTime = Time.time + m_fDeltaTime;
            Vector3 p = this.GetAttackPoint();
            if(p != m_fDestPoint)
            {
                m_fDestPoint = p;
                if(Vector3.Distance(this.mTransform.position, this.m_fDestPoint) > this.walkMinLimit)
                {
                    this.mMonster.MoveCtrl.TryWalkTo(m_fDestPoint);
                }
            }
        }

        // Arrival is judged on the XZ plane against the last chosen attack point, not against the
        // target. Within 0.5 units, or with MoveSpeed 0, the monster switches to Fight.
        Vector3 pos1 = mTransform.position;
        pos1.y = m_fDestPoint.y = 0.0f;
        float fDis = Vector3.Distance(pos1, m_fDestPoint);
        // 到达攻击点，或者不能移动就发动Fight，否则继续Chase
        if(fDis <= 0.5f || mMonster.MoveSpeed == 0.0f)
        {
            this.mMachine.React(( uint ) EMonsterEvent.GE_InFightRange);
        }
    }

    /// <summary>
    /// Regular monsters try an attack every 3 seconds and leave after 3 to 6 seconds; bosses try
    /// every 5 seconds and leave after 5. Setting m_fNextTime to 0 lets the first attack try happen
    /// on the first update.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void EnterState_Fight(fsm.Machine.State s)
    {
        // boss出手时间长一点
        if(!mMonster.IsBoss)
        {
            m_fNextTime = 0.0f;
            m_fDeltaTime = 3f;
            m_fBeginTime = Time.time;
            m_fStayTime = Random_.Range(3.0f, 6.0f);
        }
        else
        {
            m_fNextTime = 0.0f;
            m_fDeltaTime = 5f;
            m_fBeginTime = Time.time;
            m_fStayTime = 5f;
        }
    }

    /// <summary>
    /// Keeps attacking while the target stays in range, and returns to Wait on a lost or
    /// out-of-range target or when the stay time ends.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void UpdateState_Fight(fsm.Machine.State s)
    {
        if(m_curTarget == null || m_curTarget.IsDead())
        {
            this.mMachine.React(( uint ) EMonsterEvent.GE_TargetLost);
            return;
        }

        Vector3 pos1 = this.mTransform.position;
        Vector3 pos2 = this.m_curTarget.transform.position;
        pos1.y = pos2.y = 0.0f;
        float fDis = Vector3.Distance(pos1, pos2);
        // The upper bound has 20 percent slack over the entry check in BeAttack, so with
        // attackMaxDis 2.5 the target is out of range only beyond 3.0. Because && binds tighter
        // than ||, the z test within 0.5 applies only when MoveSpeed is nonzero.
        if(fDis < attackMinDis || fDis > attackMaxDis * 1.2f || mMonster.MoveSpeed != 0.0f && Mathf.Abs(pos1.z - pos2.z) > 0.5f)
        {
            this.mMachine.React(( uint ) EMonsterEvent.GE_TargetOutRange);
            return;
        }

        if(Time.time - m_fBeginTime > m_fStayTime)
        {
            mMachine.React(( uint ) EMonsterEvent.GE_LeaveFight);
            return;
        }

        // An attack is tried only when the timer has passed and the current skill is absent or can
        // queue the next one.
        if(Time.time > m_fNextTime)
        {
            Skill curSkill = mMonster.GetCurSkill();
            if(curSkill == null || curSkill.IsCanCacheNext())
            {
                // The timer is advanced before the facing check, so a monster that must turn but
                // cannot walk skips this attempt and waits a full m_fDeltaTime.
                m_fNextTime = Time.time + m_fDeltaTime;
                Vector3 suppose = pos2 - pos1;
                Vector3 now = this.mTransform.forward;
                // A target more than 90 degrees from the forward vector is behind the monster, so
                // it turns before attacking.
                if(suppose != Vector3.zero && Vector3.Angle(suppose, now) > 90)
                {
                    // 没到位置而且可以移动
                    if(this.mMonster.MoveCtrl.CanWalk())
                    {
                        this.mMonster.TurnDir(suppose);
                    }
                    else
                    {
                        return;
                    }
                }
                this.mMonster.AttackCtrl.Attack(mSkillId);
                // 无论是否释放成功，重新随机下一次的技能
                RandomNormalSkill();
            }
        }
    }

    /// <summary>
    /// Flee needs no entry setup; it is reached only through GE_HpLow from Fight.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void EnterState_Flee(fsm.Machine.State s)
    {
    }

    /// <summary>
    /// Exits when the target is more than 8 units away on the XZ plane. Otherwise it picks a point
    /// 8 units past the target on the monster's side in x, keeping the monster's own z, clamps it
    /// and orders a walk on every update. For a monster at x 5 and a target at x 3, the point is at
    /// x 11.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void UpdateState_Flee(fsm.Machine.State s)
    {
        if(m_curTarget == null || m_curTarget.IsDead())
        {
            mMachine.React(( uint ) EMonsterEvent.GE_TargetLost);
            return;
        }

        Vector3 pos1 = this.mTransform.position;
        Vector3 pos2 = this.m_curTarget.transform.position;
        pos1.y = pos2.y = 0.0f;
        // 检测是否已经远离目标
        float targetDis = Vector3.Distance(pos1, pos2);
        if(targetDis > 8f)
        {
            this.mMachine.React(( uint ) EMonsterEvent.GE_OutTargetFightRange);
            return;
        }

        // 继续往远离玩家的方向移动
        Vector3 p = new Vector3();
        p.y = 0;
        p.z = pos1.z;
        if(pos1.x > pos2.x)
        {
            p.x = pos2.x + 8f;
        }
        else
        {
            p.x = pos2.x - 8f;
        }
        p = ClampInstanceRange(p);
        this.mMonster.MoveCtrl.TryWalkTo(p);
    }

    /// <summary>
    /// Die does nothing on entry or update, so the monster takes no further actions here.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void EnterState_Die(fsm.Machine.State s)
    {
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void UpdateState_Die(fsm.Machine.State s)
    {
    }

    /// <summary>
    /// Returns a ground point near the target for wandering. The unit-circle sample is scaled by
    /// roundRadius over its own |x|, so the x offset has size roundRadius and z keeps the ratio: a
    /// sample of (0.5, 0.25) with radius 4 gives an offset of (4, 2). A zero radius returns the
    /// target's own ground position, and a missing target returns the origin. Callers clamp the
    /// result with ClampInstanceRange.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private Vector3 GetRandomPoint(float roundRadius)
    {
        if(null == m_curTarget)
        {
            return new Vector3(0, 0, 0);
        }

        Vector3 loc;

        if(roundRadius == 0.0f)
        {
            loc = new Vector3();
            loc.x = m_curTarget.transform.position.x;
            loc.y = 0.0f;
            loc.z = m_curTarget.transform.position.z;
            return loc;
        }

        Vector2 pos2d = Random_.insideUnitCircle;
        if(pos2d.x == 0.0f || pos2d.y == 0.0f)
        {
            GetRandomPoint(roundRadius);
        }

        float y = roundRadius / Mathf.Abs(pos2d.x);
        loc = new Vector3();
        loc.x = m_curTarget.transform.position.x + pos2d.x * y;
        loc.y = 0.0f;
        loc.z = m_curTarget.transform.position.z + pos2d.y * y;
        return loc;
    }

    /// <summary>
    /// Places a point roundRadius away from the target along x, on the monster's current side and
    /// at the target's z, which lines the monster up for the z check in Fight. The x limits come
    /// from the section clamp in a playing instance and otherwise from the level rect.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private Vector3 GetXPoint(float roundRadius)
    {
        if(null == m_curTarget)
        {
            return new Vector3(0, 0, 0);
        }

        float fX = roundRadius;
        if(fX == 0.0f)
        {
            Vector3 nLoc = new Vector3();
            nLoc.x = m_curTarget.transform.position.x;
            nLoc.y = 0.0f;
            nLoc.z = m_curTarget.transform.position.z;
            return nLoc;
        }

        Vector3 loc;
        Vector2 clampXValue = new Vector2(float.MinValue, float.MaxValue);
        fsm.Machine.State state = Game.GetInstance().GetFSM().GetCurState();
        // The test instance (TestInstanceState) has the same ID and no section clamp.
        if(( uint ) Game.EGameState.GS_Playing_Instance == state.GetID() && state is PlayingInstanceState)
        {
            PlayingInstanceState playingState = ( state as PlayingInstanceState );
            clampXValue = playingState.SectionClamp;
        }
        else
        {
            // Outside a playing instance, the x range of the current instance rect is used.
            Rect range = Game.GetInstance().CurInstanceRange;
            clampXValue.x = range.xMin;
            clampXValue.y = range.xMax;
        }
        float fDestX = 0.0f;

        // With the monster right of the target, it tries target+fX. If that hits the right limit
        // it tries the left side, then target+attackMinDis, and finally a point just inside the
        // right limit. For a target at x 10, fX 2 and limits 0 to 11, 12 is past 11, so 8 is used.
        if(mTransform.position.x > m_curTarget.transform.position.x)
        {
            fDestX = m_curTarget.transform.position.x + fX;
            if(fDestX >= clampXValue.y)
            {
                fDestX = m_curTarget.transform.position.x - fX;
                if(fDestX <= clampXValue.x)
                {
                    fDestX = m_curTarget.transform.position.x + attackMinDis;
                    if(fDestX >= clampXValue.y)
                    {
                        fDestX = clampXValue.y - 0.1f;
                    }
                }
            }
            else if(fDestX <= clampXValue.x)
            {
                fDestX = clampXValue.x + 0.1f;
            }
        }
        else
        {
            // Mirror of the branch above, used when the monster is left of the target or at the
            // same x.
            fDestX = m_curTarget.transform.position.x - fX;
            if(fDestX <= clampXValue.x)
            {
                fDestX = m_curTarget.transform.position.x + fX;
                if(fDestX >= clampXValue.y)
                {
                    fDestX = m_curTarget.transform.position.x - attackMinDis;
                    if(fDestX <= clampXValue.x)
                    {
                        fDestX = clampXValue.x + 0.1f;
                    }
                }
            }
            else if(fDestX >= clampXValue.y)
            {
                fDestX = clampXValue.y - 0.1f;
            }
        }

        loc = new Vector3();
        loc.x = fDestX;
        loc.y = 0.0f;
        loc.z = m_curTarget.transform.position.z;
        return loc;
    }

    /// <summary>
    /// Picks a distance within the attack band, limits it to 0..8 and asks GetXPoint for a point at
    /// that distance; a missing target gives the origin.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private Vector3 GetAttackPoint()
    {
        if(null == m_curTarget)
        {
            return new Vector3(0, 0);
        }
        float fSkillDist = Random_.Range(attackMinDis, attackMaxDis);
        if(fSkillDist > 8f)
        {
            fSkillDist = 8f;
        }
        else if(fSkillDist < 0)
        {
            fSkillDist = 0;
        }
        return GetXPoint(fSkillDist);
    }

    /// <summary>
    /// The rect's x range limits world x and its y range limits world z, while y is kept from the
    /// input. With limits of x 0..20 and z -3..3, the point (25, 0, 5) becomes (20, 0, 3).
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private Vector3 ClampInstanceRange(Vector3 pos)
    {
        Vector3 res = pos;
        Rect range = Game.GetInstance().CurInstanceRange;
        fsm.Machine.State state = Game.GetInstance().GetFSM().GetCurState();
        // In a playing instance, the section clamp replaces only the x limits. z is always limited
        // by the level rect's y range.
        // The test instance (TestInstanceState) has the same ID and no section clamp.
        if(( uint ) Game.EGameState.GS_Playing_Instance == state.GetID() && state is PlayingInstanceState)
        {
            PlayingInstanceState playingState = ( state as PlayingInstanceState );
            Vector2 clampXValue = playingState.SectionClamp;
            range.xMin = clampXValue.x;
            range.xMax = clampXValue.y;
        }
        if(res.x < range.xMin)
        {
            res.x = range.xMin;
        }
        else if(res.x > range.xMax)
        {
            res.x = range.xMax;
        }

        if(res.z < range.yMin)
        {
            res.z = range.yMin;
        }
        else if(res.z > range.yMax)
        {
            res.z = range.yMax;
        }

        return res;
    }
}
