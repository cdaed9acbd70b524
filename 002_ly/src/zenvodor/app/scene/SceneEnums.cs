// Enums of this data model, with the members that the callers name.
namespace zenvodor.app.scene
{
    // EnterScene.instance_rule_type.
    public enum InstanceRuleType
    {
        IRT_GENERAL = 0,
        IRT_ARENA = 1,
        IRT_CHALLENGE = 2,
        IRT_TEAM_CHALLENGE = 3,
        IRT_SEQUENCE = 4,
        IRT_TEAM_SEQUENCE = 5,
        IRT_GUILD_WAR = 6,
        IRT_CAMP_WAR = 7,
        IRT_CROSS_WAR = 8,
        IRT_CROSS_SYSTEM_WAR = 9,
        IRT_MONSTER_INVASION = 10,
        IRT_PREY = 11,
    }

    // Scene ids of the fake (client-drawn) scenes: those that the windows enter (the team's rank battle 2222 and
    // its instance 3333 in UITeamWindow, the city 1010 in UIMainmapWindow) and the two of CrossServerState.
    public enum ESceneFakeType
    {
        ESFT_TeamFake = 3333,
        ESFT_TeamFightingFake = 2222,
        ESFT_ChatRoomFake = 1010,
        ESFT_ChallengeFake = 1008,
        ESFT_ChallengeTeamFake = 1009,
        ESFT_YWFake1 = 1014,
    }
}
