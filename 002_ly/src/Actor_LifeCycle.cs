/*
 * Holds an actor's layer and group setup, the teardown of its head-up displays, freezing, motion
 * state queries, movement commands and the start of ragdoll death. Movement requests store a
 * destination, direction and WalkMode on the actor and ask the state machine mMachine to react to
 * a command. Walk and run requests also count as accepted when the actor is already walking or
 * running. Freeze and UnFreeze work as a pair through mFreezeOp, mUpdateFlag and mFreezeTime,
 * pausing the animation controller and notifying the freeze and unfreeze listeners. Facing is kept
 * on the x axis: TurnDir points mTarget along plus or minus x and mirrors it through the sign of
 * localScale.x.
 */
using UnityEngine;
using System;
using zenvodor.app.unit;

public partial class Actor : MonoBehaviour, ly.IControlDelegate
{

    public byte Camp
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        get
        {
            return camp;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        set
        {
            camp = value;
        }
    }


    /// <summary>
    /// Sets the group and the layers that go with it, then decides whether this actor's attack
    /// effects are shown. The layer of the whole object comes from the unit type. The be-attacked
    /// trigger gets a per-group layer whose name joins a type prefix with the group's numeric
    /// value.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void SetGroup(EActorGroup g)
    {
        // 设置玩家所属阵营, 显示／隐藏 血条，显示～隐藏 头顶的icon
        string kLayerName = string.Empty;

        // player or monster group
        if (UnitType == EUnitType.UNITTYPE_USER || UnitType == EUnitType.UNITTYPE_SYSTEM)
        {
            kLayerName = "PlayerGroup";
            gameObject.layer = LayerMask.NameToLayer("Player");
        }
        else if (UnitType == EUnitType.UNITTYPE_MONSTER)
        {
            kLayerName = "MonsterGroup";
            gameObject.layer = LayerMask.NameToLayer("Monster");
        }

        // For a monster in group 2 the name becomes "MonsterGroup2". For a unit type matched by
        // neither branch the prefix stays empty and the name is just "2".
        kLayerName += (int)g;

        // beattack trigger layer
        if (mkBeattackTrigger != null)
        {
            // NameToLayer returns -1 for a name that has no layer, so the range check leaves the
            // trigger's layer unchanged when no such group layer is defined.
            int iLayer = LayerMask.NameToLayer(kLayerName);
            if (iLayer >= 0 && iLayer <= 31)
            {
                mkBeattackTrigger.gameObject.layer = iLayer;
            }
        }
        
        // Must follow the layer assignment above, since it copies gameObject.layer down to the
        // child renderers.
        UpdateShadowLayer();
        mGroup = g;


        this._setActorTextName();
        
        //设置特效显示 
        Actor kPlayer = ly.Game.GetInstance().GetLocalPlayer();
        // Effect visibility is adjusted only for actors other than the local player, and not at
        // all while there is no local player.
        if (kPlayer == null
            || kPlayer == this)
        {
            return;
        }

        // Allies of the local player follow the friends' effect setting; an actor in any other
        // group always shows its effects.
        if (this.Group == kPlayer.Group)
        {
            AttackCtrl.mbShowEffects = ly.GlobalSettings.GetInstance().ShowFriendsEffect;
        }
        else 
        {
            AttackCtrl.mbShowEffects = true;
        }

        if (AnimationCtrl != null)
        {
            AnimationCtrl.ShowEffects = AttackCtrl.mbShowEffects;
        }
    }

    /// <summary>
    /// Puts each active renderer on this object and its children on the actor's own layer.
    /// Renderers whose object is tagged STagTransparence keep the layer they already have.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void UpdateShadowLayer()
    {
        Renderer[] renders = gameObject.transform.GetComponentsInChildren<Renderer>();
        foreach (var one in renders)
        {
            if (one.gameObject.tag != Actor.STagTransparence)
            {
                one.gameObject.layer = this.gameObject.layer;
            }
        }
    }

    /// <summary>
    /// Assigning either true or false only re-runs UpdateShadowLayer; there is no getter.
    /// </summary>
    public bool EnableSimpleShadow
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        set
        {
            int layer = gameObject.layer;
            UpdateShadowLayer();
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void SetTag(string name)
    {
        gameObject.tag = name;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public int GetLayer()
    {
        return gameObject.layer;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public string GetTag()
    {
        return gameObject.tag;
    }

    /// <summary>
    /// Destroys the text mesh object, then the title, VIP and boss icon displays. Each field is set
    /// to null even when it already was, so a second call only repeats the null checks.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void ClearTextMesh()
    {
        if (null != mTm)
        {
            UnityEngine.Object.DestroyObject(mTm.gameObject);
        }
        mTm = null;
        ClearTitles();
        ClearVip();
        ClearBossIcon();
    }

    /// <summary>
    /// Destroys the boss icon root and drops the cached boss object, renderer and mBoss3d
    /// references along with it.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void ClearBossIcon()
    {
        if (null != mBossRoot)
        {
            UnityEngine.Object.DestroyObject(mBossRoot.gameObject);
        }

        mBossRoot = null;
        mBossObject = null;
        mBossMeshRender = null;
        mBoss3d = null;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void ClearTitles()
    {
        if (null != mTitleRoot)
        {
            UnityEngine.Object.DestroyObject(mTitleRoot.gameObject);
        }
        mTitleRoot = null;
        mAutoTitles = null;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void ClearVip()
    {
        if (null != mVipRoot)
        {
            UnityEngine.Object.DestroyObject(mVipRoot.gameObject);
        }
        mVipRoot = null;
        mVipMeshRender = null;
    }

    /// <summary>
    /// Shows or hides only the text mesh; titles, VIP and boss icons are left as they are.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void ActiveTextMesh(bool active)
    {
        if (null != mTm)
        {
            mTm.gameObject.SetActive(active);
        }
    }

    /// <summary>
    /// Tests whether any bit of flag is set in mUpdateFlag. After UnFreeze the mask is
    /// uint.MaxValue, so every bit passes. Freeze without a flag stores 0, so every test fails.
    /// Freeze(time, 2) lets bit 2 through, which keeps the animation controller running.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public bool NeedUpdate(uint flag)
    {
        return 0 != (mUpdateFlag & flag);
    }

    // 冻结 MonoBehavior
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void Freeze()
    {
        Freeze(mMemFreezeTime, 0);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void Freeze(uint flag)
    {
        Freeze(mMemFreezeTime, flag);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void Freeze(float time)
    {
        Freeze(time, 0);
    }

    /// <summary>
    /// Starts a freeze. It records the update mask and time and saves a copy of the current
    /// animation options together with the state's playback speed. It then pauses the animation
    /// controller unless bit 2 is allowed.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void Freeze(float time, uint flag)
    {
        // UnFreeze acts only when a freeze saved animation options; it then fires the unfreeze
        // listener and resets the time to 0. A freeze that saved none stays in place, so the Max
        // below keeps the longer time: an earlier 2.0 and a new 0.5 leave 2.0.
        UnFreeze();
        // The mask is replaced even when the earlier freeze was not ended.
        mUpdateFlag = flag;
        mFreezeTime = Mathf.Max(time, mFreezeTime);

        mbFreezing = true;
        if (null != mCurOp)
        {
            // A separate copy is kept so later changes to mCurOp do not alter what the freeze
            // saved. A non-null mFreezeOp is also what lets UnFreeze run.
            mFreezeOp = new AnimationOptions();
            mFreezeOp.Clone(mCurOp);

            // animation[name] gives null when no state has that name; in that case neither the
            // speed is saved nor the controller paused.
            AnimationState state = animation[mFreezeOp.name];
            if (state != null)
            {
                mFreezeOp.speed = state.speed;
                if (!NeedUpdate(2)
                    && null != mkAnimationCtrl)
                {
                    mkAnimationCtrl.Pause(true);
                }
            }
        }
        
        // 通知冻结监听者
        if (funcFreezeListener != null)
        {
            funcFreezeListener(mUpdateFlag);
        }
    }

    /// <summary>
    /// Ends a freeze that saved animation options. The unfreeze listener sees the old mask before
    /// it is reset. The freeze flag, time and mask then return to their unfrozen values, and the
    /// controller is unpaused.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void UnFreeze()
    {
        if (null == mFreezeOp)
        {
            return;
        }

        if (funcUnfreezeListener != null)
        {
            funcUnfreezeListener(mUpdateFlag);
        }
        mbFreezing = false;
        mFreezeTime = 0.0f;
        mUpdateFlag = uint.MaxValue;
        if (null != mkAnimationCtrl)
        {
            mkAnimationCtrl.Pause(false);
        }
        mFreezeOp = null;
    }

    /// <summary>
    /// Read-only here; SetGroup chooses the object's layer from it.
    /// </summary>
    public zenvodor.app.unit.EUnitType UnitType
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        get
        {
            return mUnitType;
        }
    }

    public fsm.Machine FSM
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        get
        {
            return mMachine;
        }
    }

    public zenvodor.app.unit.UnitID UID
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        get
        {
            return mUintID;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        set
        {
            mUintID = value;
        }
    }

    public byte IsCreaterOnline
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        get
        {
            return mIsCreaterOnline;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        set
        {
            mIsCreaterOnline = value;
        }
    }


    /// <summary>
    /// Returns mTarget, the transform that the direction and facing methods turn and mirror and
    /// whose position WalkTo and RunTo measure from.
    /// </summary>
    public Transform Trans
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        get
        {
            return mTarget;
        }
    }

    public EWalkMode WalkMode
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        get
        {
            return mWalkMode;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        set
        {
            mWalkMode = value;
        }
    }

    /// <summary>
    /// Setting the speed rescales the playing move animation at once. The walk clip is rescaled
    /// while walking, otherwise the run clip while running, and neither when the actor is doing
    /// neither.
    /// </summary>
    public float MoveSpeed
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        get
        {
            return mMoveSpeed;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        set
        {
            mMoveSpeed = value;
            if (mbWalking)
            {
                this.UpdateWalkAnimationSpeed();
            }
            else if (mbRunning)
            {
                this.UpdateRunAnimationSpeed();
            }
        }
    }

    public float Verticalspeed
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        get
        {
            return mVerticalSpeed;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        set
        {
            mVerticalSpeed = value;
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public bool IsWaiting()
    {
        return mbWaiting;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public bool IsWalking()
    {
        return mbWalking;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public bool IsRunning()
    {
        return mbRunning;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public bool IsJumping()
    {
        return mbIsJumping;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public bool IsNormalFalling()
    {
        return mbIsFalling;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public bool IsJumpAttacking()
    {
        return mbIsJumpAttacking;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public bool IsMoveAttacking()
    {
        return mbIsMoveAttacking;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public bool IsAttacking()
    {
        return mbIsAttacking;
    }

    /// <summary>
    /// Holds the last movement direction set by the movement and direction-changing methods. They
    /// normalize it, except Jump, which stores its argument as given.
    /// </summary>
    public Vector3 Direction
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        get
        {
            return mDir;
        }
    }

    /// <summary>
    /// Holds the last target given to WalkTo or RunTo, with MoveTo going through RunTo; it is kept
    /// even when the state machine refused.
    /// </summary>
    public Vector3 Destination
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        get
        {
            return mDst;
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void SetAI(ly.AI ai)
    {
        mAI = ai;
    }

    // 动作速度
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void UpdateRunAnimationSpeed()
    {
        AnimationState state = this.animation[runOp.name];
        // The playback rate scales with the actual move speed; for example, a move speed of 6 over
        // a standard speed of 4 plays at 1.5x. A standard speed of zero keeps the rate at 1.
        float scale = 1.0f;
        if (runOp.stdSpeed != 0.0f)
            scale = this.mMoveSpeed / runOp.stdSpeed;
        state.speed = scale;
    }

    /// <summary>
    /// Same scaling as the run clip: a move speed of 2 over a standard walk speed of 4 plays the
    /// walk at 0.5x.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void UpdateWalkAnimationSpeed()
    {
        AnimationState state = this.animation[walkOp.name];
        float scale = this.mMoveSpeed / walkOp.stdSpeed;
        state.speed = scale;
    }

    /// <summary>
    /// Returns the speed stored in the options for that animation, or 0 when the actor has no
    /// options for it.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public float GetMoveSpeed(EAnimation type)
    {
        AnimationOptions op = this.GetAnimationOptions(type);
        if (op == null)
        {
            return 0.0f;
        }
        else
        {
            return op.speed;
        }
    }

    /// <summary>
    /// Reads the dynamic hp rather than mbIsDead, so this and IsDead can disagree; it is true only
    /// when hp is exactly 0.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public bool IsDying()
    {
        return (int)mActorAttrDynamic.hp == 0;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public bool IsDead()
    {
        return mbIsDead;
    }

    /// <summary>
    /// Without a movement implementation the actor is treated as grounded.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public bool IsGrounded()
    {
        if (null == mMoveImpl)
        {
            return true;
        }
        return mMoveImpl.IsGrounded;
    }

    /// <summary>
    /// True during either the falling phase or the grounding phase.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public bool IsPlayingGrounded()
    {
        return mbIsFalling || mbIsGrounding;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public bool IsFalling()
    {
        return mbIsFalling;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public bool IsGrounding()
    {
        return mbIsGrounding;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public bool IsFallDown()
    {
        return mbIsFallDown;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public bool IsFloating()
    {
        return mbIsFloating;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public bool IsInit()
    {
        return mbInit;
    }

    /// <summary>
    /// Returns the clip length for the options registered under id, or 0 when there are none.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public float GetAnimationLength(EAnimation id)
    {
        AnimationOptions op = this.GetAnimationOptions(id);
        if (op == null)
        {
            return 0.0f;
        }
        return this.animation[op.name].length;
    }

    /// <summary>
    /// The name is lowercased before lookup, so it only matches a state whose name is all
    /// lowercase; an unknown name gives 0.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public float GetAnimationLength(string name)
    {
        name = name.ToLower();

        if (this.animation[name] != null)
        {
            return this.animation[name].length;
        }
        return 0.0f;

    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void SetCurSkill(ly.Skill skill)
    {
        mCurSkill = skill;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public ly.Skill GetCurSkill()
    {
        return mCurSkill;
    }

    /// <summary>
    /// Movement is interrupted before the dead check, so a dead actor still has its movement
    /// stopped. Stop then reports success without sending anything to the state machine.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public virtual bool Stop()
    {
        this.MoveCtrl.Interrupt();
        if (mbIsDead)
        {
            return true; //这里本来应该回返回false吧？fsm.ETick.TICK_FORBID_REACT，这里为了让TOUCH操作报只能继续
        }

        return mMachine.React((uint)fsm.Touchable.ECommand.CMD_REACT_STOP);
    }

    /// <summary>
    /// A dead actor is sent the death-to-nothing command instead of stop; WalkAlongStop and
    /// RunAlongStop both end here.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public virtual bool Stand()
    {
        if (mbIsDead)
        {
            return this.FSM.React((uint)fsm.Touchable.ECommand.CMD_REACT_DEATH2NOTHING);
        }

        return mMachine.React((uint)fsm.Touchable.ECommand.CMD_REACT_STOP);
    }

    /// <summary>
    /// Goes through mMoveImpl.SetPositionOnFloor; SetActorPositionXYZ passes the full vector to
    /// SetPosition instead.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void SetActorPositionXZ(Vector3 pos)
    {
        this.mMoveImpl.SetPositionOnFloor(pos);
    }

    // used to set position in the editor
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void SetActorPositionXYZ(Vector3 pos)
    {
        this.mMoveImpl.SetPosition(pos);
    }

    /// <summary>
    /// Snaps facing to plus or minus x from the horizontal part of dir. With dir (1, 5, 1) the y is
    /// dropped, the angle to x is 45 degrees and the actor faces plus x. A direction between 89 and
    /// 91 degrees from x, close to the z axis, leaves the facing unchanged.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected void SetActorDirXZ(Vector3 dir)
    {
        dir.y = 0.0f;
        float angle = Vector3.Angle(dir, Vector3.right);
        if (angle < 89.0f)
        {
            mTarget.forward = Vector3.right;
        }
        else if (angle > 91.0f)
        {
            mTarget.forward = -Vector3.right;
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected void SetActorDirXYZ(Vector3 dir)
    {
        mTarget.forward = dir;
    }

    /// <summary>
    /// A b of 1 faces plus x and makes localScale.x negative; a b of -1 faces minus x and makes it
    /// positive. Only the sign of the scale changes; its size is kept.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void TurnDir(sbyte b)
    {
        Vector3 forward = Vector3.right * b;
        Vector3 ls = mTarget.localScale;
        ls.x = Mathf.Abs(ls.x) * (b > 0 ? -1 : 1);
        mTarget.localScale = ls;
        mTarget.forward = forward;
    }

    /// <summary>
    /// Only the sign of dir.x matters. A direction whose x is within 0.000001 of zero, such as one
    /// straight along z, keeps the current facing.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void TurnDir(Vector3 dir)
    {
        if (Mathf.Abs(dir.x) > 0.000001f)
        {
            TurnDir(dir.x > 0.000001f ? (sbyte)1 : (sbyte)-1);
        }
    }

    /// <summary>
    /// Reports 1 when forward is less than 90 degrees from plus x and -1 otherwise, so exactly 90
    /// degrees counts as -1.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public sbyte GetActorDir()
    {
        float f = Vector3.Angle(mTarget.forward, Vector3.right);
        if (f < 90.0f)
        {
            return 1;
        }
        else
        {
            return -1;
        }
    }

    /// <summary>
    /// The mode and destination are stored before the state machine reacts, and they stay set when
    /// it refuses.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public virtual bool WalkTo(Vector3 dst)
    {
        WalkMode = EWalkMode.EWM_Dst;
        mDst = dst;
		
        bool ret = mMachine.React((uint)fsm.Touchable.ECommand.CMD_WALK_TO_POSITION);
        // An actor already walking counts as accepted even when the machine rejects the command,
        // so the new destination and direction are still taken on.
        ret = ret || mbWalking;

        if (ret)
        {
            // The direction is the horizontal offset to the target, normalized. If the target is
            // at the actor's position, Normalize leaves a zero vector.
            mDir = mDst - mTarget.position;
            mDir.y = 0.0f;
            mDir.Normalize();
        }

        return ret;
    }

    /// <summary>
    /// Walking requires the actor to be walking already or the machine to be able to take the walk
    /// command. It then also requires that no skill is current and that FlagOperate.HasFlag is
    /// false for battle_state with 1029.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public bool CanWalk()
    {
        if (mbWalking || mMachine.CanReact((uint)fsm.Touchable.ECommand.CMD_WALK_TO_POSITION))
        {
            return !zenvodor.app.unit.FlagOperate.HasFlag((int)ActorAttribute.battle_state, 1029) && mCurSkill == null;
        }
        return false;
    }

    /// <summary>
    /// Virtual; by default moving means running.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public virtual bool MoveTo(Vector3 dst)
    {
        return RunTo(dst);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public virtual bool RunTo(Vector3 dst)
    {
        WalkMode = EWalkMode.EWM_Dst;
        mDst = dst;

        bool ret = mMachine.React((uint)fsm.Touchable.ECommand.CMD_RUN_TO_POSITION);
        ret = ret || mbRunning;

        if (ret)
        {
            mDir = mDst - mTarget.position;
            mDir.y = 0;
            mDir.Normalize();
        }

        return ret;
    }

    /// <summary>
    /// Only allowed while the game reports being in an instance. Unlike WalkTo, the mode and
    /// direction change only when the request is accepted.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public virtual bool WalkAlong(Vector3 dir)
    {
        if (!ly.Game.GetInstance().IsInInstance())
        {
            return false;
        }
        bool ret = mMachine.React((uint)fsm.Touchable.ECommand.CMD_WALK_ALONT_DIR);
        ret = ret || mbWalking;

        if (ret)
        {
            WalkMode = EWalkMode.EWM_Dir;
            mDir = dir;
            mDir.Normalize();
        }

        return ret;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public virtual bool ReachDst()
    {
        return mMachine.React((uint)fsm.Touchable.ECommand.CMD_REACH_DST);
    }

    /// <summary>
    /// Works only while attacking and not jump attacking. The raw argument is compared with the
    /// stored normalized direction, so (2, 0, 0) against a stored (1, 0, 0) counts as a change and
    /// returns true, while the stored value stays (1, 0, 0).
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public bool ChangeMoveAttackDir(Vector3 dir)
    {
        if (mbIsAttacking && !mbIsJumpAttacking && this.mDir != dir)
        {
            this.mDir = dir;
            this.mDir.Normalize();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Rejects a zero vector and a direction exactly equal to the stored one. Otherwise it stores
    /// the direction normalized and turns the model toward the sign of its x.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public bool ChangeJumpDir(Vector3 dir)
    {
        if (this.mDir.Equals(dir) || dir.Equals(Vector3.zero))
        {
            return false;
        }
        this.mDir = dir;
        this.mDir.Normalize();

        this.TurnDir(dir);
        return true;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public virtual bool WalkAlongStop()
    {
        return Stand();
    }

    /// <summary>
    /// mMemDir is recorded before the machine reacts, whether or not the jump is accepted. The
    /// event sent is the jump state value itself rather than a Touchable command. The direction is
    /// stored without normalizing.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public virtual bool Jump(UnityEngine.Vector3 dir)
    {
        mMemDir = dir;
        bool ret = mMachine.React((uint)EJumpState.AS_JUMP);

        if (ret)
        {
            mDir = dir;
            WalkMode = EWalkMode.EWM_Dir;
        }

        return ret;
    }

    /// <summary>
    /// Same as WalkAlong but sends the run command and has no instance check.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public virtual bool RunAlong(Vector3 dir)
    {
        bool ret = mMachine.React((uint)fsm.Touchable.ECommand.CMD_RUN_ALONG_DIR);
        ret = ret || mbRunning;
        if (ret)
        {
            WalkMode = EWalkMode.EWM_Dir;
            mDir = dir;
            mDir.Normalize();
        }

        return ret;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public virtual bool RunAlongStop()
    {
        return Stand();
    }

    /// <summary>
    /// Looks up the actor's own skill by id. It sends the jump attack event when the command table
    /// lists the skill as a jump attack and the apply-skill event otherwise, and begins the skill
    /// only once the machine accepts.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public bool Attack(uint skillID)
    {
        ly.Skill skill = GetSelfSkill(skillID);
        if (skill == null)
        {
            return false;
        }
        ly.DBCommandList db = ly.DBManager.GetInstance().GetDB<ly.DBCommandList>();
        uint nEventID = (uint)fsm.Touchable.ECommand.CMD_APPLY_SKILL;
        if (db.GetSkillType(skillID) == ly.DBCommandList.Command.CmdType.CT_JumpAtk)
        {
            nEventID = (uint)fsm.Touchable.ECommand.CMD_APPLY_JUMP_ATTACK;
        }
        if (mMachine.React(nEventID))
        {
            skill.Begin();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Starts ragdoll death when a joint config exists. The animation controller is disabled and
    /// the character joints are enabled, and a rigidbody and a force are chosen for the push.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void BeginDeathPhysics()
    {
        if (null != mkCharacterJointConfig)
        {
            mbPhysicsDeath = true;
            if (null != mkAnimationCtrl)
            {
                mkAnimationCtrl.enabled = false;
            }

            mkCharacterJointConfig.EnableCharacterJoints(true);

            // calc force target
            int idx;
            if (null != mkCharacterJointConfig.mkAllJoint && mkCharacterJointConfig.mkAllJoint.Length > 0)
            {
                // Random.Range with int arguments excludes the upper bound, so idx runs from 0 to
                // Length, and that extra value selects the root body. With 4 joints, each joint
                // and the root each have a one-in-five chance.
                idx = UnityEngine.Random.Range(0, mkCharacterJointConfig.mkAllJoint.Length + 1);
                if (idx < mkCharacterJointConfig.mkAllJoint.Length)
                {
                    mkDeathFroceTarget = mkCharacterJointConfig.mkAllJoint[idx].rigidbody;
                }
                else
                {
                    mkDeathFroceTarget = mkCharacterJointConfig.RootRigidbody;
                    
                }
            }
            else
            {
                mkDeathFroceTarget = mkCharacterJointConfig.RootRigidbody;
            }

            // calc force size
            float fForceSize = 0.0f;
            // A last hit flagged as critical pushes harder: 2000 to 3000 instead of 1300 to 1700.
            if (mbLastIsCritic)
            {
                fForceSize = ly.Maths.Random_.Range(2000.0f, 3000.0f);
            }
            else
            {
                fForceSize = ly.Maths.Random_.Range(1300.0f, 1700.0f);
            }

            // final force
            mkDeathForce = (mkDeathForce != Vector3.zero ? mkDeathForce : -transform.forward) * fForceSize;

            // timer
            mkStopForceTimer.Reset(0.05f);
            mkDeathPhysicsStopTimer.Reset(3.0f);
        }
    }

    /// <summary>
    /// Turns the character joints off again when a joint config exists.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void StopTimerClick(ly.SingleTimer kTimer)
    {
         if (null != mkCharacterJointConfig)
         {
             mkCharacterJointConfig.EnableCharacterJoints(false);
         }
 

    }

    /// <summary>
    /// Clears mbPhysicsDeath, which BeginDeathPhysics set.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void StopForceTimerClick(ly.SingleTimer kTimer)
    {
        mbPhysicsDeath = false;
    }

    /// <summary>
    /// Virtual; forwards to the Kill overload with true.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public virtual bool Kill()
    {
        return Kill(true);
    }
}
