/// <summary>
/// Names of the codes that Actor.InitStateMachine wires into an actor's state machine (events
/// 0 walk, 1 run, 2 jump, 3 victory, 5 end, 7 floatage, 8 beat back, 9 retrovert, 11 dead,
/// 12 relive, 14 touch ground, 17 move attack, 18 defend back; states 2 attacking, 3 being hit,
/// 10 thrown away) and of the actor's update-limit bits.
/// </summary>
public enum StateInput
{
    EIN_Floatage = 7,
    EIN_BeatBack = 8,
    EIN_Retrovert = 9,
    EIN_Dead = 11,
    EIN_Relive = 12,
    EIN_DefendBack = 18,
}

public enum EReaction
{
    AnimationEnd = 5,
    React_MoveAttackBack = 5,
    FallDownToDeath = 11,
    TouchGround = 14,
}

public enum EJumpState
{
    AS_JUMP = 2,
}

public enum EState
{
    Exp = 10,
}

public enum FSM_STATE
{
    S_BEHIT_BACK = 3,
}

public enum AutoState
{
    Skill = 2,
}

public class ActorBaseFSM
{
    public enum Command
    {
        Idle = 5,
        Move = 17,
    }
}

/// <summary>Bits of Actor.mUpdateFlag: a part of the actor runs only while its bit is set.</summary>
public enum UpdateLimit : uint
{
    MOVEMENT = 1 << 0,
    ANIMATION = 1 << 1,
    MOVECTRL = 1 << 2,
    ATTACKCTRL = 1 << 3,
    BEATTACK = 1 << 4,
    SKILLCTRL = 1 << 5,
    AICTRL = 1 << 6,
    AURACTRL = 1 << 7,
    BATTLESTATE = 1 << 8,
}

/// <summary>Aura effect types that an attack or a move ends.</summary>
public enum AuraState : ushort
{
    Singing = 1,
}

/// <summary>Layer masks of the physics queries.</summary>
public enum EPhysicsFlag
{
    EPF_GroundMask = 1 << 0,
}

/// <summary>The icon flag of UIManager.ShowPlayerIcon: 0 friend, 1 enemy.</summary>
public static class OtherPlayer
{
    public static class EOtherPlayerType
    {
        public const byte FRIEND = 0;
        public const byte ENEMY = 1;
    }
}
