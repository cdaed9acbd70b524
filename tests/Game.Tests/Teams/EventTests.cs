using GameServer;
using ly;
using zenvodor.app.activity;
using Xunit;

namespace Game.Tests.Teams
{
	/// <summary>Jobs 55–57: the activities that the server runs (camp war, monster invasion, the cross-server war, a drink
	/// of stamina), entered from the calendar of the main map against the server stand-in.</summary>
	[Collection("Engine")]
	public class EventTests : Pets.MainMapTest
	{
		[Fact]
		public void TheCampWarIsClosedUntilTheServerRunsIt()
		{
			EnterWorld(40);
			PickCompetitive(5);
			Run("click EnterBtn");
			Until(() => Says("活动还未开启"), "the closed activity's message");
			Assert.False(Shown("UICampWarWindow"));
		}

		[Fact]
		public void ACampWarriorLeavesCombatAndIsCured()
		{
			lock (Server.Store)
				Activity.Open(Server.Store).Add((ushort)ActivityType.ACTIVITY_TYPE_CAMP_WAR);
			EnterWorld(40, c => Activity.Camps(Server.Store)[c] = new CampWarRecord { Camp = 1, Hp = 40 });
			PickCompetitive(5);
			Run("click EnterBtn");
			Until(() => Shown("UICampWarWindow") && Says("当前血量: 40/100"), "the camp war");
			Assert.Equal(1006u, ly.Game.GetInstance().CurSceneTypeID);

			Run("click ButtonAutoJoin");
			Until(() => CampWarManager.GetInstance().GetAutoJoinState() == 0, "out of combat");
			lock (Server.Store)
				Assert.Equal(0, Activity.Camps(Server.Store)[Hero].Combat);

			Run("click ButtonCure");
			Until(() => Notice() != null, "the cure's price");
			Assert.Contains("200", Notice());
			Run("click OkBtn");
			Until(() => Says("当前血量: 100/100"), "the cure");
			lock (Server.Store)
				Assert.Equal(900, GameServer.Items.Of(Hero).Gold);
		}

		[Fact]
		public void TheMonsterInvasionIsEnteredAndLeft()
		{
			EnterWorld(25);
			PickCompetitive(1);
			Run("click EnterBtn");
			Until(() => Shown("UIDefendMainWindow"), "the invasion's main screen");
			Assert.Equal(1005u, ly.Game.GetInstance().CurSceneTypeID);
			Run("click ExitBtn");
			Until(() => Shown("UIMainmapWindow") && !Shown("UIDefendMainWindow"), "the town");
			lock (Server.Store)
				Assert.Equal(1001u, Hero.Scene);
		}

		// The invader's trigger box is in its prefab (art, not in the repo): the engine tells its portal that the player
		// walked in.
		[Fact]
		public void AnInvaderIsFought()
		{
			lock (Server.Store)
				Activity.Invaders(Server.Store).Add(new Invader { Obj = 7, Type = 10002, X = 250, Y = 250 });
			EnterWorld(25);
			PickCompetitive(1);
			Run("click EnterBtn");
			PortalColliderComponent portal = null;
			Until(() => (portal = System.Array.Find(UnityEngine.Object.FindObjectsOfType<PortalColliderComponent>(), p => p.TargetID == 7)) != null, "the invader");
			Actor me = ly.Game.GetInstance().GetLocalPlayer();
			me.gameObject.layer = UnityEngine.LayerMask.NameToLayer("Player");
			portal.SendMessage("OnTriggerEnter", me.GetComponent<UnityEngine.Collider>());
			Until(() => portal == null && PlayerStart.Find("LabelLeftTimes").GetComponent<UILabel>().text == "9", "the invader gone, one fight fewer left");
			lock (Server.Store)
				Assert.Equal(1u, Activity.Battles(Hero).Value);
		}

		[Fact]
		public void TheTournamentMatchesAWaitingPlayer()
		{
			Character bear = Seed("other", "Bear", 30);
			lock (Server.Store)
			{
				Activity.Open(Server.Store).Add((ushort)ActivityType.ACTIVITY_TYPE_CROSS_SCORE_WAR);
				Cross.Waiting(Server.Store).Add(bear);
			}
			EnterWorld(30, c => Cross.Of(c).ChallengeTimes = 3);
			PickCompetitive(3);
			Run("click EnterBtn");
			Until(() => Shown("UICrossTournament") && PlayerStart.Find("LabeRemainCount").GetComponent<UILabel>().text == "3", "the tournament and its challenges");
			Run("click ButtonRight");
			Until(() => Cross.Of(Hero).Camp == 1, "the match");
			lock (Server.Store)
				Assert.Empty(Cross.Waiting(Server.Store));
			Until(() => Notice() == null, "the match's room");
		}

		// The free stamina's slot of the reward window names its package (32001) in the prefab only (art, not in the
		// repo), so the drink goes in as that slot's button sends it: the package's activity type.
		[Fact]
		public void StaminaIsDrunkWhileItsActivityIsOpen()
		{
			lock (Server.Store)
				Activity.Open(Server.Store).Add((ushort)ActivityType.ACTIVITY_TYPE_DRINK_VP_FIRST);
			EnterWorld(25);
			Until(() => RewardManager.GetInstance().GetPackageInfo(32001) != null, "the free stamina");
			zenvodor.protocol.c2ss.ReqJoinActivity drink = new zenvodor.protocol.c2ss.ReqJoinActivity();
			drink.activity_type = RewardManager.GetInstance().GetPackageInfo(32001).gift_amount;
			Net.NetClient.GetInstance().SendData(drink.ToBin());
			Until(() => DBActor.LocalActorInfo.vp == 160, "the drink");
			lock (Server.Store)
				Assert.Equal(160, GameServer.Items.Of(Hero).Vp);
		}

		[Fact]
		public void ACampIsBetOnWhileBettingIsOpen()
		{
			Character bear = Seed("other", "Bear", 30);
			lock (Server.Store)
			{
				Activity.Open(Server.Store).Add((ushort)ActivityType.ACTIVITY_TYPE_CROSS_SCORE_WAR);
				Cross.HallTime(Server.Store).Value = 600;
				Cross.Of(bear).Score = 5;
			}
			EnterWorld(30, c => { Cross.Of(c).Camp = 1; GameServer.Items.Of(c).Silver = 2000000; });
			PickCompetitive(3);
			Run("click EnterBtn");
			Until(() => Shown("UICrossTournament") && CrossServerState.GetState() != null && CrossServerState.GetState().HallTime == 600, "the tournament");
			Run("click ButtonGuess");
			Until(() => Shown("UICrossTournamentGuess") && Says("Bear"), "the players to bet on");
			Run("click ButtonSupport");
			Run("click CheckboxCamp1");
			Run("click ButtonOK");
			Until(() => CrossServerState.GetState().mCurScoreInfo.guess_silver == 1000000, "the bet");
			lock (Server.Store)
			{
				Assert.Equal(1, Cross.Of(Hero).GuessCamp);
				Assert.Equal(1000000, GameServer.Items.Of(Hero).Silver);
			}
		}

		// The elimination's list, with the hero and Bear its players.
		Character EnterElimination()
		{
			Character bear = Seed("other", "Bear", 30);
			lock (Server.Store)
				Activity.Open(Server.Store).Add((ushort)ActivityType.ACTIVITY_TYPE_CROSS_4_RANK_WAR);
			EnterWorld(30, c => Cross.Strong(Server.Store).AddRange(new[] { c, bear }));
			PickCompetitive(3);
			Run("click EnterBtn");
			Until(() => Shown("UICrossEliminateListWindow") && Says("Bear"), "the elimination's pairs");
			return bear;
		}

		[Fact]
		public void AnEliminationPlayerIsBetOn()
		{
			Character bear = EnterElimination();
			Run("click Player1Btn");
			Run("click SupportBtn");
			Until(() => CrossEliminateManager.GetInstance().GuessDatas.ContainsKey(bear.Id), "the bet");
			lock (Server.Store)
				Assert.Contains(bear.Id, Cross.Picks(Hero));
		}

		[Fact]
		public void AnEliminationPlayerEntersItsRoom()
		{
			Character bear = EnterElimination();
			Run("click EnterReadyBtn");
			Until(() => Shown("UICrossEliminateReadyWindow") && CrossEliminateManager.GetInstance().RoomState == 1, "the room");
			lock (Server.Store)
				Assert.Contains(Hero, Cross.InRoom(Server.Store));
		}

		// The login window points the cross server at the server that the start names (this stand-in).
		[Fact]
		public void TheTournamentIsEnteredByASecondLoginToTheCrossServer()
		{
			lock (Server.Store)
				Activity.Open(Server.Store).Add((ushort)ActivityType.ACTIVITY_TYPE_CROSS_SCORE_WAR);
			EnterWorld(30, c => Cross.Of(c).ChallengeTimes = 3);
			PickCompetitive(3);
			Run("click EnterBtn");
			Until(() => Shown("UICrossTournament") && PlayerStart.Find("LabeRemainCount").GetComponent<UILabel>().text == "3", "the tournament on the cross server");
			Assert.True(Net.NetClient.CrossToggle);
			lock (Server.Store)
				Assert.Same(Hero, Server.Online(Cross.CrossAccount(Server.Store, Hero)).Character);
			Run("click ButtonClose");
			Assert.False(Net.NetClient.CrossToggle);
		}
	}
}
