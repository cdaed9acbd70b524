using GameServer;
using ly;
using zenvodor.app.activity;
using Xunit;

namespace Game.Tests.Teams
{
	/// <summary>The activities that the server runs (camp war, monster invasion, the cross-server war, a drink
	/// of stamina), entered from the calendar of the main map against the server stand-in.</summary>
	/// <summary>Plays from the main map activities that an operator opens.</summary>
	public abstract class ActivityTest : Pets.MainMapTest
	{
		/// <summary>The activity runs from now on, as the operator's line does have it; the client has heard of it.</summary>
		protected void OpenActivity(ActivityType type)
		{
			Activity.Start(Server, (ushort)type);
			Until(() => ActivityManager.GetInstance().GetActivityState((ushort)type) != null, "the open activity");
		}
	}

	[Collection("Engine")]
	public class EventTests : ActivityTest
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

		// The camp war that an operator opened is joined from the calendar; the warrior leaves combat and, with
		// the hp that its battles (the operator's, here) left it, is cured.
		[Fact]
		public void ACampWarriorLeavesCombatAndIsCured()
		{
			EnterWorld(40);
			OpenActivity(ActivityType.ACTIVITY_TYPE_CAMP_WAR);   // as the operator's line does
			PickCompetitive(5);
			Run("click EnterBtn");
			Until(() => Shown("UICampWarWindow") && Says("当前血量: 100/100"), "the camp war");
			Assert.Equal(1006u, ly.Game.GetInstance().CurSceneTypeID);

			Run("click ButtonAutoJoin");
			Until(() => CampWarManager.GetInstance().GetAutoJoinState() == 0, "out of combat");
			lock (Server.Store)
				Assert.Equal(0, Activity.Camps(Server.Store)[Hero].Combat);

			Activity.SetCampHp(Server, Hero, 40);
			Until(() => Says("当前血量: 40/100"), "the wound");
			Run("click ButtonCure");
			Until(() => Notice() != null, "the cure's price");
			Assert.Contains("200", Notice());
			Run("click OkBtn");
			Until(() => Says("当前血量: 100/100"), "the cure");
			lock (Server.Store)
				Assert.Equal(900, GameServer.Items.Of(Hero).Gold);
		}

		// The combat button names what a tap on it does: out of combat it joins, in combat it leaves.
		[Fact]
		public void TheCombatButtonNamesWhatItDoes()
		{
			EnterWorld(40);
			OpenActivity(ActivityType.ACTIVITY_TYPE_CAMP_WAR);   // as the operator's line does
			PickCompetitive(5);
			Run("click EnterBtn");
			Until(() => Shown("UICampWarWindow") && Says("当前血量: 100/100"), "the camp war");
			Run("click ButtonAutoJoin");
			Until(() => CampWarManager.GetInstance().GetAutoJoinState() == 0, "out of combat");
			Assert.Equal("参加战斗", Label("ButtonAutoJoin"));
			Run("click ButtonAutoJoin");
			Until(() => CampWarManager.GetInstance().GetAutoJoinState() == 1, "back in combat");
			Assert.Equal("退出战斗", Label("ButtonAutoJoin"));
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

		// An invader that an operator placed comes while the player stands in the invasion; the player walks into
		// it by a tap and fights it.
		[Fact]
		public void AnInvaderIsFought()
		{
			EnterWorld(25);
			PickCompetitive(1);
			Run("click EnterBtn");
			Until(() => Shown("UIDefendMainWindow"), "the invasion's main screen");
			uint obj = Activity.AddInvader(Server, 10002, 250, 250).Obj;   // as the operator's line does
			PortalColliderComponent portal = null;
			Until(() => (portal = System.Array.Find(UnityEngine.Object.FindObjectsOfType<PortalColliderComponent>(), p => p.TargetID == obj)) != null, "the invader");
			Tap(portal.transform.position);
			Until(() => portal == null && PlayerStart.Find("LabelLeftTimes").GetComponent<UILabel>().text == "9", "the invader gone, one fight fewer left");
			lock (Server.Store)
				Assert.Equal(1u, Activity.Battles(Hero).Value);
		}

		// In the tournament that an operator opened, a challenge is bought and matched with a second player who
		// waits for one; the match takes both into its battle, which a leave ends, and its result leads back to the field
		// with the challenge used. A second match, which the player waits for, keeps the camps of the first; a third player
		// who comes to it for its first match takes the other camp, and one who asks while only its own camp waits, waits.
		[Fact]
		public void TheTournamentMatchesAWaitingPlayerForABoughtChallenge()
		{
			EnterWorld(30);
			OpenActivity(ActivityType.ACTIVITY_TYPE_CROSS_SCORE_WAR);   // as the operator's line does
			using OtherPlayer bear = new OtherPlayer(Server, Seed("other", "Bear", 30));
			Ask(bear);
			Until(() => { lock (Server.Store) return Cross.Waiting(Server.Store).Contains(bear.Character); }, "the waiting player");
			EnterTournament();
			Run("click ButtonAddCount");
			Until(() => Notice() != null && Notice().Contains("5金币"), "the challenge's price");
			Run("click OkBtn");
			Until(() => Label("LabeRemainCount") == "1", "the bought challenge");
			Assert.Equal(95, DBActor.LocalActorInfo.bind_gold);
			Run("click ButtonRight");
			Until(() => Cross.Of(Hero).Camp == 1, "the match");
			lock (Server.Store)
				Assert.Empty(Cross.Waiting(Server.Store));
			Until(() => Notice() == null, "the match's room");
			Until(() => ly.Game.GetInstance().GetFSM().GetCurState() is PlayingPVDCrossState && Shown("UIInstanceWindow"), "the battle");
			lock (Server.Store)
				Assert.Equal(Hero.Scene, bear.Character.Scene);
			Rematch();
			Ask(bear);
			Until(() => { lock (Server.Store) return Cross.Waiting(Server.Store).Count == 0; }, "the second match");
			lock (Server.Store)
			{
				Assert.Equal(1, Cross.Of(Hero).Camp);
				Assert.Equal(0, Cross.Of(bear.Character).Camp);
			}
			Rematch();
			using OtherPlayer cat = new OtherPlayer(Server, Seed("cat", "Cat", 30));
			Ask(cat);
			Until(() => { lock (Server.Store) return Cross.Waiting(Server.Store).Count == 0; }, "the third match");
			lock (Server.Store)
				Assert.Equal(0, Cross.Of(cat.Character).Camp);
			Ask(bear);
			Until(() => { lock (Server.Store) return Cross.Waiting(Server.Store).Contains(bear.Character); }, "the waiting player of camp 0");
			cat.Send(new zenvodor.protocol.c2ss.ReqExitInstance().ToBin());   // gives up, then leaves
			cat.Send(new zenvodor.protocol.c2ss.ReqExitInstance().ToBin());
			Ask(cat);
			Until(() => { lock (Server.Store) return Cross.Waiting(Server.Store).Count == 2; }, "two of camp 0 waiting");

			// the player leaves its battle and waits for a new match with a bought challenge; the other player leaves too
			void Rematch()
			{
				Until(() => ly.Game.GetInstance().GetFSM().GetCurState().GetChild()?.GetID() == (uint)InstanceState.InPlay, "the fight");
				Run("click ExitInstanceBtn");
				Run("click OkBtn");
				Until(() => Shown("UIArenaRewardWindow") && DBActor.GetInstance().LastBattleResult != null, "the result");
				Run("click ExitInstBtn");
				Until(() => CrossServerState.GetState() != null && Shown("UICrossTournament") && Label("LabeRemainCount") == "0", "the tournament's field");
				bear.Send(new zenvodor.protocol.c2ss.ReqExitInstance().ToBin());
				Until(() => { lock (Server.Store) return bear.Character.Scene < Instance.kFirstInstance; }, "the other player's way out");
				Run("click ButtonAddCount");
				Run("click OkBtn");
				Until(() => Label("LabeRemainCount") == "1", "a new challenge");
				Run("click ButtonRight");
				Until(() => { lock (Server.Store) return Cross.Waiting(Server.Store).Contains(Hero); }, "the player waiting");
			}
		}

		static void Ask(OtherPlayer p)
		{
			p.Send(new zenvodor.protocol.c2ss.ReqCrossWarAddChallengeTimes { buy_count = 1 }.ToBin());
			p.Send(new zenvodor.protocol.c2ss.ReqCrossWarMatchPlayer { match_flag = 1 }.ToBin());
		}

		void EnterTournament()
		{
			PickCompetitive(3);
			Run("click EnterBtn");
			Until(() => Shown("UICrossTournament") && Label("LabeRemainCount") == "0", "the tournament");
		}

		// The free stamina's slot of the reward window names its package (32001) in the prefab only (art, not in the
		// repo), so the drink goes in as that slot's button sends it: the package's activity type.
		[Fact]
		public void StaminaIsDrunkWhileItsActivityIsOpen()
		{
			EnterWorld(25);
			Activity.Start(Server, (ushort)ActivityType.ACTIVITY_TYPE_DRINK_VP_FIRST);   // as the operator's line does
			Until(() => RewardManager.GetInstance().GetPackageInfo(32001) != null, "the free stamina");
			zenvodor.protocol.c2ss.ReqJoinActivity drink = new zenvodor.protocol.c2ss.ReqJoinActivity();
			drink.activity_type = RewardManager.GetInstance().GetPackageInfo(32001).gift_amount;
			Net.NetClient.GetInstance().SendData(drink.ToBin());
			Until(() => DBActor.LocalActorInfo.vp == 160, "the drink");
			lock (Server.Store)
				Assert.Equal(160, GameServer.Items.Of(Hero).Vp);
		}

		// A camp is bet on while an operator has betting open, with the silver of five shakes of the money tree at the
		// operator's VIP 10; a second player who bought a challenge is listed.
		[Fact]
		public void ACampIsBetOnWhileBettingIsOpen()
		{
			EnterWorld(30);
			Assert.Equal("Hero is VIP 10", Operator.Run(Server, "vip Hero 10"));
			Run("click ActivityBtn");
			Until(() => Shown("UIActivityWindow") && Says("摇钱树"), "the activities");
			Run("click UIRoot(Clone)/Camera/UIActivityWindow/ButtonGrid/Activity1");
			Run("click EnterBtn");
			Until(() => Shown("UIMoneyTreeWindow") && DBActor.LocalActorInfo.vip_level == 10, "the money tree");
			for (int i = 1; i <= 5; i++)
			{
				Run("click Button_OK");
				Until(() => DBActor.LocalActorInfo.money_tree_times == i, "a shake");
			}
			Assert.True(DBActor.LocalActorInfo.silver >= 1000000);
			Run("click UIRoot(Clone)/Camera/UIMoneyTreeWindow/Button_Close");

			OpenActivity(ActivityType.ACTIVITY_TYPE_CROSS_SCORE_WAR);   // as operators' lines would
			Cross.SetHallTime(Server, 600);
			using OtherPlayer bear = new OtherPlayer(Server, Seed("other", "Bear", 30));
			bear.Send(new zenvodor.protocol.c2ss.ReqCrossWarAddChallengeTimes { buy_count = 1 }.ToBin());
			Until(() => { lock (Server.Store) return Cross.Of(bear.Character).ChallengeTimes == 1; }, "the other player's challenge");
			EnterTournament();
			Until(() => CrossServerState.GetState() != null && CrossServerState.GetState().HallTime == 600, "the betting time");
			int silver = DBActor.LocalActorInfo.silver;
			Run("click ButtonGuess");
			Until(() => Shown("UICrossTournamentGuess") && Says("Bear"), "the players to bet on");
			Run("click ButtonSupport");
			Run("click CheckboxCamp1");
			Run("click ButtonOK");
			Until(() => CrossServerState.GetState().mCurScoreInfo.guess_silver == 1000000, "the bet");
			lock (Server.Store)
			{
				Assert.Equal(1, Cross.Of(Hero).GuessCamp);
				Assert.Equal(silver - 1000000, GameServer.Items.Of(Hero).Silver);
			}
		}

		// The elimination's list, with the hero and Bear its players.
		Character EnterElimination()
		{
			Character bear = Seed("other", "Bear", 30);
			EnterWorld(30);
			OpenActivity(ActivityType.ACTIVITY_TYPE_CROSS_4_RANK_WAR);   // as operators' lines would
			Cross.SetStrong(Server, Hero, bear);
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

		// The ready room holds the camera still while its models stand; leaving the room frees it again.
		[Fact]
		public void TheCameraMovesAgainOnceTheRoomIsLeft()
		{
			EnterElimination();
			Run("click EnterReadyBtn");
			Until(() => Shown("UICrossEliminateReadyWindow") && CrossEliminateManager.GetInstance().RoomState == 1, "the room");
			Assert.False(ly.Game.GetInstance().MainInterface.GetCameraControl().enabled);
			Run("click CloseBtn");
			Until(() => Shown("UICrossEliminateListWindow") && !Shown("UICrossEliminateReadyWindow"), "the list again");
			Assert.True(ly.Game.GetInstance().MainInterface.GetCameraControl().enabled);
		}

		// The login window points the cross server at the server that the start names (this stand-in); leaving ends that
		// login and the home server takes the player back to the map it left.
		[Fact]
		public void TheTournamentIsEnteredByASecondLoginToTheCrossServer()
		{
			EnterWorld(30);
			OpenActivity(ActivityType.ACTIVITY_TYPE_CROSS_SCORE_WAR);   // as the operator's line does
			EnterTournament();
			Assert.True(Net.NetClient.CrossToggle);
			lock (Server.Store)
				Assert.Same(Hero, Server.Online(Cross.CrossAccount(Server.Store, Hero)).Character);
			Run("click ButtonClose");
			Assert.False(Net.NetClient.CrossToggle);
			Until(() => Shown("UIMainmapWindow") && ly.Game.GetInstance().CurSceneTypeID == 1001u, "the main map");
		}
	}
}
