/*
 * State-machine callbacks for an actor's fall-down, death, attack, defend-back, falling and
 * grounded states. Each update turns the shared fields mMoveSpeed, mDir and mVerticalSpeed into a
 * per-frame step passed to mMoveImpl.Move, and asks for transitions through mMachine.React. Enter
 * callbacks set flags and timers that the matching update reads and the exit clears. Death chooses
 * a per-frame delegate on entry, and the update runs it until the delegate sets itself to null.
 * The lifecycle handlers tear down the controllers and raise actor events. Model and weapon
 * switching takes a prefab from a cache or loads it, then rebinds the target's renderers to its
 * bones by name.
 */
using UnityEngine;
using System;
using System.Runtime.CompilerServices;
using fsm;
using Quabeto;
using ly;
using System.Collections.Generic;
using zenvodor.app.unit;

public partial class Actor : MonoBehaviour, IControlDelegate
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void EnterState_FallDown(fsm.Machine.State s)
    {
        // Only its name is used here, for the cross-fade; UpdateState_FallDown looks it up again
        // to test whether it is still playing.
        AnimationOptions animOption = this.GetAnimationOptions(EAnimation.beAtk_FallDown);

        // Starts just below zero, so with a zero FallDownTime the rest check still needs at least
        // one frame of time to be added.
        mFallTime = -0.001f;

        // mbSwitch makes sure the standup cross-fade is issued only once per fall.
        mbSwitch = false;
        mbIsFallDown = true;
        // Flips the friction sign so that `mMoveSpeed -= mAccFriction * dt` moves the speed toward
        // zero. Example: speed -4 and friction 10 give friction -10, and one 0.1 s frame brings
        // the speed to -3.
        if (mMoveSpeed < 0f)
        {
            mAccFriction *= -1f;
        }
        _crossFade(animOption);
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ExitState_FallDown(fsm.Machine.State s)
    {
        mbIsFallDown = false;
        ClearBeattackStateCount();
    }

    /// <summary>
    /// Slides the body to rest under friction, then waits out FallDownTime. A living actor then
    /// stands up and the state ends; a dead one is handed on to the death state.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void UpdateState_FallDown(fsm.Machine.State s)
    {
        AnimationOptions animOption = this.GetAnimationOptions(EAnimation.beAtk_FallDown);
        AnimationOptions reEnergeAnimOption = this.GetAnimationOptions(EAnimation.standup);
        // Rest time is counted only after the fall-down animation has stopped playing.
        if (!mkAnimationCtrl.IsPlaying(animOption.name))
        {
            mFallTime += Time.deltaTime;
        }

        if (mMoveSpeed != 0)
        {
            mMoveSpeed -= mAccFriction * Time.deltaTime;
            // Clamps to zero so friction never pushes past rest. Example: speed 0.5, friction 10,
            // dt 0.1 gives -0.5, which is clamped to 0.
            if (mAccFriction > 0)
            {
                if (mMoveSpeed < 0)
                {
                    mMoveSpeed = 0;
                }
            }
            else if (mMoveSpeed > 0)
            {
                mMoveSpeed = 0;
            }
            Vector3 elapse = mDir * mMoveSpeed * Time.deltaTime;
            // The slide is horizontal only; vertical motion is not applied in this state.
            elapse.y = 0;
            mMoveImpl.Move(elapse);
        }

        if (!mbIsDead)
        {
            if (mFallTime >= FallDownTime && mMoveSpeed == 0)
            {
                // The standup cross-fade waits until the mover reports it is grounded.
                if (!mbSwitch && mMoveImpl.IsGrounded)
                {
                    _crossFade(reEnergeAnimOption);
                    mbSwitch = true;
                }
                // This test does not depend on mbSwitch, so it also passes when standup was never
                // started.
                if (!mkAnimationCtrl.IsPlaying(reEnergeAnimOption.name))
                {
                    mMachine.React((uint)EReaction.AnimationEnd);
                }
            }

        }
        else
        {
            // A dead actor leaves only once it has stopped sliding and the fall-down animation has
            // finished.
            if (mMoveSpeed == 0 && !mkAnimationCtrl.IsPlaying(animOption.name))
            {
                mMachine.React((uint)EReaction.FallDownToDeath);
            }
        }
    }

    /// <summary>
    /// Sets up death. It plays the death animation if needed, disables the be-attacked trigger, and
    /// picks the per-frame delegate: a ballistic fall if airborne, otherwise an optional ground
    /// slide along mkDeathForce.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected virtual void EnterState_Death(fsm.Machine.State s)
    {
        UnFreeze();
        AnimationOptions deathAnim = this.GetAnimationOptions(EAnimation.death);

        if(AuraCtrl != null)
            AuraCtrl.DelAurasOnDead();

        // On first entry the actor plays the death clip and is marked dead. If it is already dead,
        // the clip is played again only when the current clip is standup.
        if (!mbIsDead)
        {
            _play(deathAnim);
            mbIsDead = true;
        }
        else
        {
            AnimationOptions standUpOption = this.GetAnimationOptions(EAnimation.standup);
            if (mkAnimationCtrl.CurrentState != null && mkAnimationCtrl.CurrentState.name.Equals(standUpOption.name))
            {
                _play(deathAnim);
            }
        }
        
        if (mkBeattackTrigger != null)
        {
            mkBeattackTrigger.enabled = false;
        }
        mfDeathTime = 0f;

        // The grounded branch assigns a delegate only under the condition below; otherwise it
        // leaves mkDeathUpdateFunc unchanged.
        if (!IsGrounded())
        {
            mkDeathUpdateFunc = DeathUpdate_Fly;
        }
        else
        {
            // Without PhyDeath the force becomes a flat direction. Normalize runs before y is
            // zeroed, so (3,4,0) becomes (0.6,0.8,0) and then (0.6,0,0), shorter than one.
            if(!ly.GlobalSettings.GetInstance().PhyDeath && !mkDeathForce.Equals(Vector3.zero) ) {
                mkDeathForce.Normalize();
                mkDeathForce.y = 0;
            }

            // The slide is chosen only when the last state has a child and that child is not Exp.
            fsm.Machine.State state = mMachine.GetLastState().GetChild();
            if (state != null && (EState)state.GetID() != EState.Exp)
                mkDeathUpdateFunc = DeathUpdate_Ground;
        }

    }
    /// <summary>
    /// Does nothing once the chosen delegate has cleared itself.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void UpdateState_Death(fsm.Machine.State s)
    {
        if (mkDeathUpdateFunc != null)
        {
            mkDeathUpdateFunc();
        }
    }

    /// <summary>
    /// Moves along mDir at mMoveSpeed and applies mVerticalSpeed, reducing it by DBActor.Gravity
    /// each frame. On landing it disables the trigger and clears the delegate, so no ground slide
    /// follows.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void DeathUpdate_Fly()
    {
        if (!IsGrounded())
        {
            Vector3 elapse = mMoveSpeed * mDir * Time.deltaTime;
            elapse.y = mVerticalSpeed * Time.deltaTime;
            mMoveImpl.Move(elapse);
            mVerticalSpeed -= Time.deltaTime * DBActor.Gravity;
        }
        else
        {
            if (mkBeattackTrigger != null)
            {
                mkBeattackTrigger.enabled = false;
            }
            mkDeathUpdateFunc = null;
        }
    }

    /// <summary>
    /// Players never slide here.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void DeathUpdate_Ground()
    {
        if(this is Player) return;

        float duration = Time.deltaTime;
        // When the running total reaches SDeathTimeCount, the delegate clears itself and this
        // frame is the last slide. Example: a count of 0.5 with 0.2 s frames gives moves at 0.2,
        // 0.4 and 0.6.
        float c = mfDeathTime + duration;
        if( c >= SDeathTimeCount) {
            duration = SDeathTimeCount - mfDeathTime;
            mkDeathUpdateFunc = null;
        }

        // Each step is SDeathSpeed times the force vector set up in EnterState_Death, times frame
        // time.
        Vector3 elapse = SDeathSpeed * mkDeathForce * Time.deltaTime;
        mMoveImpl.Move( elapse );
        mfDeathTime = c;
    }
    /// <summary>
    /// Undoes the dead flag and the trigger disable set on entry or on landing.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ExitState_Death(fsm.Machine.State s)
    {
        mbIsDead = false;

        if (mkBeattackTrigger != null)
        {
            mkBeattackTrigger.enabled = true;
        }

    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void EnterState_Attacking(fsm.Machine.State s)
    {
        mbIsAttacking = true;
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ExitState_Attacking(fsm.Machine.State s)
    {
        // Leaving the attacking state interrupts any skill in progress.
        mbIsAttacking = false;
        if (mCurSkill != null)
        {
            mCurSkill.Interrupt();
        }
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void UpdateState_Attacking(fsm.Machine.State s)
    {

    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void EnterState_NormalAttack(fsm.Machine.State s)
    {
        
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ExitState_NormalAttack(fsm.Machine.State s)
    {

    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void UpdateState_NormalAttack(fsm.Machine.State s)
    {
        UpdateMove();
    }
    /// <summary>
    /// mFirstEnterJump forces one integration step even if the actor is grounded on entry. That
    /// lets an upward mVerticalSpeed lift it off before the TouchGround check runs.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void EnterState_JumpAttack(fsm.Machine.State s)
    {
        mbIsJumpAttacking = true;
        mFirstEnterJump = true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ExitState_JumpAttack(fsm.Machine.State s)
    {
        mbIsJumpAttacking = false;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void UpdateState_JumpAttack(fsm.Machine.State s)
    {
        if (!IsGrounded() || mFirstEnterJump)
        {
            Vector3 moveDir = mDir;
            // Drops the z component before normalizing; if mDir pointed only along z, the step
            // becomes zero.
            moveDir.z = 0;
            moveDir.Normalize();
            Vector3 elapse = moveDir * Time.deltaTime * mMoveSpeed;
            elapse.y = mVerticalSpeed * Time.deltaTime;
            mVerticalSpeed -= Time.deltaTime * DBActor.Gravity;
            mMoveImpl.Move(elapse);
            mFirstEnterJump = false;
        }
        // Checked after the move, so touching ground in the same frame ends the state.
        if (IsGrounded())
        {
            mMachine.React((uint) EReaction.TouchGround);
        }
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void EnterState_MoveAttack(fsm.Machine.State s)
    {
        mbIsMoveAttacking = true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ExitState_MoveAttack(fsm.Machine.State s)
    {
        mbIsMoveAttacking = false;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void UpdateState_MoveAttack(fsm.Machine.State s)
    {
        UpdateMove();
    }

    /// <summary>
    /// True only between entering and exiting the defend-back state.
    /// </summary>
    public bool IsInDefendBack
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            return mbIsInDefendBack;
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void EnterState_DefendBack(fsm.Machine.State s)
    {
        mbIsInDefendBack = true;
    }

    /// <summary>
    /// Clears speed and the push-back timer so the next state starts without leftover motion.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ExitState_DefendBack(fsm.Machine.State s)
    {
        mMoveSpeed = 0;
        mfBeattackBackTime = 0;
        mbIsInDefendBack = false;
    }
    /// <summary>
    /// Pushes the actor along mDir for mfBeattackBackTime seconds. When the timer runs out it asks
    /// for React_MoveAttackBack; that frame's step is still applied.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void UpdateState_DefendBack(fsm.Machine.State s)
    {
        if (mfBeattackBackTime <= 0)
        {
            mMachine.React((uint)EReaction.React_MoveAttackBack);
        }
        float spd = mMoveSpeed * Time.deltaTime;
        // The Min caps the last step at the remaining time. Example: 0.01 s left with a 0.02 s
        // frame moves only 0.01 s worth.
        Vector3 elapse = mDir * mMoveSpeed * Mathf.Min(mfBeattackBackTime, Time.deltaTime);
        if (!mMoveImpl.IsGrounded)
        {
            // In the air it drops at the same rate as the horizontal speed rather than under
            // gravity.
            elapse.y = -spd;
        }
        mMoveImpl.Move(elapse);
        mfBeattackBackTime -= Time.deltaTime;

    }

    /// <summary>
    /// Shared by NormalAttack and MoveAttack. It moves along mDir at mMoveSpeed and sinks at that
    /// same rate while not grounded.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    void UpdateMove()
    {
        float spd = mMoveSpeed * Time.deltaTime;
        Vector3 elapse = mDir * mMoveSpeed * Time.deltaTime;
        if (!mMoveImpl.IsGrounded)
        {
            elapse.y = -spd;
        }
        mMoveImpl.Move(elapse);
    }


    [MethodImpl(MethodImplOptions.NoInlining)]
    public void EnterState_NormalFalling(fsm.Machine.State s)
    {
        mbIsFalling = true;
        AnimationOptions falling = GetAnimationOptions(EAnimation.normal_Falling);
        _crossFade(falling);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ExitState_NormalFalling(fsm.Machine.State s)
    {
        mbIsFalling = false;
    }

    /// <summary>
    /// Same projectile step as JumpAttack, except the z-less direction is not normalized, so its
    /// length scales the horizontal speed.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void UpdateState_NormalFalling(fsm.Machine.State s)
    {
        AnimationOptions grounding = GetAnimationOptions(EAnimation.normal_Falling);
        Vector3 moveDir = mDir;
        moveDir.z = 0;
        Vector3 elapse = moveDir * mMoveSpeed * Time.deltaTime;
        elapse.y = mVerticalSpeed * Time.deltaTime;
        mVerticalSpeed -= Time.deltaTime * DBActor.Gravity;
        mMoveImpl.Move(elapse);

        if (mMoveImpl.IsGrounded)
        {
            mMachine.React((uint) EReaction.TouchGround);
        }

    }

    /// <summary>
    /// Zeroing mMoveSpeed on landing keeps any later state from carrying the fall's horizontal
    /// speed.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void EnterState_NormalGrounded(fsm.Machine.State s)
    {
        mbIsGrounding = true;
        AnimationOptions grounding = GetAnimationOptions(EAnimation.normal_Grounded);
        _crossFade(grounding);
        mMoveSpeed = 0;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ExitState_NormalGrounded(fsm.Machine.State s)
    {
        mbIsGrounding = false;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void UpdateState_NormalGrounded(fsm.Machine.State s)
    {
        AnimationOptions grounding = GetAnimationOptions(EAnimation.normal_Grounded);
        // While a skill is set, each frame interrupts it and clears the attack controller's cached
        // skill.
        if (mCurSkill != null)
        {
            mCurSkill.Interrupt();
            AttackCtrl.ClearCacheSkill();
        }
        if (!mkAnimationCtrl.IsPlaying(grounding.name))
        {
            mMachine.React((uint) EReaction.AnimationEnd);
        }
    }

    /// <summary>
    /// The enum is cast to uint to match EventCtrl's event ids; the same cast is used when firing.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SubscribeActorEvent(ActorEvent eEvent, EventCtrl.EventProcessFunc kFunc)
    {
        mkEventCtrl.SubscribeEvent((uint)eEvent, ref kFunc);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void UnsubscribeActorEvent(ActorEvent eEvent, EventCtrl.EventProcessFunc kFunc)
    {
        mkEventCtrl.UnSubscribeEvent((uint)eEvent, ref kFunc);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void JumpTouchGroundTrigger(AnimationEvent evt)
    {
    }

    /// <summary>
    /// Sets the destroy flag first, resets the battle state and destroys each controller that
    /// exists. It then removes the UI and shadow objects and fires AE_Destroy, passing this actor
    /// in the args, before the subclass hook runs.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    void OnDestroy()
    {
        mbIsDestroy = true;
        
        RecoverBattleState();
        if (MoveCtrl != null)
            MoveCtrl.Destroy();
        if (AttackCtrl != null)
            AttackCtrl.Destroy();
        if (BeattackedCtrl != null)
            BeattackedCtrl.Destroy();
        if (SkillEffectCtrl != null)
            SkillEffectCtrl.Destroy();
        if (AuraCtrl != null)
            AuraCtrl.Destroy();
        if (AvatarCtrl != null)
            AvatarCtrl.Destroy();

        mTm = null;

        Main.DestroyObjImmediate(mNameObject);
        Main.DestroyObjImmediate(mTitleObject);
        Main.DestroyObjImmediate(mVipObject);
        Main.DestroyObjImmediate(mBossObject); 

        if (mkUndetFootEffect != null)
            Destroy(mkUndetFootEffect);

        Destroy(mkShadowObject);

        mkEventCtrl.FireEvent((uint)ActorEvent.AE_Destroy, new CEventActorArgs(this));

        mBackupShaders.Clear();
        OnActorDestroy();

        // Only the local player's actor raises the client-wide destroy event.
        if(Game.GetInstance().LocalPlayerID.Equals(mUintID))
            ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_LOCALPLAYER_DESTROY, null);
    }

    /// <summary>
    /// Override point for subclasses; it runs after AE_Destroy has been fired.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected virtual void OnActorDestroy()
    { 
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void RecoverBattleState()
    {
        // Sets battle_state to zero, then pushes the change through UpdateBattleState.
        ActorAttribute.battle_state = (SafeInteger)int.Parse("0");
        UpdateBattleState();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    void OnDisable()
    {
        // Hides the shadow before listeners hear AE_Disable.
        ShadowEnable = false;
        mkEventCtrl.FireEvent((uint)ActorEvent.AE_Disable, null);
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    void OnEnable()
    {
        // Re-applies the current graphic level, because the object may have been disabled while
        // the level changed.
        Game.SetGameObjectGL(gameObject, GlobalSettings.GetInstance().GraphicLevel);
        mkEventCtrl.FireEvent((uint)ActorEvent.AE_Enable, null);
    }
    /// <summary>
    /// Turns the name into a ".prefab" asset path and packs name, except-bone and this object into
    /// the userData array. It uses the object Main has under "resources"+path if there is one;
    /// otherwise it loads asynchronously with _ModelAssetLoaded as the callback.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SwitchModel( string prefabName, string exceptBoneName)
    {
        prefabName = AssetManager.ConfirmAssetName(prefabName);

        prefabName += ".prefab";
        
        object[] arr = new object[3]{ prefabName, exceptBoneName, this.gameObject};

        UnityEngine.Object obj = Main.GetInstance().GetWeaponOrEquipmen("resources" + prefabName);
        if (obj != null)
        {
            _ModelAssetLoaded(obj, arr);
            return;
        }
        Game.GetInstance().MainInterface.GetAssetManager().LoadAssetAndDepend(prefabName, _ModelAssetLoaded, null, arr);
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SwitchModel(string prefabName)
    {
        SwitchModel(prefabName, "");
    }

    /// <summary>
    /// Load callback: applies the model with the packed arguments and stores the object in Main
    /// under the loaded name. It then unloads the bundle and its dependencies. Nothing happens if
    /// loading returned null.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    void _ModelAssetLoaded(string name, AssetBundle bundle, UnityEngine.Object obj, object userData)
    {
        if (obj != null)
        {
            object[] arr = userData as object[];
            _ModelAssetLoaded(obj, arr);
            Main master = Game.GetInstance().MainInterface;
            if (master != null)
            {
                master.AddWeaponOrEquipment(name, obj);
            }

            TnAssetLoader.SRemoveBundleAndDepend(name);
        }
    }
    /// <summary>
    /// Same cache-then-load path as SwitchModel once mbIsResLoaded is set; before that it starts a
    /// delayed-load coroutine on this actor.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SwitchWeapon(string prefabName, string bone)
    {
        prefabName = AssetManager.ConfirmAssetName(prefabName);

        prefabName += ".prefab";
        object[] arr = new object[3] { prefabName, bone, gameObject };

        if (mbIsResLoaded)
        {

            Main master = Game.GetInstance().MainInterface;
            UnityEngine.Object tempObj = master.GetWeaponOrEquipmen("resources" +prefabName );
            if (tempObj != null) 
            { 
                _WeaponAssetLoaded(tempObj, arr);
                return; 
            }
            Game.GetInstance().MainInterface.GetAssetManager().LoadAssetAndDepend(prefabName, _WeaponAssetLoaded, null, arr);
        }
        else
        {
            StartCoroutine(Game.GetInstance().MainInterface.GetAssetManager().LoadAssetAndDependDelay(prefabName, _WeaponAssetLoaded, null, arr));
        }
    }
    /// <summary>
    /// Walks up the parents, prepending each name. Example: root A, child B, leaf C give "A/B/C"; a
    /// null transform gives an empty string.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string GetTransformPath(Transform trans)
    {
        string rst = string.Empty;
        while (trans != null)
        {
            if (rst.Length == 0)
            {
                rst = trans.name;
            }
            else
            {
                rst = trans.name + "/" + rst;
            }
            trans = trans.parent;
        }
        return rst;
    }

    /// <summary>
    /// For each skinned renderer on target (except the named one), finds the renderer at the same
    /// relative path under source. It copies that renderer's mesh and materials and maps its bones
    /// to target transforms of the same name. Source is destroyed at the end.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void SwitchModel(GameObject target, GameObject source, string exceptBoneName)
    {
        SkinnedMeshRenderer[] skms = target.GetComponentsInChildren<SkinnedMeshRenderer>();
        foreach (SkinnedMeshRenderer skm in skms)
        {
            if (exceptBoneName != null && exceptBoneName.Length > 0 && skm.gameObject.name == exceptBoneName)
                continue;

            Transform trans = skm.GetComponent<Transform>();
            string path = GetTransformPath(trans);
            int idx = path.IndexOf("/");
            if (idx >= 0)
            {
                path = path.Substring(idx+1); // 去掉开始的那个
            }
            // Example: "Player/Body/Mesh" is looked up as "Body/Mesh" under source.
            Transform skmSource = source.transform.Find(path);
            if (skmSource == null)
                continue;
            
            SkinnedMeshRenderer skmS = skmSource.GetComponent<SkinnedMeshRenderer>();
            Transform[] arrayTransform = target.GetComponentsInChildren<Transform>();
            List<Material> lhmat = new List<Material>();
            List<Transform> lbt = new List<Transform>();
            lhmat.AddRange(skmS.materials);
            
            foreach (Transform bone in skmS.bones)
            {
                // The first target transform with a matching name wins; bones with no match are
                // dropped, so the bone list can be shorter than the source's.
                foreach (Transform t in arrayTransform)
                {
                    if (t.name == bone.name)
                    {
                        lbt.Add(t);
                        break;
                    }
                }
            }
            skm.sharedMesh = skmS.sharedMesh;
            skm.bones = lbt.ToArray();
            skm.materials = lhmat.ToArray();
        }
        Destroy(source);
    }

    /// <summary>
    /// Copies the weapon at boneName from goWeapon onto the same-named bone of target. Each missing
    /// piece destroys goWeapon, logs and returns. Mesh and skinned renderers are handled
    /// separately; bone children are then replaced with the source's children, and goWeapon is
    /// destroyed.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void SwitchWeapon(GameObject target, GameObject goWeapon, string boneName)
    {
        Actor other = target.GetComponent<Actor>();
        if (other == null)
        {
            UnityEngine.Object.Destroy(goWeapon);
            Debug.LogError( "Target Actor isn't exsit!"+ boneName );
            return;
        }
        
        Transform bone = ly.ui.UIManager.FindChildInHierarchy(target.transform, boneName);
        if (bone == null)
        {
            UnityEngine.Object.Destroy(goWeapon);
            Debug.LogError( "Target GameObject Bone isn't exsit!" + boneName );
            return;
        }
        Transform boneSource = ly.ui.UIManager.FindChildInHierarchy(goWeapon.transform, boneName);
        if (boneSource == null)
        {
            UnityEngine.Object.Destroy(goWeapon);
            Debug.LogError( "Source Weapon GameObject Bone isn't exsit!" + boneName);
            return;
        }
        bone.localPosition = boneSource.localPosition;
        bone.localRotation = boneSource.localRotation;
        bone.localScale = boneSource.localScale;

        Renderer meshRender = bone.GetComponent<Renderer>();
        MeshRenderer meshRd = meshRender as MeshRenderer;
        SkinnedMeshRenderer skm = meshRender as SkinnedMeshRenderer;

        if (meshRd != null)
        {
            MeshRenderer meshRenderSource = boneSource.GetComponent<MeshRenderer>();
            if (meshRenderSource == null)
            {
                UnityEngine.Object.Destroy(goWeapon);
                Debug.LogError( "Mesh Renderer not exsit.");
                return;
            }
            MeshFilter mshFt = bone.GetComponent<MeshFilter>();
            MeshFilter mshFtSource = boneSource.GetComponent<MeshFilter>();
            mshFt.mesh = mshFtSource.mesh;

            meshRd.materials = meshRenderSource.materials;

            if (other.weaponEffectRoot != null)
            {
                UnityEngine.Object.Destroy(other.weaponEffectRoot.gameObject);
            }
            // FindChild looks for the effect root among the weapon's direct children only.
            Transform tempWeaponEffectRoot = goWeapon.transform.FindChild("weapon_effect");
            if (tempWeaponEffectRoot != null)
            {
                tempWeaponEffectRoot.parent = (bone.parent);
                tempWeaponEffectRoot.transform.localPosition = Vector3.zero;
                tempWeaponEffectRoot.transform.localScale = Vector3.one;
                tempWeaponEffectRoot.transform.localRotation = Quaternion.identity;
            }
            // Assigned even when null, so the destroyed root is never referenced again.
            other.weaponEffectRoot = tempWeaponEffectRoot;
        }
        else if (skm != null)
        {
            SkinnedMeshRenderer skmS = skm;
            SkinnedMeshRenderer skmSource = boneSource.GetComponent<SkinnedMeshRenderer>();
            // 替换特效
            if (other.weaponEffectRoot != null)
            {
                UnityEngine.Object.Destroy(other.weaponEffectRoot.gameObject);
            }
            if (other.weaponEffectRoot2 != null)
            {
                UnityEngine.Object.Destroy(other.weaponEffectRoot2.gameObject);
            }
            Transform  tempWeaponEffectRoot = ly.ui.UIManager.FindChildInHierarchy(goWeapon.transform, "weapon_effect");

            if (tempWeaponEffectRoot != null)
            {
                if (tempWeaponEffectRoot.parent != null)
                {
                    // Searches the sibling branches under the effect root's grandparent for a
                    // second weapon_effect.
                    Transform tParent = tempWeaponEffectRoot.parent.parent;

                    if (tParent != null)
                    {
                        int chldCount = tParent.childCount;
                        for (int i = 0; i < chldCount; i++)
                        {
                            Transform chld = tParent.GetChild(i);
                            // Skips the branch that holds the primary effect root.
                            if (!tempWeaponEffectRoot.parent.IsChildOf(chld))
                            {
                                Transform chldWeaponEffect = ly.ui.UIManager.FindChildInHierarchy(chld, "weapon_effect");
                                if (chldWeaponEffect != null)
                                {
                                    Transform grandParent = skmS.rootBone.parent;
                                    // Needs at least two children because indexes 0 and 1 are
                                    // used. The second effect goes under whichever of the two does
                                    // not contain rootBone.
                                    if (grandParent.childCount > 1)
                                    {
                                        if (skmS.rootBone.IsChildOf(grandParent.GetChild(0)))
                                        {
                                            chldWeaponEffect.parent = skmS.rootBone.parent.GetChild(1);
                                        }
                                        else
                                        {
                                            chldWeaponEffect.parent = skmS.rootBone.parent.GetChild(0);
                                        }

                                        chldWeaponEffect.transform.localPosition = Vector3.zero;
                                        chldWeaponEffect.transform.localScale = Vector3.one;
                                        chldWeaponEffect.transform.localRotation = Quaternion.identity;
                                        other.weaponEffectRoot2 = chldWeaponEffect;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }

                // The primary effect root is attached at the renderer's root bone with its local
                // pose reset.
                tempWeaponEffectRoot.parent = skmS.rootBone;
                tempWeaponEffectRoot.transform.localPosition = Vector3.zero;
                tempWeaponEffectRoot.transform.localScale = Vector3.one;
                tempWeaponEffectRoot.transform.localRotation = Quaternion.identity;

                other.weaponEffectRoot = tempWeaponEffectRoot;
            }

            Transform[] arrayTransform = target.GetComponentsInChildren<Transform>();
            List<CombineInstance> combineBones = new List<CombineInstance>();
            List<Material> lhmat = new List<Material>();
            List<Transform> lbt = new List<Transform>();
            lhmat.AddRange(skmSource.materials);
            foreach (Transform bone3 in skmSource.bones)
            {
                // Null bone slots in the source are skipped, which also shortens the bone list.
                if (bone3 == null)
                    continue;

                foreach (Transform t in arrayTransform)
                {
                    if (t.name == bone3.name)
                    {
                        lbt.Add(t);
                        break;
                    }
                }
            }
            skmS.sharedMesh = skmSource.sharedMesh;

            skmS.bones = lbt.ToArray();
            skmS.materials = lhmat.ToArray();
        }

        
        other.AvatarCtrl.SwitchWeaponFaceLevel(other.weaponFaceLevel);

        // GetChild(0) is used because clearing the parent removes the child from the list; the
        // loop ends when the bone is empty.
        while (bone.childCount > 0)
        {
            Transform child = bone.GetChild(0);
            child.parent = null;
            UnityEngine.Object.Destroy(child.gameObject);
        }
        while (boneSource.childCount > 0)
        {
            Transform child = boneSource.GetChild(0);

            // Local values are saved first, because setting parent keeps the world pose and would
            // change them.
            Vector3 pos = child.localPosition;
            Quaternion rotation = child.localRotation;
            Vector3 scale = child.localScale;

            // Reparenting removes the child from boneSource, which is what ends the loop.
            child.parent = bone;
            
            child.localPosition = pos;
            child.localRotation = rotation;
            child.localScale = scale;
        }
        UnityEngine.Object.Destroy(goWeapon);

        // Runs the Visible setter again with its current value, after the new children are
        // attached.
        other.Visible = other.Visible;

    }
}
