/// <summary>
/// Drives a non-player actor whose controllers switch among three roles: checked locally without
/// messages, mirrored from network messages, or checked locally while sending its own attacks,
/// moves and effects in GVE mode. InitCtrl and SwitchType both lead into DoInitCtrl, which rewrites
/// the same controller flags in every role, so the role applied last decides them all. The role
/// starts as RT_Local because no constructor sets it. ActiveAI lazily attaches a RobotAI, Kill
/// raises a robot-dead client event, and hits from the local player list the robot in the
/// interface's status list.
/// </summary>
public class Robot : Actor
{
    public enum RobotType
    {
        RT_Local,   // 机器人给本地玩家
        RT_Remote,  // 机器人给远程玩家
        RT_GVELocal,  // GVE 模式中本地玩家对应机器人
    };

    /// <summary>
    /// Holds its default of RT_Local, the enum's first value, until SwitchType writes it;
    /// SwitchType is the only method that does.
    /// </summary>
    private RobotType meRobotType;

    public RobotType CurRobotType
    {
        get { return meRobotType; }
    }

    public Robot()
    {

    }

    protected override void InitCtrl()
    {
        base.InitCtrl();

        DoInitCtrl();
    }

    /// <summary>
    /// Every case sets the same attack, hit, move and effect flags plus the aura receive flag, so a
    /// switch overwrites all of them. The cases differ in the hit lock and in aura handling:
    /// RT_Local and RT_GVELocal add aura 100000001 under this UID, while RT_Remote calls
    /// DelAuras(18).
    /// </summary>
    private void DoInitCtrl()
    {
        switch (meRobotType)
        {
            case RobotType.RT_Local:
                {
                    // the AttackCtrl
                    AttackCtrl.mIsNeedAttackCheck = true;
                    AttackCtrl.mIsSendMsg = false;
                    AttackCtrl.mIsRecvMsg = false;
                    AttackCtrl.mIsProcessInput = false;
                    AttackCtrl.mIsSendRestoreAction = false;

                    // the BeattackedCtrl
                    BeattackedCtrl.mIsProcessInput = false;
                    BeattackedCtrl.mIsSendMsg = false;
                    BeattackedCtrl.mIsRecvMsg = false;
                    BeattackedCtrl.UnRegisterLock();
                    // Only this role sets the flag; the other two clear it, so switching away
                    // stops the death send.
                    BeattackedCtrl.mIsSendDead = true;   // 发送一次死亡的消息给Server的Player

                    // the MoveCtrl
                    MoveCtrl.mIsProcessInput = false;
                    MoveCtrl.mIsSendMsg = false;
                    MoveCtrl.mIsRecvMsg = false;

                    // the SkillEffectCtrl
                    SkillEffectCtrl.mIsSendMsg = false;
                    SkillEffectCtrl.mIsRecvMsg = false;
                    SkillEffectCtrl.mbIsLocalEffect = true;

                    // the AuraCtrl
                    AuraCtrl.mIsRecvMsg = false;
                    AuraCtrl.AddAura(UID, 100000001);
                }
                break;
            // Mirrors a robot run elsewhere. There is no local attack check, state arrives through
            // attack, move, effect and aura messages, and hit results are sent and received with
            // the hit lock registered.
            case RobotType.RT_Remote:
                {
                    // the AttackCtrl
                    AttackCtrl.mIsNeedAttackCheck = false;
                    AttackCtrl.mIsSendMsg = false;
                    AttackCtrl.mIsRecvMsg = true;
                    AttackCtrl.mIsProcessInput = false;
                    AttackCtrl.mIsSendRestoreAction = false;

                    // the BeattackedCtrl
                    BeattackedCtrl.mIsProcessInput = false;
                    BeattackedCtrl.mIsSendMsg = true;
                    BeattackedCtrl.mIsRecvMsg = true;
                    BeattackedCtrl.RegisterLock();
                    BeattackedCtrl.mIsSendDead = false;

                    // the MoveCtrl
                    MoveCtrl.mIsProcessInput = false;
                    MoveCtrl.mIsSendMsg = false;
                    MoveCtrl.mIsRecvMsg = true;

                    // the SkillEffectCtrl
                    SkillEffectCtrl.mIsSendMsg = false;
                    SkillEffectCtrl.mIsRecvMsg = true;
                    SkillEffectCtrl.mbIsLocalEffect = false;

                    // the AuraCtrl
                    AuraCtrl.mIsRecvMsg = true;
                    AuraCtrl.DelAuras(18);
                }
                break;
            // Runs attack checks and local effects here like RT_Local, but sends attack, move and
            // effect messages and accepts hit and aura messages back. The hit lock stays
            // unregistered.
            case RobotType.RT_GVELocal:
                {
                    // the AttackCtrl
                    AttackCtrl.mIsNeedAttackCheck = true;
                    AttackCtrl.mIsSendMsg = true;
                    AttackCtrl.mIsRecvMsg = false;
                    AttackCtrl.mIsProcessInput = false;
                    AttackCtrl.mIsSendRestoreAction = false;

                    // the BeattackedCtrl
                    BeattackedCtrl.mIsProcessInput = false;
                    BeattackedCtrl.mIsSendMsg = true;
                    BeattackedCtrl.mIsRecvMsg = true;
                    BeattackedCtrl.UnRegisterLock();
                    BeattackedCtrl.mIsSendDead = false;

                    // the MoveCtrl
                    MoveCtrl.mIsProcessInput = false;
                    MoveCtrl.mIsSendMsg = true;
                    MoveCtrl.mIsRecvMsg = false;

                    // the SkillEffectCtrl
                    SkillEffectCtrl.mIsSendMsg = true;
                    SkillEffectCtrl.mIsRecvMsg = false;
                    SkillEffectCtrl.mbIsLocalEffect = true;

                    // the AuraCtrl
                    AuraCtrl.mIsRecvMsg = true;
                    AuraCtrl.AddAura(UID, 100000001); //GVE的怪物死亡时 占位Aura不要删除 不然播死亡区域效果时Aura会被删除
                }
                break;
        }


    }

    public void Update()
    {
        base.Update();
    }

    /// <summary>
    /// Creates the RobotAI on the first call whatever the flag is, so ActiveAI(false) still leaves
    /// a disabled AI in place; later calls only toggle Enabled.
    /// </summary>
    public void ActiveAI(bool active)
    {
        if (mAI == null)
            mAI = new RobotAI(this);

        mAI.Enabled = active;
    }

    /// <summary>
    /// Reapplies the controller flags only when the role really changes. On a fresh robot,
    /// SwitchType(RT_Local) does nothing because the role already defaults to RT_Local.
    /// </summary>
    public void SwitchType(RobotType eType)
    {
        if (eType != meRobotType)
        {
            meRobotType = eType;
            DoInitCtrl();
        }
    }

    /// <summary>
    /// Fires CE_ROBOTRDEAD with this UID after the base kill, whatever that kill returned, and then
    /// passes the base result through.
    /// </summary>
    public override bool Kill()
    {
        bool bRet = base.Kill();

        veltalix.ClientEventMgr.GetInstance().FireEvent(veltalix.ClientEvent.CE_ROBOTRDEAD, new veltalix.CEventObjectArgs(UID));

        return bRet;
    }

    /// <summary>
    /// Uses the walk animation options for move-to movement.
    /// </summary>
    public override AnimationOptions GetMoveToOptions()
    {
        return GetAnimationOptions(Actor.EAnimation.walk);
    }

    public override void OnResLoaded()
    {
        base.OnResLoaded();
    }

    /// <summary>
    /// After base handling, lists the robot in the status list only when the damage has a source
    /// whose UID equals the local player ID.
    /// </summary>
    public override void Beattacked(veltalix.Skill.Damage dam)
    {
        base.Beattacked(dam);

        // 黄光箭头
        if (null != dam.src && dam.src.UID.Equals(veltalix.Game.GetInstance().LocalPlayerID))
        {
            veltalix.Game.GetInstance().MainInterface.ActorStatus.Add(this);
        }
    }
}
