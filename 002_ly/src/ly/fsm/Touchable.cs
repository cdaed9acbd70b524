namespace fsm
{
    /// <summary>
    /// Commands that touch and movement input send to an actor's state machine (codes of
    /// Actor.InitStateMachine). A dead actor's stand command is a code that no state takes.
    /// </summary>
    public class Touchable
    {
        public enum ECommand
        {
            CMD_WALK_TO_POSITION = 0,
            CMD_WALK_ALONT_DIR = 0,
            CMD_RUN_TO_POSITION = 1,
            CMD_RUN_ALONG_DIR = 1,
            CMD_REACH_DST = 4,
            CMD_REACT_STOP = 5,
            CMD_REACT_DEATH2NOTHING = 19,
            CMD_APPLY_SKILL = 15,
            CMD_APPLY_JUMP_ATTACK = 16,
        }
    }

    /// <summary>IDs of an actor's states (Actor.InitStateMachine).</summary>
    public enum StateID
    {
        SID_VICTORY = 9,
    }
}

namespace fsm.state
{
    public enum ENMStateID
    {
        EST_BEATTACK = 3,
    }
}
