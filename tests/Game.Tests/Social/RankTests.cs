using Xunit;

namespace Game.Tests.Social
{
	/// <summary>The rank window, opened from the main map, shows the level ranking that the server holds, and the
	/// player as not ranked where it holds no scores.</summary>
	[Collection("Engine")]
	public class RankTests : SocialTest
	{
		[Fact]
		public void TheLevelTabShowsOwnRankAndLevel()
		{
			GameServer.Account other = Server.Store.AddAccount("other", null, null);
			Server.Store.AddCharacter(other, "Elder", 1).Level = 30;
			EnterWorld();
			Run("click InfoBtn");
			Until(() => Shown("UIRankWindow"), "the rank window");
			Run("click Checkbox_Level");
			Until(() => PlayerStart.Find("Label_CurScore").GetComponent<UILabel>().text == "当前等级: 12", "the level ranking");
			Assert.Equal("当前排名:  2", PlayerStart.Find("Label_CurRank").GetComponent<UILabel>().text);
		}

		[Fact]
		public void TheFirstTabShowsThePlayerUnrankedWhereTheServerHoldsNoScores()
		{
			EnterWorld();
			Run("click InfoBtn");
			Until(() => PlayerStart.Find("Label_CurScore").GetComponent<UILabel>().text == "当前战力: 0", "the power ranking");
			Assert.Equal("当前排名:  未上榜", PlayerStart.Find("Label_CurRank").GetComponent<UILabel>().text);
		}
	}
}
