/*
 * Sets up the locally controlled player on top of Player. It picks network flags for its
 * controllers by dungeon type, grants an aura on level-up, and blocks game input while frozen or
 * dizzy. It also owns a combo controller and an optional AI. OnResLoaded subscribes to the actor
 * database's level-up event and OnActorDestroy unsubscribes, both only when mbIsResLoaded is set,
 * so the two stay paired. Update hands the player's forward direction to the RockCommandSystem
 * singleton and steps that system after the base update.
 */
using UnityEngine;
using ly;
public class LocalPlayer : Player
{
    public ComboCtrl mkComboCtrl;
    protected override void InitCtrl()
    {
        base.InitCtrl();
        // The combo controller is built before the branch below because both branches set its
        // mIsSendMsg flag.
        mkComboCtrl = new ComboCtrl(this);
        mkComboCtrl.Init();
        // Training dungeons (Train, SceneTrain, BtTrain) run offline. Attack, movement, skill
        // effects and auras neither send nor receive network messages, and only death is still
        // sent. Aura 100000001 and a pre-battle aura for each inhesion skill are added locally.
        if (ly.Game.GetInstance().CurInstanceType == (int)ly.eDungeonType.Train ||
            ly.Game.GetInstance().CurInstanceType == (int)ly.eDungeonType.SceneTrain ||
            ly.Game.GetInstance().CurInstanceType == (int)ly.eDungeonType.BtTrain)
        {
            AttackCtrl.mIsNeedAttackCheck = true;
            AttackCtrl.mIsSendMsg = false;
            AttackCtrl.mIsRecvMsg = false;
            AttackCtrl.mIsProcessInput = true;
            AttackCtrl.mIsSendRestoreAction = false;
            BeattackedCtrl.mIsProcessInput = false;
            BeattackedCtrl.mIsSendMsg = false;
            BeattackedCtrl.mIsRecvMsg = false;
            BeattackedCtrl.mIsSendDead = true;
            MoveCtrl.SetProcessInput(true);
            MoveCtrl.SetReceiveNetMessage(false);
            MoveCtrl.SetSendNetMessage(false);
            MoveCtrl.mbSendRestoreMsg = false;
            SkillEffectCtrl.mIsSendMsg = false;
            SkillEffectCtrl.mIsRecvMsg = false;
            SkillEffectCtrl.mbIsLocalEffect = true;
            AuraCtrl.mIsRecvMsg = false;            
            AuraCtrl.AddAura(UID, 100000001);      
            mkComboCtrl.mIsSendMsg = false;
            var skills = ly.SkillManager.GetInstance().GetInhesionSkills();
            foreach (ly.DBSkillSev.SkillInfoSev skill in skills)
            {
                this.AddSkillAura(skill, true, ly.Aura.AuraTriggerType.AURA_TRIGGER_TYPE_PRE_BATTLE);  
            }
        }
        else
        {
            // Any other dungeon type runs networked. Attacks, hits, movement, skill effects and
            // combos send messages, while hits, movement and auras receive them. Both the attack
            // and beattacked controllers register skill moves. SetControlBySelf(true) repeats this
            // same set of flags.
            AttackCtrl.mIsNeedAttackCheck = true;
            AttackCtrl.mIsSendMsg = true;
            AttackCtrl.mIsRecvMsg = false;
            AttackCtrl.mIsProcessInput = true;
            AttackCtrl.mIsSendRestoreAction = false;
            AttackCtrl.RegisterSkillMove();
            BeattackedCtrl.mIsProcessInput = false;
            BeattackedCtrl.mIsSendMsg = true;
            BeattackedCtrl.mIsRecvMsg = true;
            BeattackedCtrl.RegisterSkillMove();
            MoveCtrl.SetProcessInput(true);
            MoveCtrl.SetReceiveNetMessage(true);
            MoveCtrl.SetSendNetMessage(true);
            MoveCtrl.mbSendRestoreMsg = true;
            SkillEffectCtrl.mIsSendMsg = true;
            SkillEffectCtrl.mIsRecvMsg = false;
            SkillEffectCtrl.mbIsLocalEffect = true;
            AuraCtrl.mIsRecvMsg = true;
            mkComboCtrl.mIsSendMsg = true;
        }
        // Avatar messages are sent in either mode.
        AvatarCtrl.mIsSendMsg = true;
        

    }

    public LocalPlayer()
    {

    }

    /// <summary>
    /// Switches the controllers to the networked setup used outside training; passing false changes
    /// nothing.
    /// </summary>
    public void SetControlBySelf(bool bBySelf)
    {
        if (bBySelf)
        {
            AttackCtrl.mIsNeedAttackCheck = true;
            AttackCtrl.mIsSendMsg = true;
            AttackCtrl.mIsRecvMsg = false;
            AttackCtrl.mIsProcessInput = true;
            AttackCtrl.mIsSendRestoreAction = false;
            AttackCtrl.RegisterSkillMove();
            BeattackedCtrl.mIsProcessInput = false;
            BeattackedCtrl.mIsSendMsg = true;
            BeattackedCtrl.mIsRecvMsg = true;
            BeattackedCtrl.RegisterSkillMove();
            MoveCtrl.SetProcessInput(true);
            MoveCtrl.SetReceiveNetMessage(true);
            MoveCtrl.SetSendNetMessage(true);
            MoveCtrl.mbSendRestoreMsg = true;
            SkillEffectCtrl.mIsSendMsg = true;
            SkillEffectCtrl.mIsRecvMsg = false;
            SkillEffectCtrl.mbIsLocalEffect = true;
            AuraCtrl.mIsRecvMsg = true;
            mkComboCtrl.mIsSendMsg = true;
        }
    }
    public void Update()
    {
        // StdForward is captured before base.Update runs, so the command system steps with the
        // facing the player had at the start of this frame.
        Singleton<RockCommandSystem>.GetInstance().StdForward = this.transform.forward;
        base.Update();        
        Singleton<RockCommandSystem>.GetInstance().Update();
    }
    public override void OnResLoaded()
    {       
        base.OnResLoaded();        
        ly.SkillManager.GetInstance().InitSkillOwner(this);
        ly.PetManager.GetInstance().InitSelfPet(this);
        // The level-up subscription depends on mbIsResLoaded, which OnActorDestroy checks again
        // before unsubscribing.
        if (mbIsResLoaded)
        {
            ly.DBActor dbActor = ly.DBManager.GetInstance().GetDB<ly.DBActor>();
            dbActor.OnLevelUpCallback += OnLevelup;
        }
    }
    public override ly.Skill GetSelfSkill(uint skillID)
    {
        return ly.SkillManager.GetInstance().GetSelfInitiSkill(skillID); 
    }
    protected override void InitSkillMap()
    {
        ly.SkillManager.GetInstance().InitSkillOwner(this);
    }
    #region 功能性状态
    /// <summary>
    /// Game input is switched off while frozen or dizzy and back on when either state ends. Each
    /// Enter must be matched by its Exit, or input stays off.
    /// </summary>
    protected override void EnterFreezeState()
    {
        ly.Game.GetInstance().EnableInput(false);
        base.EnterFreezeState();
    }
    protected override void ExitFreezeState()
    {
        ly.Game.GetInstance().EnableInput(true);
        base.ExitFreezeState();
    }
    protected override void EnterDizzyState()
    {
        ly.Game.GetInstance().EnableInput(false);
        base.EnterDizzyState();
    }

    protected override void ExitDizzyState()
    {
        ly.Game.GetInstance().EnableInput(true);
        base.ExitDizzyState();
    }
    #endregion
    #region AI

    /// <summary>
    /// Creates the PlayerAI on first use. SetAIEnable only toggles an existing AI, and GetAIEnable
    /// and GetAI report false and null until this has run.
    /// </summary>
    public void ActiveAI(bool active)
    {
        if (mAI == null)
        {
            mAI = new PlayerAI(this);
        }

        mAI.Enabled = active;
    }

    public void SetAIEnable(bool enable)
    {
        if (mAI != null)
        {
            mAI.Enabled = enable;
        }
    }



    public bool GetAIEnable()
    {
        return mAI != null && mAI.Enabled;
    }


    #endregion
    #region 升级事件
    /// <summary>
    /// Runs on each level-up of the local actor and adds aura 100000047 if the aura controller
    /// exists.
    /// </summary>
    protected void OnLevelup()
    {
        if (AuraCtrl != null)
        {
            AuraCtrl.AddAura(UID, 100000047);
        }
    }
    #endregion
    /// <summary>
    /// Tears down the combo controller and removes the level-up handler that OnResLoaded added.
    /// </summary>
    protected override void OnActorDestroy()
    {
        base.OnActorDestroy();
        if (mkComboCtrl != null)
        {
            mkComboCtrl.Destroy();
        }
        if (mbIsResLoaded)
        {
            ly.DBActor dbActor = ly.DBManager.GetInstance().GetDB<ly.DBActor>();
            dbActor.OnLevelUpCallback -= OnLevelup;
        }
    }
    public ly.AI GetAI()
    {
        return mAI;
    }    
}
