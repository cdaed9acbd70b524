/*
 * Runs an actor's skill casting and keeps it in step with the server. Local casts pass through
 * Attack, which checks state, MP and cooldown, then starts the skill at once or queues it in
 * muiNextSkill. UpdateRigidity later consumes that queue, either as the next action of the same
 * skill or as a new skill. AttackAction charges MP, starts cooldown, advances the effect counter
 * and sends the start message. Incoming start, skill-walk and walk-stop messages go through the
 * static HandleServerData to the target actor's controller. Walk corrections are spread over time
 * by Update, which reads the velocity and timer those handlers set.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using Net;
using zenvodor.protocol;
using ly.Maths;
using fsm;
using static ly.Skill;
using static zenvodor.protocol.c2ss;
using static zenvodor.protocol.ss2c;
using zenvodor.app.unit;

namespace ly
{
    /// 攻击控制器
	public class AttackCtrl : BaseCtrl
	{
        /// <summary>
        /// Event IDs raised through mkEventCtrl, cast to uint when fired.
        /// </summary>
        public enum AttackEvent
		{
            /// <summary>
            /// Fired from Attack just before the owner starts a new skill; EnterDefencePose listens
            /// to it.
            /// </summary>
            AE_SkillCast_Pre            = 0,
			AE_SkillUpdateRigidity_Pre  = 1,
            /// <summary>
            /// Fired by CheckSkillCast when the action is in cooldown or MP is short, with the
            /// SkillAction as argument.
            /// </summary>
            AE_SkillCostMpNotEnough     = 2,
		}

        #region 常量

        /// <summary>
        /// Seconds over which a server position correction is spread by Update.
        /// </summary>
        private const float LerpMoveCycle = 0.3f;
		/// <summary>
		/// Position offsets at or below this length are not smoothed at all.
		/// </summary>
		private const float MinLength = 0.05f;
        
        #endregion

        #region 成员变量

        public bool mIsNeedAttackCheck;
		public bool mIsSendRestoreAction;
        public bool mIsSendUnderAttack;
        public bool mIsUseMPCD;
		/// <summary>
		/// Queued skill ID, with uint.MaxValue meaning nothing is queued.
		/// </summary>
		protected uint muiNextSkill;
		/// <summary>
		/// Whether the queued skill was requested by key, which picks the key or hand MP cost when
		/// it is finally cast.
		/// </summary>
		protected bool mbNextSkillUseByKey;
        /// <summary>
        /// Filled through AddDamageToBuffer and read by SendBeattackInfos; it persists until
        /// ClearDamageBuffer is called.
        /// </summary>
        private List<Damage> mkDamageList;		//受击单位
		private DBCommandList mkDBCommandList;
        public bool mbShowEffects;

        public EventCtrlForBindEx<AttackEvent> mkEventCtrl;

        /// <summary>
        /// Time left for the current smoothed correction; Update moves the actor only while it is
        /// above zero.
        /// </summary>
        private float mfLerpMoveTime;
        /// <summary>
        /// Holds the correction velocity in units per second, not an offset, once
        /// HandleSkillWalkStart or HandleSkillWalkStop has scaled it.
        /// </summary>
        private Vector3 mkAdditionPos;
        /// <summary>
        /// Server position that FixLastPos snaps to when a correction is cut short.
        /// </summary>
        private Vector3 mkFixPos;
		
		/// <summary>
		/// A single instance is reused for each CE_CAST_SELFSKILL event, so listeners see it
		/// overwritten by the next cast.
		/// </summary>
		private CEventSkillActionArgs mkSelfSkillArgs;

		private ShakeDir mShake;
        /// <summary>
        /// Guards EnterDefencePose and ExitDefencePose so handlers are added and removed only once.
        /// </summary>
        private bool mbHasEnter;
        /// <summary>
        /// Guards RegisterSkillMove and UnRegisterSkillMove against subscribing twice or removing a
        /// handler that is not subscribed.
        /// </summary>
        private bool mbHasRegisterSkillMove;

        #endregion


        #region 函数

        [MethodImpl(MethodImplOptions.NoInlining)]
		static public void RegisterAllMessage()
		{
            // All three skill notifications share one handler, which branches on the protocol ID.
            Game.GetInstance().SubscribeNetNotify(kMSGIDX_REP_SKILL_START_NOTIFY, HandleServerData);
            Game.GetInstance().SubscribeNetNotify(kMSGIDX_REP_SKILL_WALK_NOTIFY, HandleServerData);
            Game.GetInstance().SubscribeNetNotify(kMSGIDX_REP_SKILL_WALK_STOP_NOTIFY, HandleServerData);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
		public AttackCtrl (Actor owner) : base(owner)
		{
            mIsSendUnderAttack = true;
            mIsUseMPCD = true;
			// Starts with no skill queued.
			muiNextSkill = uint.MaxValue;
			mkDamageList = new List<Damage>();
            mbShowEffects = true;
            mkEventCtrl = new EventCtrlForBindEx<AttackEvent>();
            mkAdditionPos = Vector3.zero;
            mkFixPos = Vector3.zero;

            mkSelfSkillArgs = new CEventSkillActionArgs(0, 0);
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
		public override void Init ()
		{
			base.Init ();


			// Attack reads skill types from this table, so Init must run before the first cast.
			mkDBCommandList = DBManager.GetInstance().GetDB<DBCommandList>();
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
		public void Update()
		{
			// Advances the shake started by ShowMessage and drops it once it reports that it is
			// over.
			if (mShake != null)
			{
				if (mShake.IsOver())
				{
					mShake = null;
				}
				else
				{
					mShake.Update();
				}
			}

            // Applies the correction velocity each frame. For example, 0.6 units spread over 0.3 s
            // gives 2 units/s, about 0.033 per frame at 60 fps.
            if (mIsRecvMsg && mfLerpMoveTime > 0)
            {
                mfLerpMoveTime -= Time.deltaTime;
                mOwner.MoveImplement.Move(mkAdditionPos * Time.deltaTime);
            }
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
		private void FireEvent(AttackEvent eEvent, object kArgs)
		{
            mkEventCtrl.FireEvent((uint)eEvent, kArgs);
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void FixLastPos()
        {
            // Ends a running correction by jumping straight to the server position, so no leftover
            // offset is applied later.
            if (mIsRecvMsg && mfLerpMoveTime > 0)
            {
                mfLerpMoveTime = 0;
                mOwner.SetActorPositionXYZ(mkFixPos);
            }
        }

        #region 网络逻辑

        [MethodImpl(MethodImplOptions.NoInlining)]
        static public void HandleServerData(ushort protocol, byte[] data)
        {
            // Each case decodes its own message type from the stream, and protocols without a case
            // are ignored.
            ByteArray rkStream = new ByteArray(data);
            Actor kActor;
            switch (protocol)
            {
                case kMSGIDX_REP_SKILL_START_NOTIFY:
                    RepSkillStartNotify kMsg = new RepSkillStartNotify();
                    kMsg.FromBin(rkStream);
                    // Notifications for actors that cannot be found locally are dropped.
                    kActor = Game.GetInstance().MainInterface.GetActor(kMsg.unit_idx);
                    if (kActor != null)
                    {
                        kActor.AttackCtrl.HandleSkillStart(kMsg);
                    }
                    break;
                case kMSGIDX_REP_SKILL_WALK_NOTIFY:
                    RepSkillWalkNotify kMsg1 = new RepSkillWalkNotify();
                    kMsg1.FromBin(rkStream);
                    kActor = Game.GetInstance().MainInterface.GetActor(kMsg1.unit_idx);
                    if (kActor != null)
                    {
                        kActor.AttackCtrl.HandleSkillWalkStart(kMsg1);
                    }
                    break;
                case kMSGIDX_REP_SKILL_WALK_STOP_NOTIFY:
                    RepSkillWalkStopNotify kMsg2 = new RepSkillWalkStopNotify();
                    kMsg2.FromBin(rkStream);
                    kActor = Game.GetInstance().MainInterface.GetActor(kMsg2.unit_idx);
                    if (kActor != null)
                    {
                        kActor.AttackCtrl.HandleSkillWalkStop(kMsg2);
                    }
                    break;
            }
        }
        #endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Attack(uint uiSkillID)
		{
            // A key-triggered cast, so the key MP cost applies.
            return Attack(uiSkillID, true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
		public bool AttackByCmd(uint uiSkillID)
		{
            // A command-triggered cast, so the hand MP cost applies.
            return Attack (uiSkillID, false);
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Attack(uint uiSkillID, bool bAttackByKey)
		{
			// uint.MaxValue is the empty-queue sentinel and never names a real skill.
			if (!Game.GetInstance().IsInInstance() || uiSkillID == uint.MaxValue)
			{
				return false;
			}
         
            // Rejects the cast when the state machine refuses an attack message or battle_state
            // has bit 0, 2 or 10 set.
            if (!mOwner.FSM.CanReact((byte)Machine.eMessID.MID_ATTACK) || FlagOperate.HasFlag((int)mOwner.ActorAttribute.battle_state, (1<<0) | (1<<2) | (1<<10)))
            {
                return false;
            }

			// While jumping, only skills of type CT_JumpAtk may start.
			if (mOwner.IsJumping() && mkDBCommandList.GetSkillType(uiSkillID) != DBCommandList.Command.CmdType.CT_JumpAtk)
			{
				return false;
			}

			Skill kCurSkill = mOwner.GetCurSkill();
		
			Skill kNewSkill = mOwner.GetSelfSkill(uiSkillID);
			if (!CheckSkillCast(kNewSkill, 0, bAttackByKey))
			{
				return false;
			}

			bool bSuccess = false;
            // Starts at once when nothing is casting, when the current skill is a defence, or when
            // a normal attack may be interrupted by the new skill. Otherwise the request can only
            // be queued.
            if (kCurSkill == null || kCurSkill.IsDefance() || (kCurSkill.IsNormalAttack() && kNewSkill.IsInteruptNormalAttack()))
			{
				// Ends walking or running through SendWalkEnd before the skill takes over
				// movement.
				if (mOwner.IsWalking() || mOwner.IsRunning())
				{
                    mOwner.MoveCtrl.SendWalkEnd();
				}
				FireEvent(AttackEvent.AE_SkillCast_Pre, null);
				if (mOwner.Attack(uiSkillID))
				{
					AttackAction(0, bAttackByKey);
					bSuccess = true;
				}

				// A direct cast discards any queued skill, even when mOwner.Attack fails.
				muiNextSkill = uint.MaxValue;
			}
			else
			{
				// Queued requests return false; UpdateRigidity casts them later.
				if (kCurSkill.IsCanCacheNext())
				{
					SetCacheSkill(uiSkillID, bAttackByKey);
				}
			}
			return bSuccess;
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
		public void SetCacheSkill(uint uiSkillID, bool bAttackByKey)
		{
			muiNextSkill = uiSkillID;
			mbNextSkillUseByKey = bAttackByKey;
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
		public void ClearCacheSkill()
		{
			muiNextSkill = uint.MaxValue;
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
		private void AttackAction(int skillIndex, bool bUseByKey)
		{	
			// Without a current skill there is nothing to start, so the owner is stopped.
			Skill kCurSkill = mOwner.GetCurSkill();
			if (kCurSkill != null)
			{
				Skill.SkillAction kSkillAction = kCurSkill.GetAction(skillIndex);

                if (mIsSendMsg)
                {
                    ReqSkillStartNotify kMsg = new ReqSkillStartNotify();

                    kMsg.unit_idx = mOwner.UID;
                    kMsg.skill_idx = kSkillAction.mkActionData.mkSkillInfo.muiID;
                    // Sends the effect count before AddEffectCount increments it. The receiver
                    // sets its count to this value and then increments it in its own AttackAction,
                    // so both sides stay aligned.
                    kMsg.emitter_obj_idx = mOwner.SkillEffectCtrl.EffectCount;
                    kMsg.dir = kCurSkill.AttackDir;
                    Vector3 kActorPos = mOwner.Trans.position;
                    // Positions travel as integer centimetres of world x and z, truncated; x =
                    // 12.345 is sent as 1234.
                    kMsg.position.x = (int)(kActorPos.x * 100.0f);
                    kMsg.position.y = (int)(kActorPos.z * 100.0f);
                    // 1 means a key-triggered cast and 0 means a command-triggered one.
                    kMsg.use_way = (byte)(bUseByKey ? 1 : 0);

                    Net.NetClient.GetInstance().SendData(kMsg.ToBin());
                }

                if (mIsUseMPCD)
                {
                    // The key and hand costs are separate table fields, and the same flag picked
                    // the cost checked in IsMPEnough.
                    if (bUseByKey)
                    {
                        mOwner.DoMPReduce((int)kSkillAction.mkActionData.mkSkillInfo.muiCostMPKey);
                    }
                    else
                    {
                        mOwner.DoMPReduce((int)kSkillAction.mkActionData.mkSkillInfo.muiCostMPHand);
                    }

                    uint uiCDTypeID = kSkillAction.mkActionData.mkSkillInfo.muiCDTypeID;
                    // A CD type of 0 means the skill starts no cooldown.
                    if (uiCDTypeID != 0)
                    {
                        mOwner.CDCtrl.StartCD(uiCDTypeID, 0);
                    }
                }

                kCurSkill.SetSpeed(mOwner.AttackSpeed);
				mOwner.SkillEffectCtrl.AddEffectCount(1);
				kCurSkill.BeginIndex(skillIndex);
				if (mOwner is LocalPlayer)
				{
					mkSelfSkillArgs.arg = kCurSkill.SkillID;
					mkSelfSkillArgs.miActionIdx = skillIndex;
					// Raised only for the local player.
					ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_CAST_SELFSKILL, mkSelfSkillArgs);
				}
			}
			else
			{
				mOwner.Stop();
			}
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
		public bool UpdateRigidity()
		{
			// Listeners get this event before the queue is examined, even when nothing is queued.
			mkEventCtrl.FireEvent((uint)AttackEvent.AE_SkillUpdateRigidity_Pre, null);
			bool bSuccess = false;

			if (muiNextSkill != uint.MaxValue)
			{
				Skill kCurSkill = mOwner.GetCurSkill();
				// Assumes a current skill exists whenever something is queued.
				int iNextActionIndex = kCurSkill.CurIndex;
				if (kCurSkill.SkillID == muiNextSkill)
				{
					// Repeating the same skill advances to its next action and wraps. With 3
					// actions and CurIndex 2, the index becomes 3 and then 0.
					++iNextActionIndex;
					if (iNextActionIndex == kCurSkill.GetSkillActionCount())
					{
						iNextActionIndex = 0;
					}

					if (CheckSkillCast(kCurSkill, iNextActionIndex, mbNextSkillUseByKey))
					{
						if (mOwner.Attack(kCurSkill.SkillID))
						{
							AttackAction(iNextActionIndex, mbNextSkillUseByKey);
							bSuccess = true;
						}
					}
					else
					{
						// A refused follow-up gives the local player a shake instead of a cast.
						ShowMessage();
					}

					// The same-skill path clears the queue whether or not the cast succeeded.
					muiNextSkill = uint.MaxValue;
				}
				else
				{
					Skill kNewSkill = mOwner.GetSelfSkill(muiNextSkill);
					if (kNewSkill != null && CheckSkillCast(kNewSkill, 0, mbNextSkillUseByKey))
					{
						// The running skill is interrupted first so that Attack sees it as
						// interruptible and casts at once instead of queueing again.
						kCurSkill.Interrupt();
						// Passes the queued mbNextSkillUseByKey value, so this cast uses the same
						// MP cost that was checked.
						bSuccess = Attack(muiNextSkill, mbNextSkillUseByKey);
					}
					else
					{
						ShowMessage();
					}
				}
			}
			return bSuccess;
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
		private void ShowMessage()
		{
			// Only the local player shakes. Any running shake is stopped and replaced, and Update
			// drives the new one until IsOver.
			if (mOwner is LocalPlayer)
			{
				// 抖动
				StopShake();
				mShake = new ShakeDir();
				mShake.MaxAmplitude = 0.1f;
				mShake.Attenuation0 = 0.5f;
				mShake.Attenuation1 = 0.0f;
				mShake.Speed = 5.5f;
				mShake.SpeedFactor = 0.7f;
				mShake.Dir = Vector3.right;
				mShake.Target = mOwner.Trans;
			}
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
		private void ShowMpNotEnough(Skill.SkillAction kAction)
		{
            mkEventCtrl.FireEvent((uint)AttackEvent.AE_SkillCostMpNotEnough, kAction);
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
		public void StopShake()
		{
			if (mShake != null)
			{
				mShake.Stop();
				mShake = null;
			}
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsSkillCanCast(Skill kSkill, int iActionIndex)
		{
            // The key MP cost is used by default.
            return IsSkillCanCast(kSkill, iActionIndex, true);
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsSkillCanCast(Skill kSkill, int iActionIndex, bool bAttackByKey)
		{
			if (kSkill == null)
			{
				return false;
			}
			
			Skill.SkillAction kSkillAction = kSkill.GetAction(iActionIndex);
			if (IsInAttackDisableState(kSkillAction)) 
			{
				return false;
			}

            return IsMPEnough(kSkillAction, bAttackByKey) && !kSkillAction.IsInCD();
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool CheckSkillCast(Skill kSkill, int iActionIndex, bool bAttackByKey)
		{
			bool bMessageOk = false;
			
			if (kSkill == null)
			{
				return false;
			}
			
			Skill.SkillAction kSkillAction = kSkill.GetAction(iActionIndex);
			if (kSkillAction == null)
			{
				return false;
			}
			
			if (kSkillAction.IsInCD() || !IsMPEnough(kSkillAction, bAttackByKey))
			{
				ShowMpNotEnough(kSkillAction);
			}
			else if (!IsInAttackDisableState(kSkillAction) && !kSkillAction.IsInCD())
			{
				bMessageOk = true;
			}

			return bMessageOk;
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsInAttackDisableState(Skill.SkillAction kAction)
		{
            // Bits 0, 2 and 10 of battle_state block every skill. Bit 1 blocks only skills that
            // lack SKILL_FLAG_NORMAL_SKILL.
            if (FlagOperate.HasFlag((int)mOwner.ActorAttribute.battle_state, (1<<0) | (1<<2) | (1<<10)) || (FlagOperate.HasFlag((int)mOwner.ActorAttribute.battle_state, 1 << 1) && !kAction.mkActionData.mkSkillInfo.HasFlag(Skill.SkillFlag.SKILL_FLAG_NORMAL_SKILL)))
			{
				return true;
			}

			return false;
		}
		
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsMPEnough(Skill.SkillAction kAction, bool bAttackByKey)
		{
            // Uses the same key or hand choice that AttackAction uses when it deducts MP.
            uint uiCostMP = bAttackByKey ? kAction.mkActionData.mkSkillInfo.muiCostMPKey : kAction.mkActionData.mkSkillInfo.muiCostMPHand;
			return mOwner.IsMPEnough((int)uiCostMP);
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
		protected void HandleSkillStart(RepSkillStartNotify kMsg)
		{
            Vector3 kPos;
            bool bLocked = false;
            // 锁定
            if (mIsLock)
            {
                DBSkillSev.SkillInfoSev kShiftSkillInfo = DBSkillSev.GetInstance().GetSkillInfo(kMsg.skill_idx);
                if (kShiftSkillInfo != null && FlagOperate.HasFlag(kShiftSkillInfo.musSkillFlag, (ushort)(1 << 7)))
                {
                    bLocked = true;

                    kPos.x = kMsg.position.x * 0.01f;
                    kPos.y = -10.0f;
                    kPos.z = kMsg.position.y * 0.01f;
                    mOwner.SetActorPositionXYZ(kPos);
                    mOwner.Stop();
                }
            }

            if (!mIsRecvMsg)
            {
                return;
            }

            // Otherwise the actor is snapped to the server x and z, keeping its own height. While
            // jumping it keeps its whole position but is still stopped.
            if (!bLocked)
            {
                if (!mOwner.IsJumping())
                {
                    kPos.x = kMsg.position.x * 0.01f;
                    kPos.y = mOwner.Trans.position.y;
                    kPos.z = kMsg.position.y * 0.01f;
                    mOwner.SetActorPositionXYZ(kPos);
                }
                mOwner.Stop();
            }
            mOwner.TurnDir(kMsg.dir);
            // Matches the sender's effect counter before AttackAction increments it.
            mOwner.SkillEffectCtrl.SetEffectCount(kMsg.emitter_obj_idx);

            // The server skill index maps to a local skill ID and an action index, so a remote
            // combo can start mid-sequence. The cast is treated as key-triggered.
            DBSkill.IDToSkillInfo kSkillData = (DBManager.GetInstance().GetDB<DBSkill>()).GetID2SkillInfo(kMsg.skill_idx);
            if (mOwner.Attack(kSkillData.uiID))
            {
                AttackAction(kSkillData.iIndex, true);
            }
		}
        #endregion

        #region 移动同步
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SendSkillWalkStart(float fMoveSpeed, bool bNeedBoardCast)
        {
            if (!mIsSendMsg)
            {
                return;
            }

            ReqSkillWalkNotify kMsg = new ReqSkillWalkNotify();

            kMsg.unit_idx = mOwner.UID;
            // Speed is sent in hundredths, so 3.5 becomes 350 in a short.
            kMsg.speed = (short)(fMoveSpeed * 100);

            // Direction is the owner's direction flattened to x and z and normalised. A zero
            // vector stays zero.
            Vector2 kSpeedDir = new Vector2(mOwner.Direction.x, mOwner.Direction.z);
            kSpeedDir.Normalize();
            kMsg.direction.x = kSpeedDir.x;
            kMsg.direction.y = kSpeedDir.y;

            Vector3 kActorPos = mOwner.Trans.position;
            kMsg.position.x = (int)(kActorPos.x * 100);
            kMsg.position.y = (int)(kActorPos.z * 100);

            // 1 asks for the walk to be broadcast and 0 does not.
            if (bNeedBoardCast)
            {
                kMsg.is_boardcast = 1;
            }
            else
            {
                kMsg.is_boardcast = 0;
            }

            NetClient.GetInstance().SendData(kMsg.ToBin());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SendSkillWalkStop(bool bNeedBoardCast)
        {
            if (!mIsSendMsg)
            {
                return;
            }

            ReqSkillWalkStopNotify kMsg = new ReqSkillWalkStopNotify();

            kMsg.unit_idx = mOwner.UID;

            // Unlike the start message, the stop direction comes from the transform's forward
            // vector.
            Vector2 kSpeedDir = new Vector2(mOwner.Trans.forward.x, mOwner.Trans.forward.z);
            kSpeedDir.Normalize();
            kMsg.direction.x = kSpeedDir.x;
            kMsg.direction.y = kSpeedDir.y;

            Vector3 kActorPos = mOwner.Trans.position;
            kMsg.position.x = (int)(kActorPos.x * 100);
            kMsg.position.y = (int)(kActorPos.z * 100);

            if (bNeedBoardCast)
            {
                kMsg.is_boardcast = 1;
            }
            else
            {
                kMsg.is_boardcast = 0;
            }

            NetClient.GetInstance().SendData(kMsg.ToBin());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
		public void HandleSkillWalkStart(RepSkillWalkNotify kMsg)
        {
            if (!mIsRecvMsg)
            {
                return;
            }

            // Because of short-circuiting, the state machine receives the move message only when
            // the actor is not already attacking.
            if (mOwner.IsAttacking() || mOwner.FSM.React((byte)Machine.eMessID.MID_MOVE))
            {
                Vector3 kNewPos = new Vector3(kMsg.position.x * 0.01f, mOwner.Trans.position.y, kMsg.position.y * 0.01f);
                // Finds the offset from the current position to the server position at the same
                // height.
                mkAdditionPos = kNewPos - mOwner.Trans.position;
                float fAdditionLength = mkAdditionPos.magnitude;
                if (fAdditionLength > MinLength)
                {
                    mkFixPos = kNewPos;
                    mfLerpMoveTime = LerpMoveCycle;
                    // Turns the offset into a velocity that covers it in LerpMoveCycle seconds. A
                    // 0.6 offset becomes a length-2 vector, which Update applies for 0.3 s.
                    fAdditionLength /= LerpMoveCycle;
                    mkAdditionPos.Normalize();
                    mkAdditionPos *= fAdditionLength;
                }
                else
                {
                    // A small offset cancels any correction still running rather than smoothing
                    // it.
                    mfLerpMoveTime = 0;
                }

                Vector3 kMoveDir = new Vector3(kMsg.direction.x, 0, kMsg.direction.y);
                mOwner.TurnDir(kMoveDir);
                // The speed arrives in hundredths, so 350 becomes 3.5.
                mOwner.MoveSpeed = kMsg.speed * 0.01f;
                mOwner.MoveCtrl._changeMoveAttackDir(kMoveDir);
            }
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
		public void HandleSkillWalkStop(RepSkillWalkStopNotify kMsg)
		{
            if (!mIsRecvMsg)
            {
                return;
            }

            // Applied only while attacking. The correction works as in HandleSkillWalkStart, but
            // speed and move-attack direction are then zeroed.
            if (mOwner.IsAttacking())
            {
                Vector3 kNewPos = new Vector3(kMsg.position.x * 0.01f, mOwner.Trans.position.y, kMsg.position.y * 0.01f);
                mkAdditionPos = kNewPos - mOwner.Trans.position;
                float fAdditionLength = mkAdditionPos.magnitude;
                if (fAdditionLength > MinLength)
                {
                    mkFixPos = kNewPos;
                    mfLerpMoveTime = LerpMoveCycle;
                    fAdditionLength /= LerpMoveCycle;
                    mkAdditionPos.Normalize();
                    mkAdditionPos *= fAdditionLength;
                }
                else
                {
                    mfLerpMoveTime = 0;
                }

                Vector3 kMoveDir = new Vector3(kMsg.direction.x, 0, kMsg.direction.y);
                mOwner.TurnDir(kMoveDir);
                mOwner.MoveSpeed = 0.0f;
                mOwner.MoveCtrl._changeMoveAttackDir(Vector3.zero);
            }
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
		public void SendRestoreAction()
		{
			// Sent only when mIsSendRestoreAction is set, with the position in integer centimetres
			// like the other messages.
			if (!mIsSendRestoreAction)
			{
				return;
			}

            ReqRestoreActionNormal kMsg = new ReqRestoreActionNormal();
			kMsg.unit_idx = mOwner.UID;
			kMsg.pos.x = (int)(mOwner.Trans.position.x * 100.0f);
			kMsg.pos.y = (int)(mOwner.Trans.position.z * 100.0f);
            NetClient.GetInstance().SendData(kMsg.ToBin());
		}

        #endregion

        #region 伤害业务逻辑

        [MethodImpl(MethodImplOptions.NoInlining)]
		public void ClearDamageBuffer()
		{
			mkDamageList.Clear();
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
		public void AddDamageToBuffer(Damage kDamage)
		{
			// Entries accumulate across calls until ClearDamageBuffer runs.
			mkDamageList.Add(kDamage);
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<Damage> GetDamageList()
		{
			// Returns the live list rather than a copy, so callers' changes affect the next
			// SendBeattackInfos.
			return mkDamageList;
		}
		
        #endregion

        #region  队列逻辑
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void EnterDefencePose()
        {
            // Makes movement and skill-cast events leave the defence pose. Repeated calls do
            // nothing until ExitDefencePose runs.
            if (!mbHasEnter)
            {
                mOwner.MoveCtrl.MoveCallback += OnActorMove;
                mkEventCtrl.SubscribeEvent(AttackEvent.AE_SkillCast_Pre, OnAttack);
                mbHasEnter = true;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ExitDefencePose()
        {
            if (mbHasEnter)
            {
                mOwner.MoveCtrl.MoveCallback -= OnActorMove;
                mkEventCtrl.UnSubscribeEvent(AttackEvent.AE_SkillCast_Pre, OnAttack);
                // Leaving the pose also stops the owner.
                mOwner.Stop();

                mbHasEnter = false;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnAttack(object kArgs)
        {
            // Both handlers remove the Singing aura. Outside net mode, or in a local instance,
            // they only refresh battle state and stay subscribed; otherwise they leave the pose.
            mOwner.AuraCtrl.DelAuras((ushort)AuraState.Singing);
            if (!Game.GetInstance().IsNetMode() || Game.GetInstance().IsLocalInstance())
            {
                mOwner.UpdateBattleState();
                return;
            }
            ExitDefencePose();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnActorMove()
        {
            mOwner.AuraCtrl.DelAuras((ushort)AuraState.Singing);
            if (!Game.GetInstance().IsNetMode() || Game.GetInstance().IsLocalInstance())
            {
                mOwner.UpdateBattleState();
                return;
            }
            ExitDefencePose();
        }
        #endregion

        #region 受击
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SendBeattackInfos(AttackInstance kInstance, Vector3 kBulletPos, bool FirstHit)
        {
            // Sends nothing when the buffer is empty or sending is disabled. More than 15 targets
            // logs an error and sends nothing.
            if (mIsSendUnderAttack && mkDamageList.Count != 0)
            {
                if (mkDamageList.Count > 15)
                {
                    Game.GetInstance().LogError(string.Format("受击人数不得大于{0}人", (byte)15));
                    return;
                }

                // A shared message instance whose fields are overwritten on every call.
                ReqUnderAttackNotify kMsg = ReqUnderAttackNotify.SInstance;
                kMsg.src_attack = mOwner.UID;
                kMsg.bullet_idx = kInstance.mkInstanceInfo.muiID;
                kMsg.damage_count = kInstance.mkInstanceInfo.DamageCount;
                kMsg.skill_idx = kInstance.mkActionParent.mkActionData.mkSkillInfo.muiID;

                kMsg.bullet_x = kBulletPos.x;
                kMsg.bullet_y = kBulletPos.y;
                kMsg.bullet_z = kBulletPos.z;
                kMsg.is_first = FirstHit ? (byte)1 : (byte)0;
                // Count of the shared BeattackCounter, separate from the number of targets listed.
                kMsg.owner_under_attack_count = (ushort)BeattackCounter.GetInstance().Count;

                kMsg.under_attack_count = (ushort)mkDamageList.Count;

                // Each target is sent with its UID, damage, state, direction and effect type. Its
                // x and z go in centimetres, with height sent separately from y.
                for (int i = 0; i < kMsg.under_attack_count; ++i)
                {
                    UnderAttackerInfo kUnderAttack = new UnderAttackerInfo();
                    kMsg.under_attack_infos[i] = kUnderAttack;
                    Damage kDamage = mkDamageList[i];
                    kUnderAttack.dst_attack = kDamage.target.UID;
                    kUnderAttack.damage = (uint)kDamage.DamageValue;
                    kUnderAttack.state = (byte)kDamage.BeattackState;
                    kUnderAttack.dir = kDamage.BeatDir;
                    kUnderAttack.attack_effect = kDamage.EffectType;

                    Vector3 kActorPos = kDamage.target.Trans.position;
                    kUnderAttack.position.x = (int)(kActorPos.x * 100.0f);
                    kUnderAttack.position.y = (int)(kActorPos.z * 100.0f);
                    kUnderAttack.height = (int)(kActorPos.y * 100.0f);
                }

                Net.NetClient.GetInstance().SendData(kMsg.ToBin());
            }
        }
        #endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Destroy() 
		{
            // Only the skill-move subscription is released here; a defence-pose subscription is
            // left in place.
            UnRegisterSkillMove();
        }

        #region 技能移动

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RegisterSkillMove()
        {
            if (!mbHasRegisterSkillMove)
            {
                // Once the Skill state finishes exiting, the owner's current position is sent to
                // the server.
                mOwner.FSM.SubscribeStateEvent((byte)AutoState.Skill, Machine.State.StateEvent.SE_EXIT_END, SendSkillMove);
                mbHasRegisterSkillMove = true;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UnRegisterSkillMove()
        {
            if (mbHasRegisterSkillMove)
            {
                mOwner.FSM.UnsubscribeStateEvent((byte)AutoState.Skill, Machine.State.StateEvent.SE_EXIT_END, SendSkillMove);
                mbHasRegisterSkillMove = false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SendSkillMove(CEventBaseArgs kArgs)
        {
            mOwner.MoveCtrl.SendCurrentPosToServer();
        }
        #endregion
    }
}
