// Enums of this data model, with the members that the callers name.
namespace zenvodor.app.quest
{
    public enum QuestRewardType
    {
        eReward_exp = 0,
        eReward_Coin = 1,
        eReward_BindCoin = 2,
        eReward_Money = 3,
        eReward_exploit = 4,
        eReward_Item = 5,
    }

    public enum QuestStatus
    {
        eStatus_Undo = 0,
    }
}
