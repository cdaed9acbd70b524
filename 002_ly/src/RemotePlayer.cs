/*
 * Configures a player that another client controls so that its controllers take their state from
 * network messages instead of local input. It also lists the player in the main interface's actor
 * status when the local player damages it.
 */
using UnityEngine;

using Skill = ly.Skill;

public class RemotePlayer : Player
{
    public RemotePlayer()
    {
    }

    /// <summary>
    /// Runs base setup first and then overrides the flags. Attack, movement, skill effect and aura
    /// state are received rather than sent or driven by input. Hit results are both sent and
    /// received, with the hit lock registered.
    /// </summary>
    protected override void InitCtrl()
    {
        base.InitCtrl();

        // the AttackCtrl
        AttackCtrl.mIsNeedAttackCheck = false;
        AttackCtrl.mIsSendMsg = false;
        AttackCtrl.mIsRecvMsg = true;
        AttackCtrl.mIsProcessInput = false;
        AttackCtrl.mIsSendRestoreAction = false;
        AttackCtrl.mIsUseMPCD = false;
        
        // the BeattackedCtrl
        BeattackedCtrl.mIsSendMsg = true;
        BeattackedCtrl.mIsRecvMsg = true;
        BeattackedCtrl.mIsProcessInput = false;
        BeattackedCtrl.RegisterLock();

        // the MoveCtrl
        MoveCtrl.SetProcessInput(false);
        MoveCtrl.SetReceiveNetMessage(true);
        MoveCtrl.SetSendNetMessage(false);

        // the SkillEffectCtrl
        SkillEffectCtrl.mIsSendMsg = false;
        SkillEffectCtrl.mIsRecvMsg = true;
        SkillEffectCtrl.mbIsLocalEffect = false;

        // the AvatarCtrl
        AvatarCtrl.mIsSendMsg = false;

        // the AuraCtrl
        AuraCtrl.mIsRecvMsg = true;
    }

    public override void OnResLoaded()
    {
        base.OnResLoaded();

    }

    /// <summary>
    /// After base handling, adds this player to the status list only when the damage has a source
    /// whose UID equals the local player ID. Damage without a source is skipped.
    /// </summary>
    public override void Beattacked(Skill.Damage dam)
    {
        base.Beattacked(dam);

        // 黄光箭头
        if (null != dam.src && dam.src.UID.Equals(veltalix.Game.GetInstance().LocalPlayerID))
        {
            veltalix.Game.GetInstance().MainInterface.ActorStatus.Add(this);
        }
    }
}
