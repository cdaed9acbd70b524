/*
 * Applies hits and deaths to the owning actor. The static HandleServerData decodes the network's
 * under-attack and death notifications, finds each target actor and passes it to that actor's own
 * HandleBeattacked or HandleKillActor. Beattack is the path for hits raised on this client: it
 * shows feedback, counts hits, applies the damage and, when the client resolves combat itself,
 * shows damage numbers and calls KillActor. Each Register/UnRegister pair hooks handlers to the
 * enter-end or exit-end events of the EST_BEATTACK state, and a flag keeps each pair from
 * subscribing twice.
 */
using System;
using UnityEngine;
using ly;
using fsm;
using zenvodor.protocol;
using static zenvodor.protocol.ss2c;
using static zenvodor.protocol.c2ss;
using zenvodor.app.unit;
using ly.ui;

namespace ly
{
	//受击控制模块
	public class BeattackedCtrl : BaseCtrl
	{
		/// <summary>
		/// Spacing between the numbers of remote hits. For target index 2 with DamageCount 3, the
		/// delays are 0.1*(6+0), 0.1*(6+1) and 0.1*(6+2), which gives 0.6, 0.7 and 0.8.
		/// </summary>
		public const float SShowDamageDelayStep = 0.1f; 
		
		/// <summary>
		/// KillActor sends ReqDeathNotify only while this is true.
		/// </summary>
		public bool mIsSendDead;
		
		//控制区
		bool mbIsLock;
		
		//标记是否已经注册动作锁定/恢复
		bool mbHasRegisterLock;
		bool mbHasRegisterRestore;
		
		/// <summary>
		/// Freeze flag that HandleServerData passes to the attacker's Freeze call.
		/// </summary>
		public static uint FreezeFlag = (uint)(0xffffffff - (39));
		
		public BeattackedCtrl(Actor owner) : base(owner)
		{
		}
		
		public override void Init()
		{
		}
		
		//注册动作锁定
		public void RegisterLock()
		{
			// Movement and attack input are locked when the hit state finishes entering and
			// unlocked when it finishes exiting.
			if( !mbHasRegisterLock )
			{
				mOwner.FSM.SubscribeStateEvent( (uint)fsm.state.ENMStateID.EST_BEATTACK, fsm.Machine.State.StateEvent.SE_ENTER_END, LockCtrlProcess );
				mOwner.FSM.SubscribeStateEvent( (uint)fsm.state.ENMStateID.EST_BEATTACK, fsm.Machine.State.StateEvent.SE_EXIT_END, UnlockCtrlProcess );
				
				mbHasRegisterLock = true;
			}
		}
		
		//取消注册动作锁定
		public void UnRegisterLock()
		{
			if( mbHasRegisterLock )
			{
				mOwner.FSM.UnsubscribeStateEvent( (uint)fsm.state.ENMStateID.EST_BEATTACK, fsm.Machine.State.StateEvent.SE_ENTER_END, LockCtrlProcess );
				mOwner.FSM.UnsubscribeStateEvent( (uint)fsm.state.ENMStateID.EST_BEATTACK, fsm.Machine.State.StateEvent.SE_EXIT_END, UnlockCtrlProcess );
				
				mbHasRegisterLock = false;
			}
		}
		
	    //注册还原动作
		public void RegisterRestore()
		{
			if( !mbHasRegisterRestore )
			{
				// SendRestoreAction shares this exit-end event with UnlockCtrlProcess and
				// SendSkillMove when those are registered.
				mOwner.FSM.SubscribeStateEvent( (uint)fsm.state.ENMStateID.EST_BEATTACK, fsm.Machine.State.StateEvent.SE_EXIT_END, SendRestoreAction );
				
				mbHasRegisterRestore = true;
			}
		}
		
		//取消注册还原动作
		public void UnRegisterRestore()
		{
			if( mbHasRegisterRestore )
			{
				mOwner.FSM.UnsubscribeStateEvent( (uint)fsm.state.ENMStateID.EST_BEATTACK, fsm.Machine.State.StateEvent.SE_EXIT_END, SendRestoreAction );
				
				mbHasRegisterRestore = false;
			}
		}
        
		public override void Destroy()
		{
			// Each UnRegister call does nothing when its flag is clear, so Destroy can call all
			// three whether or not they were registered.
			UnRegisterLock();
			UnRegisterRestore();
            UnRegisterSkillMove();
		}
		
		//函数
		public static void RegisterAllMessage()
		{
			// Both message IDs go to the same handler, which then switches on the protocol.
			Game.GetInstance().SubscribeNetNotify( kMSGIDX_REP_UNDER_ATTACK_NOTIFY, HandleServerData );
			Game.GetInstance().SubscribeNetNotify( kMSGIDX_REP_DEATH_NOTIFY, HandleServerData );
		}
		
		public void Update()
		{
		}
		
		//处理服务器消息
		public static void HandleServerData( ushort protocol, byte[] data )
		{
			Net.ByteArray ba = new Net.ByteArray( data );
			RepUnderAttackNotify msg;
			DBBulletSev.BulletInfo kBulletInfo;
			
			Actor owner = null;
			Actor kAttacker;
			switch( protocol )
			{
				case kMSGIDX_REP_UNDER_ATTACK_NOTIFY:
					// One shared message object is filled in place for each notification.
					msg = RepUnderAttackNotify.SInstance;
					msg.FromBin(ba);
					kBulletInfo = DBManager.GetInstance().GetDB<DBBulletSev>().GetBulletInfo( msg.bullet_idx );
					// An unknown bullet ID drops the whole notification, and none of its targets
					// are processed.
					if( kBulletInfo == null )
					{
						Game.GetInstance().LogError(string.Format("错误的子弹ID[{0}]", msg.bullet_idx));
						return;
					}
					
					kAttacker = Game.GetInstance().MainInterface.GetActor(msg.src_attack);
					// The attacker is frozen once per notification, not once per target, and only
					// when it is known on this client.
					if( kBulletInfo.PauseLength != 0f && kAttacker != null )
					{
						kAttacker.Freeze( kBulletInfo.PauseLength, FreezeFlag );
					}
						
					for( int i=0; i<msg.under_attack_count; ++i )
					{
						owner = Game.GetInstance().MainInterface.GetActor(msg.under_attack_infos[i].dst_attack);
						// Targets that are unknown or already dead are skipped.
						if( owner != null && !owner.IsDead() )
						{
							owner.BeattackedCtrl.HandleBeattacked( msg, i, kBulletInfo, kAttacker );
						}
					}
					
					break;
					
				case kMSGIDX_REP_DEATH_NOTIFY :
					RepDeathNotify msg2 = new RepDeathNotify();	
					msg2.FromBin(ba);
					owner = Game.GetInstance().MainInterface.GetActor(msg2.dst_attack);
					if( owner != null )
					{
						owner.BeattackedCtrl.HandleKillActor( msg2 );
					}
					break;
			}
		}
		
		//被攻击
		public void Beattack( Skill.Damage dmg, int iIndex)
		{
			// A dodge shows a miss and returns at once: no counters, no damage and no kill check.
			if( (dmg.EffectType & (ushort)Skill.Damage.EDamageEffect.DE_DODGE) != 0 )
			{
				mOwner.ShowDamageMiss();
				return;
			}

			// Hits count only between different groups. The combo counter grows only for the local
			// player's hits, and AddBeattackCount counts only when the owner is the local player.
			if( dmg.src.Group != mOwner.Group )
			{
				if( dmg.src is LocalPlayer )
				{
                    ComboCounter.GetInstance().Add( dmg.BulletInfo.DamageCount );
				}
					
				AddBeattackCount( dmg.BulletInfo.DamageCount );
			}
			
			if( (dmg.EffectType & (ushort)Skill.Damage.EDamageEffect.DE_BLOCK) != 0 )
			{
				mOwner.ShowDamageBlock();
			}
			
			bool critic = (dmg.EffectType & (ushort)Skill.Damage.EDamageEffect.DE_CRITIC) != 0;
			if( critic )
			{
				dmg.src.ShowDamageCritical();
				mOwner.mbLastIsCritic = true;
			}
			else
			{
				mOwner.mbLastIsCritic = false;
			}
			
			// && binds tighter than ||, so a walking owner always sends a walk end, while a
			// running owner only does so when the hit state is not BS_None.
			if( dmg.BeattackState != Skill.Damage.EBeattackState.BS_None 
				&& mOwner.IsRunning() 
				|| mOwner.IsWalking() )
			{
				mOwner.MoveCtrl.SendWalkEnd();
			}
			
			// Knockback-type states record the current position before Beattacked applies the hit.
			IsDmgNeedSavePos(dmg);
			
			mOwner.Beattacked( dmg );
			
			UIMain kUI = ly.ui.UIManager.GetInstance().UIMain;
			// Without a main UI, neither damage numbers nor the kill check run.
			if( kUI == null )
			{
				return;
			}
			
			// In net mode outside a local instance, numbers and deaths come from server
			// notifications instead.
			if( !Game.GetInstance().IsNetMode() || Game.GetInstance().IsLocalInstance() )
			{
				if( dmg.DamageValue != 0 )
				{
					for( int i=0; i<dmg.BulletInfo.DamageCount; ++i )
					{
						// Each number is delayed by DamageTimeMultiple*0.5*i. With a multiple of
						// 0.4 and DamageCount 3, the delays are 0, 0.2 and 0.4.
						mOwner.DoDamage( dmg.DamageValue, kUI.DamageTimeMultiple * 0.5f * i, (sbyte)(-dmg.BeatDir), critic );
					}
					
					// Only acts if the owner is dying.
					KillActor( dmg.src.UID );
				}
			}
		}
		
		private void AddBeattackCount( uint uiCount )
		{
			if( mOwner is LocalPlayer )
			{
                BeattackCounter.GetInstance().Add(uiCount);
			}
		}
		
       private void IsDmgNeedSavePos( Skill.Damage kDmg )
       {
          switch(kDmg.BeattackState)
          {
              case Skill.Damage.EBeattackState.BS_BeatBack:
              case Skill.Damage.EBeattackState.BS_Floatage:
              case Skill.Damage.EBeattackState.BS_DefendBack:
                 {
                    mOwner.MoveCtrl.SaveCurrentPos();
                 }
                 break;
          }
		}
        
		//处理动作锁定
		void LockCtrlProcess( CEventBaseArgs kArgs )
		{
			if( !mbIsLock )
			{
				mbIsLock = true;
				
				mOwner.MoveCtrl.LockCtrl();
				mOwner.AttackCtrl.LockCtrl();
			}
		}
		
		//处理解除动作锁定
		void UnlockCtrlProcess( CEventBaseArgs kArgs )
		{
			mbIsLock = false;
				
			mOwner.MoveCtrl.UnlockCtrl();
			mOwner.AttackCtrl.UnlockCtrl();
		}
		
		//杀人
		public void KillActor( UnitID unitID )
		{
			// The death is reported only when the owner is dying, Kill returns true and
			// mIsSendDead is set.
			if( mOwner.IsDying() )
			{
				if( mOwner.Kill() )
				{
					if( mIsSendDead )
					{
						ReqDeathNotify msg = ReqDeathNotify.SInstance;
						msg.src_attack = unitID;
						msg.dst_attack = mOwner.UID;
						msg.attack_dir = mOwner.GetActorDir();
						msg.dead_type_id = mOwner.TypeIdx;
						// World x and z are sent as x and y in hundredths, truncated. For example,
						// 12.345 becomes 1234.
						msg.stop_pos.x = (int)(mOwner.Trans.position.x * 100);
						msg.stop_pos.y = (int)(mOwner.Trans.position.z * 100);

						if( mOwner is Monster && Game.GetInstance().CurInstanceType == 2 )
						{
							Monster mons = mOwner as Monster;
							// For a monster with recorded damage in instance type 2, one entry
							// chosen by Random_.Range supplies skill_idx and hurt.
							if( mons.mkAllDamage.Count > 0 )
							{
								int idx = ly.Maths.Random_.Range(0, mons.mkAllDamage.Count);
								Skill.Damage dmg = mons.mkAllDamage[idx];
								msg.skill_idx = dmg.SkillID;
								msg.hurt = (uint)dmg.DamageValue;
							}
						}
						
						Net.NetClient.GetInstance().SendData( msg.ToBin() );
					}
				}
			}
		}
		
		//测试用，自杀
		public void TestKillSelf( UnitID unitID )
		{
			// Zeroes life, then calls the normal kill path with the given killer ID.
			mOwner.CurLife = 0;
			KillActor(unitID);
		}
		
		//处理已被受击
		protected void HandleBeattacked( RepUnderAttackNotify beattackMsg, int iIndex, DBBulletSev.BulletInfo kBulletInfo, Actor kSrc )
		{
			// mIsRecvMsg comes from BaseCtrl; while it is false, remote hits are ignored.
			if( !mIsRecvMsg ) return;
			
			UnderAttackerInfo psInfo = beattackMsg.under_attack_infos[iIndex];
			Actor attacker = Game.GetInstance().MainInterface.GetActor( beattackMsg.src_attack ); 
				
			bool critic = (psInfo.attack_effect & (ushort)Skill.Damage.EDamageEffect.DE_CRITIC) != 0;
			// The local player's own hits, and on the main machine hits from type 1 sources or
			// sources unknown locally or with IsCreaterOnline 0, only show numbers; the hit reaction is not replayed
			// for them.
			if( beattackMsg.src_attack.Equals(Game.GetInstance().LocalPlayerID)
				|| Game.GetInstance().IsMainMachine &&  ( beattackMsg.src_attack.type == 1 || attacker == null || attacker.IsCreaterOnline == 0 ) )//优化远程怪的掉血表现
			{
				// This branch only shows numbers. Dodges here still show numbers and never show a
				// miss.
				for( int i=0; i<kBulletInfo.DamageCount; ++i )
				{
					mOwner.DoDamage( (int)psInfo.damage, SShowDamageDelayStep * (iIndex * kBulletInfo.DamageCount + i), (sbyte)(-psInfo.dir), critic );
				}
			}
			else if( (psInfo.attack_effect & (ushort)Skill.Damage.EDamageEffect.DE_DODGE) == 0 )
			{
				// Rebuilds a Skill.Damage from the network record so the same Beattacked path as
				// local hits can run.
				Skill.Damage dmg = new Skill.Damage();
				dmg.src = kSrc;
				dmg.BeattackState = (Skill.Damage.EBeattackState)psInfo.state;
					
				dmg.BeatDir = psInfo.dir;
				
				dmg.BulletInfo = kBulletInfo;
				dmg.EffectType = (ushort)psInfo.attack_effect;
				dmg.DamageValue = (int)psInfo.damage;
				
				//校正位置				
				if( dmg.BeattackState != Skill.Damage.EBeattackState.BS_None )
				{
					// Any hit state other than BS_None ends movement and snaps the owner to the
					// server's position.
					if( mOwner.IsWalking() || mOwner.IsRunning() )
					{
						mOwner.MoveCtrl.SendWalkEnd();
					}
					
					// Server units are hundredths. position.x and position.y map to world x and z,
					// and height maps to y, so 250 becomes 2.5.
					Vector3 p3 = new Vector3(psInfo.position.x * 0.01f, psInfo.height * 0.01f, psInfo.position.y * 0.01f );
					
					mOwner.FixBeattackTriggerToWorldPos();	
					mOwner.SetActorPositionXYZ( p3 );
				}
				
				// Unlike Beattack, this path counts without a group check.
				AddBeattackCount( dmg.BulletInfo.DamageCount );
				for( int i=0; i<dmg.BulletInfo.DamageCount; ++i )
				{
					mOwner.DoDamage( dmg.DamageValue, SShowDamageDelayStep * (iIndex * dmg.BulletInfo.DamageCount + i), (sbyte)(-dmg.BeatDir), critic );
				}
				
				mOwner.ShowDamageEffectModel( kBulletInfo, new Vector3( beattackMsg.bullet_x, beattackMsg.bullet_y, beattackMsg.bullet_z ) );
				
				///本身处于防御状态且不是防御后退则强行将击退状态转换为防御后退状态
				bool bForceDefend = FlagOperate.HasFlag( (int)mOwner.ActorAttribute.battle_state, 2048 )
										&& !(dmg.BeattackState == Skill.Damage.EBeattackState.BS_DefendBack);
				
				// Replaces the state before Beattacked so the defend-back reaction is played
				// instead.
				if( bForceDefend ) dmg.BeattackState = Skill.Damage.EBeattackState.BS_DefendBack;
				
				mOwner.Beattacked( dmg );
				
				if( bForceDefend )
				{
					// Set after Beattacked, so these zeroes override whatever that call assigned.
					mOwner.MoveSpeed = 0;
					mOwner.mfBeattackBackTime = 0;
				}
			}
			else 
			{
				mOwner.ShowDamageMiss();
			}
			
			
			// Critical feedback on the source runs for every branch, including dodges.
			if( kSrc != null )
			{
				if( critic )
				{
					kSrc.ShowDamageCritical();
					kSrc.mbLastIsCritic = true;
				}
				else 
				{
					kSrc.mbLastIsCritic = false;
				}
			}
			
			// Block feedback also runs for every branch.
			if( (psInfo.attack_effect & (ushort)Skill.Damage.EDamageEffect.DE_BLOCK) != 0 )
			{
				mOwner.ShowDamageBlock();
			}
		}
		
		//处理杀人
		protected void HandleKillActor( RepDeathNotify kDeathMsg )
		{
			if( !mIsRecvMsg ) return;
			
			// The owner turns to the reported direction before dying. Unlike KillActor, nothing is
			// sent back to the server.
			mOwner.TurnDir(kDeathMsg.attack_dir);
			mOwner.Kill();
			
			if(kDeathMsg.dst_attack.type == 1)
			{
				Debug.Log("dbg KillCreateRemoteMonster Net: " + kDeathMsg.dst_attack.obj_idx);
			}
		}

		//发送还原行为
		private void SendRestoreAction( CEventBaseArgs kArgs )
		{
			ReqRestoreActionNormal kReqMsg = new ReqRestoreActionNormal();
			kReqMsg.unit_idx = mOwner.UID;
			// Same encoding as in KillActor: x and z in hundredths, truncated to int.
			kReqMsg.pos.x = (int)(mOwner.transform.position.x * 100);
			kReqMsg.pos.y = (int)(mOwner.transform.position.z * 100);
			Net.NetClient.GetInstance().SendData( kReqMsg.ToBin() );
		}
        
		public void RegisterSkillMove()
		{
			if( !mbHasRegisterSkillMove )
			{
				// On leaving the hit state, the owner's current position is sent to the server
				// through MoveCtrl.
				mOwner.FSM.SubscribeStateEvent( (uint)fsm.state.ENMStateID.EST_BEATTACK, fsm.Machine.State.StateEvent.SE_EXIT_END, SendSkillMove );
				
				mbHasRegisterSkillMove = true;
			}
		}
		
		public void UnRegisterSkillMove()
		{
			if( mbHasRegisterSkillMove )
			{
				mOwner.FSM.UnsubscribeStateEvent( (uint)fsm.state.ENMStateID.EST_BEATTACK, fsm.Machine.State.StateEvent.SE_EXIT_END, SendSkillMove );
				
				mbHasRegisterSkillMove = false;
			}
		}
			
		private void SendSkillMove(CEventBaseArgs kArgs)
		{
		    mOwner.MoveCtrl.SendCurrentPosToServer();
		}
		
		//测试 (所有击退受击)
		bool mbHasRegisterSkillMove;
	}
}
