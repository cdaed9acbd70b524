/*
 * Handles an actor's death, revival, incoming damage and its on-screen feedback, along with
 * animation playback, the hit collider, overhead icons and the setup that runs once resources have
 * loaded. Kill and Relive drive the state machine through mMachine.React, and when a joint config
 * is kept they switch to or from joint physics. DoDamage lowers the dynamic HP at once, but the
 * floating number and the Hurt event wait for the WaitToShow coroutine. The animation helpers
 * store the clip they resolve in mCurOp, and the speed and time setters later act on it. Awake
 * builds the movement helper, timers and physics; OnResLoaded runs once after loading, gathers the
 * effects and audio for the actor's animations and batch-loads the ones not yet cached before
 * _AllEffectLoaded marks effects ready.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ly;
using ly.ui;

public partial class Actor : MonoBehaviour, IControlDelegate
{
	/// <summary>
	/// Clears the combo state, starts the death sound and hides the shadow. After that there are
	/// two paths. If physics is requested and a joint config exists, it arms physics death.
	/// Otherwise, an actor that is floating or knocked down only gets flagged dead and returns
	/// true, so it can keep being juggled. Every other case stops the actor and returns whether the
	/// state machine accepted the dead input.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public virtual bool Kill(bool bUsePhysics)
	{
        //清除连招
        this.RecoverBattleState();
        //播放玩家死亡音效
        if (mstrDeathSoundFile != string.Empty)
        {
            // The sound object is not parented to the actor, so it stays where the actor died;
            // OnDeathSoundLoaded gives it a timed destroyer.
            GameObject kObj = new GameObject("DeathSound");

            kObj.transform.position = transform.position;
            EffectManager.BindAudio(new EffectManager.AudioData(kObj, mstrDeathSoundFile, false, OnDeathSoundLoaded));
        }
        if (ShadowEnable)
        {
            ShadowEnable = false;
        }
        
		if (bUsePhysics && mkCharacterJointConfig != null)
		{
			mbBeginDeathPhysics = true;
			// Before joint physics starts, a negative x scale is made positive; y and z are left
			// as they are.
			Vector3 vScale = transform.localScale;
			vScale.x = Mathf.Abs (vScale.x);
			transform.localScale = vScale;
		}
		
		// This condition is the exact complement of the one above, so only one of the two branches
		// can run.
		if (!bUsePhysics || mkCharacterJointConfig == null)
		{
            //浮空或被打倒时攻击状态时不执行死亡状态 进行下一次浮空
			if (mbIsFloating || mbIsFallDown)
			{
                // Returning here skips Stop and the dead input, so mbIsDead alone records the
                // death.
                mbIsDead = true;
				return true;
			}
		}
		
		Stop();
		
		return mMachine.React((uint)StateInput.EIN_Dead);
	}
	
	[MethodImpl(MethodImplOptions.NoInlining)]
	private void OnDeathSoundLoaded(AudioSource kSrc)
	{
		DestroyByTimeComponent kDestory = kSrc.gameObject.AddComponent<DestroyByTimeComponent>();
		
		if (kSrc == null || kSrc.clip == null)
		{
			kDestory.TimeCount = 0.01f;
			
			return ;
		}
		
		// The lifetime is the clip length plus a 0.066 s margin, so a 1.5 s clip removes the
		// object after 1.566 s.
		kDestory.TimeCount = kSrc.clip.length + 0.066f;
	}
	
	/// <summary>
	/// Cancels the pending death-physics timers, turns the joints off and restores the pose,
	/// re-enables animation and clears the battle state. It then asks the state machine to relive,
	/// and resets the flags and attributes only if that input is accepted.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public virtual bool Relive()
	{
        if (mkDeathPhysicsStopTimer != null && !mkDeathPhysicsStopTimer.IsDead)
        {
            mkDeathPhysicsStopTimer.KillForNotify();
        }
        if (mkStopForceTimer != null && mkStopForceTimer.IsDead)
        {
            mkStopForceTimer.KillForNotify();
        }

        if (mkCharacterJointConfig != null)
        {
            mkCharacterJointConfig.EnableCharacterJoints(false);
            mkCharacterJointConfig.RecoverPosAndRot();
            mkDeathPhysicsStopTimer.Kill();
            mkStopForceTimer.Kill(); 

            mkAnimationCtrl.enabled = true;
        }
        EnableSimpleShadow = true;
        // Zero clears every battle flag, including FORBID_HITED, which IsInvincible reads.
        ActorAttribute.battle_state = 0;

        if (mMachine.React((uint)StateInput.EIN_Relive))
		{
            mbIsDead = false;
            if (!Game.GetInstance().IsLocalInstance())
            {
                // Outside a local instance, the zeroed hp is carried into the dynamic attributes
                // by the copy below.
                mActorAttr.hp = 0;
            }
			mActorAttrDynamic.Copy(mActorAttr);

            
			return true;
		}
		else
		{
			return false;
		}
	}
	
	/// <summary>
	/// Uses the actor's current facing as the beat direction.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public virtual void DoDamage(int iDamageValue, float fShowDelayTime, bool bCritic = false)
	{
		DoDamage(iDamageValue, fShowDelayTime, GetActorDir(), bCritic);
	}
	
	/// <summary>
	/// Applies damage to the dynamic HP and schedules the floating number. While SDamageEnable is
	/// false, positive values are dropped but zero or negative values still pass.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public virtual void DoDamage(int iDamageValue, float fShowDelayTime, sbyte sbDir, bool bCritic)
	{
        if (!SDamageEnable)
        {
            if (iDamageValue > 0)
            {
                return;
            }
            
        }

		int iHPValue = mActorAttrDynamic.hp;
		// HP bottoms out at zero. With hp 30, a damage of 50 gives 0 and a damage of 20 gives 10.
		// A negative value raises hp because it is subtracted.
		if (iHPValue <= iDamageValue)
		{
			mActorAttrDynamic.hp = 0;
		}
		else
		{
			mActorAttrDynamic.hp -= iDamageValue;
		}
		
		Vector3 vDamagePos = transform.position;
		// The number is anchored 1.3 character heights above the feet; a height of 2 puts it 2.6
		// units up. The miss, block and critical methods use the same offset.
		vDamagePos.y += mMoveImpl.CharacterHeight * 1.3f;
		
		if (iDamageValue > 0)
		{
			// HP has already changed at this point; only the display and the Hurt event are
			// delayed.
			StartCoroutine(WaitToShow(fShowDelayTime, iDamageValue, sbDir, bCritic, vDamagePos));
		}
	}

    /// <summary>
    /// HP and MP changes are signed, so damage is reported as a negative value.
    /// </summary>
    public delegate void HurtHandler(Actor kActor, int iHPChange, int iMPChange);
    public event HurtHandler Hurt;

    // Hits are forbidden while the battle state holds FORBID_HITED.
    public bool IsInvincible
    {
        get { return zenvodor.app.unit.FlagOperate.HasFlag(ActorAttribute.battle_state, (int)zenvodor.app.unit.BattleStatusType.FORBID_HITED); }
    }

    /// <summary>
    /// After the delay, nothing happens unless Hurt has a subscriber and AvatarCtrl is enabled. A
    /// hittable actor raises Hurt with the negated damage. An invincible one instead builds a
    /// Damage carrying the beat direction and passes it to Beattacked. The number is then shown,
    /// using the critical style when bCritic is set.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private IEnumerator WaitToShow(float fTime, int iDamageValue, sbyte sbDir, bool bCritic, Vector3 kPos)
    {
        yield return new WaitForSeconds(fTime);

        string strEffect = bCritic == false ? "number_tex_large_aoe_nonblack" : "number_tex_large_aoe_black";
        
		if (Hurt != null && AvatarCtrl.IsEnabled)
		{
            if (!IsInvincible)
            {
                Hurt(this, -iDamageValue, 0);
            }
            else
            {
                Skill.Damage dam = new Skill.Damage();
                dam.Clear();
                dam.BeatDir = sbDir;
                dam.DamageValue = (int)-mActorAttrDynamic.hp;
                if (dam.DamageValue == 1 && dam.MPDamageValue < 0)
                {
                    Hurt(this, 0, dam.MPDamageValue);
                }
                Beattacked(dam);
            }   
            
			if (bCritic)
			{
				UIManager.GetInstance().ShowDamageValue_Critic(kPos, sbDir, iDamageValue);
			}
			else
			{
				UIManager.GetInstance().ShowDamageValue(kPos, sbDir, iDamageValue);
			}
		}
    }
	
	[MethodImpl(MethodImplOptions.NoInlining)]
	public virtual void DoMPReduce(int iMPValue)
	{
		// The result stays in 0..mp_max. With mp 10 and a max of 100, reducing by 25 gives 0, and
		// reducing by -200 gives 100.
		mActorAttrDynamic.mp = Mathf.Clamp(mActorAttrDynamic.mp - iMPValue, 0, mActorAttrDynamic.mp_max);
	}
	
	[MethodImpl(MethodImplOptions.NoInlining)]
	public virtual bool IsMPEnough(int iMPValue)
	{
		return mActorAttrDynamic.mp >= iMPValue;
	}
	
	[MethodImpl(MethodImplOptions.NoInlining)]
	public virtual bool IsBindGoldEnough(int iBindGold)
	{
		// Falls back to ordinary gold. With bind gold 5, gold 50 and a cost of 20, the gold check
		// passes, so the result is true.
		return ActorAttribute.bind_gold >= iBindGold || IsGoldEnough(iBindGold);
	}
	
	[MethodImpl(MethodImplOptions.NoInlining)]
	public virtual bool IsGoldEnough(int iGold)
	{
		return ActorAttribute.gold >= iGold;
	}
	
	[MethodImpl(MethodImplOptions.NoInlining)]
	public void ShowDamageMiss()
	{
		Vector3 vDamagePos = transform.position;
		vDamagePos.y += mMoveImpl.CharacterHeight * 1.3f;
		UIManager.GetInstance().ShowDamageEffect(vDamagePos, "miss");
	}
	
	
	[MethodImpl(MethodImplOptions.NoInlining)]
	public void ShowDamageBlock()
	{
		Vector3 vDamagePos = transform.position;
		vDamagePos.y += mMoveImpl.CharacterHeight * 1.3f;
		UIManager.GetInstance().ShowDamageEffect(vDamagePos, "block");
	}
	
	[MethodImpl(MethodImplOptions.NoInlining)]
	public void ShowDamageCritical()
	{
		Vector3 vDamagePos = transform.position;
		vDamagePos.y += mMoveImpl.CharacterHeight * 1.3f;
		UIManager.GetInstance().ShowDamageEffect(vDamagePos, "critical");
	}
	
	[MethodImpl(MethodImplOptions.NoInlining)]
	protected void _crossFade(AnimationOptions op)
	{
		// A null option logs an error and returns without touching mCurOp.
		if (op == null)
		{
			Debug.LogError(string.Format("_crossFade null op"));
			return ;
		}
		
		CrossFade(op.name, op.fadeInTime, op.playMode);
	}
	
	[MethodImpl(MethodImplOptions.NoInlining)]
	protected void _play(AnimationOptions op)
	{
		if (op == null)
		{
			Debug.LogError(string.Format("_play null op"));
			return ;
		}
		
		Play(op.name);
	}
	
	[MethodImpl(MethodImplOptions.NoInlining)]
	protected void _crossFadeQueued(AnimationOptions op)
	{
		// Unlike CrossFade, this queues the clip on Unity's Animation directly instead of going
		// through mkAnimationCtrl.
		if (op == null)
		{
			Debug.LogError(string.Format("_crossFadeQueued null op"));
			return ;
		}

		// From here on, mCurOp is the caller's op object itself, so a later CrossFade or Play that
		// rewrites mCurOp.name and clip writes into that same AnimationOptions.
		mCurOp = op;
		mCurOp.clip = animation[op.name];
		animation.CrossFadeQueued(op.name, op.fadeInTime);
	}
	
	[MethodImpl(MethodImplOptions.NoInlining)]
	public void CrossFade(string name)
	{
		CrossFade(name, mDefaultFadeTime, mDefaultPlayMode);
	}
	
	/// <summary>
	/// Animation state keys are looked up in lowercase. A missing clip still leaves mCurOp holding
	/// the new name with a null clip, and nothing plays.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public void CrossFade(string name, float fadeTime, PlayMode mode)
	{
        if (mCurOp == null)
        {
            mCurOp = new AnimationOptions();
        }
        name = name.ToLower();
        mCurOp.name = name;
		mCurOp.clip = animation[name];
		
		if (mCurOp.clip == null)
		{
			return ;
		}

        mkAnimationCtrl.CrossfadeAnimation(mCurOp.clip, fadeTime);
	}
	
	/// <summary>
	/// Rewinds the resolved state to time 0 before playing it. A state whose clip asset is null
	/// throws a MissingReferenceException that names the object and the animation.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public void Play(string name)
	{
        if (mCurOp == null)
        {
            mCurOp = new AnimationOptions();
        }
        name = name.ToLower();
        mCurOp.name = name;
        mCurOp.clip = base.animation[name];

		if (mCurOp.clip == null)
		{
			return ;
		}

        if (mCurOp.clip.clip == null)
        {
            throw new MissingReferenceException(string.Format("gameObject[{0}] animation[{1}]", gameObject.name, name));
        }
        mCurOp.clip.time = 0;
        mkAnimationCtrl.PlayAnimation(mCurOp.clip);
	}
	
	[MethodImpl(MethodImplOptions.NoInlining)]
	public void SetAnimationSpeed(string name, float speed)
	{
        name = name.ToLower();
		if (null != base.animation[name])
		{
			base.animation[name].speed = speed;
		}
		else
		{
			Debug.LogError(string.Format("Animation[{0}] don't exist", name));
		}
	}
	
	/// <summary>
	/// Acts on the last clip resolved by CrossFade, Play or _crossFadeQueued.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public void SetAnimationSpeed(float speed)
	{
		if (mCurOp == null || mCurOp.clip == null)
		{
			return ;
		}
		
		mCurOp.clip.speed = speed;
	}
	
	[MethodImpl(MethodImplOptions.NoInlining)]
	public void AnimationPause(bool bPause)
	{
        if (mkAnimationCtrl != null)
        {
            mkAnimationCtrl.Pause(bPause);
        }
	}
	
	[MethodImpl(MethodImplOptions.NoInlining)]
	public void SetAnimationTime(string name, float time)
	{
        name = name.ToLower();
        if (animation[name] != null)
		{
			animation[name].time = time;
		}
		else
		{
			Debug.LogError(string.Format("SetAnimationTime Animation:[{0}] don't exist", name));
		}
	}
	
	/// <summary>
	/// mCurOp only gates the call; the time itself is handed to the animation controller, not to
	/// the clip.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public void SetAnimationTime(float time)
	{
		if (mCurOp == null)
		{
			return ;
		}

        if (mkAnimationCtrl != null)
        {
            mkAnimationCtrl.SetAnimationTime(time);
        }
	}
	

	//改换动画名称
	[MethodImpl(MethodImplOptions.NoInlining)]
	public void SetAnimationName(EAnimation id, string name)
	{
        // Only ids already in AnimationMaps are renamed; unknown ids are ignored.
        name = name.ToLower();
        AnimationOptions op;
		if (AnimationMaps.TryGetValue(id, out op))
			AnimationMaps[id].name = name;
	}
	
	
	/// <summary>
	/// Skills are created lazily and cached per id; a cached null entry is created again.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public virtual Skill GetSelfSkill(uint skillID)
	{
		Skill skill;
		if (!mSkillMap.TryGetValue(skillID, out skill) || skill == null)
		{
			DBSkill kDBSkill = DBManager.GetInstance().GetDB<DBSkill>();
			 skill = kDBSkill.CreateSkill(skillID, this);
			 mSkillMap[skillID] = skill;
		}

		return skill;
	}
	
	/// <summary>
	/// Tints the actor, then applies the reaction for dam.BeattackState. Beat back and floatage
	/// turn the actor against the beat direction, set the motion, pause and stop, enter the state
	/// and add to the hit count. Defend back moves the actor without a pause and without counting.
	/// Retrovert only sends its input, and any other state records only the death force. The AI is
	/// told about every hit.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public virtual void Beattacked(Skill.Damage dam)
	{
		BeAtkColorBegin(BeAtkColor);
		
		switch(dam.BeattackState)
		{
		case Skill.Damage.EBeattackState.BS_BeatBack:
			TurnDir((sbyte)(-dam.BeatDir));

			// The knockback runs along x only: beat direction 1 pushes toward +x at BeatSpeedX,
			// for BeatTime after a PauseLength pause.
			mDir = Vector3.right * (float)dam.BeatDir;
            mkDeathForce = mDir;

			mMoveSpeed = dam.BulletInfo.BeatSpeedX;

			mbBeattackNeedPause = true;
			mkBackWardFunc = UpdateNeedPauseStage_Backward;
            mfBeattackBackTime = dam.BulletInfo.BeatTime;

			mfBeattackPauseTime = dam.BulletInfo.PauseLength;

			Stop();

			if (!IsFreezeState())
			{
				UnFreeze();
			}
			
			mMachine.React((uint)StateInput.EIN_BeatBack);
            AddBeattackStateCount();
			break;

		case Skill.Damage.EBeattackState.BS_Floatage:
			TurnDir((sbyte)(-dam.BeatDir));

			// The launch angle comes from BeatRadian. For example, π/4 with direction -1 gives
			// about (-0.707, 0.707, 0).
			mDir = new Vector3(Mathf.Cos(dam.BulletInfo.BeatRadian) * dam.BeatDir, 
				Mathf.Sin(dam.BulletInfo.BeatRadian), 0);

            mkDeathForce = mDir;

			mMoveSpeed = dam.BulletInfo.BeatSpeedFloating;
			
			mbBeattackNeedPause = true;
			mfBeattackPauseTime = dam.BulletInfo.PauseLength;

			Stop();

			if (!IsFreezeState())
			{
				UnFreeze();
			}
			
			mMachine.React((uint)StateInput.EIN_Floatage);
            AddBeattackStateCount();
			break;

		case Skill.Damage.EBeattackState.BS_Retrovert:
			mMachine.React((uint)StateInput.EIN_Retrovert);
			break;

        case Skill.Damage.EBeattackState.BS_DefendBack:
            TurnDir((sbyte)(-dam.BeatDir));

            mDir = Vector3.right * (float)dam.BeatDir;
            mkDeathForce = mDir;

            mMoveSpeed = dam.BulletInfo.DefenceBackSpeed;
            mfBeattackBackTime = dam.BulletInfo.DefenceBackTime;

            mMachine.React((uint)StateInput.EIN_DefendBack);
            break;

		default:
                mkDeathForce = (float)dam.BeatDir * Vector3.right;
			break;
		}

		if (mAI != null)
		{
			mAI.BeAttack(dam);
		}
	}

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected void AddBeattackStateCount()
    {
        // Each counted hit restarts a two-second window and increments the count;
        // ClearBeattackStateCount zeroes both.
        mfBeattackStateTimeCount = 2.0f;
        ++muiBeattackStateCount;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected void ClearBeattackStateCount()
    {
        mfBeattackStateTimeCount = 0.0f;
        muiBeattackStateCount = 0;
    }

	/// <summary>
	/// While attacking, the actor takes the trigger's world y, then re-centres the trigger. The
	/// trigger's y has to be read before its local position is reset.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public void FixWorldPosToBeattackTrigger()
	{
        if (IsAttacking() && mkBeattackTrigger != null)
        {
            SetActorPositionXYZ(new Vector3(transform.position.x, mkBeattackTrigger.transform.position.y, transform.position.z));
            mkBeattackTrigger.transform.localPosition = new Vector3(0, 0, 0);
        }
	}
	
	/// <summary>
	/// Moves in the opposite direction: the trigger is snapped to the actor's position.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public void FixBeattackTriggerToWorldPos()
	{
		if (mkBeattackTrigger != null)
		{
			mkBeattackTrigger.transform.position = transform.position;
		}
		else
		{
			Debug.LogError(string.Format("模型[{0}]不包含受击碰撞", gameObject.name));
		}
    }
	
	/// <summary>
	/// When the actor is defending and defence data exists, the effect is parented to the hit
	/// trigger at centre height. Otherwise it is placed in world space near the hit point. There
	/// the horizontal offset is capped at the radius times |scale.x|, and the height is clamped to
	/// 0..CharacterHeight.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public void ShowDamageEffectModel(DBBulletSev.BulletInfo kBulletInfo, Vector3 kEffectPos)
	{
		if (kBulletInfo.BeattackEffectData != null)
		{
            if (mCurSkill != null && mCurSkill.IsDefance() && null != kBulletInfo.BeattackEffectDataInDefance)
            {
                AnimationEffect.InitData kData = kBulletInfo.BeattackEffectDataInDefance.Clone();
                kData.OffsetX = 0;
                kData.OffsetY = mMoveImpl.CharacterCenter.y * transform.localScale.y;
                kData.OffsetZ = 0;

                GameObject kParent = null;
                if (mkBeattackTrigger != null)
                {
                    kParent = mkBeattackTrigger.gameObject;
                }
                EffectManager.GetInstance().AddAnimationEffect(new AnimationEffect(kData, kParent, null));
            }
            else
            {
                AnimationEffect.InitData kData = kBulletInfo.BeattackEffectData.Clone();
                float fRadiusFactor = mMoveImpl.CharacterRadius * Mathf.Abs(transform.localScale.x);
                Vector2 vToEffectPos = new Vector2(kEffectPos.x - transform.position.x,
                                                   kEffectPos.z - transform.position.z);
                // For example, a radius of 0.5 at scale 2 caps the offset at 1, so a hit 3 units
                // away is pulled back to length 1 in the same direction.
                if (vToEffectPos.sqrMagnitude > fRadiusFactor * fRadiusFactor)
                {
                    vToEffectPos.Normalize();
                    vToEffectPos *= fRadiusFactor;
                }
                kData.OffsetX = Trans.position.x + vToEffectPos.x;
                kData.OffsetY = Trans.position.y + Mathf.Clamp(kEffectPos.y - transform.position.y, 0, mMoveImpl.CharacterHeight);
                kData.OffsetZ = Trans.position.z + vToEffectPos.y;

                EffectManager.GetInstance().AddAnimationEffect(new AnimationEffect(kData, null, null));
            }			
		}
	}
    
    /// <summary>
    /// Called from both Awake and OnResLoaded. It finds the hit collider, makes it a solid collider
    /// using the stored enable flag, and gives its node a kinematic rigidbody without gravity.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void InitPhysic()
    {
        Transform kBody = transform.Find("root_node/collider_node");
        if (kBody != null)
        {
            mkBeattackTrigger = kBody.collider;
            mkBeattackTrigger.enabled = mbBeattackTriggerEnable;
            mkBeattackTrigger.transform.localPosition = new Vector3(0, 0, 0);
            mkBeattackTrigger.isTrigger = false;

            if (kBody.rigidbody == null)
            {
                Rigidbody kRigidbody = kBody.gameObject.AddComponent<Rigidbody>();
                kRigidbody.isKinematic = true;
                kRigidbody.useGravity = false;
            }
        }

        mkCharacterJointConfig = GetComponent<CharacterJointConfigComponent>();
        if (mkCharacterJointConfig != null)
        {
            mkCharacterJointConfig.Init();
            mkCharacterJointConfig.EnableCharacterJoints(false);
            // With PhyDeath off, the joints stay initialised but disabled, and the null reference
            // makes Kill and Relive treat the actor as having no joint physics.
            if (!GlobalSettings.GetInstance().PhyDeath)
            {
                mkCharacterJointConfig = null;
            }
        }
    }
    /// <summary>
    /// The flag is also stored, so InitPhysic applies it to a collider that is found later.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void BeattackTriggerEnable(bool bEnable)
    {
        if (mkBeattackTrigger != null)
        {
            mkBeattackTrigger.enabled = bEnable;
        }
		
		mbBeattackTriggerEnable = bEnable;
    }
	
	/// <summary>
	/// Works only on the main map. The title object is created once, above the head at height times
	/// scale.y plus mTitlePosFactor, and then each id is passed to AutoScrollTitles.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public void AddTitle(uint title_id)
	{
        if (Game.GetInstance().IsInMainmap())
        {
            if (null == mTitleRoot)
            {
                Object kTitlePrefab = Resources.Load("Core/prefabs/Pre_Titles");
                Vector3 pos = transform.position;
                pos.y += mMoveImpl.CharacterHeight * transform.localScale.y + mTitlePosFactor;

                mTitleObject = (GameObject)GameObject.Instantiate(kTitlePrefab, pos, Quaternion.identity);
                if (null != mTitleObject)
                {
                    //使Title朝外
                    mTitleObject.transform.right = -Vector3.right;
                    mTitleRoot = mTitleObject.transform;

                    mAutoTitles = mTitleObject.GetComponent<AutoScrollTitles>();
                    mAutoTitles.Owner = this;
                    mTitleObject.SetActive(Visible);
                }
            }

            if (null != mAutoTitles)
            {
                mAutoTitles.AddTitle(title_id);

            }
            if (Game.GetInstance().IsInMainmap())
            {
                CullManager.GetInstance().Sort();
            }
        }
	}
	
	[MethodImpl(MethodImplOptions.NoInlining)]
	public void DelTitle(uint title_id)
	{
		if (null != mAutoTitles)
		{
			mAutoTitles.DelTitle(title_id);
		}
	}
	
	/// <summary>
	/// Works only on the main map. Vip 0 hides the icon, and a level of VipIcons.Length or more
	/// returns without changes. A newly created icon starts with no texture. The root stays hidden
	/// until a texture is present, and the level is stored in the dynamic attributes.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
    public void SetVipIcon(byte vip)
    {
        if (Game.GetInstance().IsInMainmap())
        {
            if (vip == 0)
            {
                if (null != mVipRoot)
                {
                    mVipRoot.gameObject.SetActive(false);
                }

                return;
            }

            if (vip >= DBActor.VipIcons.Length)
            {
                return;
            }

            if (null == mVipRoot)
            {
                Object kVipPrefab = Resources.Load("Core/prefabs/Pre_Vip");
                Vector3 pos = transform.position;
                pos.y += mMoveImpl.CharacterHeight * transform.localScale.y + mVipPosFactor;

                mVipObject = (GameObject)GameObject.Instantiate(kVipPrefab, pos, Quaternion.identity);
                if (null != mVipObject)
                {
                    mVipRoot = mVipObject.transform;

                    mVipObject.transform.right = -Vector3.right;

                    mVipMeshRender = mVipObject.GetComponent<MeshRenderer>();

                    mVipMeshRender.material.mainTexture = null;

                    mVip3d = mVipObject.GetComponent<Sprite3D>();
                }
            }

            //vip icon资源没有加载成功时不显示
            if (null == mVipMeshRender.material.mainTexture)
            {
                mVipRoot.gameObject.SetActive(false);
            }
            else
            {
                mVipRoot.gameObject.SetActive(Visible);
            }
            mVip3d.Scale = 1.0f;

            ItemManager.GetInstance().GetItemIcon(mVipMeshRender, DBActor.GetVipIcon(vip));

            mActorAttrDynamic.vip_level = vip;

            if (Game.GetInstance().IsInMainmap())
            {
                CullManager.GetInstance().Sort();
            }
        }
    }

    /// <summary>
    /// Shown only for bosses inside an instance; the icon is created once and re-activated on each
    /// call.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetBossIcon()
    {
        if (Game.GetInstance().IsInInstance() && IsBoss)
        {
            if (null == mBossRoot)
            {
                Object kVipPrefab = Resources.Load("Core/prefabs/Pre_Boss");
                Vector3 pos = transform.position;
                pos.y += mMoveImpl.CharacterHeight * transform.localScale.y + mTextNamePosFactor;

                mBossObject = (GameObject)GameObject.Instantiate(kVipPrefab, pos, Quaternion.identity);
                if (null != mBossObject)
                {
                    mBossRoot = mBossObject.transform;

                    mBossObject.transform.right = -Vector3.right;

                    mBossMeshRender = mBossObject.GetComponent<MeshRenderer>();

                    mBoss3d = mBossObject.GetComponent<Sprite3D>();
                }
            }

            mBossRoot.gameObject.SetActive(true);
            mBoss3d.Scale = 1.0f;

            ItemManager.GetInstance().GetItemIcon(mBossMeshRender, "kuloutou_jinse");
        }
    }

    /// <summary>
    /// Builds the movement helper and the two physics stop timers before InitPhysic runs, and makes
    /// sure an AnimationController exists.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
	void Awake()
	{
		mMoveImpl = new MoveImpl(this);
        mkDeathPhysicsStopTimer = new SingleTimer(StopTimerClick, null);
        mkStopForceTimer = new SingleTimer(StopForceTimerClick, null);

		AttackSpeed = 1.0f;
		InitPhysic();
		mTarget = GetComponent<Transform>();
		mkAnimationCtrl = GetComponent<AnimationController>();
        if (mkAnimationCtrl == null)
        {
            mkAnimationCtrl = gameObject.AddComponent<AnimationController>();
        }
        mMainCameraCtrl = null;
		mbInit = true;

		mGroup = EActorGroup.EAG_GroupNone;
	}
	
	/// <summary>
	/// Runs once, guarded by mbIsResLoaded. It creates the shadow, refreshes physics and the group
	/// (skipped on the UIPreview layer), resets shaders and graphics, then gathers the effects and
	/// audio that the animations need.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public virtual void OnResLoaded()
	{
		if (mbIsResLoaded)
		{
			return;
		}

		EffectManager.GetInstance().GetEffectEmitter(ShadowEffectPrefab).CreateInstance(InitShadowObject);

		mbIsResLoaded = true;
		InitPhysic();

        int iPreviewLayer = LayerMask.NameToLayer("UIPreview");
        if (gameObject.layer != iPreviewLayer)
        {
            //在预览模式下radiostate值与用于进行计算的group值可以不一致 且预览模式下不参与group合并
            SetGroup(Group);
        }
        BackupShaders();
        //强制加一个设置图形设置
        Game.SetGameObjectGL(gameObject, GlobalSettings.GetInstance().GraphicLevel);

        mkAnimationCtrl = GetComponent<AnimationController>();
        if (mkAnimationCtrl == null)
        {
            mkAnimationCtrl = gameObject.AddComponent<AnimationController>();
        }
        mkAnimationCtrl.Init();

        List<string> kAnimations = new List<string>();
        if (runOp != null)
        {
            kAnimations.Add(runOp.name);
        }
        if (!Game.GetInstance().IsInMainmap())
        {
            EffectManager.GetAllAnimation(mkAnimationCtrl.EffectComponent, kAnimations);
        }
        

		List<string> kEffects = new List<string>();
		List<string> kAudios = new List<string>();
        EffectManager.GetAllEffectFromOptionByAnim(AnimationCtrl.EffectComponent, kAnimations, kEffects, kAudios);
		// Effects are merged into the audio list, so a single batch loads both.
		kAudios.AddRange(kEffects);
		
		//有的特效已缓存
		foreach (string strOne in kAudios.ToArray())
		{
			if (EffectManager.GetInstance().IsEffectOrAudioCached(strOne.ToLower()))
			{
				kAudios.Remove(strOne);
			}
		}
		
		if (kAudios.Count > 0)
		{
			AssetManager.GetInstance().LoadBatchAsset(kAudios, delegate(string strName, object kUserData)
			{
				_AllEffectLoaded(strName, kAnimations, kAudios);
			}, kAnimations, true);
		}
		else
		{
			// With nothing left to load, effects are set up at once, and the null list skips
			// bundle removal.
			_AllEffectLoaded(null, kAnimations, null);
		}

        if (mkAnimationCtrl.EffectComponent != null)
        {
            mkAnimationCtrl.EffectComponent.SetIsLocalPlayer(this is LocalPlayer);
        }
        InitBattleStateEffect();

        
        if (Game.GetInstance().IsInMainmap())
        {
            //本地玩家在本地初始化，在这里初始化会导致隐藏时时序出错
            if (!UID.Equals(Game.GetInstance().LocalPlayerID))
            {
                ActorVisible(!GlobalSettings.GetInstance().HidePlayers);
            }
        }
        else
        {
            ActorVisible(true);
        }
		AvatarCtrl.UpdateTeamHaloEffect();
		ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_ACTOR_RES_LOADED, new CEventActorArgs(this));
	}
	
	
	/// <summary>
	/// Initialises effect options for the gathered animations, calls bundle removal for each loaded
	/// name, and then sets mbIsEffectLoaded.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	private void _AllEffectLoaded(string strName, List<string> kAnimations, List<string> kEffects)
	{
		EffectManager.GetInstance().InitEffectOption(kAnimations.ToArray(), mkAnimationCtrl.EffectComponent, null, null);
		if (kEffects != null)
		{
			foreach (string strEffectName in kEffects)
			{
				Quabeto.TnAssetLoader.SRemoveBundleAndDepend(strEffectName);
			}
		}
		
		mbIsEffectLoaded = true;
	}
}
