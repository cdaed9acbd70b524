/*
 * A monster actor whose controller flags decide which parts of attack, hit, movement, skill-effect
 * and aura handling it runs locally and which it sends or takes from messages. The constructor and
 * InitCtrl start with all of these flags off, and SetMonsterType then applies one of three flag
 * sets. The AI is created the first time ActiveAI is called, and freeze and dizzy states switch it
 * off and on again. In general instances, hits that deal damage are collected in mkAllDamage, and
 * death raises a client event carrying the monster's UID.
 */
using UnityEngine;
using System.Collections.Generic;
using ly;
using static ly.Skill;
using System.Runtime.CompilerServices;

public class Monster : Actor {
    public enum MonsterType
    {
        //怪物类型
        //服务器上怪物信息
        //客户端本地计算怪物信息
        //客户端接受计算怪物信息
        None,
        LocalMonster,
        RemoterMonster,
        GVELocalMonster
    }

    //战报处理
    public List<Damage> mkAllDamage;
    /// <summary>
    /// Starts as None, so a later SetMonsterType(None) returns early and leaves the flags as
    /// InitCtrl set them.
    /// </summary>
    MonsterType mMonsterType;

    #region 构造函数
    [MethodImpl(MethodImplOptions.NoInlining)]
    public Monster()
    {
        mkAllDamage = new List<Damage>();
        mMonsterType = MonsterType.None;
        // Inherited flag that this constructor sets to false for every monster.
        mbIsBeattackCountLimit = false;
    }
    #endregion
    #region  万恶的重载
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void InitCtrl()
    {
        // The base call runs first, so the false values below override whatever the base set up
        // for these controllers.
        base.InitCtrl();

        AttackCtrl.mIsNeedAttackCheck = false;
        AttackCtrl.mIsSendMsg = false;
        AttackCtrl.mIsRecvMsg = false;
        AttackCtrl.mIsProcessInput = false;
        AttackCtrl.mIsSendRestoreAction = false;

        BeattackedCtrl.mIsProcessInput = false;
        BeattackedCtrl.mIsSendMsg = false;
        BeattackedCtrl.mIsRecvMsg = false;
        BeattackedCtrl.mIsSendDead = false;

        MoveCtrl.mIsProcessInput = false;
        MoveCtrl.mIsSendMsg = false;
        MoveCtrl.mIsRecvMsg = false;

        SkillEffectCtrl.mIsSendMsg = false;
        SkillEffectCtrl.mIsRecvMsg = false;

        AuraCtrl.mIsRecvMsg = false;
    }
    #endregion

    [MethodImpl(MethodImplOptions.NoInlining)]
    new public void Update()
    {
        base.Update();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetMonsterType(MonsterType t)
    {
        // Setting the same type again is a no-op, so the flags and the restore and lock
        // registrations are not re-applied.
        if (mMonsterType == t)
        {
            return;
        }

        mMonsterType = t;

        switch (t)
        {
            // The monster runs its own attack checks and local skill effects and reports only its
            // death; no message is received and no input is processed.
            case MonsterType.LocalMonster:
                {
                    // These sets also write mIsSendUnderAttack, mbSendRestoreMsg and
                    // mbIsLocalEffect, which InitCtrl leaves alone. LocalMonster does not touch
                    // mIsUseMPCD or the beattacked restore and lock registrations, so those keep
                    // their earlier state.
                    AttackCtrl.mIsNeedAttackCheck   = true;
                    AttackCtrl.mIsSendMsg           = false; 
                    AttackCtrl.mIsRecvMsg           = false;
                    AttackCtrl.mIsProcessInput      = false;
                    AttackCtrl.mIsSendRestoreAction = false;
                    AttackCtrl.mIsSendUnderAttack   = false;

                    BeattackedCtrl.mIsProcessInput  = false;
                    BeattackedCtrl.mIsSendMsg       = false;
                    BeattackedCtrl.mIsRecvMsg       = false;
                    BeattackedCtrl.mIsSendDead      = true;

                    MoveCtrl.mIsProcessInput        = false;
                    MoveCtrl.mIsSendMsg             = false; 
                    MoveCtrl.mIsRecvMsg             = false;
                    MoveCtrl.mbSendRestoreMsg       = false;

                    SkillEffectCtrl.mIsSendMsg      = false; 
                    SkillEffectCtrl.mIsRecvMsg      = false;
                    SkillEffectCtrl.mbIsLocalEffect = true;

                    AuraCtrl.mIsRecvMsg             = false;
                }
                break;
            // Attacks, movement, skill effects and auras all come from received messages and no
            // attack check is done, while hit messages are both sent and received.
            case MonsterType.RemoterMonster:
                {
                    AttackCtrl.mIsNeedAttackCheck   = false;
                    AttackCtrl.mIsSendMsg           = false;
                    AttackCtrl.mIsRecvMsg           = true;
                    AttackCtrl.mIsProcessInput      = false;
                    AttackCtrl.mIsSendRestoreAction = false;
                    AttackCtrl.mIsSendUnderAttack   = false;
                    AttackCtrl.mIsUseMPCD           = false;

                    BeattackedCtrl.mIsSendMsg       = true;
                    BeattackedCtrl.mIsRecvMsg       = true;
                    BeattackedCtrl.mIsProcessInput  = false;
                    // Unregisters the restore handler that GVELocalMonster registers but keeps the
                    // lock, so switching from GVE to remote drops restore handling.
                    BeattackedCtrl.UnRegisterRestore();
                    BeattackedCtrl.RegisterLock();

                    MoveCtrl.mIsProcessInput        = false;
                    MoveCtrl.mIsSendMsg             = false;
                    MoveCtrl.mIsRecvMsg             = true;
                    MoveCtrl.mbSendRestoreMsg       = false;

                    SkillEffectCtrl.mIsSendMsg      = false;
                    SkillEffectCtrl.mIsRecvMsg      = true;
                    SkillEffectCtrl.mbIsLocalEffect = false;

                    AuraCtrl.mIsRecvMsg             = true;
                }
                break;
            // Mixes the two: the monster checks attacks and runs local skill effects, sends
            // skill-effect, restore-action and under-attack messages, and still receives attack,
            // movement and aura messages.
            case MonsterType.GVELocalMonster:
                {
                    AttackCtrl.mIsNeedAttackCheck   = true;
                    AttackCtrl.mIsSendMsg           = false;
                    AttackCtrl.mIsRecvMsg           = true;
                    AttackCtrl.mIsProcessInput      = false;
                    AttackCtrl.mIsSendRestoreAction = true;
                    AttackCtrl.mIsSendUnderAttack   = true;
                    AttackCtrl.mIsUseMPCD           = true;

                    BeattackedCtrl.mIsSendMsg       = true;
                    BeattackedCtrl.mIsRecvMsg       = true;
                    BeattackedCtrl.mIsProcessInput  = false;
                    BeattackedCtrl.RegisterRestore();
                    BeattackedCtrl.RegisterLock();

                    MoveCtrl.mIsProcessInput        = false;
                    MoveCtrl.mIsSendMsg             = false;
                    MoveCtrl.mIsRecvMsg             = true;
                    MoveCtrl.mbSendRestoreMsg       = false;

                    SkillEffectCtrl.mIsSendMsg      = true;
                    SkillEffectCtrl.mIsRecvMsg      = false;
                    SkillEffectCtrl.mbIsLocalEffect = true;

                    AuraCtrl.mIsRecvMsg             = true;
                }
                break;
            // MonsterType.None falls here and changes no flags, though mMonsterType is still set
            // to None.
            default:
                break;
        }
        
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ActiveAI(bool active)
    {
        // The AI is built the first time this is called, so SetAIEnable does nothing until
        // ActiveAI has run at least once.
        if (null == mAI)
        {
            mAI = new MonsterAI(this);
        }
        mAI.Enabled = active;

        if (!active)
        {
            Debug.Log("Monster.ActiveAI : active == false");
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetAIEnable(bool enable)
    {
        // With no AI yet this is silently skipped, which keeps the freeze and dizzy handlers below
        // from creating one.
        if (mAI != null)
        {
            mAI.Enabled = enable;
        }
    } 
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void EnterState_Death(fsm.Machine.State s)
    {
        // The base death handling runs before the event fires, so listeners of CE_MONSTERDEAD see
        // a monster that has already entered death.
        base.EnterState_Death(s);

        ClientEventMgr.GetInstance().FireEvent(ClientEvent.CE_MONSTERDEAD,
            new CEventObjectArgs(this.UID));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override bool MoveTo(Vector3 dst)
    {
        // Monsters always walk, and GetMoveToOptions below returns the walk animation to match.
        return this.WalkTo(dst);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override AnimationOptions GetMoveToOptions()
    {
        return GetAnimationOptions(Actor.EAnimation.walk);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void Beattacked(Damage dam)
    {
        base.Beattacked(dam);
        Game game = Game.GetInstance();
        // Hits dealt by the local player add this monster to the main interface's actor status
        // list.
        if (dam.src != null && dam.src.UID.Equals(Game.GetInstance().LocalPlayerID))
        {
            game.MainInterface.ActorStatus.Add(this);
        }
        if ((dam.DamageValue > 0) && (game.CurInstanceType == (byte)zenvodor.app.scene.InstanceRuleType.IRT_GENERAL))
        {
            // A zero SkillID only logs an error; the damage is still stored.
            if (0 == dam.SkillID)
            {
                Debug.LogError("Invalid Skill");
            }
            mkAllDamage.Add(dam);
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void EnterFreezeState()
    {
        // SetAIEnable(true) on exit turns the AI on regardless of its earlier state, so an AI
        // switched off with ActiveAI(false) before a freeze runs again after it; the dizzy pair
        // behaves the same way.
        this.SetAIEnable(false);
        base.EnterFreezeState();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void ExitFreezeState()
    {
        this.SetAIEnable(true);
        base.ExitFreezeState();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void EnterDizzyState()
    {
        SetAIEnable(false);
        base.EnterDizzyState();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void ExitDizzyState()
    {
        SetAIEnable(true);
        base.ExitDizzyState();
    }
}
