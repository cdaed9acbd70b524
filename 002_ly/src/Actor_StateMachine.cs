/*
 * Drives an actor's per-frame behaviour through a hierarchical state machine built in
 * InitStateMachine. Four top-level states (ST_ALL, ST_ALL_BEATKING, ST_ALL_ATKING, ST_ALL_DEATH)
 * each hold substates, and numbered events passed to React move between them along the transition
 * tables registered there. Update advances timers, freezing and main-map visibility, ticks the
 * attack, hit, move, aura, AI and skill controllers (each gated by NeedUpdate), then steps the
 * machine. The state callbacks move the actor through mMoveImpl and choose animations, sharing
 * mDir, mMoveSpeed, mVerticalSpeed and the mbSwitch flags between enter, update and exit.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Linq;

public partial class Actor : MonoBehaviour,ly.IControlDelegate
{
    

    /// <summary>
    /// Builds the whole state hierarchy, its callbacks and transitions, then sets the starting
    /// state. mbInitedMachine is raised before anything else is built.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    void InitStateMachine()
    {
        mbInitedMachine = true;
        mMachine = new fsm.Machine();
        // The four top-level states take no parent. Ids 1 to 4 are unique, while three substates
        // below all reuse id 0, each under a different parent.
        fsm.Machine.State ST_ALL = new fsm.Machine.State(1u, mMachine);
        fsm.Machine.State ST_ALL_BEATKING = new fsm.Machine.State(3u, mMachine);
        fsm.Machine.State ST_ALL_ATKING = new fsm.Machine.State(2u, mMachine);
        fsm.Machine.State ST_ALL_DEATH = new fsm.Machine.State(4u, mMachine);

        // SI_NORMAL has empty enter and update callbacks. The idle, walk, run and jump states jump
        // to it when an outer event (hit, attack, death) fires, and from it events 5, 4 or 12
        // return to idle.
        fsm.Machine.State SI_NORMAL = new fsm.Machine.State(0u, mMachine, ST_ALL);
        fsm.Machine.State SI_IDLE = new fsm.Machine.State(5u, mMachine, ST_ALL);
        fsm.Machine.State SI_WALK = new fsm.Machine.State(6u, mMachine, ST_ALL);
        fsm.Machine.State SI_RUN = new fsm.Machine.State(7u, mMachine, ST_ALL);
        fsm.Machine.State SI_JUMP = new fsm.Machine.State(8u, mMachine, ST_ALL);
        fsm.Machine.State SI_VICTORY = new fsm.Machine.State(9u, mMachine, ST_ALL);

        fsm.Machine.State SI_BEATACKING_NULL = new fsm.Machine.State(0u, mMachine, ST_ALL_BEATKING);
        fsm.Machine.State SI_BEATAKING_THROW_AWAY = new fsm.Machine.State(10u, mMachine, ST_ALL_BEATKING);
        fsm.Machine.State SI_BEATAKING_BACKWARD = new fsm.Machine.State(11u, mMachine, ST_ALL_BEATKING);
        fsm.Machine.State SI_BEATAKING_BEND_BACK = new fsm.Machine.State(12u, mMachine, ST_ALL_BEATKING);
        fsm.Machine.State SI_BEATAKING_FALLDOWN = new fsm.Machine.State(13u, mMachine, ST_ALL_BEATKING);

        fsm.Machine.State SI_NORMAL_FALLING = new fsm.Machine.State(14u, mMachine, ST_ALL);
        fsm.Machine.State SI_NORMAL_GROUNDED = new fsm.Machine.State(15u, mMachine, ST_ALL);

        fsm.Machine.State SI_ATKING_NULL = new fsm.Machine.State(0u, mMachine, ST_ALL_ATKING);
        fsm.Machine.State SI_ATKING_NAMAL = new fsm.Machine.State(16u, mMachine, ST_ALL_ATKING);
        fsm.Machine.State SI_ATKING_JUMP = new fsm.Machine.State(17u, mMachine, ST_ALL_ATKING);
        fsm.Machine.State SI_ATKING_MOVE = new fsm.Machine.State(18u, mMachine, ST_ALL_ATKING);
        fsm.Machine.State SI_ATKING_DEFEND_BACK = new fsm.Machine.State(19u, mMachine, ST_ALL_ATKING);

        // Each group gets one substate as its child: idle for ST_ALL and the id-0 substate for the
        // hit and attack groups. The death state gets none.
        ST_ALL.SetChild(SI_IDLE);
        ST_ALL_BEATKING.SetChild(SI_BEATACKING_NULL);
        ST_ALL_ATKING.SetChild(SI_ATKING_NULL);


        ST_ALL.SetEnterFunction(new fsm.Machine.State.StateFunction(EnterState_Normal));

        ST_ALL_BEATKING.SetEnterFunction(new fsm.Machine.State.StateFunction(EnterState_BeAttacking));
        ST_ALL_BEATKING.SetExitFunction(new fsm.Machine.State.StateFunction(ExitState_BeAttacking));

        ST_ALL_DEATH.SetEnterFunction(new fsm.Machine.State.StateFunction(EnterState_Death));
        ST_ALL_DEATH.SetUpdateFunction(new fsm.Machine.State.StateFunction(UpdateState_Death));
        ST_ALL_DEATH.SetExitFunction(new fsm.Machine.State.StateFunction(ExitState_Death));


        SI_NORMAL.SetEnterFunction(new fsm.Machine.State.StateFunction(EnterState_NULL));
        SI_NORMAL.SetUpdateFunction(new fsm.Machine.State.StateFunction(UpdateState_NULL));

        SI_BEATACKING_NULL.SetEnterFunction(new fsm.Machine.State.StateFunction(EnterState_NULL));
        SI_BEATACKING_NULL.SetUpdateFunction(new fsm.Machine.State.StateFunction(UpdateState_NULL));

        SI_IDLE.SetEnterFunction(new fsm.Machine.State.StateFunction(EnterState_Idle));
        SI_IDLE.SetUpdateFunction(new fsm.Machine.State.StateFunction(UpdateState_Idle));
        SI_IDLE.SetExitFunction(new fsm.Machine.State.StateFunction(ExitState_Idle));

        SI_WALK.SetEnterFunction(new fsm.Machine.State.StateFunction(EnterState_Walk));
        SI_WALK.SetUpdateFunction(new fsm.Machine.State.StateFunction(UpdateState_Walk));
        SI_WALK.SetExitFunction(new fsm.Machine.State.StateFunction(ExitState_Walk));


        SI_RUN.SetEnterFunction(new fsm.Machine.State.StateFunction(EnterState_Run));
        SI_RUN.SetUpdateFunction(new fsm.Machine.State.StateFunction(UpdateState_Run));
        SI_RUN.SetExitFunction(new fsm.Machine.State.StateFunction(ExitState_Run));


        SI_JUMP.SetEnterFunction(new fsm.Machine.State.StateFunction(EnterState_Jump));
        SI_JUMP.SetUpdateFunction(new fsm.Machine.State.StateFunction(UpdateState_Jump));
        SI_JUMP.SetExitFunction(new fsm.Machine.State.StateFunction(ExitState_Jump));

        SI_VICTORY.SetEnterFunction(new fsm.Machine.State.StateFunction(EnterState_Victory));
        SI_VICTORY.SetExitFunction(new fsm.Machine.State.StateFunction(ExitState_Victory));
        
        SI_NORMAL_FALLING.SetEnterFunction(new fsm.Machine.State.StateFunction(EnterState_NormalFalling));
        SI_NORMAL_FALLING.SetUpdateFunction(new fsm.Machine.State.StateFunction(UpdateState_NormalFalling));
        SI_NORMAL_FALLING.SetExitFunction(new fsm.Machine.State.StateFunction(ExitState_NormalFalling));

        SI_NORMAL_GROUNDED.SetEnterFunction(new fsm.Machine.State.StateFunction(EnterState_NormalGrounded));
        SI_NORMAL_GROUNDED.SetUpdateFunction(new fsm.Machine.State.StateFunction(UpdateState_NormalGrounded));
        SI_NORMAL_GROUNDED.SetExitFunction(new fsm.Machine.State.StateFunction(ExitState_NormalGrounded));

        SI_BEATAKING_THROW_AWAY.SetEnterFunction(new fsm.Machine.State.StateFunction(EnterState_BeAtkThrowAway));
        SI_BEATAKING_THROW_AWAY.SetUpdateFunction(new fsm.Machine.State.StateFunction(UpdateState_BeAtkThrowAway));
        SI_BEATAKING_THROW_AWAY.SetExitFunction(new fsm.Machine.State.StateFunction(ExitState_BeAtkThrowAway));

        SI_BEATAKING_BACKWARD.SetEnterFunction(new fsm.Machine.State.StateFunction(EnterState_BeAtkBackward));
        SI_BEATAKING_BACKWARD.SetUpdateFunction(new fsm.Machine.State.StateFunction(UpdateState_BeAtkBackward));

        SI_BEATAKING_BEND_BACK.SetEnterFunction(new fsm.Machine.State.StateFunction(EnterState_BeAtkBendBack));
        SI_BEATAKING_BEND_BACK.SetUpdateFunction(new fsm.Machine.State.StateFunction(UpdateState_BeAtkBendBack));

        SI_BEATAKING_FALLDOWN.SetEnterFunction(new fsm.Machine.State.StateFunction(EnterState_FallDown));
        SI_BEATAKING_FALLDOWN.SetUpdateFunction(new fsm.Machine.State.StateFunction(UpdateState_FallDown));
        SI_BEATAKING_FALLDOWN.SetExitFunction(new fsm.Machine.State.StateFunction(ExitState_FallDown));

        ST_ALL_ATKING.SetEnterFunction(new fsm.Machine.State.StateFunction(EnterState_Attacking));
        ST_ALL_ATKING.SetUpdateFunction(new fsm.Machine.State.StateFunction(UpdateState_Attacking));
        ST_ALL_ATKING.SetExitFunction(new fsm.Machine.State.StateFunction(ExitState_Attacking));

        SI_ATKING_NAMAL.SetEnterFunction(new fsm.Machine.State.StateFunction(EnterState_NormalAttack));
        SI_ATKING_NAMAL.SetUpdateFunction(new fsm.Machine.State.StateFunction(UpdateState_NormalAttack));
        SI_ATKING_NAMAL.SetExitFunction(new fsm.Machine.State.StateFunction(ExitState_NormalAttack));

        SI_ATKING_JUMP.SetEnterFunction(new fsm.Machine.State.StateFunction(EnterState_JumpAttack));
        SI_ATKING_JUMP.SetUpdateFunction(new fsm.Machine.State.StateFunction(UpdateState_JumpAttack));
        SI_ATKING_JUMP.SetExitFunction(new fsm.Machine.State.StateFunction(ExitState_JumpAttack));

        SI_ATKING_MOVE.SetEnterFunction(new fsm.Machine.State.StateFunction(EnterState_MoveAttack));
        SI_ATKING_MOVE.SetUpdateFunction(new fsm.Machine.State.StateFunction(UpdateState_MoveAttack));
        SI_ATKING_MOVE.SetExitFunction(new fsm.Machine.State.StateFunction(ExitState_MoveAttack));

        SI_ATKING_DEFEND_BACK.SetEnterFunction(new fsm.Machine.State.StateFunction(EnterState_DefendBack));
        SI_ATKING_DEFEND_BACK.SetUpdateFunction(new fsm.Machine.State.StateFunction(UpdateState_DefendBack));
        SI_ATKING_DEFEND_BACK.SetExitFunction(new fsm.Machine.State.StateFunction(ExitState_DefendBack));


        // The same event numbers are registered at both levels, so one event has a handler in the
        // parent and in the child. For example, 7 takes ST_ALL to ST_ALL_BEATKING, SI_IDLE to
        // SI_NORMAL, and SI_BEATACKING_NULL to throw-away.
        ST_ALL.AddTransition(7u, ST_ALL_BEATKING);
        ST_ALL.AddTransition(8u, ST_ALL_BEATKING);
        ST_ALL.AddTransition(9u, ST_ALL_BEATKING);
        ST_ALL.AddTransition(6u, ST_ALL_ATKING);
        ST_ALL.AddTransition(15u, ST_ALL_ATKING);
        ST_ALL.AddTransition(16u, ST_ALL_ATKING);
        ST_ALL.AddTransition(17u, ST_ALL_ATKING);
        ST_ALL.AddTransition(18u, ST_ALL_ATKING);
        ST_ALL.AddTransition(11u, ST_ALL_DEATH);
        // Event 12 is the only way out of death. It leads back to ST_ALL, and SI_NORMAL also maps
        // 12 to idle.
        ST_ALL_DEATH.AddTransition(12u, ST_ALL);

        // Event 5 takes the hit and attack groups back to ST_ALL. The hit and attack substates use
        // 5 to return to their id-0 state.
        ST_ALL_BEATKING.AddTransition(5u, ST_ALL);
        ST_ALL_BEATKING.AddTransition(11u, ST_ALL_DEATH);

        ST_ALL_ATKING.AddTransition(5u, ST_ALL);
        ST_ALL_ATKING.AddTransition(7u, ST_ALL_BEATKING);
        ST_ALL_ATKING.AddTransition(8u, ST_ALL_BEATKING);
        ST_ALL_ATKING.AddTransition(9u, ST_ALL_BEATKING);
        ST_ALL_ATKING.AddTransition(14u, ST_ALL);

        SI_BEATACKING_NULL.AddTransition(7u, SI_BEATAKING_THROW_AWAY);
        SI_BEATACKING_NULL.AddTransition(8u, SI_BEATAKING_BACKWARD);
        SI_BEATACKING_NULL.AddTransition(9u, SI_BEATAKING_BEND_BACK);

        // SI_NORMAL maps events 5, 4 and 12 to idle, 0 to walk, 1 to run, 2 to jump and 14 to the
        // grounded state.
        SI_NORMAL.AddTransition(5u, SI_IDLE);
        SI_NORMAL.AddTransition(4u, SI_IDLE);
        SI_NORMAL.AddTransition(0u, SI_WALK);
        SI_NORMAL.AddTransition(1u, SI_RUN);
        SI_NORMAL.AddTransition(2u, SI_JUMP);
        SI_NORMAL.AddTransition(12u, SI_IDLE);
        SI_NORMAL.AddTransition(14u, SI_NORMAL_GROUNDED);

        // Idle sends hit, attack and death events (6 to 9, 11, 15 to 18) to SI_NORMAL and event 13
        // to the falling state. Event 3 reaches victory only from idle. Event 5 re-enters idle
        // itself, which runs its enter checks again.
        SI_IDLE.AddTransition(0u, SI_WALK);
        SI_IDLE.AddTransition(1u, SI_RUN);
        SI_IDLE.AddTransition(2u, SI_JUMP);
        SI_IDLE.AddTransition(8u, SI_NORMAL);
        SI_IDLE.AddTransition(9u, SI_NORMAL);
        SI_IDLE.AddTransition(7u, SI_NORMAL);
        SI_IDLE.AddTransition(6u, SI_NORMAL);
        SI_IDLE.AddTransition(15u, SI_NORMAL);
        SI_IDLE.AddTransition(16u, SI_NORMAL);
        SI_IDLE.AddTransition(17u, SI_NORMAL);
        SI_IDLE.AddTransition(18u, SI_NORMAL);
        SI_IDLE.AddTransition(11u, SI_NORMAL);
        SI_IDLE.AddTransition(5u, SI_IDLE);
        SI_IDLE.AddTransition(13u, SI_NORMAL_FALLING);
        SI_IDLE.AddTransition(3u, SI_VICTORY);

        SI_VICTORY.AddTransition(5u, SI_IDLE);

        SI_WALK.AddTransition(4u, SI_IDLE);
        SI_WALK.AddTransition(5u, SI_IDLE);
        SI_WALK.AddTransition(1u, SI_RUN);
        SI_WALK.AddTransition(2u, SI_JUMP);
        SI_WALK.AddTransition(8u, SI_NORMAL);
        SI_WALK.AddTransition(9u, SI_NORMAL);
        SI_WALK.AddTransition(7u, SI_NORMAL);
        SI_WALK.AddTransition(6u, SI_NORMAL);
        SI_WALK.AddTransition(15u, SI_NORMAL);
        SI_WALK.AddTransition(16u, SI_NORMAL);
        SI_WALK.AddTransition(17u, SI_NORMAL);
        SI_WALK.AddTransition(18u, SI_NORMAL);

        SI_RUN.AddTransition(0u, SI_WALK);
        SI_RUN.AddTransition(4u, SI_IDLE);
        SI_RUN.AddTransition(5u, SI_IDLE);
        SI_RUN.AddTransition(2u, SI_JUMP);
        SI_RUN.AddTransition(8u, SI_NORMAL);
        SI_RUN.AddTransition(9u, SI_NORMAL);
        SI_RUN.AddTransition(7u, SI_NORMAL);
        SI_RUN.AddTransition(6u, SI_NORMAL);
        SI_RUN.AddTransition(15u, SI_NORMAL);
        SI_RUN.AddTransition(16u, SI_NORMAL);
        SI_RUN.AddTransition(17u, SI_NORMAL);
        SI_RUN.AddTransition(18u, SI_NORMAL);

        // Jump has no movement events. Only event 5, raised in UpdateState_Jump after landing, or
        // a hit or attack event takes it out.
        SI_JUMP.AddTransition(5u, SI_IDLE);
        SI_JUMP.AddTransition(8u, SI_NORMAL);
        SI_JUMP.AddTransition(9u, SI_NORMAL);
        SI_JUMP.AddTransition(7u, SI_NORMAL);
        SI_JUMP.AddTransition(6u, SI_NORMAL);
        SI_JUMP.AddTransition(16u, SI_NORMAL);

        SI_BEATAKING_THROW_AWAY.AddTransition(8u, SI_BEATAKING_BACKWARD);
        SI_BEATAKING_THROW_AWAY.AddTransition(9u, SI_BEATAKING_BEND_BACK);
        // Event 7 during throw-away re-enters throw-away, restarting its launch. Event 10 is
        // raised in UpdateState_BeAtkThrowAway once the actor is grounded.
        SI_BEATAKING_THROW_AWAY.AddTransition(7u, SI_BEATAKING_THROW_AWAY);
        SI_BEATAKING_THROW_AWAY.AddTransition(10u, SI_BEATAKING_FALLDOWN);
        SI_BEATAKING_THROW_AWAY.AddTransition(5u, SI_BEATACKING_NULL);

        SI_BEATAKING_BACKWARD.AddTransition(7u, SI_BEATAKING_THROW_AWAY);
        SI_BEATAKING_BACKWARD.AddTransition(9u, SI_BEATAKING_BEND_BACK);
        SI_BEATAKING_BACKWARD.AddTransition(5u, SI_BEATACKING_NULL);

        SI_BEATAKING_BEND_BACK.AddTransition(8u, SI_BEATAKING_BACKWARD);
        SI_BEATAKING_BEND_BACK.AddTransition(7u, SI_BEATAKING_THROW_AWAY);
        SI_BEATAKING_BEND_BACK.AddTransition(5u, SI_BEATACKING_NULL);

        SI_BEATAKING_FALLDOWN.AddTransition(5u, SI_BEATACKING_NULL);
        SI_BEATAKING_FALLDOWN.AddTransition(11u, SI_BEATACKING_NULL);

        SI_NORMAL_FALLING.AddTransition(5u, SI_IDLE);
        SI_NORMAL_FALLING.AddTransition(14u, SI_NORMAL_GROUNDED);
        SI_NORMAL_FALLING.AddTransition(7u, SI_NORMAL);
        

        SI_NORMAL_GROUNDED.AddTransition(5u, SI_IDLE);

       

        // From the id-0 attacking substate, events 15 to 18 choose normal, jump, move or
        // defend-back attack. Normal attack re-enters itself on 15.
        SI_ATKING_NULL.AddTransition(15u, SI_ATKING_NAMAL);
        SI_ATKING_NULL.AddTransition(16u, SI_ATKING_JUMP);
        SI_ATKING_NULL.AddTransition(17u, SI_ATKING_MOVE);
        SI_ATKING_NULL.AddTransition(18u, SI_ATKING_DEFEND_BACK);


        SI_ATKING_NAMAL.AddTransition(5u, SI_ATKING_NULL);
        SI_ATKING_NAMAL.AddTransition(15u, SI_ATKING_NAMAL);
        SI_ATKING_NAMAL.AddTransition(17u, SI_ATKING_MOVE);
        SI_ATKING_NAMAL.AddTransition(18u, SI_ATKING_DEFEND_BACK);

        SI_ATKING_JUMP.AddTransition(5u, SI_ATKING_NULL);
        SI_ATKING_JUMP.AddTransition(14u, SI_ATKING_NULL);

        SI_ATKING_MOVE.AddTransition(5u, SI_ATKING_NULL);
        SI_ATKING_MOVE.AddTransition(15u, SI_ATKING_NAMAL);

        SI_ATKING_DEFEND_BACK.AddTransition(5u, SI_ATKING_NULL);
        SI_ATKING_DEFEND_BACK.AddTransition(15u, SI_ATKING_NAMAL);

        // Done last, after every callback and transition is registered.
        mMachine.SetCurState(ST_ALL);
    }



    /// <summary>
    /// Starts the actor with an empty skill map, replacing any earlier one. Subclasses may override
    /// this because it is virtual.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected virtual void InitSkillMap()
    {
        mSkillMap = new Dictionary<uint, ly.Skill>();
    }

    /// <summary>
    /// Runs after all Update calls of the frame. A death-physics request flagged elsewhere is
    /// consumed here exactly once: the flag is cleared before BeginDeathPhysics runs.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
	void LateUpdate () 
    {
        if( mbBeginDeathPhysics )
        {
            mbBeginDeathPhysics = false;
            BeginDeathPhysics();
        }

        // The text mesh is refreshed only while the actor is alive.
        if (false == IsDead())
        {
            _updateTextMesh();
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
	public void Update () 
    {
        // NoUpdate skips the whole frame, so timers, freeze countdown, controllers and the state
        // machine all stand still.
        if (NoUpdate) return;

        if (ly.Game.GetInstance().IsInMainmap() )
        {
            // On the main map, the camera's pixel rect is widened by 90 pixels on the left and
            // right, 180 in all, so actors just off screen horizontally still count as visible.
            // Rect.Contains uses only the x and y of the screen point.
            Rect rec = ly.Game.GetInstance().MainInterface.GetCamera().pixelRect;
            rec.xMin -= 90;
            rec.xMax += 90;
            Vector3  viewpos= ly.Game.GetInstance().MainInterface.GetCamera().WorldToScreenPoint(transform.position);
            if (!( rec.Contains(viewpos)) )
            {
                OnActorBecameInvisible();
            }
            else
            {
                OnActorBecameVisible();
            }
        }



        if (null != mkDeathPhysicsStopTimer)
            mkDeathPhysicsStopTimer.Update(Time.deltaTime);


        // The hit-state timer counts down only while positive. ClearBeattackStateCount fires once,
        // on the frame it crosses zero. Example: 0.05 left and a 0.1 delta gives -0.05, so it
        // clears and the timer stays idle afterwards.
        if( mfBeattackStateTimeCount > 0.0f )
        {
            mfBeattackStateTimeCount -= Time.deltaTime;
            if( mfBeattackStateTimeCount <= 0.0f )
            {
                ClearBeattackStateCount();
            }
        }

        // The freeze time drains only while mbFreezing is set. Once it reaches zero or below while
        // still freezing, UnFreeze is called.
        if (mFreezeTime > 0)
        {
            if (mbFreezing)
            {
                mFreezeTime -= Time.deltaTime;
            }
        }
        else
        {
            if (mbFreezing)
            {
                UnFreeze();
            }
        }

        // Controllers, AI and the current skill tick only while alive. AI also waits for
        // IsResLoaded, and the skill needs mCurSkill to be set.
        if (!IsDead())
        {
            if (NeedUpdate( (uint)UpdateLimit.ATTACKCTRL )) {
                AttackCtrl.Update();
            }

            if (NeedUpdate((uint)UpdateLimit.BEATTACK))
            {
                BeattackedCtrl.Update();
            }

            if (NeedUpdate((uint)UpdateLimit.MOVECTRL))
            {
                MoveCtrl.Update();
            }

            if (NeedUpdate((uint)UpdateLimit.AURACTRL))
            {
                AuraCtrl.Update();
            }

            if (NeedUpdate((uint)UpdateLimit.AICTRL) && mAI != null && IsResLoaded)
            {
                mAI.Update();
            }

            

            if ( NeedUpdate( (uint)UpdateLimit.SKILLCTRL ) && mCurSkill != null )
            {
                mCurSkill.Update();
            }
        }

        

        // Runs even when the actor is dead.
        BeAtkColorUpdate();

        if (null != mkAnimationCtrl)
        {
            // When animation updates are not allowed, the controller gets a zero delta, so
            // animations do not advance this frame.
            if (NeedUpdate((uint)UpdateLimit.ANIMATION))
            {
                mkAnimationCtrl.SetDeltaTime(Time.deltaTime);
            }
            else
            {
                mkAnimationCtrl.SetDeltaTime(0.0f);
            }
        }

        if (null != mkShadowObject)
        {
            // The shadow follows the actor, kept 1 unit above its position.
            mkShadowObject.transform.position = gameObject.transform.position + new Vector3(0.0f, 1.0f, 0.0f);
        }

        if (null != mkUndetFootEffect)
        {
            // Each frame, the foot-effect holder is dropped to the ground height the main
            // interface reports at the actor's x and z.
            mkUndetFootEffect.transform.position = new Vector3(gameObject.transform.position.x, ly.Game.GetInstance().MainInterface.GetHeight(gameObject.transform.position.x, gameObject.transform.position.z), gameObject.transform.position.z);
        }
        
        // The state machine steps after the controllers, so callbacks see this frame's controller
        // results. It is gated by the MOVEMENT limit.
        if (NeedUpdate((uint)UpdateLimit.MOVEMENT ))
        {
            mMachine.Update();
        }

        if (NeedUpdate((uint)UpdateLimit.BATTLESTATE))
        {
            UpdateBattleState();
        }

        // The cooldown controller ticks every frame, dead or alive, with no NeedUpdate gate.
        if (null != CDCtrl)
        {
            CDCtrl.Update();
        }
    }
    /// <summary>
    /// Reparents an effect under a shared holder that Update keeps at ground level below the actor.
    /// It returns false for a null effect or a destroyed actor.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool AttachEffectToFoot( GameObject kEffect )
    {
        if( kEffect == null || IsDestroy ) return false;
        


        if (null == mkUndetFootEffect)
        {
            // The holder is created once, on first use, at height 0. Its active state follows
            // Visible at creation.
            mkUndetFootEffect = new GameObject(name + "_UnderFootEffect");
            mkUndetFootEffect.transform.position = new Vector3(gameObject.transform.position.x, 0, gameObject.transform.position.z);
            mkUndetFootEffect.transform.rotation = Quaternion.identity;
            mkUndetFootEffect.SetActive(Visible);
        }
        // Assigning transform.parent keeps the world position and rewrites localPosition, so the
        // old local offset is saved and restored. The effect then keeps its offset relative to the
        // holder.
        Vector3 oldLocalPos = kEffect.transform.localPosition;
        kEffect.transform.parent = mkUndetFootEffect.transform;
        kEffect.transform.localPosition = oldLocalPos;
        return true;
    }

    /// <summary>
    /// Sets the waiting flag and resets WalkMode before the checks, so both hold even when idle is
    /// left at once. From idle, event 13 leads to SI_NORMAL_FALLING and event 11 to SI_NORMAL.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void EnterState_Idle(fsm.Machine.State s)
    {
        mbWaiting = true;
        WalkMode = EWalkMode.EWM_Uninit;
        if (false == IsGrounded())
        {
            mMachine.React( 13u );
            return;
        }
        if (mbIsDead)
        {
            mMachine.React( 11u );
            return;
        }

        AnimationOptions option = GetAnimationOptions(EAnimation.idle);
        // Inside an instance, the war_idle animation replaces idle if its options carry a
        // non-empty name. Otherwise plain idle plays.
        if (ly.Game.GetInstance().IsInInstance())
        {
            AnimationOptions option2 = GetAnimationOptions(EAnimation.war_idle);
            if (option2.name != "")
                option = option2;
        }
        _crossFade(option);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ExitState_Idle(fsm.Machine.State s)
    {
        mbWaiting = false;
    }

    /// <summary>
    /// Defers victory until idle has run. It subscribes to the update-end event of state id 5,
    /// which InitStateMachine assigns to idle.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ShowVictory()
    {
        FSM.SubscribeStateEvent(5u, fsm.Machine.State.StateEvent.SE_UPDATE_END, OnUpdateIdleShowVictory);
    }

    /// <summary>
    /// Unsubscribes first, so the victory react happens only once per ShowVictory call. Event 3
    /// from idle leads to SI_VICTORY.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnUpdateIdleShowVictory(ly.CEventBaseArgs kArgs)
    {
        FSM.UnsubscribeStateEvent(5u, fsm.Machine.State.StateEvent.SE_UPDATE_END, OnUpdateIdleShowVictory);
        FSM.React(3u);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
	public void UpdateState_Idle(fsm.Machine.State s)
    {
        

        // Checked every frame, so walking off a ledge while idle sends event 13, which leads to
        // the falling state.
        if (!IsGrounded())
        {
            mMachine.React(13u);
        }

        
    }

    /// <summary>
    /// If the walk clip is missing, it returns before mbWalking is set. The clip's playback speed
    /// is scaled to the move speed. Example: mMoveSpeed 3 with stdSpeed 2 plays at 1.5. A stdSpeed
    /// of 0 keeps speed 1.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void EnterState_Walk(fsm.Machine.State s)
    {
        AnimationOptions option = walkOp;

        AnimationState animstate = animation[option.name];
        if (null == animstate)
        {
            return;
        }
        // A zero move speed falls back to the speed stored in the walk options.
        if (mMoveSpeed == 0.0f)
            mMoveSpeed = option.speed;

        float speed = 1.0f;
        if (option.stdSpeed != 0.0f)
            speed = mMoveSpeed / option.stdSpeed;
        animstate.speed = speed;
        _crossFade(option);
        mbWalking = true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
	public void ExitState_Walk(fsm.Machine.State s)
    {
        mbWalking = false;
    }

    /// <summary>
    /// Moves by mMoveSpeed times delta along mDir. In destination mode, mDir is recomputed each
    /// frame on the flat plane from mTarget toward mDst.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void UpdateState_Walk(fsm.Machine.State s)
    {
        float fTime = Time.deltaTime;
        float fDis = fTime * mMoveSpeed;

        Vector3 offset = Vector3.zero;
        if (WalkMode == EWalkMode.EWM_Dst)
        {
            Vector3 dst = mDst;
            dst.y = 0;
            Vector3 src = mTarget.position;
            src.y = 0;
            mDir = dst - src;
            mDir = mDir.normalized;

            // If the remaining flat distance fits in this frame's step, it moves exactly that
            // remainder, turns, calls ReachDst and stops. Example: speed 4 and delta 0.05 give a
            // step of 0.2; with 0.15 left, it moves 0.15 and arrives.
            if ((dst - src).magnitude <= fDis)
            {
                offset = dst - src;
                mMoveImpl.Move(offset);
                TurnDir(offset);
                ReachDst();
                return;
            }
            else
            {
                offset = mDir * mMoveSpeed * fTime;
            }
        }
        else
        {
            offset = mDir * mMoveSpeed * fTime;
        }
        // While not grounded, it adds a downward pull of 30% of the step. Example: a step of 0.2
        // gives a y of -0.06.
        if (!mMoveImpl.IsGrounded)
        {
            offset.y = -fDis * 0.3f;
        }
        mMoveImpl.Move(offset);
        TurnDir(offset);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void EnterState_Victory(fsm.Machine.State s)
    {
        if (null != mkAnimationCtrl )
        {

            mkAnimationCtrl.PlayAnimation(animation[SVictoryAnim]);
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
	public void ExitState_Victory(fsm.Machine.State s)
    {
    }

    /// <summary>
    /// Same setup as walk, using the run options. mbRunning stays false if the run clip is missing.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
	public void EnterState_Run(fsm.Machine.State s)
    {
        AnimationOptions option = runOp;
        AnimationState animstate = animation[option.name];
        if (null == animstate)
        {
            return;
        }
        if (mMoveSpeed == 0.0f)
            mMoveSpeed = option.speed;

        float speed = 1.0f;
        if (option.stdSpeed != 0.0f)
            speed = mMoveSpeed / option.stdSpeed;
        animstate.speed = speed;
        _crossFade(option);
        mbRunning = true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
	public void ExitState_Run(fsm.Machine.State s)
    {
        mbRunning = false;
    }

    /// <summary>
    /// Same path as UpdateState_Walk. The arriving step also carries a y of -10, so the last move
    /// presses the actor down onto the ground.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
	public void UpdateState_Run(fsm.Machine.State s)
    {

        float fDis = mMoveSpeed * Time.deltaTime;
        Vector3 offset = Vector3.zero;
        if (WalkMode == EWalkMode.EWM_Dst)
        {
            Vector3 dst = mDst;
            dst.y = 0;
            Vector3 src = mTarget.position;
            src.y = 0;
            mDir = dst - src;
            mDir = mDir.normalized;


            if((dst - src).magnitude <= fDis)
            {
                offset = dst - src;
                offset.y = -10.0f;
                mMoveImpl.Move(offset);
                TurnDir(offset);
                ReachDst();
                return;
            }
            else
            {
                offset = mDir * mMoveSpeed * Time.deltaTime;
            }

            
        }
        else
        {
            offset = mDir * mMoveSpeed * Time.deltaTime;
        }
        if (!mMoveImpl.IsGrounded)
        {
            offset.y = -fDis * 0.3f;
        }
        mMoveImpl.Move(offset);
        TurnDir(offset);
    }

    
    
    /// <summary>
    /// Plays the jump animation and clears both mbSwitch flags. UpdateState_Jump uses them to play
    /// the landing and falling animations once each. The actor also turns to mMemDir.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
	public void EnterState_Jump(fsm.Machine.State s)
    {
        AnimationOptions option = GetAnimationOptions(EAnimation.jump);

        mbIsJumping = true;

        _play(option);

        mbSwitch = false;
        mbSwitch1 = false;
        TurnDir(mMemDir);
    }

    /// <summary>
    /// Clears mbIsGrounding so the next jump starts with horizontal motion allowed.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
	public void ExitState_Jump(fsm.Machine.State s)
    {
        mbIsJumping = false;
        mbIsGrounding = false;
    }

    /// <summary>
    /// Horizontal motion uses mDir with z dropped, so the jump drifts only along x. The y offset
    /// uses the current vertical speed before gravity lowers it. Example: a speed of 5 and a delta
    /// of 0.1 rise 0.5; with a gravity of 20 the speed becomes 3.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
	public void UpdateState_Jump(fsm.Machine.State s)
    {
        AnimationOptions AnimOp1 = GetAnimationOptions(EAnimation.normal_Falling);
        AnimationOptions AnimOp2 = GetAnimationOptions(EAnimation.normal_Grounded);
        Vector3 vTempDir = mDir;

        vTempDir.z = 0;
        vTempDir.Normalize();
        Vector3 vOffester = vTempDir * Time.deltaTime * mMoveSpeed;
        // After landing, mbIsGrounding removes horizontal drift for the rest of the landing.
        if (mbIsGrounding == true)
        {
            vOffester = Vector3.zero;
        }
        vOffester.y = mVerticalSpeed * Time.deltaTime;
        mVerticalSpeed -= Time.deltaTime * ly.DBActor.Gravity;
        
        mMoveImpl.Move(vOffester);
        if (IsGrounded())
        {
            // On the first grounded frame, it plays the grounded animation once. Event 5, which
            // leads to idle, waits until that animation stops playing.
            if (!mbSwitch)
            {
                mbIsJumping = false;
                mbIsGrounding = true;
                mbSwitch = true;
                _crossFade(AnimOp2);
                
            }

            if (!mkAnimationCtrl.IsPlaying(AnimOp2.name) )
            {
                mMachine.React( 5u );
            }

            
        }
        else if( !mbSwitch1 )
        {
            // In the air, the falling animation is cross-faded once, as soon as the vertical speed
            // is zero or below.
            if( mVerticalSpeed <= 0  )
            {
                this.mbSwitch1 = true;

                _crossFade(AnimOp1);
            }
        }
    }

    /// <summary>
    /// The launch speed comes from mDir's y part times mMoveSpeed. Example: mDir.y 0.5 and
    /// mMoveSpeed 8 launch upward at 4. mbSwitch guards the single switch to the falling animation.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
	public void EnterState_BeAtkThrowAway(fsm.Machine.State s)
    {
                        
        AnimationOptions kAOp = GetAnimationOptions( EAnimation.floating );

        _play(kAOp);

        mbSwitch = false;
        mbIsFloating = true;
        mVerticalSpeed = mDir.y * mMoveSpeed;
    }

    /// <summary>
    /// Zeroes the vertical speed so the next state does not inherit any launch speed.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
	public void ExitState_BeAtkThrowAway(fsm.Machine.State s)
    {
        mbIsFloating = false;
        mVerticalSpeed = 0.0f;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void UpdateState_BeAtkThrowAway(fsm.Machine.State s)
    {
        // When a hit pause is pending, it waits until the current animation has advanced past time
        // 0. Then it freezes for mfBeattackPauseTime, clears the request and skips movement this
        // frame.
        if( mbBeattackNeedPause )
        {
            if (CurAnimationState.time == 0.0f)
                return;

            Freeze(mfBeattackPauseTime);
            mbBeattackNeedPause = false;
            return;
        }

        // Moves while rising or airborne. A dead actor with jointed physics enabled is left to the
        // joints and not moved here.
        if ((mVerticalSpeed > 0 || true == !mMoveImpl.IsGrounded))
        {
            if (!mbIsDead || null == mkCharacterJointConfig || mkCharacterJointConfig.JointsEnable == false )
            {
                Vector3 vOffester = mDir * Time.deltaTime * mMoveSpeed;
                vOffester.y = mVerticalSpeed * Time.deltaTime;
                mVerticalSpeed -= Time.deltaTime * ly.DBActor.Gravity;
                mMoveImpl.Move(vOffester);
            }
        }

        if (!mbSwitch)
        {
            if (mVerticalSpeed <= 0)
            {
                AnimationOptions AnimOp = GetAnimationOptions(Actor.EAnimation.falling);
                _crossFade(AnimOp);
                mbSwitch = true;
            }
        }


        // Touching ground sends event 10, which leads to the fall-down substate.
        if (mMoveImpl.IsGrounded)
        {
            mMachine.React(10u);
        }
    }




    [MethodImpl(MethodImplOptions.NoInlining)]
    public void EnterState_Normal(fsm.Machine.State s)
    {

    }

    
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void EnterState_BeAttacking(fsm.Machine.State s)
    {
        
    }



    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ExitState_BeAttacking(fsm.Machine.State s)
    {
        
    }



    /// <summary>
    /// Returns without playing anything if the clip is missing. Otherwise the clip speed comes from
    /// the options and the vertical speed is cleared.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void EnterState_BeAtkBackward(fsm.Machine.State s)
    {
        AnimationOptions kAOp = GetAnimationOptions(Actor.EAnimation.beAtk_Backward);
        if ( null == animation[kAOp.name])
        {
            return;
        }
        animation[kAOp.name].speed = kAOp.speed;
        _play(kAOp);
        mVerticalSpeed = 0.0f;
    }

    /// <summary>
    /// The backward reaction runs as staged steps. Each frame calls the stage stored in
    /// mkBackWardFunc, and each stage replaces it with the next: pause wait, pause, push-back move,
    /// wait for the animation to end. Null means no stage runs.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void UpdateState_BeAtkBackward(fsm.Machine.State s)
    {
        
        if (null != mkBackWardFunc)
        {
            mkBackWardFunc();
        }
    }

    /// <summary>
    /// Waits, like throw-away, until the animation time leaves 0. It then freezes for the pause
    /// plus push-back time together and hands over to the pause stage.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    void UpdateNeedPauseStage_Backward()
    {

        if (mbBeattackNeedPause && null != CurAnimationState)
        {
            if (CurAnimationState.time == 0.0f)
                return;

            Freeze(mfBeattackPauseTime + mfBeattackBackTime, 4294967293u);
            mbBeattackNeedPause = false;
            mkBackWardFunc = UpdateBeattackPauseStage;
        }
    }

    /// <summary>
    /// Counts the pause down by frame time. When less than a frame remains, it ends the pause,
    /// moves for at most the remaining push-back time, and goes to the move stage if push-back time
    /// is left, otherwise to the animation stage.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    void UpdateBeattackPauseStage()
    {
        if (mfBeattackPauseTime > Time.deltaTime)
        {
            mfBeattackPauseTime -= Time.deltaTime;
        }
        else
        {
            mfBeattackPauseTime = 0.0f;
            float fTime = Mathf.Min(Time.deltaTime - mfBeattackPauseTime, mfBeattackBackTime);
            UpdateMove(fTime);
            mfBeattackBackTime -= fTime;
            if (mfBeattackBackTime > 0.0f)
            {
                mkBackWardFunc = UpdateBeattackMoveStage;
            }
            else
            {
                mkBackWardFunc = UpdateAnimationStage;
            }

            
        }
        
    }

    /// <summary>
    /// Moves for at most the remaining push-back time, then subtracts a full frame. Example: 0.03
    /// left and a 0.05 delta moves 0.03 and leaves -0.02, so the next frame switches to the
    /// animation stage and zeroes the time.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    void UpdateBeattackMoveStage()
    {
        if (mfBeattackBackTime > 0.0f)
        {
            UpdateMove(Mathf.Min(mfBeattackBackTime, Time.deltaTime));
            mfBeattackBackTime -= Time.deltaTime;
        }
        else
        {
            mkBackWardFunc = UpdateAnimationStage;
            mfBeattackBackTime = 0.0f;
        }
    }
    /// <summary>
    /// Once the backward clip stops playing, it zeroes MoveSpeed, clears the stage pointer and
    /// sends event 5. The backward substate maps 5 to SI_BEATACKING_NULL, and the hit group maps it
    /// to ST_ALL.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    void UpdateAnimationStage()
    {
        AnimationOptions kAOp = GetAnimationOptions(Actor.EAnimation.beAtk_Backward);
        if (!mkAnimationCtrl.IsPlaying(kAOp.name))
        {
            MoveSpeed = 0.0f;
            mkBackWardFunc = null;

            mMachine.React( 5u );
        }
            
    }

    /// <summary>
    /// Moves along mDir for the given time. When not grounded, it adds a y of -10 to press the
    /// actor down.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    void UpdateMove(float fDeltaTime)
    {
        Vector3 vOffester = mDir * fDeltaTime * mMoveSpeed;

        if (!IsGrounded())
        {
            vOffester.y = -10.0f;
        }
        mMoveImpl.Move(vOffester);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void EnterState_BeAtkBendBack(fsm.Machine.State s)
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void UpdateState_BeAtkBendBack(fsm.Machine.State s)
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void EnterState_NULL(fsm.Machine.State s)
    {

    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void UpdateState_NULL(fsm.Machine.State s)
    {
        
    }

}
