/*
 * Drives an actor's movement from two sources: local input and server notifications. Local input
 * becomes animation calls on the owning actor plus walk, move and stop requests to the server.
 * Server notifications about other units become a pending ActorStep that is reconciled each frame.
 * Update runs ProcessInput when input is enabled, then UpdateWalk, which compares the actor with
 * the pending step and then snaps it, retunes its speed or re-issues a walk or run. Static
 * handlers, subscribed once by RegisterAllMessage, decode packets, drop those about the local
 * player and forward the rest to the addressed actor's controller. Positions cross the wire as x
 * and z times 100 in integers, and speeds as times 100 in shorts.
 */
using UnityEngine;
using static zenvodor.protocol.ss2c;
using static zenvodor.protocol.c2ss;
using Net;

namespace ly
{
	//-------------------------------------------------------------------
	public class MoveCtrl : BaseCtrl
	{
		/// <summary>
		/// One server-reported movement instruction for a remote actor. A begin step holds start
		/// position, heading and speed; an end step holds stop position and facing. UpdateWalk
		/// consumes it by setting mCurStep to null.
		/// </summary>
		public class ActorStep
		{
			public EActorStepType type;
			public Vector3 pos;
			public Vector3 dir;
			public float speed;
			/// <summary>
			/// A DBIcon.MoveAction value cast to byte, such as walk, run, jump or jumpchangedir.
			/// </summary>
			public byte moveType;
			public float distance;
			public ActorStep()
			{
				pos = new Vector3(0f, 0f, 0f);
				dir = new Vector3(0f, 0f, 0f);
			}
		};
		
		/// <summary>
		/// Begin steps are built by ReceiveWalkBegin and end steps by ReceiveWalkEnd; UpdateWalk
		/// branches on which kind is pending.
		/// </summary>
		public enum EActorStepType
		{
			AT_WALK_BEGIN = 0,
			AT_WALK_END = 1
		}
		
		public delegate void SendMoveCallback();
		
		//-------------------------------------------------------------------
		protected UnityEngine.Object mutex;
		/// <summary>
		/// Set when a new step arrives and cleared by UpdateWalk. It forces one reconciliation pass
		/// before the step position is reached, and makes CalcDstPosition aim ahead of a begin
		/// step.
		/// </summary>
		protected bool mbDirty;
		
		//
		protected ActorStep mCurStep;
		/// <summary>
		/// True only inside an instance when a frame has neither axis input nor jump.
		/// </summary>
		protected bool mIsNoneInput = false;
		/// <summary>
		/// Last direction that a walk, run, jump or move-attack change accepted.
		/// </summary>
		protected Vector3 mVPrevDir = Vector3.zero;
		protected bool mbMovingInput = false;
		
		
		//
		private static bool mbHasSubscribeNetMsg = false;
		
		/// <summary>
		/// Run flag for the current frame: refreshed through _isRun in ProcessInput, cleared when
		/// there is no movement input and on Interrupt.
		/// </summary>
		private bool mbRun = false;
		
		/// <summary>
		/// Last non-jump move type received from the server. It is the fallback type for a stop
		/// that arrives with no pending step, and picks walk or run when a step's own type is
		/// neither.
		/// </summary>
		private byte mPreMoveType = (byte)DBIcon.MoveAction.walk;
		
		/// <summary>
		/// True after a remote jump begin has been applied; it skips speed correction and the
		/// position snap for the stop step that follows.
		/// </summary>
		private bool mbIsJumping = false;
		
		/// <summary>
		/// Set when the local actor starts a jump; _jumpStop clears it and sends one walk-end after
		/// landing.
		/// </summary>
		private bool mbJumped = false;
		
		/// <summary>
		/// MoveCallback fires each frame with movement or jump input inside an instance; the start
		/// and end callbacks fire from _changeMoveAttackDir.
		/// </summary>
		public SendMoveCallback MoveStartCallback = null;
        public SendMoveCallback MoveEndCallback = null;
        public SendMoveCallback MoveCallback = null;
		
		//是否发送断线前位置的消息
		public bool  mbSendRestoreMsg = false;
		
		
		public bool mbSwitchProcessInputWithUI = false;
		
		
		public bool MovingInput
		{
			get{
				return mbMovingInput;
			}
		}
		
		//-------------------------------------------------------------------
		public MoveCtrl (global::Actor owner) : base(owner)
		{
			mutex = new UnityEngine.Object();
			
			mPreMoveType = (byte)DBIcon.MoveAction.walk;
			
			// The saved direction and position start at 1 and zero until SaveCurrentPos overwrites
			// them.
			msbSaveDir = 1;
			mkSavePos = Vector3.zero;
			
			// Built once with the owner's UID and reused by SendCurrentPosToServer, which only
			// rewrites dir and position.
			mkSkillMoveMsg = new zenvodor.protocol.c2ss.ReqSkillMoveNotify();
			mkSkillMoveMsg.unit_idx = owner.UID;
			
		}

		//-------------------------------------------------------------------
		virtual public void Interrupt()
		{
			// With no pending step, UpdateWalk stops correcting this actor until the next server
			// step arrives.
			mCurStep = null;
			mbRun = false;
		}
		
		//-------------------------------------------------------------------
		public bool TryWalkTo(Vector3 pos)
		{
			
			// Click-to-walk is refused while airborne or while a grounded animation plays, so no
			// move request goes out.
			if(mOwner.IsGrounded () == false || mOwner.IsPlayingGrounded())
			{
				return false;
			}
			
			//播放走路动作
			if (mOwner.WalkTo(pos))
			{
				// Speed is set before SendMoveTo because the request reports mOwner.MoveSpeed.
				mOwner.MoveSpeed = mOwner.GetMoveSpeed((global::Actor.EAnimation.walk));
				SendMoveTo(pos, (byte)DBIcon.MoveAction.walk);
				return true;
			}
			return false;
		}
		
		//-------------------------------------------------------------------
		public bool TryRunTo(Vector3 pos)
		{

			//播放跑步动作
			if (mOwner.RunTo(pos))
			{
				// Set before sending because SendMoveTo reads MoveSpeed for the speed field.
				mOwner.MoveSpeed = mOwner.GetMoveSpeed((global::Actor.EAnimation.run));
				SendMoveTo(pos, (byte)DBIcon.MoveAction.run);
				return true;
			}
			return false;
		}
		
		//-------------------------------------------------------------------
		protected bool TryWalkAlong(Vector3 dir)
		{
			//播放走路动作
			if (mOwner.WalkAlong(dir))
			{
				// SendWalkBegin reads MoveSpeed, so the walk speed must be in place first.
				mOwner.MoveSpeed = mOwner.GetMoveSpeed((global::Actor.EAnimation.walk));
				SendWalkBegin(dir, (byte)DBIcon.MoveAction.walk);
				return true;
			}
			return false;
		}
				
		//-------------------------------------------------------------------
		protected bool TryRunAlong(Vector3 dir)
		{
			//播放跑步动作
			if (mOwner.RunAlong(dir))
			{
				// Same order as TryWalkAlong, with the run animation speed.
				mOwner.MoveSpeed = mOwner.GetMoveSpeed((global::Actor.EAnimation.run));
				SendWalkBegin(dir, (byte)DBIcon.MoveAction.run);
				return true;
			}
			return false;
		}
		
		//-------------------------------------------------------------------
		protected bool TryJump(Vector3 dir)
		{
			//播放跳跃动作
			{
				if (mOwner.Jump(dir))
				{
					// The jump animation's speed becomes the vertical speed, which SendWalkBegin
					// sends as up_speed for jump messages.
					mOwner.Verticalspeed = mOwner.GetMoveSpeed(global::Actor.EAnimation.jump); 
		

					//发送网络消息
					SendWalkBegin(dir, (byte)DBIcon.MoveAction.jump);
					// Arms _jumpStop to send one walk-end once the actor has landed.
					mbJumped = true;
					return true;
				}
			}
			return false;
		}
			
		//-------------------------------------------------------------------
		public bool TryWalkAlongStop()
		{

			// Stops are refused while jumping, airborne, in a grounded animation or falling down.
			// A stop after a jump is reported by _jumpStop instead.
			if (mOwner.IsJumping() || mOwner.IsGrounded() == false || mOwner.IsPlayingGrounded() || mOwner.IsFallDown())
			{
				return false;
			}
			
			if (mOwner.WalkAlongStop())
			{
				SendWalkEnd();
				return true;
			}
			return false;
		}
			
		//-------------------------------------------------------------------
		public bool CanWalk()
		{
            return mOwner.CanWalk();
		}

		//-------------------------------------------------------------------
		public void SetReceiveNetMessage(bool b)
		{
			// Gates ReceiveWalkBegin, ReceiveWalkEnd and ReceiveMoveTo; when false, server steps
			// for this actor are ignored.
			mIsRecvMsg = b;
		}

		//-------------------------------------------------------------------
		public void SetSendNetMessage(bool b)
		{
			// Gates every Send method of this class, including SendPauseMsg.
			mIsSendMsg = b;
		}
		//-------------------------------------------------------------------
		public void SetProcessInput(bool b)
		{
			// Checked by Update together with Game's input switch before ProcessInput runs.
			mIsProcessInput = b;
		}
		//-------------------------------------------------------------------
		protected void SendMoveTo(Vector3 dst, byte type)
		{
			// Unlike SendWalkBegin this does not require an instance; ProcessInput uses it outside
			// instances for click-to-move.
			if (mIsSendMsg == false)
			{
				return;
			}

			//构建向服务器发送的数据
			Vector3 src = mOwner.Trans.position;
			ReqMove move = new ReqMove();
			move.uid = mOwner.UID;
			// Only the horizontal plane is sent: world z goes into the y field, and each
			// coordinate is scaled by 100 and truncated, so x = 12.345 becomes 1234.
			move.src_pos.x = (int)(src.x * 100);
			move.src_pos.y = (int)(src.z * 100);
			move.dst_pos.x = (int)(dst.x * 100);
			move.dst_pos.y = (int)(dst.z * 100);
			// Speed is sent times 100 as a short, so 3.5 becomes 350.
			move.speed = (short)(mOwner.MoveSpeed * 100);
			
			Net.NetClient.GetInstance().SendData(move.ToBin());    
		}
		
		//-------------------------------------------------------------------
		protected void SendWalkBegin(Vector3 dir, byte type)
		{
			if (mIsSendMsg == false)
			{
				return;
			}
			
			//不在副本中则不发送请求
			if(Game.GetInstance().IsInInstance() == false)
			{
				return;
			}
			
		
			// dir is a struct copy, so normalizing it here leaves the caller's vector unchanged.
			dir.Normalize();
	
			//构建向服务器发送的数据
			Vector3 src = mOwner.Trans.position;
			ReqWalk walk = new ReqWalk();
			walk.uid = mOwner.UID;
			walk.type = type;
			walk.src_pos.x = (int)(src.x * 100);
			walk.src_pos.y = (int)(src.z * 100);
			walk.dir.x = dir.x;
			walk.dir.y = dir.z;
			walk.speed = (short)(mOwner.MoveSpeed * 100);
			walk.up_speed = 0;
			// A jump sends its vertical speed times 100 and reduces the heading to the sign of x,
			// so (0.6, 0, 0.8) is sent as (1, 0) and (0, 0, 1) as (0, 0).
			if ((byte)DBIcon.MoveAction.jump == type)
			{
				walk.up_speed = (ushort)(mOwner.Verticalspeed * 100);
				walk.dir.y = 0.0f;
				if (walk.dir.x != 0.0f)
				{
					walk.dir.x = walk.dir.x > 0.0f? 1 : -1;
				}
			}
			Net.NetClient.GetInstance().SendData(walk.ToBin());    
		}
		
		//-------------------------------------------------------------------
		public void SendWalkEnd()
		{
			if (mIsSendMsg == false)
			{
				return;
			}
			
			//不在副本中则不发送请求
			if(Game.GetInstance().IsInInstance() == false)
			{
				return;
			}

			//构建向服务器发送的数据
			Vector3 src = mOwner.Trans.position;
			// The stop reports the actor's current facing from the transform's forward vector,
			// flattened to x and z.
			Vector3 dir = mOwner.Trans.forward;
			dir.Normalize();
			ReqWalkStop stop = new ReqWalkStop();
			stop.uid = mOwner.UID;
			stop.stop_pos.x = (int)(src.x * 100);
			stop.stop_pos.y = (int)(src.z * 100);
			stop.dir.x = dir.x;
			stop.dir.y = dir.z;

			Net.NetClient.GetInstance().SendData(stop.ToBin());    
		}
		
		//-------------------------------------------------------------------
		public void SendPauseMsg(float fPauseTime)
		{
			if(mIsSendMsg == false)
			{
				return;
			}
			
			ReqUnderAttackIntermissionNotify ca = new ReqUnderAttackIntermissionNotify();
			ca.unit_idx = mOwner.UID;
			
			// Seconds are converted to milliseconds, so 0.25 becomes 250.
			ca.time = (uint)(fPauseTime * 1000.0f);
			
			Net.NetClient.GetInstance().SendData(ca.ToBin());
		}
		
		//-------------------------------------------------------------------
		protected void _walk(Vector3 dir)
		{
			// A walk is re-issued only on a turn larger than MinimumAngle or when not already
			// walking, so a steady held direction sends no repeated walk-begin messages.
			if (Vector3.Angle(mOwner.Direction, dir) > DBActor.MinimumAngle || mOwner.IsWalking() == false)
			{
				if (TryWalkAlong(dir))
				{
					mVPrevDir = dir;
				}
			}
		}
		
		//-------------------------------------------------------------------
		protected void _run(Vector3 dir)
		{
			// Same rule as _walk for running; a switch from walking to running passes because
			// IsRunning is false.
			if (Vector3.Angle(mOwner.Direction, dir) > DBActor.MinimumAngle || mOwner.IsRunning() == false)
			{
				if (TryRunAlong(dir))
				{
					mVPrevDir = dir;
				}
			}
		}
		
		//-------------------------------------------------------------------
		protected void _jump(Vector3 dir)
		{
			//如果没有跳跃，则进行跳跃
			if (mOwner.IsJumping() == false && mOwner.IsNormalFalling() == false)
			{
				// A jump starts only when neither jumping nor falling; otherwise a direction
				// change beyond MinimumAngle steers the jump and sends a jumpchangedir message.
				if (TryJump(dir))
				{
					mVPrevDir = dir;
				}
			}
			else
			{
				//已经在跳跃状态中
				if (Vector3.Angle(mOwner.Direction, dir) > DBActor.MinimumAngle)
				{
					if (mOwner.IsJumping() || mOwner.IsNormalFalling())
					{
						//调整跳跃状态中的方向
						if (mOwner.ChangeJumpDir(dir))
						{
							SendWalkBegin(dir, (byte)(DBIcon.MoveAction.jumpchangedir));
						}						
					}
				}
			}
		}
		
		//-------------------------------------------------------------------
		public void _changeMoveAttackDir(Vector3 dir)
		{
			// A zero direction chooses MoveEndCallback and any other direction MoveStartCallback,
			// but only after the angle test passes and the actor accepts the change.
			if (Vector3.Angle(mOwner.Direction, dir) > DBActor.MinimumAngle )
			{
				if (mOwner.ChangeMoveAttackDir(dir))
				{
					
					mVPrevDir = dir;
					if (mVPrevDir == Vector3.zero)
					{
						if (MoveEndCallback != null)
                    	{
                        	this.MoveEndCallback();
                    	}
					}
					else
					{
						if (MoveStartCallback != null)
                    	{
                        	this.MoveStartCallback();
                    	}
					}
				}
			}
		}
		
		//-------------------------------------------------------------------
		protected bool _isRun()
		{
			// An active CT_Run command forces running; otherwise the previous mbRun value carries
			// over, and ProcessInput clears it on frames without movement.
			if (Singleton<RockCommandSystem>.GetInstance().TriggerCmdType == DBCommandList.Command.CmdType.CT_Run)
			{
				return true;
			}

			return mbRun;
		}
		
		//-------------------------------------------------------------------
		protected bool _isJump()
		{
			// The jump branch stays active while a CT_Jump command triggers or while the actor is
			// jumping or falling, so input keeps steering in the air.
			return  ((Singleton<RockCommandSystem>.GetInstance().TriggerCmdType == DBCommandList.Command.CmdType.CT_Jump)
				|| (mOwner.IsJumping())
				|| (mOwner.IsNormalFalling()));
		}
		
		//-------------------------------------------------------------------
		protected void _jumpStop()
		{
			// Fires once per local jump: after vertical speed drops to zero or below on the
			// ground, the flag is cleared and a single walk-end is sent.
			if (mbJumped && mOwner.Verticalspeed <= 0.0f && mOwner.IsGrounded())
			{
				mbJumped = false;
				SendWalkEnd();
			}
		}
		
		//-------------------------------------------------------------------
		protected void ProcessInput()
		{
			// Outside an instance, movement is click-to-move toward GameInput's destination;
			// inside, it follows the axis input and jump command.
			if (Game.GetInstance().IsInInstance() == false)
			{
				#region 不在副本中
				

				if (GameInput.GetInstance().IsWalkDst)
				{
					Vector3 wayPoint  = GameInput.GetInstance().WalkDst;
					
					RaycastHit hitInfo = GameInput.GetInstance().HitInfo;

                    // The destination is clamped to the scene before the run request and the click
                    // effect use it.
                    wayPoint = Game.GetInstance().MainInterface.ClampScenePosition(wayPoint);

					//请求移动
					TryRunTo(wayPoint);
					ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_PLAYERCONTROLED, new CEventBaseArgs(mOwner));
					
					
					// Layer 0 is Unity's default layer. A hit there places the click effect on the
					// terrain height at the clicked x and z.
					if(hitInfo.collider.gameObject.layer == 0)
					{
						//点到地面上，有次动画
						wayPoint.y = Game.GetInstance().MainInterface.GetHeight(wayPoint.x, wayPoint.z);
			
						GameObject goEffect = Game.GetInstance().MouseClickEffect;
			
						if( goEffect != null)
						{
							// Deactivating before moving and reactivating restarts the effect at
							// the new spot.
							goEffect.SetActive(false);
							goEffect.transform.position = wayPoint;
							goEffect.transform.localRotation = Quaternion.identity;
							goEffect.SetActive(true);
						}
					}
					else if(hitInfo.collider.gameObject.layer == LayerMask.NameToLayer("Npc") )
					{
						//点击到NPC后 NPC闪一闪。
						ColorFade fade = hitInfo.collider.gameObject.GetComponent<ColorFade>();
						// An existing ColorFade on the NPC is reset; otherwise one is added, and
						// either way its color is set below.
						if( fade != null)
						{
							fade.Reset();
						}
						else
						{
							fade = hitInfo.collider.gameObject.AddComponent<ColorFade>();
						}
						
						fade.Color = Color.white * 0.8f;
					}
				}
				
				//按键动作
				mIsNoneInput = false;
				#endregion
			}
			else
			{
				#region 在副本中
				// Both axes are zero when there is no movement input; any nonzero value counts as
				// moving.
				float keyMoveY = GameInput.GetInstance().Position.y;
				float keyMoveX = GameInput.GetInstance().Position.x;

				bool bKeyJump = false;
				
				//按键跑动
				mbRun = _isRun();
				
				//按键跳跃
				bKeyJump = _isJump();
				
				//测试相机的震动
				if (Game.GetInstance().MainInterface.UseSimJoyStick == false)
				{
					//左右
					if (Input.GetKeyDown(KeyCode.X))
				 	{
						// The X, Y and Z keys shake the camera on separate axes, only when the
						// simulated joystick is off.
						Game.GetInstance().MainInterface.GetCameraControl().ShakeX();
					}
					//上下
					if (Input.GetKeyDown(KeyCode.Y))
				 	{
						Game.GetInstance().MainInterface.GetCameraControl().ShakeY();
				 	}
					//旋转
					if (Input.GetKeyDown(KeyCode.Z))
				 	{
						Game.GetInstance().MainInterface.GetCameraControl().ShakeZ();
				 	}
				}
				mbMovingInput = false;
				if ((keyMoveY != 0.0f)  || (keyMoveX != 0.0f))
				{
					//判断方向
					mbMovingInput = true;
				}
				
				//如果按键移动或跳跃
				if (mbMovingInput || bKeyJump)
				{
					if (MoveCallback != null)
					{
                        this.MoveCallback();
					}
					
					Vector3 dir = Vector3.zero;
					// Both axes are negated and input y maps to world z; input (1, 0) gives (-1,
					// 0, 0), and (1, 1) normalizes to about (-0.707, 0, -0.707).
					dir.x = -keyMoveX;
					dir.z = -keyMoveY;
					dir.Normalize();

					// Jump takes priority, so a frame with both jump and movement input only runs
					// _jump.
					if (bKeyJump)
					{
						//动作跳跃
						_jump(dir);
					}
					else if (mbMovingInput)
					{
						//动作移动
						if (mbRun)
						{
							_run(dir);
						}
						else
						{
							_walk(dir);
						}
						
						// While move-attacking, the same direction is also applied to the attack.
						if (mOwner.IsMoveAttacking())
						{
							_changeMoveAttackDir(dir);
						}
					}

					mIsNoneInput = false;
				}
				else
				{
					mIsNoneInput = true;
				}

				//由客户端来发起从走路转到站立的请求.
				if (mbMovingInput == false && mOwner.WalkMode == global::Actor.EWalkMode.EWM_Dir)
				{
					// The client sends the stop itself, only in direction walk mode and only while
					// walking or running.
					if (mOwner.IsWalking() || mOwner.IsRunning())
					{
						TryWalkAlongStop();
					}
				}
				
				//如果在move attack里，则取消moveattack状态
			
				if ( !mbMovingInput && mOwner.IsMoveAttacking())
				{
					_changeMoveAttackDir(Vector3.zero);
				}
				
				//不跑动的话，设置成走路状态
				if (!mbMovingInput)
				{
					mbRun = false;
				}
				#endregion
			}
		}

		//计算当前步骤的位置到目标位置的距离
		protected float GetDistanceOfRealToDst(Vector3 dst)
		{
			// With no pending step, the distance is reported as 0.
			if (mCurStep == null)
			{
				return 0.0f;	
			}
			return Vector3.Distance(mCurStep.pos, dst);
		}
		
		//计算角色当前位置到目标位置的距离
		public float GetDistanceOfCurToDst(Vector3 dst)
		{
			Vector3 current = mOwner.Trans.position;
			// Height is dropped so only horizontal distance counts; step positions are built with
			// y = 0.
			current.y = 0.0f;
			return Vector3.Distance(current, dst);
		}
		
		//有一段最小的调整距离，如果和责任区很近，则调整距离为责任区
		protected Vector3 CalcDstPosition()
		{
			// Returns the origin when no step is pending; SpeedUpShortCut only runs with a pending
			// step.
			if (mCurStep == null)
			{
				return Vector3.zero;
			}
			
			Vector3 dstPos = mCurStep.pos;
			
			if (EActorStepType.AT_WALK_BEGIN == mCurStep.type && mbDirty )
			{
				//获取当前点连线方向上长度为SpeedUpMinDis 的向量，并把向量的端点作为移动的责任区的目标位置
				Vector3 vec = Vector3.ClampMagnitude(mCurStep.dir, DBActor.SpeedUpMinDis);

				dstPos += vec;
			}
			return dstPos;
		}
		
		//-------------------------------------------------------------------
		public bool HasReachedPos(Vector3 pos)
		{
			// Reached means within MinimumDistance on the horizontal plane, inclusive.
			pos.y = 0.0f;
			
			Vector3 current = mOwner.Trans.position;
			current.y = 0.0f;
			
			if (Vector3.Distance(current, pos) <= DBActor.MinimumDistance)
			{
				return true;
			}
			return false;
		}
		
		//-------------------------------------------------------------------
		virtual protected void UpdateWalk()
		{
			// Runs before the step check so a local jump reports its landing even with no remote
			// step pending.
			_jumpStop();
			
			if (mCurStep == null)
			{
				return;
			}
			
			//是否到达了对象的位置
			bool bHasReached = HasReachedPos(mCurStep.pos);

			// Without a new step or arrival, a frame changes nothing here.
			if (mbDirty || bHasReached)
			{
				//若收到新的移动消息，或者停下来的消息，则走一遍。
				//如果没有到达位置，则每次循环进来都会走一遍。
				mbDirty = false;
				
				bool bSwitchFlag = false;
				// Speed and path correction are skipped while a remote jump is in flight.
				if (mbIsJumping == false)
				{
					bSwitchFlag = SpeedUpShortCut(mCurStep.moveType);
				}
				
				if(bSwitchFlag)
				{
					// SpeedUpShortCut may teleport the actor or move mCurStep.pos to its
					// look-ahead target, so arrival is tested again.
					bHasReached = HasReachedPos(mCurStep.pos);
				}
				
				//到达了终点
				if (bHasReached)
				{
					// A reached begin step keeps the actor moving along the server heading with
					// the same move type, then the step is consumed.
					if (mCurStep.type == EActorStepType.AT_WALK_BEGIN)
					{
						//到达了指定位置，则改为站立状态
						mOwner.Stand();

						//若为移动消息，继续朝目标移动
						if ((byte)DBIcon.MoveAction.walk == mCurStep.moveType)
						{
							mOwner.WalkAlong(mCurStep.dir);
						}	
						else if((byte)DBIcon.MoveAction.run == mCurStep.moveType)
						{
							mOwner.RunAlong(mCurStep.dir);
						}
						else if((byte)DBIcon.MoveAction.jump == mCurStep.moveType)
						{
							//重复点击了跳跃，如果服务器不同步的话，角色会舞动。
							mOwner.TurnDir(mCurStep.dir);
							mOwner.Jump(mCurStep.dir);
						}

						mCurStep = null;
						return;
					}
					else if(mCurStep.type == EActorStepType.AT_WALK_END)
					{
						// A reached stop snaps the actor to the server position and facing, unless
						// a remote jump is in flight; then only the jump flag is cleared.
						if (mbIsJumping == false)
						{
							//校正位置
							mOwner.SetActorPositionXZ(mCurStep.pos);
							mOwner.TurnDir(mCurStep.dir);
							mOwner.Stand();
						}
						else
						{
							mbIsJumping = false;
						}
						mCurStep = null;
						return;
					}
				}
				else if (bHasReached == false)
				{
					//没有到达终点，则调整速度
					//若为停止消息，但是没有达到目标点，说明本地比服务器慢，需要经常误差修正
					if (mbIsJumping == true && mCurStep.type == EActorStepType.AT_WALK_END)
					{
						mbIsJumping = false;
						mCurStep = null;
						return;
					}
					else
					{
						// A jump turn was already applied in ReceiveWalkBegin, so the step is left
						// pending with no path correction.
						if ((byte)DBIcon.MoveAction.jumpchangedir == mCurStep.moveType)
						{
							//跳跃转向已经在ReceiveWalkBegin里做了
							return;
						}
						
						//可能在走路，需要纠正到位置：
						mOwner.Stand();
						
						// The actor heads for the step position by the step's own type; other
						// types, such as a stop inheriting jump, use mPreMoveType.
						if ((byte)DBIcon.MoveAction.walk == mCurStep.moveType)
						{
							mOwner.WalkTo(mCurStep.pos);
						}
						else if ((byte)DBIcon.MoveAction.run == mCurStep.moveType)
						{
							mOwner.RunTo(mCurStep.pos);
						}
						else if ((byte)DBIcon.MoveAction.walk == mPreMoveType)
						{
							mOwner.WalkTo(mCurStep.pos);
						}
						else	//跑
						{
							mOwner.RunTo(mCurStep.pos);
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Picks a speed (the server speed for a begin step, the walk or run animation speed for a
		/// stop), then acts by distance band. Below SpeedUpMinDis it uses that speed; above
		/// SpeedUpMaxDis it teleports; between them it speeds up. Returns true when the actor or
		/// step position moved.
		/// </summary>
		protected bool SpeedUpShortCut(byte type)
		{
			
			Vector3 dstPos = CalcDstPosition();
			
			//计算当前到目标的距离
			float distance = GetDistanceOfCurToDst(dstPos);
			
			//服务器的速度，如果消息属于walk，则速度为walk速度
			ActorStep step = mCurStep;
			float speed = step.speed;	
			if (EActorStepType.AT_WALK_END == step.type)
			{
				AnimationOptions ao = null;
				if((byte)DBIcon.MoveAction.walk == type)
				{
					ao = mOwner.GetAnimationOptions(global::Actor.EAnimation.walk);
				}
				else
				{
					ao = mOwner.GetAnimationOptions(global::Actor.EAnimation.run);
				}
				
				speed = ao.speed;
			}
			
			//是否走了shortcut，shortcut方式已经更新了mCurStep，此时需要重新计算hasReached
			bool bSwitchFlag = false;
				
			//需要纠正到位置, 如果距离足够小的话，这里是考虑到客户端的跟随机制，目标会突然移动一下，导致距离突变为很小。
			//以往的机制会导致car/forward跟随类技能的效果变为走跑或者瞬间走动效果。
			if (distance <= DBActor.SpeedUpMinDis)
			{
				mOwner.MoveSpeed = speed;
			}
			//距离过大，传送机制（应该是距离过大的点）
			else if (distance > DBActor.SpeedUpMaxDis)
			{		
				//需要纠正到位置，因为我们的调整有限速，角色已经面对着正确位置了。
				mOwner.MoveSpeed = speed;
				// Beyond the maximum distance the actor is placed on the step position and turned
				// to its heading.
				mOwner.SetActorPositionXZ(step.pos);
				mOwner.TurnDir(mCurStep.dir);
				bSwitchFlag = true;
			}
			else
			{ 
		
				if (0.0f == speed)
				{
					Debug.LogError("zero speed");
				}
				
				
				//计算走完最小调整距离所需的时间
				float realDistance = DBActor.SpeedUpMinDis / speed;
				
				//调整速度
				float moveSpeed = distance / realDistance;
				
				if(moveSpeed > 0.0f)
				{
					mOwner.MoveSpeed = moveSpeed;
				}
			}

			//是否需要校准移动路线
			if (mCurStep.type == EActorStepType.AT_WALK_BEGIN && (byte)DBIcon.MoveAction.jump != mCurStep.moveType)
			{
				//把step的责任区的中心点重新设定下.
				mCurStep.pos = dstPos;
				bSwitchFlag = true;
			}
			
			return bSwitchFlag;
		}
		
		//-------------------------------------------------------------------
		protected void SpeedUpTo(Vector3 realPos, Vector3 dstPos, short speed)
		{
			//当前位置到目标位置的距离
			Vector3 curPos = mOwner.Trans.position;	
			curPos.y = 0.0f;	
			float curDis = Vector3.Distance(curPos, dstPos);	
			
			//实际位置到目标位置的距离
			float realDis = Vector3.Distance(realPos, dstPos);
			
			//计算需要调整的位置
			float adjustDis = curDis - realDis;

			AnimationOptions ao = mOwner.GetMoveToOptions();
			
			//设置移动速度为服务器的速度
			mOwner.MoveSpeed = speed / 100.0f;
			
			//需要调整的距离较小
			if (adjustDis < DBActor.SpeedUpMinDis)
			{
				mOwner.MoveSpeed = speed / 100.0f;
				return;
			}
			//距离过大，直接设置到服务器的实际位置
			else if (adjustDis > DBActor.SpeedUpMaxDis)
			{
				mOwner.SetActorPositionXZ(realPos);
				return;
			}
			
			//重新计算速度
			
			//做最小限速
			if (realDis < DBActor.SpeedUpMinDis)
			{
				realDis = DBActor.SpeedUpMinDis;
			}
			
			//换算实际需要移动的时间
			float time = realDis / speed * 100.0f;
			
			//计算需要调整的速度
			mOwner.MoveSpeed = curDis / time;
		}
		
		//-------------------------------------------------------------------
		virtual public void ReceiveWalkBegin(RepWalk walk)
		{
			if (mIsRecvMsg == false)
			{
				return;
			}

			Vector3 pos = Vector3.zero;
			Vector3 dir = Vector3.zero;
			// Decoding reverses the send scaling: divided by 100, with the protocol y field
			// becoming world z.
			pos.x = walk.src_pos.x / 100.0f;
			pos.z = walk.src_pos.y / 100.0f;
			dir.x = walk.dir.x;
			dir.z = walk.dir.y;
			
			ActorStep step = new ActorStep();
			step.type = EActorStepType.AT_WALK_BEGIN;
			step.pos = pos;
			step.dir = dir;
			step.speed = walk.speed / 100.0f;
			step.moveType = walk.type;
			step.distance = 0.0f;
			
			mCurStep = step;
			mbDirty = true;
			
			// Jumps are not remembered, so a later stop still knows whether the actor was walking
			// or running.
			if ((byte)DBIcon.MoveAction.jump != step.moveType)
			{
				mPreMoveType = mCurStep.moveType;
			}
			
			// A remote jump is applied at once: snap to the start, set both speeds and jump. No
			// step stays pending, and mbIsJumping marks the jump for the next stop.
			if((byte)DBIcon.MoveAction.jump == step.moveType)
			{
				mOwner.Verticalspeed = walk.up_speed / 100.0f;
				mOwner.Stand();
				mOwner.SetActorPositionXZ(mCurStep.pos);
				mOwner.MoveSpeed = mCurStep.speed;
				mOwner.Jump(mCurStep.dir);
				mCurStep = null;
				mbIsJumping = true;
				return;
			}
			
			// A jump turn steers immediately and keeps the jump flag; any other begin step clears
			// it.
			if ((byte)DBIcon.MoveAction.jumpchangedir == step.moveType)
			{
				mOwner.ChangeJumpDir(step.dir);
			}
			else
			{
				mbIsJumping = false;
			}
		}
		
		//-------------------------------------------------------------------
		public virtual void ReceiveWalkEnd(RepWalkStop walk)
		{
			if (mIsRecvMsg == false)
			{
				return;
			}
			
			Vector3 pos = Vector3.zero;
			Vector3 dir = Vector3.zero;
			pos.x = walk.stop_pos.x / 100.0f;
			pos.z = walk.stop_pos.y / 100.0f;
			dir.x = walk.dir.x;
			dir.z = walk.dir.y;
	
			ActorStep step = new ActorStep();
			step.type = EActorStepType.AT_WALK_END;
			step.pos = pos;
			step.dir = dir;
			step.speed = 0.0f;
			step.distance = 0.0f;
			// The stop inherits the pending step's move type, or mPreMoveType, so SpeedUpShortCut
			// can choose walk or run speed.
			step.moveType = mPreMoveType;
			if (null != mCurStep)
			{
				step.moveType = mCurStep.moveType;
			}
			
			mCurStep = step;
			mbDirty = true;
		}
		
		//-------------------------------------------------------------------
		public virtual void ReceiveMoveTo(RepMove move)
		{
			if (mIsRecvMsg == false)
			{
				return;
			}
			
			Vector3 dstPos = Vector3.zero;
			Vector3 realPos = Vector3.zero;
			dstPos.x = move.dst_pos.x / 100.0f;
			dstPos.z = move.dst_pos.y / 100.0f;

			realPos.x = move.src_pos.x / 100.0f;
			realPos.z = move.src_pos.y / 100.0f;

			// The speed is tuned first, then Stand restarts the actor so MoveTo can begin from a
			// standing state.
			SpeedUpTo(realPos, dstPos, move.speed);
			//原地保持不动还是要动画播放
			mOwner.Stand();
			//站起来才可以移动
			mOwner.MoveTo(dstPos);
		
		}
		
		//-------------------------------------------------------------------
		public virtual void Update()
		{		
			// Input is read before the step update, so a local jump and its landing check run in
			// the same frame.
			if (Game.GetInstance().GetEnableInput() && mIsProcessInput)
			{
				ProcessInput();
			}

			UpdateWalk();
		}
		
		//-------------------------------------------------------------------
		public static void RegisterAllMessage()
		{
			// A static flag keeps the handlers subscribed once for all controllers;
			// UnRegisterAllMessage undoes it under the same flag.
			if(mbHasSubscribeNetMsg == false)
			{
				mbHasSubscribeNetMsg = true;
			
				Game.GetInstance().SubscribeNetNotify((ushort)ProtoIndexNotify.REP_MOVE_NOTIFY, HandleServerData);
				Game.GetInstance().SubscribeNetNotify((ushort)ProtoIndexNotify.REP_WALK_NOTIFY, HandleServerData);
				Game.GetInstance().SubscribeNetNotify((ushort)ProtoIndexNotify.REP_WALKSTOP_NOTIFY, HandleServerData);	
			}
		}
		
		//-------------------------------------------------------------------
		public static void UnRegisterAllMessage()
		{
			if(mbHasSubscribeNetMsg == true)
			{
				mbHasSubscribeNetMsg = false;
				
				Game.GetInstance().UnsubscribeNetNotify((ushort)ProtoIndexNotify.REP_MOVE_NOTIFY, HandleServerData);
				Game.GetInstance().UnsubscribeNetNotify((ushort)ProtoIndexNotify.REP_WALK_NOTIFY, HandleServerData);
				Game.GetInstance().UnsubscribeNetNotify((ushort)ProtoIndexNotify.REP_WALKSTOP_NOTIFY, HandleServerData);	
			}
		}

		//-------------------------------------------------------------------
		public static void HandleServerData(ushort protocol, byte[] data)
		{	
			//构造数据
			ByteArray packet = new ByteArray(data);

			//根据协议进行分支调用
			switch ((ProtoIndexNotify)protocol)
			{

				// Only the three movement notifications are routed; other protocol ids fall
				// through.
				case ProtoIndexNotify.REP_MOVE_NOTIFY:
					#region REP_MOVE
					ReceiveMoveTo(packet);
					break;
				#endregion

				case ProtoIndexNotify.REP_WALK_NOTIFY:
					#region REP_WALK
					ReceiveWalkBegin(packet);
					break;
				#endregion

				case ProtoIndexNotify.REP_WALKSTOP_NOTIFY:
					#region REP_WALK_STOP
					ReceiveWalkEnd(packet);
					break;
				#endregion
			}

		}
		
		//-------------------------------------------------------------------
		public static void ReceiveMoveTo(ByteArray packet)
		{
			// Reads a ushort from offset 0 of the packet before the message decodes from it.
			ushort stProtocol = 0;
			packet.Get(out stProtocol, 0);
			
			// After decoding, echoes of the local player's own movement are ignored, as are
			// unknown uids and actors without a MoveCtrl.
			RepMove move = new RepMove();	
			move.FromBin(packet);
			
			//自己的消息不处理
			if (move.uid.Equals(Game.GetInstance().LocalPlayerID))
			{
				return;
			}
			
			//获取对象	
			global::Actor hero = Game.GetInstance().MainInterface.GetActor(move.uid);
			if (null == hero) 
			{
				return;
			}	
			
			MoveCtrl ctrl = hero.MoveCtrl;
			if(ctrl != null)
			{
				ctrl.ReceiveMoveTo(move);	
			}
		}
	
		
		//-------------------------------------------------------------------
		public static void ReceiveWalkBegin(ByteArray packet)
		{
			ushort stProtocol = 0;
			packet.Get(out stProtocol, 0);
			
			// Same decode and filtering as the move handler, forwarding to the instance walk-begin
			// handler.
			RepWalk walk = new RepWalk();	
			walk.FromBin(packet);
			
			//自己的消息不处理
			if (walk.uid.Equals(Game.GetInstance().LocalPlayerID))
			{
				return;
			}
			
			//获取对象
			global::Actor hero = Game.GetInstance().MainInterface.GetActor(walk.uid);
			if (null == hero) 
			{
				return;
			}
			
			MoveCtrl ctrl = hero.MoveCtrl;
			
			if(ctrl != null)
			{
				ctrl.ReceiveWalkBegin(walk);	
			}
			
		}

		//-------------------------------------------------------------------
		public static void ReceiveWalkEnd(ByteArray packet)
		{
			ushort stProtocol = 0;
			packet.Get(out stProtocol, 0);

		
			// Same decode and filtering, forwarding to the instance stop handler.
			RepWalkStop walk = new RepWalkStop();	
			walk.FromBin(packet);
			
			//自己的消息不处理
			if (walk.uid.Equals(Game.GetInstance().LocalPlayerID))
			{
				return;
			}
			
			//获取对象
			global::Actor hero = Game.GetInstance().MainInterface.GetActor(walk.uid);
			if (null == hero) 
			{
				return;
			}
			
			MoveCtrl ctrl = hero.MoveCtrl;
			
			if(ctrl != null)
			{
				ctrl.ReceiveWalkEnd(walk);	
			}
		}		
		
		//-------------------------------------------------------------------
		public void SaveCurrentPos()
		{
			// Only one snapshot is kept: after a save, later calls are ignored until
			// SendCurrentPosToServer consumes it.
			if (false == mbSendRestoreMsg || mbHadSavePos == true)
			{
				return;
			}
			
			mbHadSavePos = true;
			
			mkSavePos = mOwner.transform.position;
			msbSaveDir = mOwner.GetActorDir();
		}
		
		//-------------------------------------------------------------------
		public void SendCurrentPosToServer()
		{
			if (false == mbSendRestoreMsg || mbHadSavePos == false)
			{
				return;
			}
			
			// The snapshot is consumed even when nothing ends up being sent.
			mbHadSavePos = false;
			
			sbyte dir = mOwner.GetActorDir();
			Vector3 pos = mOwner.transform.position;
			
			//位置和方向没有变化则不发送服务器消息
			if (dir != msbSaveDir || pos.x != mkSavePos.x || pos.z != mkSavePos.z)
			{
				// Sent only if the facing or the horizontal position differs from the snapshot;
				// height changes alone send nothing. Position uses the same times 100 scaling.
				mkSkillMoveMsg.dir = dir;
				mkSkillMoveMsg.position.x = (int)(pos.x * 100);
				mkSkillMoveMsg.position.y = (int)(pos.z * 100);
				
				Net.NetClient.GetInstance().SendData(mkSkillMoveMsg.ToBin());
			}
		}		
		
		
		/// <summary>
		/// Snapshot state shared by SaveCurrentPos and SendCurrentPosToServer; the flag makes them
		/// alternate.
		/// </summary>
		private bool mbHadSavePos = false;
		private sbyte msbSaveDir;
		private Vector3 mkSavePos;
		private ReqSkillMoveNotify mkSkillMoveMsg;
	};
};
