using System.Linq;
using System.Reflection;
using GameServer;
using ly;
using Xunit;

namespace Game.Tests.Teams
{
	/// <summary>Jobs 47–54: the battles that the team, arena and guild-war windows start, against the server stand-in.</summary>
	[Collection("Engine")]
	public class PvpTests : Pets.MainMapTest
	{
		const string UI = "UIRoot(Clone)/Camera/";

		// The arena manager and the character's detail listeners belong to the game of an earlier run (see TeamsTests).
		public PvpTests()
		{
			FieldInfo one = typeof(UIArenaMgr).GetFields(BindingFlags.Static | BindingFlags.NonPublic).First(f => f.FieldType == typeof(UIArenaMgr));
			if (one.GetValue(null) != null)
				System.GC.SuppressFinalize(one.GetValue(null));
			one.SetValue(null, null);
			typeof(DBActor).GetField("OnPlayerInfoCallback", BindingFlags.Static | BindingFlags.Public).SetValue(null, null);
		}

		// A box that an earlier arena battle left is opened from the ladder window.
		[Fact]
		public void TheArenaBoxGivesItsReward()
		{
			EnterWorld(28, c => Arena.BoxesOf(c)[1] = new zenvodor.protocol.ss2c.ReqLotteryBoxUpdate { loot_type = 1, status = 1, honor = 7, silver = 100 });
			Run("click CompetitiveBtn");
			Until(() => Shown("UIActivityWindow") && Says("怪物入侵"), "the competitive calendar");
			Run("click Activity2");
			Run("click EnterBtn");
			Until(() => Shown("UIArenaWindow"), "the arena window");
			Run("click ChallengeBtn");
			Until(() => Shown("UIChallengeWindow") && UnityEngine.GameObject.Find("RewardHonor").GetComponent<UILabel>().text == "7", "the ladder and its box");
			Run("click GetRewardBtn");
			Until(() => UIArenaMgr.GetInstance().RewardInfo.status == 2, "the opened box");
			Assert.Equal(5100, DBActor.LocalActorInfo.silver);
			lock (Server.Store)
				Assert.Empty(Arena.BoxesOf(Hero));
		}

		[Fact]
		public void AStarIsLitForItsStarStones()
		{
			TeamRecord wolves = null;
			EnterWorld(25, c =>
			{
				wolves = Team.Add(Server.Store, "Wolves", c);
				Team.StarStonesOf(c).Value = 15;
			});
			Run("click TeamButton");
			Until(() => Shown("UITeamWindow"), "the team window");
			Run("click " + UI + "UITeamWindow/Panel/PanelMember/PanelView/PanelTable/Item2/ButtonEnter");
			Until(() => Shown("UITeamBagWindow") && DBActor.LocalActorInfo.star_stone == 15, "the badge window and the stones");
			Run("click ButtonLight");
			Until(() => TeamManager.GetInstance().GetMyMemberInfo().star_level == 1, "the lit star");
			Assert.Equal(5, (int)DBActor.LocalActorInfo.star_stone);
			lock (Server.Store)
				Assert.Equal(1u, wolves.Stars[Hero]);
		}
	}
}
