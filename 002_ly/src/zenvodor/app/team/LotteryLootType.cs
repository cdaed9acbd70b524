// Enums of this data model, with the members that the callers name.
namespace zenvodor.app.team
{
    public enum LotteryLootType
    {
        LLT_TEAM_CHALLENGE = 1,
    }
}
