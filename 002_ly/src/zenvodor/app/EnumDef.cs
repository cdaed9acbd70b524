namespace zenvodor.app
{
    public class EnumDef
    {
        // The team's member lists by battle kind (TeamManager.mBattleMemberGroup), as the windows ask for them:
        // the team instance's 0, the rank battle's own 1 and its enemy 2.
        public enum TeamBattleType
        {
            TeamBattleType_ManorFight = 1,
            TeamBattleType_TeamSequnce = 0,
            TeamBattleType_ManorPKEnemy = 2,
        }

        public enum TeamApplyState
        {
            TeamApplyState_apply = 1,
            TeamApplyState_reviewing = 2,
        }
    }

    public class MSG
    {
        // Row of the notify-message table shown when gold runs short to reset a team instance.
        public const uint COST_NO_ENOUGH_USE_GOLD_RESET_INSTANCE_TEAMERROR = 99;

        public enum UNIT_TYPE
        {
            UT_PLAYER = zenvodor.app.unit.EUnitType.UNITTYPE_PLAYER,
            UT_MONSTER = zenvodor.app.unit.EUnitType.UNITTYPE_MONSTER,
        }

        // Game state-machine events; numbered above Game.EGameEvent so the two never meet.
        public enum EVENT
        {
            EVENT_DO_SCENE_PVE_READY = 1000,
        }
    }

    // Bits of ActorInfo.flags.
    [System.Flags]
    public enum ActorMyFlags : uint
    {
        NEWFLAG_HAVEN_PLAYER = 1,
    }
}
