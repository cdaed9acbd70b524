using ly;
using UnityEngine;
using Xunit;

namespace Game.Tests.Social
{
	/// <summary>The goal window, opened from the main map, shows the goals that the server counts (told as they change), and a done goal's reward is drawn.</summary>
	[Collection("Engine")]
	public class GoalTests : SocialTest
	{
		[Fact]
		public void ADoneGoalsRewardIsDrawn()
		{
			EnterWorld();
			Assert.Equal("Hero is level 20", GameServer.Operator.Run(Server, "level Hero 20"));
			Until(() => Singleton<UIGoalMgr>.GetInstance().getInfos()[20001].reward_stat == 1, "the level's goal told");
			Run("click GoalBtn");
			Until(() => Shown("UIGoalWindow"), "the goal window");
			Assert.Equal("5级目标", PlayerStart.Find("lblTitle").GetComponent<UILabel>().text);
			GameObject item = PlayerStart.Find("GoalItem5001");
			Assert.True(item.transform.Find("sprFinish").gameObject.activeSelf);
			int gold = DBActor.LocalActorInfo.gold;

			Run("click btnGetReward");
			Until(() => Singleton<UIGoalMgr>.GetInstance().getInfos()[5001].reward_stat == 2, "the drawn reward");
			Assert.Equal(gold + 100, DBActor.LocalActorInfo.gold);
			Assert.False(item.transform.Find("btnGetReward").gameObject.activeSelf);
			Assert.Contains(5001u, GameServer.Goals.Drawn(Hero));

			Run("click btnRight");
			Assert.Equal("20级目标", PlayerStart.Find("lblTitle").GetComponent<UILabel>().text);
			Assert.True(PlayerStart.Find("GoalItem20001").transform.Find("btnGetReward").gameObject.activeSelf);
		}
	}
}
