/*
 * Drives one Actor in combat through a finite-state machine that is ticked by Active and pushed by
 * BeAttack and by its own state handlers. The constructor sorts the actor's initial skills into
 * normal attacks and combo skills, and groups the combo skills by cooldown type. OnEnable then
 * builds a list of combo skills that are off cooldown and keeps it current through cooldown start
 * and end events. Wait picks the nearest valid enemy and a skill. Later states read the attack
 * window that the skill choice wrote into attackMinDis and attackMaxDis. All states share one set
 * of timer fields, and each Enter function resets them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using zenvodor.app.unit;
using fsm;

public class PlayerAI : ly.AI
{
	/// <summary>
	/// Event IDs, cast to uint and passed to mMachine.React; the transition table built in
	/// InitStateMachine decides which state each event leads to from each state.
	/// </summary>
	public enum EMonsterEvent
	{
		GE_WalkAct,
		GE_StandAct,
		GE_ChaseAct,
		GE_BloodAct,
		GE_WalkTimeout,
		GE_StandTimeout,
		GE_InFightRange,
		GE_ChaseTimeout,
		GE_BloodResult,
		GE_HpLow,
		GE_HpZero,
		GE_TargetDie,
		GE_TargetOutRange,
		GE_OutTargetFightRange,
		GE_BeAttackInRange,
		GE_BeAttackOutRange,
		GE_TargetLost,
		GE_LeaveFight,
		GE_WaitFightEnd,
	};
	
	/// <summary>
	/// State IDs, cast to uint when the states are built; BeAttack casts GetID back to this enum to
	/// test the current state.
	/// </summary>
	public enum EMonsterState
	{
		GS_Wait,
		GS_WalkAround,
		GS_Stand,
		GS_Chase,
		GS_Fight,
		GS_WaitFightEnd,
		GS_Flee,
		GS_Blood,
		GS_Die,
	}
	
	/// <summary>
	/// Built in the constructor by InitStateMachine, so it exists before Active or BeAttack can
	/// run.
	/// </summary>
	private Machine mMachine = null;
	/// <summary>
	/// Cleared whenever Wait is entered; set again by the nearest-enemy search in UpdateState_Wait
	/// or by the attacker in BeAttack.
	/// </summary>
	private Actor m_curTarget = null;
	
	/// <summary>
	/// Shared timers: m_fBeginTime is when the current state was entered, m_fStayTime is how long
	/// it may last, m_fNextTime is when its periodic action may next run, and m_fDeltaTime is that
	/// period. Each Enter function overwrites the ones its state uses.
	/// </summary>
	private float m_fBeginTime;
	private float m_fStayTime;
	private float m_fDeltaTime;
	private float m_fNextTime;
	/// <summary>
	/// Radius of the disc around the target from which WalkAround picks points.
	/// </summary>
	private float mWalkaroundRange = 2.0f;
	/// <summary>
	/// Last destination sent to MoveCtrl; a new point is compared against it so an identical move
	/// is not issued again.
	/// </summary>
	private Vector3 m_fDestPoint= Vector3.zero;
	/// <summary>
	/// Waypoints for the Blood state, consumed front first.
	/// </summary>
	private List<Vector3> mDestPointList = null;
	/// <summary>
	/// Becomes true once TryWalkAlongStop succeeds, so Stand stops asking for it.
	/// </summary>
	private bool mIsStanded = false;
	/// <summary>
	/// True when the chosen skill is the normal attack; Fight then casts once and keeps chaining
	/// through the rigidity event instead of recasting on a timer.
	/// </summary>
	private bool mDoThreeAttack = false;
	public Actor mRobot = null;
	/// <summary>
	/// Skill chosen by RandomSelectSkill; uint.MaxValue is used inside RandomNormalSkill to mean
	/// nothing was picked yet.
	/// </summary>
	uint mSkillId = 0;
	List<uint> mNormalSkillIDs = null;
	List<uint> mComSkillIDs = null;
	List<uint> mkActiveSkillIDs = null;
	/// <summary>
	/// Cooldown type ID to the combo skill IDs that share it, filled by AddCDMapSkill.
	/// </summary>
	Dictionary<uint, List<uint> > mkCDToSkillIDs = null;
	Transform mTransform = null;
	/// <summary>
	/// Attack window on the XZ plane with y zeroed: a target counts as in range at distance
	/// attackMinDis..attackMaxDis with a z gap of at most attackZMinDis. Skill selection rewrites
	/// the first two as range.x and range.x + range.y.
	/// </summary>
	float attackMinDis = 1.0f;
	float attackMaxDis = 2.0f;
	float walkMinLimit = 0.1f;
	float attackZMinDis = 1.0f;
	/// <summary>
	/// Object the Blood state walks to and attacks; read from the current PlayingInstanceState and
	/// null outside it.
	/// </summary>
	private GameObject mCrossObj = null;
	/// <summary>
	/// Set from outside; the next Wait update consumes it and goes to Blood if a cross object
	/// exists.
	/// </summary>
	public bool PickBlood = false;

	/// <summary>
	/// Sorts skills as follows. Null skills and the jump attack are skipped, normal attacks go to
	/// mNormalSkillIDs, and non-defence skills go to mComSkillIDs and the cooldown map. Defence
	/// skills are dropped.
	/// </summary>
	public PlayerAI(Actor mon)
	{
		mRobot		= mon;
		mTransform	= mRobot.transform;
		
		int skillCount = mRobot.GetSkillCount();
		mNormalSkillIDs = new List<uint>();
		mComSkillIDs = new List<uint>();
		mkCDToSkillIDs = new Dictionary<uint, List<uint>>();
		Dictionary<uint, ly.Skill>.ValueCollection mSkillValue = ly.SkillManager.GetInstance().GetSelfAllInitiSkill();
		ly.DBCommandList mDBCommandList = ly.DBManager.GetInstance().GetDB<ly.DBCommandList>();
		// Jump attack ID comes from the command table for this actor's type index, so that skill
		// is never chosen by this AI.
		uint kJumpAttackID = mDBCommandList.GetSkillID((int)mRobot.TypeIdx, ly.DBCommandList.Command.CmdType.CT_JumpAtk);
		foreach (ly.Skill skill in mSkillValue)
		{
			if(skill == null)
				continue;
			if(skill.SkillID == kJumpAttackID)
				continue;
			if(skill.IsNormalAttack())
				mNormalSkillIDs.Add(skill.SkillID);
			else if(!skill.IsDefance())
			{
				mComSkillIDs.Add(skill.SkillID);
				AddCDMapSkill(skill);
			}
		}
		
		InitStateMachine();
		
		mDestPointList = new List<Vector3>();
		PickBlood = false;
	}
	
	/// <summary>
	/// Groups a combo skill under the cooldown type of its first action, so that one cooldown event
	/// can enable or disable all of them. For example, skills 5 and 9 with cooldown type 3 give {3:
	/// [5, 9]}.
	/// </summary>
	private void AddCDMapSkill(ly.Skill kSkill)
	{
		List<uint> kList = null;
		uint kCDTypeID = kSkill.GetAction(0).mkActionData.mkSkillInfo.muiCDTypeID;
		if(!mkCDToSkillIDs.TryGetValue(kCDTypeID, out kList))
		{
			kList = new List<uint>();
			mkCDToSkillIDs.Add(kCDTypeID, kList);
		}
		kList.Add(kSkill.SkillID);
	}
	
	/// <summary>
	/// Rebuilds the active combo list from skills whose first action is not cooling down, then
	/// subscribes to cooldown events that keep it current. RandomComSkill reads this list, so skill
	/// selection depends on OnEnable having run. OnDisabel sets the list to null.
	/// </summary>
	public override void OnEnable()
	{
		ly.SkillManager mkSkillMgr = ly.SkillManager.GetInstance();
		mkActiveSkillIDs = new List<uint>();
		foreach(uint id in mComSkillIDs)
		{
			ly.Skill kSkill = mkSkillMgr.GetSelfInitiSkill(id);
			if(kSkill == null)
				continue;
			if(kSkill.GetAction(0).IsInCD())
				continue;
			mkActiveSkillIDs.Add(id);
		}
		// Handlers receive the cooldown type ID boxed as an object and cast it back to uint.
		mRobot.CDCtrl.mkEventCtrl.SubscribeEvent(ly.CooldownCtrl.CDEvent.CDE_AddCD, OnCDStart);
		mRobot.CDCtrl.mkEventCtrl.SubscribeEvent(ly.CooldownCtrl.CDEvent.CDE_RemoveCD, OnCDEnd);
	}
	
	public override void OnDisabel()
	{
		mkActiveSkillIDs.Clear();
		mkActiveSkillIDs = null;
		mRobot.CDCtrl.mkEventCtrl.UnSubscribeEvent(ly.CooldownCtrl.CDEvent.CDE_AddCD, OnCDStart);
		mRobot.CDCtrl.mkEventCtrl.UnSubscribeEvent(ly.CooldownCtrl.CDEvent.CDE_RemoveCD, OnCDEnd);
	}
	
	/// <summary>
	/// When a cooldown type ends, every combo skill sharing it is appended back to the active list.
	/// </summary>
	private void OnCDEnd(object kID)
	{
		List<uint> kList = null;
		if(mkCDToSkillIDs.TryGetValue((uint)kID, out kList))
		{
			foreach(uint id in kList)
			{
				mkActiveSkillIDs.Add(id);
			}
		}
	}
	
	/// <summary>
	/// When a cooldown type starts, its skills are removed from the active list. List.Remove drops
	/// only the first match of each ID.
	/// </summary>
	private void OnCDStart(object kID)
	{
		List<uint> kList = null;
		if(mkCDToSkillIDs.TryGetValue((uint)kID, out kList))
		{
			foreach(uint id in kList)
			{
				mkActiveSkillIDs.Remove(id);
			}
		}
	}

	/// <summary>
	/// One AI tick: lets the machine run the current state's update function.
	/// </summary>
	public override void Active()
	{
		mMachine.Update();
	}
	
	/// <summary>
	/// Reacts only to damage from another group, and only in Wait, Stand, WalkAround, Chase or
	/// Fight. Blood, Flee, WaitFightEnd and Die ignore hits. Fight registers no transition for the
	/// two BeAttack events.
	/// </summary>
	public override void BeAttack(ly.Skill.Damage dam)
	{
		if(dam == null || dam.src == null || mRobot == null)
			return;
		if(dam.src.Group == mRobot.Group)
			return;
		Machine.State curState = mMachine.GetCurState();
		if((EMonsterState)curState.GetID() == EMonsterState.GS_Wait ||(EMonsterState)curState.GetID() == EMonsterState.GS_Stand || 
			(EMonsterState)curState.GetID() == EMonsterState.GS_WalkAround || (EMonsterState)curState.GetID() == EMonsterState.GS_Chase || 
			(EMonsterState)curState.GetID() == EMonsterState.GS_Fight)
		{
			if(m_curTarget == null)
			{
				m_curTarget = dam.src;
			}
			else if(m_curTarget != dam.src)
			{
				// Archers and mages keep their current target when hit by someone else. Other
				// vocations switch to the attacker when the roll in 0..1024 is 512 or more, about
				// half the time.
				if(mRobot.VocationID == Actor.EVocationType.EVT_ARCHER || mRobot.VocationID == Actor.EVocationType.EVT_MAGE)
				{
					return;
				}
				int kRandom = ly.Maths.Random_.Range(0, 1024);
				if(kRandom < 512)
					return;
				m_curTarget = dam.src;
			}
			// Same range test as the other states. With the window 1..2 and z limit 1, a robot at
			// the origin hit from (1.5, 0, 0.5) is 1.58 away with a z gap of 0.5, so the event is
			// GE_BeAttackInRange.
			Vector3 kMonPos = mTransform.position;
			Vector3 kBePos = m_curTarget.transform.position;
			kMonPos.y = kBePos.y = 0;
			float kDistance = Vector3.Distance(kMonPos, kBePos);
			if(kDistance >= attackMinDis && kDistance <= attackMaxDis && Mathf.Abs(kMonPos.z - kBePos.z) <= attackZMinDis)
			{
				mMachine.React((uint)EMonsterEvent.GE_BeAttackInRange);
			}
			else
			{
				mMachine.React((uint)EMonsterEvent.GE_BeAttackOutRange);
			}
		}
	}

	/// <summary>
	/// Builds every state, its transitions and its handlers, then starts in Wait. Only WaitFightEnd
	/// has an exit function. Die has no outgoing transitions, and Flee can only be reached from
	/// Fight by GE_HpLow.
	/// </summary>
	private void InitStateMachine()
	{
		mMachine = new Machine();
		
		Machine.State waitState = new Machine.State((uint)EMonsterState.GS_Wait, mMachine);
		Machine.State walkAroundState = new Machine.State((uint)EMonsterState.GS_WalkAround, mMachine);
		Machine.State standState = new Machine.State((uint)EMonsterState.GS_Stand, mMachine);
		Machine.State chaseState = new Machine.State((uint)EMonsterState.GS_Chase, mMachine);
		Machine.State fightState = new Machine.State((uint)EMonsterState.GS_Fight, mMachine);
		Machine.State fleeState = new Machine.State((uint)EMonsterState.GS_Flee, mMachine);
		Machine.State bloodState = new Machine.State((uint)EMonsterState.GS_Blood, mMachine);
		Machine.State dieState = new Machine.State((uint)EMonsterState.GS_Die, mMachine);	
		Machine.State waitFightEndState = new Machine.State((uint)EMonsterState.GS_WaitFightEnd, mMachine);	
		
		waitState.AddTransition((uint)EMonsterEvent.GE_WalkAct, walkAroundState);
		waitState.AddTransition((uint)EMonsterEvent.GE_StandAct, standState);
		waitState.AddTransition((uint)EMonsterEvent.GE_ChaseAct, chaseState);
		waitState.AddTransition((uint)EMonsterEvent.GE_BloodAct, bloodState);
		waitState.AddTransition((uint)EMonsterEvent.GE_BeAttackInRange, fightState);
		waitState.AddTransition((uint)EMonsterEvent.GE_BeAttackOutRange, chaseState);
		
		walkAroundState.AddTransition((uint)EMonsterEvent.GE_WalkTimeout, waitState);
		walkAroundState.AddTransition((uint)EMonsterEvent.GE_InFightRange, fightState);
		walkAroundState.AddTransition((uint)EMonsterEvent.GE_BeAttackInRange, fightState);
		walkAroundState.AddTransition((uint)EMonsterEvent.GE_BeAttackOutRange, chaseState);
		walkAroundState.AddTransition((uint)EMonsterEvent.GE_TargetLost, waitState);
		
		standState.AddTransition((uint)EMonsterEvent.GE_StandTimeout, waitState);
		standState.AddTransition((uint)EMonsterEvent.GE_InFightRange, fightState);
		standState.AddTransition((uint)EMonsterEvent.GE_BeAttackInRange, fightState);
		standState.AddTransition((uint)EMonsterEvent.GE_BeAttackOutRange, chaseState);
		
		chaseState.AddTransition((uint)EMonsterEvent.GE_ChaseTimeout, waitState);
		chaseState.AddTransition((uint)EMonsterEvent.GE_InFightRange, fightState);
		chaseState.AddTransition((uint)EMonsterEvent.GE_BeAttackInRange, fightState);
		chaseState.AddTransition((uint)EMonsterEvent.GE_BeAttackOutRange, chaseState);
		chaseState.AddTransition((uint)EMonsterEvent.GE_TargetLost, waitState);
		
		fleeState.AddTransition((uint)EMonsterEvent.GE_OutTargetFightRange, waitState);
		fleeState.AddTransition((uint)EMonsterEvent.GE_HpZero, dieState);
		fleeState.AddTransition((uint)EMonsterEvent.GE_TargetLost, waitState);
		
		fightState.AddTransition((uint)EMonsterEvent.GE_HpLow, fleeState);
		fightState.AddTransition((uint)EMonsterEvent.GE_HpZero, dieState);
		fightState.AddTransition((uint)EMonsterEvent.GE_TargetDie, waitState);
		fightState.AddTransition((uint)EMonsterEvent.GE_TargetOutRange, waitState);
		fightState.AddTransition((uint)EMonsterEvent.GE_TargetLost, waitState);
		fightState.AddTransition((uint)EMonsterEvent.GE_LeaveFight, waitState);
		fightState.AddTransition((uint)EMonsterEvent.GE_WaitFightEnd, waitFightEndState);
		
		waitFightEndState.AddTransition((uint)EMonsterEvent.GE_BeAttackInRange, fightState);
		waitFightEndState.AddTransition((uint)EMonsterEvent.GE_BeAttackOutRange, chaseState);
		waitFightEndState.AddTransition((uint)EMonsterEvent.GE_LeaveFight, waitState);
		
		bloodState.AddTransition((uint)EMonsterEvent.GE_BloodResult, waitState);

		waitState.SetEnterFunction(EnterState_Wait);
		waitState.SetUpdateFunction(UpdateState_Wait);
		walkAroundState.SetEnterFunction(EnterState_WalkAround);
		walkAroundState.SetUpdateFunction(UpdateState_WalkAround);
		standState.SetEnterFunction(EnterState_Stand);
		standState.SetUpdateFunction(UpdateState_Stand);
		chaseState.SetEnterFunction(EnterState_Chase);
		chaseState.SetUpdateFunction(UpdateState_Chase);
		bloodState.SetEnterFunction(EnterState_Blood);
		bloodState.SetUpdateFunction(UpdateState_Blood);
		fightState.SetEnterFunction(EnterState_Fight);
		fightState.SetUpdateFunction(UpdateState_Fight);
		waitFightEndState.SetEnterFunction(EnterState_WaitFightEnd);
		waitFightEndState.SetUpdateFunction(UpdateState_WaitFightEnd);
		waitFightEndState.SetExitFunction(ExitState_WaitFightEnd);
		fleeState.SetEnterFunction(EnterState_Flee);
		fleeState.SetUpdateFunction(UpdateState_Flee);
		dieState.SetEnterFunction(EnterState_Die);
		dieState.SetUpdateFunction(UpdateState_Die);
		
		mMachine.SetCurState(waitState);
	}
	#region fight
	
	//---------------------------------------------------------------------
	public void EnterState_Wait(Machine.State s)
	{
		// Entering Wait always drops the target, so the next update searches again from scratch.
		m_curTarget = null;
	}
	
	/// <summary>
	/// First handles a pending PickBlood request. It then finds a target if needed, chooses a
	/// skill, and picks Chase or Blood. The skill is chosen before leaving, so Chase aims with that
	/// skill's attack window.
	/// </summary>
	public void UpdateState_Wait(Machine.State s)
	{
		if(PickBlood)
		{
			PickBlood = false;
			mCrossObj = null;
			// The cross object and the section clamp exist only while the game FSM is in the
			// playing-instance state; otherwise they keep their defaults.
			Machine.State curState = ly.Game.GetInstance().GetFSM().GetCurState();
			if((ly.Game.EGameState)curState.GetID() == ly.Game.EGameState.GS_Playing_Instance && curState is ly.PlayingInstanceState)
			{
				ly.PlayingInstanceState playInst = curState as ly.PlayingInstanceState;
				mCrossObj = playInst.CrossObj;
			}
			if(mCrossObj != null)
			{
				mMachine.React((uint)EMonsterEvent.GE_BloodAct);
				return;
			}
		}
		// Nearest-enemy search: it skips null, dead, same-group and fallen actors and those whose
		// x is not strictly inside the section clamp. The default clamp is
		// float.MinValue..float.MaxValue, so nothing is cut off outside an instance.
		if(m_curTarget == null || m_curTarget.IsDead())
		{
			Vector2 kSectionClamp = new Vector2(float.MinValue, float.MaxValue);
			Machine.State curState = ly.Game.GetInstance().GetFSM().GetCurState();
			if((ly.Game.EGameState)curState.GetID() == ly.Game.EGameState.GS_Playing_Instance && curState is ly.PlayingInstanceState)
			{
				ly.PlayingInstanceState playInst = curState as ly.PlayingInstanceState;
				kSectionClamp = playInst.SectionClamp;
			}
			
			Dictionary<UnitID, Actor> dic = ly.Game.GetInstance().MainInterface.ActorSet;
			// 10000 works as a sentinel. If no candidate is closer than that, the update returns
			// and the search repeats next tick.
			float kDist = 10000;
			UnitID kID = new UnitID();
			foreach(Actor kAct in dic.Values)
			{
				if(kAct == null)
					continue;
				if(kAct.IsDead())
					continue;
				if(kAct.Group == mRobot.Group)
					continue;
				if(kAct.IsFallDown())
					continue;
				if(kAct.transform.position.x <= kSectionClamp.x)
					continue;
				if(kAct.transform.position.x >= kSectionClamp.y)
					continue;
				float kDis = Vector3.Distance(kAct.transform.position, mRobot.transform.position);
				if(kDis < kDist)
				{
					kDist = kDis;
					kID = kAct.UID;
				}
			}
			if(kDist == 10000)
				return;
			m_curTarget = dic[kID];
		}
		RandomSelectSkill();
		// A roll of 0 always chases. Otherwise Blood is tried only when the life ratio is 0.6 or
		// lower and a cross object exists. For example, 50 of 100 life gives 0.5, so the cross is
		// looked up.
		int kType = ly.Maths.Random_.Range(0, 2);
		if(kType == 0)
		{
			mMachine.React((uint)EMonsterEvent.GE_ChaseAct);
		}
		else if(kType == 1)
		{
			// The float cast keeps the ratio fractional.
			float hpP = (float)mRobot.CurLife / mRobot.FullLife;
			if(hpP > 0.6f)
			{
				mMachine.React((uint)EMonsterEvent.GE_ChaseAct);
				return;
			}
			
			mCrossObj = null;
			Machine.State curState = ly.Game.GetInstance().GetFSM().GetCurState();
			if((ly.Game.EGameState)curState.GetID() == ly.Game.EGameState.GS_Playing_Instance && curState is ly.PlayingInstanceState)
			{
				ly.PlayingInstanceState playInst = curState as ly.PlayingInstanceState;
				mCrossObj = playInst.CrossObj;
			}
			if(mCrossObj == null)
			{
				mMachine.React((uint)EMonsterEvent.GE_ChaseAct);
				return;
			}
			mMachine.React((uint)EMonsterEvent.GE_BloodAct);
		}
	}
	
	//---------------------------------------------------------------------
	public void EnterState_WalkAround(Machine.State s)
	{
		// Two-second wander, with a new point every second. m_fNextTime of 0 makes the first
		// update pick a point at once.
		m_fBeginTime = Time.time;
		m_fNextTime = 0;
		m_fStayTime = 2.0f;
		m_fDeltaTime = 1.0f;
		m_fDestPoint = Vector3.zero;
	}
	
	/// <summary>
	/// Gives up to Wait when the target is lost. While the stay lasts it moves to a random point
	/// near the target, clamped to the instance rect. When time runs out it goes to Fight if in
	/// range, or otherwise back to Wait, which clears the target.
	/// </summary>
	public void UpdateState_WalkAround(Machine.State s)
	{
		if(m_curTarget == null || m_curTarget.IsDead())
		{
			mMachine.React((uint)EMonsterEvent.GE_TargetLost);
			return;
		}
		if((Time.time - m_fBeginTime) > m_fStayTime)
		{
			Vector3 kMonPos = mTransform.position;
			Vector3 kBePos = m_curTarget.transform.position;
			kMonPos.y = kBePos.y = 0;
			float kDistance = Vector3.Distance(kMonPos, kBePos);
			if(kDistance >= attackMinDis && kDistance <= attackMaxDis && Mathf.Abs(kMonPos.z - kBePos.z) <= attackZMinDis)
			{
				mMachine.React((uint)EMonsterEvent.GE_InFightRange);
			}
			else
			{
				mMachine.React((uint)EMonsterEvent.GE_WalkTimeout);
			}
		}
		else
		{
			if(Time.time > m_fNextTime)
			{
				m_fNextTime = Time.time + m_fDeltaTime;
				Vector3 kPos = GetRandomPoint(mWalkaroundRange);
				kPos = ClampInstanceRange(kPos);
				if(kPos != m_fDestPoint)
				{
					m_fDestPoint = kPos;
					mRobot.MoveCtrl.TryWalkTo(m_fDestPoint);
				}
			}
		}
	}
	
	//---------------------------------------------------------------------
	public void EnterState_Stand(Machine.State s)
	{
		// Stand lasts a random 0.2 to 0.5 seconds.
		m_fBeginTime = Time.time;
		m_fStayTime = UnityEngine.Random.Range(0.2f, 0.5f);
		mIsStanded = false;
	}
	
	/// <summary>
	/// During the stay it keeps asking MoveCtrl to stop while the actor can walk, until a request
	/// succeeds. After the stay it either fights or returns to Wait.
	/// </summary>
	public void UpdateState_Stand(Machine.State s)
	{
		if(m_curTarget == null || m_curTarget.IsDead())
		{
			mMachine.React((uint)EMonsterEvent.GE_TargetLost);
			return;
		}
		if((Time.time - m_fBeginTime) > m_fStayTime)
		{
			Vector3 kMonPos = mTransform.position;
			Vector3 kBePos = m_curTarget.transform.position;
			kMonPos.y = kBePos.y = 0;
			float kDistance = Vector3.Distance(kMonPos, kBePos);
			if(kDistance >= attackMinDis && kDistance <= attackMaxDis && Mathf.Abs(kMonPos.z - kBePos.z) <= attackZMinDis)
			{
				mMachine.React((uint)EMonsterEvent.GE_InFightRange);
			}
			else
			{
				mMachine.React((uint)EMonsterEvent.GE_StandTimeout);
			}
		}
		else
		{
			if(!mIsStanded)
			{
				if(mRobot.CanWalk())
					mIsStanded = mRobot.MoveCtrl.TryWalkAlongStop();
			}
		}
	}
	
	//---------------------------------------------------------------------
	public void EnterState_Chase(Machine.State s)
	{
		// Five-second chase limit, re-aiming every half second. A destination of float.MinValue in
		// every axis makes the first computed point differ, so a move is always issued.
		m_fBeginTime = Time.time;
		m_fStayTime = 5.0f;
		m_fNextTime = 0;
		m_fDeltaTime = 0.5f;
		m_fDestPoint = new Vector3(float.MinValue, float.MinValue, float.MinValue);
	}
	
	/// <summary>
	/// Re-aims only when the actor can walk. m_fNextTime advances only in that case, so a blocked
	/// actor retries every tick. It runs if a run animation exists and walks otherwise.
	/// </summary>
	public void UpdateState_Chase(Machine.State s)
	{
		if(m_curTarget == null || m_curTarget.IsDead())
		{
			mMachine.React((uint)EMonsterEvent.GE_TargetLost);
			return;
		}
		if((Time.time - m_fBeginTime) > m_fStayTime)
		{
			mMachine.React((uint)EMonsterEvent.GE_ChaseTimeout);
		}
		else
		{
			if(Time.time > m_fNextTime)
			{
				if(mRobot.CanWalk())
				{
					m_fNextTime = Time.time + m_fDeltaTime;
					Vector3 kPos = GetAttackPoint();
					if(kPos != m_fDestPoint)
					{
						m_fDestPoint = kPos;
						// Moves shorter than walkMinLimit (0.1) are not sent.
						if(Vector3.Distance(mTransform.position, m_fDestPoint) > walkMinLimit)
						{
							if(mRobot.DoesAnimationExist(Actor.EAnimation.run))
								mRobot.MoveCtrl.TryRunTo(m_fDestPoint);
							else
								mRobot.MoveCtrl.TryWalkTo(m_fDestPoint);
						}
					}
				}
			}
			// This also zeroes the stored destination's y. GetXPoint already returns y = 0, so
			// later comparisons still match.
			Vector3 kMonPos = mTransform.position;
			kMonPos.y = m_fDestPoint.y = 0;
			float kDistance = Vector3.Distance(kMonPos, m_fDestPoint);
			// Being within attackZMinDis of the attack point on the XZ plane counts as in range.
			if(kDistance <= attackZMinDis)
			{
				mMachine.React((uint)EMonsterEvent.GE_InFightRange);
				return;
			}
			// Archers and mages enter Fight only by reaching their attack point. Other vocations
			// also enter when the target itself falls inside the attack window.
			if(mRobot.VocationID == Actor.EVocationType.EVT_ARCHER || mRobot.VocationID == Actor.EVocationType.EVT_MAGE)
			{
				return;
			}
			Vector3 kBePos = m_curTarget.transform.position;
			kMonPos.y = kBePos.y = 0;
			kDistance = Vector3.Distance(kMonPos, kBePos);
			if(kDistance >= attackMinDis && kDistance <= attackMaxDis && Mathf.Abs(kMonPos.z - kBePos.z) <= attackZMinDis)
			{
				mMachine.React((uint)EMonsterEvent.GE_InFightRange);
			}
		}
	}
		
	/// <summary>
	/// Needs mCrossObj with children named Breakable and Cross. UpdateState_Wait sets it before
	/// raising GE_BloodAct. Waypoints keep the robot's own height, so distance checks are
	/// horizontal.
	/// </summary>
	private void EnterState_Blood(Machine.State s)
	{
		m_fBeginTime = Time.time;
		m_fStayTime = 5.0f;
		m_fNextTime = 0;
		m_fDeltaTime = 0.2f;
		mDestPointList.Clear();
		
		Transform breakableObj = mCrossObj.transform.FindChild("Breakable");
		Transform crossObj = mCrossObj.transform.FindChild("Cross");
		if(!breakableObj.GetComponent<BreakableCompnent>().IsBroken)
		{
			Vector3 kCrossPoint = mCrossObj.transform.position;
			kCrossPoint.y = mRobot.transform.position.y;
			m_fDestPoint = kCrossPoint;
			// While intact, the first waypoint is one unit off the object's x on the robot's side.
			// For example, a robot at x 5 and a cross at x 3 give 4. m_fDestPoint holds the
			// object's centre for facing.
			if(mRobot.transform.position.x > kCrossPoint.x)
				kCrossPoint.x += 1;
			else
				kCrossPoint.x -= 1;
			mDestPointList.Add(kCrossPoint);
			
			Vector3 pos1 = crossObj.position;
			pos1.y = mRobot.transform.position.y;
			mDestPointList.Add(pos1);
		}
		else
		{
			// Once broken there is nothing to hit, so the only waypoint is the Cross child.
			Vector3 pos2 = crossObj.position;
			pos2.y = mRobot.transform.position.y;
			m_fDestPoint = pos2;
			
			mDestPointList.Add(pos2);
		}
	}
	
	/// <summary>
	/// Ends after five seconds, when the cross object is gone, or when the waypoints run out. Every
	/// 0.2 seconds it runs to the first waypoint until within 0.5 of it, then handles that waypoint
	/// and aims at the next.
	/// </summary>
	private void UpdateState_Blood(Machine.State s)
	{
		if((Time.time - m_fBeginTime) > m_fStayTime)
		{
			mMachine.React((uint)EMonsterEvent.GE_BloodResult);
		}
		else
		{
			if(mCrossObj == null)
			{
				mMachine.React((uint)EMonsterEvent.GE_BloodResult);
				return;
			}
			if(mDestPointList.Count <= 0)
			{
				mMachine.React((uint)EMonsterEvent.GE_BloodResult);	
				return;
			}
			if(Time.time > m_fNextTime && mRobot.CanWalk())
			{
				m_fNextTime = Time.time + m_fDeltaTime;
				if(Vector3.Distance(mTransform.position, mDestPointList[0]) > 0.5f)
				{
					mRobot.MoveCtrl.TryRunTo(mDestPointList[0]);
				}
				else
				{
					Transform breakableObj = mCrossObj.transform.FindChild("Breakable");
					if(!breakableObj.GetComponent<BreakableCompnent>().IsBroken)
					{
						Vector3 line = m_fDestPoint - mTransform.position;
						Vector3 forward = mTransform.forward;
						// If the facing point is more than 90 degrees behind, the actor turns and
						// attacks only when it can walk. Otherwise the waypoint stays for a later
						// tick.
						if(line != Vector3.zero && Vector3.Angle(line, forward) > 90)
						{
							if(mRobot.MoveCtrl.CanWalk())
							{
								mRobot.TurnDir(line);
								mRobot.AttackCtrl.Attack(mRobot.NormalAttackID);
								mDestPointList.Remove(mDestPointList[0]);
								if(mDestPointList.Count > 0)
								{
									m_fDestPoint = mDestPointList[0];
								}
							}
						}
						else
						{
							mRobot.AttackCtrl.Attack(mRobot.NormalAttackID);
							mDestPointList.Remove(mDestPointList[0]);
							if(mDestPointList.Count > 0)
							{
								m_fDestPoint = mDestPointList[0];
							}
						}
					}
					else
					{
						// When already broken, a reached waypoint is just dropped without
						// attacking.
						mDestPointList.Remove(mDestPointList[0]);
						if(mDestPointList.Count > 0)
						{
							m_fDestPoint = mDestPointList[0];
						}
					}
				}
			}
		}
	}
		
	//---------------------------------------------------------------------
	public void EnterState_Fight(Machine.State s)
	{
		// The normal attack uses single-cast chaining. Other skills fight for 1 second as archer
		// or mage, or a random 3 to 7 seconds otherwise.
		m_fNextTime = 0;
		m_fDeltaTime = 0.5f;
		m_fBeginTime = Time.time;
		if(mSkillId == mRobot.NormalAttackID)
		{
			mDoThreeAttack = true;
		}
		else
		{
			if(mRobot.VocationID == Actor.EVocationType.EVT_ARCHER || mRobot.VocationID == Actor.EVocationType.EVT_MAGE)
			{
				m_fStayTime = 1.0f;
			}
			else
			{
				m_fStayTime = ly.Maths.Random_.Range(3.0f, 7.0f);
			}
			
			mDoThreeAttack = false;
		}
	}
	
	/// <summary>
	/// Leaves when the target is lost or out of range, or when the stay time is up. It then either
	/// starts one chained normal attack or casts the chosen skill every half second and picks the
	/// next one.
	/// </summary>
	public void UpdateState_Fight(Machine.State s)
	{
		if(m_curTarget == null || m_curTarget.IsDead() || m_curTarget.IsFallDown())
		{
			mMachine.React((uint)EMonsterEvent.GE_TargetLost);
			return;
		}
		
		Vector3 kMonPos = mTransform.position;
		Vector3 kBePos = m_curTarget.transform.position;
		kMonPos.y = kBePos.y = 0;
		float kDistance = Vector3.Distance(kMonPos, kBePos);
		// Allows up to 1.2 times the max distance before leaving, so small drift keeps the fight.
		// For example, a max of 2 tolerates up to 2.4.
		if(kDistance < attackMinDis || kDistance > attackMaxDis * 1.2f || Mathf.Abs(kMonPos.z - kBePos.z) > attackZMinDis)
		{
			mMachine.React((uint)EMonsterEvent.GE_TargetOutRange);
			return;
		}
		
		if((Time.time - m_fBeginTime) > m_fStayTime)
		{
			mMachine.React((uint)EMonsterEvent.GE_LeaveFight);
			return;
		}
		ly.Skill kCurSkill;
		if(mDoThreeAttack)
		{
			if(Time.time > m_fNextTime)
			{
				kCurSkill = mRobot.GetCurSkill();
				if(kCurSkill == null)
				{
					Vector3 line = kBePos - kMonPos;
					Vector3 forward = mTransform.forward;
					// An angle over 90 degrees means the target is behind. Turning needs
					// MoveCtrl.CanWalk; if it cannot walk, this tick ends without attacking.
					if(line != Vector3.zero && Vector3.Angle(line, forward) > 90)
					{
						if(mRobot.MoveCtrl.CanWalk())
						{
							mRobot.TurnDir(line);
						}
						else
						{
							return;
						}
					}
					// On a successful cast it subscribes to the rigidity event that re-queues the
					// skill and moves to WaitFightEnd. A failed cast leaves the fight.
					if(mRobot.AttackCtrl.Attack(mSkillId))
					{
						mRobot.AttackCtrl.mkEventCtrl.SubscribeEvent(ly.AttackCtrl.AttackEvent.AE_SkillUpdateRigidity_Pre, OnAttackUpdateRigidityPre);
						mMachine.React((uint)EMonsterEvent.GE_WaitFightEnd);
					}
					else
					{
						mMachine.React((uint)EMonsterEvent.GE_LeaveFight);
					}
					return;
				}
			}
		}
		else
		{
			if(Time.time > m_fNextTime)
			{
				ly.Skill kSkill = mRobot.GetCurSkill();
				// Casts when no skill is playing or the current one accepts a cached next skill.
				if(kSkill == null || kSkill.IsCanCacheNext())
				{
					m_fNextTime = Time.time + m_fDeltaTime;
					
					Vector3 line = kBePos - kMonPos;
					Vector3 forward = mTransform.forward;
					if(line != Vector3.zero && Vector3.Angle(line, forward) > 90)
					{
						if(mRobot.MoveCtrl.CanWalk())
						{
							mRobot.TurnDir(line);
						}
						else
						{
							return;
						}
					}
					mRobot.AttackCtrl.Attack(mSkillId);
					// Picks the next skill right after casting, which also updates the attack
					// window used by the range check.
					RandomSelectSkill();
				}
			}		
		}
	}
	
	//---------------------------------------------------------------------
	public void EnterState_WaitFightEnd(Machine.State s)
	{
	}
	
	/// <summary>
	/// The chained attack is over once the actor has no current skill, so the state returns to
	/// Wait.
	/// </summary>
	public void UpdateState_WaitFightEnd(Machine.State s)
	{
		ly.Skill kCurSkill = mRobot.GetCurSkill();
		if(kCurSkill == null)
		{
			mMachine.React((uint)EMonsterEvent.GE_LeaveFight);
			return;
		}
	}
	
	/// <summary>
	/// Unsubscribes only in normal-attack mode, matching the subscription made only in that mode,
	/// and clears the flag.
	/// </summary>
	private void ExitState_WaitFightEnd(Machine.State s)
	{
		if(mDoThreeAttack)
		{
			mDoThreeAttack = false;
			mRobot.AttackCtrl.mkEventCtrl.UnSubscribeEvent(ly.AttackCtrl.AttackEvent.AE_SkillUpdateRigidity_Pre, OnAttackUpdateRigidityPre);
		}
	}
	
	/// <summary>
	/// Runs before each rigidity phase of the current skill. It moves the attack window to the next
	/// action's range and re-queues the same skill if the target is still in front within that
	/// range.
	/// </summary>
	private void OnAttackUpdateRigidityPre(object kArgs)
	{
		ly.Skill kCurSkill = mRobot.GetCurSkill();
		if(kCurSkill == null)
			return;
		// No next action ends the chain. For example, with CurIndex 2 and 3 actions, 3 is not
		// below 3.
		int kNextIndex = kCurSkill.CurIndex + 1;
		if(kNextIndex >= kCurSkill.GetSkillActionCount())	
			return;
		Vector2 kAttackInfo = kCurSkill.GetAttackRange(kNextIndex);
		attackMinDis = kAttackInfo.x;
		attackMaxDis = kAttackInfo.x + kAttackInfo.y;
		if(m_curTarget != null && !m_curTarget.IsDead() && IsTargetInRange())
		{
			// Archers and mages re-queue only when the target is more than 2 units away in x.
			if((mRobot.VocationID != Actor.EVocationType.EVT_ARCHER 
				&& mRobot.VocationID != Actor.EVocationType.EVT_MAGE) || IsInSaveDis())
			{
				mRobot.AttackCtrl.SetCacheSkill(mSkillId, true);
			}
		}
	}

	public void EnterState_Flee(Machine.State s)
	{
	}
	
	/// <summary>
	/// Keeps 8 units of x between itself and the target, staying on the side it is already on, and
	/// returns to Wait once farther than 8.
	/// </summary>
	public void UpdateState_Flee(Machine.State s)
	{
		if(m_curTarget == null || m_curTarget.IsDead())
		{
			mMachine.React((uint)EMonsterEvent.GE_TargetLost);
			return;
		}
		
		Vector3 kMonPos = mTransform.position;
		Vector3 kBePos = m_curTarget.transform.position;
		kMonPos.y = kBePos.y = 0;
		float kDistance = Vector3.Distance(kMonPos, kBePos);
		if(kDistance > 8.0f)
		{
			mMachine.React((uint)EMonsterEvent.GE_OutTargetFightRange);
			return;
		}
		else
		{
			Vector3 kDestPoint;
			kDestPoint.y = 0;
			kDestPoint.z = kMonPos.z;
			
			// For example, a robot at x 2 and a target at x 5 give a destination x of -3, which is
			// then clamped to the instance rect.
			if(kMonPos.x > kBePos.x)
			{
				kDestPoint.x = kBePos.x + 8.0f;
			}
			else
			{
				kDestPoint.x = kBePos.x - 8.0f;
			}
			kDestPoint = ClampInstanceRange(kDestPoint);
			if(mRobot.DoesAnimationExist(Actor.EAnimation.run))
			{
				mRobot.MoveCtrl.TryRunTo(kDestPoint);
				return;
			}
			mRobot.MoveCtrl.TryWalkTo(kDestPoint);
		}
	}
	
	public void EnterState_Die(Machine.State s)
	{
	}
	
	public void UpdateState_Die(Machine.State s)
	{
	}
	
	#endregion
	
	//---------------------------------------------------------------------
	private Vector3 GetRandomPoint(float roundRadius)
	{
		if(m_curTarget == null)
			return new Vector3(0f,0f,0f);
		if(roundRadius == 0)
		{
			return new Vector3(m_curTarget.gameObject.transform.position.x, 0, m_curTarget.gameObject.transform.position.z);
		}
		Vector2 kRandomPoint = ly.Maths.Random_.insideUnitCircle * roundRadius;
		
		if(kRandomPoint.x == 0 || kRandomPoint.y == 0)
			GetRandomPoint(roundRadius);
		
		return new Vector3(m_curTarget.gameObject.transform.position.x + kRandomPoint.x, 0, m_curTarget.gameObject.transform.position.z + kRandomPoint.y);
	}
	
	/// <summary>
	/// Puts the point at the target's z, roundRadius away in x on the robot's side, kept strictly
	/// inside the section clamp. Outside an instance the clamp comes from the instance rect.
	/// </summary>
	private Vector3 GetXPoint(float roundRadius)
	{
		if(m_curTarget == null)
			return new Vector3(0f,0f,0f);
		if(roundRadius == 0)
		{
			return new Vector3(m_curTarget.gameObject.transform.position.x, 0, m_curTarget.gameObject.transform.position.z);
		}
		float kRandomPoint = roundRadius;
		
		Vector2 kSectionClamp = new Vector2(float.MinValue, float.MaxValue);
		Machine.State curState = ly.Game.GetInstance().GetFSM().GetCurState();
		if((ly.Game.EGameState)curState.GetID() == ly.Game.EGameState.GS_Playing_Instance && curState is ly.PlayingInstanceState)
		{
			ly.PlayingInstanceState playInst = curState as ly.PlayingInstanceState;
			kSectionClamp = playInst.SectionClamp;
		}
		else
		{
			Rect kInstanceRange = ly.Game.GetInstance().CurInstanceRange;
			kSectionClamp.x = kInstanceRange.xMin;
			kSectionClamp.y = kInstanceRange.xMax;
		}
		
		float kRanX = 0;
		// If that side crosses the clamp, it tries the other side, then attackMinDis on the first
		// side, then 0.1 inside the edge. For example, a robot right of a target at x 10 with
		// radius 2 and clamp 0..11 gives 12, which fails, so 8 is used.
		if(mTransform.position.x > m_curTarget.gameObject.transform.position.x)
		{
			kRanX = m_curTarget.gameObject.transform.position.x + kRandomPoint;
			if(kRanX >= kSectionClamp.y)
			{
				kRanX = m_curTarget.gameObject.transform.position.x - kRandomPoint;
				if(kRanX <= kSectionClamp.x)
				{
					kRanX = m_curTarget.gameObject.transform.position.x + attackMinDis;
					if(kRanX >= kSectionClamp.y)
					{
						kRanX = kSectionClamp.y - 0.1f;
					}
				}
			}
			else if(kRanX <= kSectionClamp.x)
			{
				kRanX = kSectionClamp.x + 0.1f;
			}
		}
		else
		{
			kRanX = m_curTarget.gameObject.transform.position.x - kRandomPoint;
			if(kRanX <= kSectionClamp.x)
			{
				kRanX = m_curTarget.gameObject.transform.position.x + kRandomPoint;
				if(kRanX >= kSectionClamp.y)
				{
					kRanX = m_curTarget.gameObject.transform.position.x - attackMinDis;
					if(kRanX <= kSectionClamp.x)
					{
						kRanX = kSectionClamp.x + 0.1f;
					}
				}
			}
			else if(kRanX >= kSectionClamp.y)
			{
				kRanX = kSectionClamp.y - 0.1f;
			}
		}
		return new Vector3(kRanX, 0, m_curTarget.gameObject.transform.position.z);
	}
	
	//---------------------------------------------------------------------
	private Vector3 GetAttackPoint()
	{
		// Archers and mages move the near edge 55 percent toward the far edge. For example, a
		// window of 1..3 gives 2.1..3. The random distance is then held to 0..8 and placed by
		// GetXPoint.
		if(m_curTarget == null)
			return new Vector3(0f,0f);
		float minDis = attackMinDis;
		float maxDis = attackMaxDis;
		if(mRobot.VocationID == Actor.EVocationType.EVT_ARCHER || mRobot.VocationID == Actor.EVocationType.EVT_MAGE)
		{
			minDis += (maxDis - minDis) * 0.55f;
		}
		float defDis = ly.Maths.Random_.Range(minDis, maxDis);
		if(defDis > 8)
			defDis = 8;
		else if(defDis < 0)
			defDis = 0;
		return GetXPoint(defDis);
	}
	
	/// <summary>
	/// Rect x maps to world x and Rect y maps to world z; y passes through unchanged.
	/// </summary>
	private Vector3 ClampInstanceRange(Vector3 pos)
	{
		Vector3 kPos = pos;
		Rect kInstanceRange = ly.Game.GetInstance().CurInstanceRange;
		if(kPos.x < kInstanceRange.xMin)
		{
			kPos.x = kInstanceRange.xMin;
		}
		else if(kPos.x > kInstanceRange.xMax)
		{
			kPos.x = kInstanceRange.xMax;
		}
			
		if(kPos.z < kInstanceRange.yMin)
		{
			kPos.z = kInstanceRange.yMin;
		}
		else if(kPos.z > kInstanceRange.yMax)
		{
			kPos.z = kInstanceRange.yMax;
		}
		return kPos;
	}
	
	/// <summary>
	/// Weighted pick over normal skills by cumulative rate. For example, rates 30, 50 and 20 give
	/// thresholds 30, 80 and 100, so a roll of 45 picks the second skill. Afterwards the attack
	/// window comes from the chosen skill's first action.
	/// </summary>
	private void RandomNormalSkill()
	{
		if(mRobot == null)
			return;
		int kSkillCount = mNormalSkillIDs.Count;
		if(kSkillCount <= 0)	//Role无技能
			return;

		// The running sum is a byte, so totals above 255 wrap.
		byte kTotalRate;																										
		byte[] kTempRateMinMaxArray = new byte[kSkillCount];															
		byte kMinValue = 0;																					
		int kIndex;																												
		for(kIndex = 0; kIndex < kSkillCount; ++kIndex)																
		{																														
			kTotalRate = mRobot.GetSkillRate(mNormalSkillIDs[kIndex]);																					
			kTempRateMinMaxArray[kIndex] = (byte)(kMinValue + kTotalRate);													
			kMinValue += kTotalRate;																						
		}
		
		mSkillId = uint.MaxValue;
		// The weighted roll is used only when the rates total exactly 100; otherwise the actor's
		// NormalAttackID is used.
		if(kMinValue == 100)
		{																
			int kRandom = ly.Maths.Random_.Range(0, 100);		
			for(kIndex = 0; kIndex < kSkillCount; ++kIndex)															
			{																														
				if(kRandom < kTempRateMinMaxArray[kIndex])
				{
					mSkillId = mNormalSkillIDs[kIndex];
					break;
				}
			}
		}
		
		ly.Skill kSkill;
		if(mSkillId != uint.MaxValue)
		{
			kSkill = mRobot.GetSelfSkill(mSkillId);
		}
		else
		{
			mSkillId = mRobot.NormalAttackID;
			kSkill = mRobot.GetSelfSkill(mSkillId);
		}
		if(kSkill != null)
		{
			Vector2 kAttackInfo = kSkill.GetAttackRange(0);
			attackMinDis = kAttackInfo.x;
			attackMaxDis = kAttackInfo.x + kAttackInfo.y;
		}
	}
	
	private void RandomComSkill()
	{
		if(mRobot == null)
			return;
		// Only combo skills whose cooldown is off are in this list. If it is empty, a normal
		// skill is picked instead.
		int kSkillCount = mkActiveSkillIDs.Count;
		if(kSkillCount <= 0)	//Role无技能
		{
			RandomNormalSkill();
			return;
		}
		
		// Uniform pick among combo skills currently off cooldown.
		int kIndex = ly.Maths.Random_.Range(0, kSkillCount);
		mSkillId = mkActiveSkillIDs[kIndex];

		ly.Skill kSkill;
		if(mSkillId != uint.MaxValue)
		{
			kSkill = mRobot.GetSelfSkill(mSkillId);
			// A combo skill whose first action cannot be cast falls back to a normal attack.
			if(!mRobot.AttackCtrl.IsSkillCanCast(kSkill, 0))
			{
				RandomNormalSkill(); //技能组不能施放，强制使用普通攻击
				return;
			}
		}
		else
		{
			mSkillId = mRobot.NormalAttackID;
			kSkill = mRobot.GetSelfSkill(mSkillId);
		}
		if(kSkill != null)
		{
			Vector2 kAttackInfo = kSkill.GetAttackRange(0);
			attackMinDis = kAttackInfo.x;
			attackMaxDis = kAttackInfo.x + kAttackInfo.y;
		}
	}
	
	/// <summary>
	/// When combo skills exist, a roll below 800 of 1024 (about 78 percent) tries a combo skill.
	/// RandomComSkill still falls back to a normal attack when every combo skill is cooling down.
	/// </summary>
	private void RandomSelectSkill()
	{
		int kSillNormal = mNormalSkillIDs.Count;
		int kSillComSkill = mComSkillIDs.Count;
		if(kSillComSkill > 0)
		{
			int kRandom = ly.Maths.Random_.Range(0, 1024);
			if(kRandom < 800)
			{
				RandomComSkill();
			}
			else
			{
				RandomNormalSkill();
			}
		}
		else
		{
			RandomNormalSkill();
		}
	}
	
	//---------------------------------------------------------------------
	private bool IsTargetInRange()
	{
		// Tests only x, against a band in front of the robot along its facing sign. Archers and
		// mages move the near edge halfway toward the far edge. For example, x 0 with dir -1 and a
		// window of 1..3 gives the band -3..-1.
		if(m_curTarget == null)
			return false;
		float minDis = attackMinDis;
		float maxDis = attackMaxDis;
		if(mRobot.VocationID == Actor.EVocationType.EVT_ARCHER || mRobot.VocationID == Actor.EVocationType.EVT_MAGE)
		{
			minDis += (maxDis - minDis) * 0.5f;
		}
		Vector3 kMonPos = mRobot.gameObject.transform.position;
		Vector3 kTagPos = m_curTarget.gameObject.transform.position;
		sbyte dir = mRobot.GetActorDir();
		float kLeftRate = kMonPos.x + dir * minDis;
		float kRightRate = kMonPos.x + dir * maxDis;
		// Swapping the edges keeps the band ordered when dir is negative.
		if(kLeftRate > kRightRate)
		{
			float kTemp = kLeftRate;
			kLeftRate = kRightRate;
			kRightRate = kTemp;
		}
		if(kLeftRate <= kTagPos.x && kTagPos.x <= kRightRate)
		{
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// True with no target, or when the x gap to the target exceeds 2.
	/// </summary>
	private bool IsInSaveDis()
	{
		if(m_curTarget == null)
			return true;
		return Mathf.Abs(m_curTarget.transform.position.x - mRobot.transform.position.x) > 2.0f;
	}
}
