using GameServer;
using ly;
using zenvodor.app.activity;
using Xunit;

namespace Game.Tests.Console
{
	/// <summary>The console's jumps into the activities that the server runs, typed on the main map against the stand-in.</summary>
	[Collection("Engine")]
	public class ActivityConsoleTests : Teams.ActivityTest
	{
		[Fact]
		public void GuildwarJoinsTheGuildWarInItsScene()
		{
			EnterWorld(35);
			Run("console guildwar");
			Until(() => Shown("UIGuildWarWindow"), "the guild war");
			Assert.Equal(1007u, ly.Game.GetInstance().CurSceneTypeID);
		}

		[Fact]
		public void CampJoinsTheCampWarInItsScene()
		{
			EnterWorld(40);
			Run("console camp");
			Until(() => Shown("UICampWarWindow"), "the camp war");
			Assert.Equal(1006u, ly.Game.GetInstance().CurSceneTypeID);
			lock (Server.Store)
				Assert.True(Activity.Camps(Server.Store).ContainsKey(Hero));
		}

		[Fact]
		public void CrossOpensTheTournamentWhileTheServerRunsIt()
		{
			EnterWorld(30);
			OpenActivity(ActivityType.ACTIVITY_TYPE_CROSS_SCORE_WAR);   // as the operator's line does
			Run("console cross");
			Until(() => Shown("UICrossTournament"), "the tournament");
			Assert.Equal(1008u, ly.Game.GetInstance().CurSceneTypeID);
		}

		// The hall of fame is on the cross server; leaving it ends that login and the home server takes the player back.
		[Fact]
		public void HofShowsTheWinnersAndOneIsWorshipped()
		{
			Cross.AddWinner(Server, Seed("other", "Bear", 30));   // as the operator's line does
			EnterWorld(30);
			Run("console hof");
			Until(() => Shown("UICrossWorshipWindow") && Says("苹果0"), "the winner's place and server");
			Run("click ButtonWorship0");
			Until(() => Cross.Worshipped(Hero).Contains(1), "the worship");
			Run("click ButtonClose");
			Until(() => Shown("UIMainmapWindow") && ly.Game.GetInstance().CurSceneTypeID == 1001u, "the main map");
		}

		// With no cross-server session, stopping it closes the one connection there is: the home server's.
		[Fact]
		public void StopcrossClosesTheConnection()
		{
			EnterWorld(30);
			Run("console stopcross");
			Until(() => { lock (Server.Store) return Server.Online(Server.Store.Accounts[0]) == null; }, "the closed connection");
		}
	}
}
