using System.Linq;
using System.Reflection;
using GameServer;
using ly;
using zenvodor.app.groupdef;
using UnityEngine;
using Xunit;

namespace Game.Tests.Teams
{
	/// <summary>Teams, instances, arena and events from the main map, as the start builds it, against the server stand-in.</summary>
	[Collection("Engine")]
	public class TeamsTests : Pets.MainMapTest
	{
		[Fact]
		public void ALowCharacterIsToldTheCityLevel()
		{
			EnterWorld(29);
			Run("click CityBtn");
			Until(() => Says("角色30级开放城市。"), "the city level message");
			Assert.False(Shown("UIPolisWindow"));
		}

		[Fact]
		public void TheCityOpensInItsFakeScene()
		{
			EnterWorld(30);
			Run("click CityBtn");
			Until(() => Shown("UIPolisWindow"), "the city window");
			lock (Server.Store)
				Assert.Equal(1010u, Hero.Scene);
		}

		[Fact]
		public void ACityBuildingIsBuiltAndItsIncomeDrawn()
		{
			EnterWorld(30);
			Run("click CityBtn");
			Until(() => Shown("UIPolisWindow") && PolisManager.GetInstance().GetPolisInfo().haved_draw_income_count == 1, "the city and its income");
			// the main building's model (building_template.csv's model_id, a row of Actor.csv) under the window's model root
			// (a frame after it is made, its Npc puts its name plate and task notice beside it)
			GameObject model = (GameObject)typeof(ly.ui.UIPolisWindow).GetField("MonsterObject", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(ly.ui.UIManager.GetInstance().GetWindow("UIPolisWindow"));
			Assert.NotNull(model);
			Assert.Same(PlayerStart.Find("MonsterRoot").transform, model.transform.parent);
			Run("click " + UI + "UIPolisWindow/Panel/PanelBuildingBottom/ButtonCommon");
			Until(() => PolisManager.GetInstance().GetPolisInfo().build_idxs[1] == 10100u, "the main building");
			Assert.Equal(4000, GameServer.Items.Of(Hero).Silver);
			Run("click " + UI + "UIPolisWindow/Panel/ButtonDraw");
			Until(() => PolisManager.GetInstance().GetPolisInfo().haved_draw_income_count == 0, "the drawn income");
			lock (Server.Store)
				Assert.Equal(0, Polis.Of(Hero).Incomes);
			// the city's package (10001) once for the one income
			Until(() => Says("封魔收获: 银币[ff0000]1000[-]") && DBActor.LocalActorInfo.silver == 5000, "the income's silver");
			Assert.Equal(5000, GameServer.Items.Of(Hero).Silver);
		}

		[Fact]
		public void TheFirstTarotCardIsTurned()
		{
			EnterWorld(15);
			Run("click ActivityBtn");
			Until(() => Shown("UIActivityWindow") && Says("占卜"), "the daily calendar");
			Run("click Activity4");
			Run("click EnterBtn");
			Until(() => Shown("UITarotWindow") && TarotManager.GetInstance().ActiveIdx == 0, "the tarot cards");
			Run("click " + UI + "UITarotWindow/Panel/PanelCard/TarotCard0/SpriteActiveEffect");
			Until(() => TarotManager.GetInstance().ActiveIdx == 1, "the next card");
			Until(() => ly.ui.UIManager.GetInstance().GetWindow("UITarotWindow").UIObject.transform.Find("Panel/PanelCard/TarotCard1/SpriteActiveEffect").gameObject.activeInHierarchy, "the next card active");
			Assert.Equal(1, TarotManager.GetInstance().ShowCount);
			lock (Server.Store)
				Assert.Contains(GameServer.Items.Of(Hero).Bag, it => it != null && it.Type == 111101u);
		}

		const string UI = "UIRoot(Clone)/Camera/";

		// The hall, arena and city managers subscribe to the game that made them: one run of the program makes them
		// once (an old one is dropped without its finaliser, which would unsubscribe from the new game),
		public TeamsTests()
		{
			foreach (System.Type t in new[] { typeof(UIHallMgr), typeof(UIArenaMgr), typeof(PolisManager) })
			{
				FieldInfo one = t.GetFields(BindingFlags.Static | BindingFlags.NonPublic).First(f => f.FieldType == t);
				if (one.GetValue(null) != null)
					System.GC.SuppressFinalize(one.GetValue(null));
				one.SetValue(null, null);
			}
			typeof(PolisManager).GetField("HasReqPolisInfo", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
			// so are the listeners of the character's details (the city window of an earlier run)
			typeof(DBActor).GetField("OnPlayerInfoCallback", BindingFlags.Static | BindingFlags.Public).SetValue(null, null);
		}

		// A second player (Bear) founds a team by its creation window's request.
		TeamRecord FoundOtherTeam(string name)
		{
			using (OtherPlayer bear = new OtherPlayer(Server, Seed("other", "Bear", 20)))
			{
				bear.Send(new zenvodor.protocol.c2ss.ReqTeamCreate { team_name = name }.ToBin());
				Until(() => { lock (Server.Store) return Team.Of(Server.Store).Exists(t => t.Leader == bear.Character); }, "the other team");
			}
			lock (Server.Store)
				return Team.Of(Server.Store).Find(t => t.Name == name);
		}

		TeamRecord MyTeam()
		{
			lock (Server.Store)
				return Team.Of(Server.Store).FirstOrDefault(t => t.Members.Contains(Hero));
		}

		// The team list, its creation window and a team named name: the team window follows.
		void CreateTeam(string name)
		{
			Run("click TeamButton");
			Until(() => Shown("UITeamListWindow"), "the team list");
			Run("click " + UI + "UITeamListWindow/Panel/ButtonCreate");
			Until(() => Shown("UITeamCreateWindow"), "the team creation window");
			Run("type Input_TeamName " + name);
			Run("click " + UI + "UITeamCreateWindow/Panel/ButtonCreate");
			Until(() => Shown("UITeamWindow"), "the team window");
		}

		// A function of the team window, by its row in team_function.csv (2: badges).
		void TeamFunction(int row)
		{
			Run("click " + UI + "UITeamWindow/Panel/PanelMember/PanelView/PanelTable/Item" + row + "/ButtonEnter");
		}

		// The created team's window stays open; a second player's application reaches the leader as a notice,
		// whose Go opens the applicants, one of whom the leader takes; the leader writes the notice and disbands the team.
		[Fact]
		public void ALeaderTakesAnApplicantWritesTheNoticeAndDisbands()
		{
			EnterWorld(20);
			CreateTeam("Wolves");
			Start.Frames(15);
			Assert.True(Shown("UITeamWindow"));
			using (OtherPlayer bear = new OtherPlayer(Server, Seed("other", "Bear", 20)))
			{
				bear.Send(new zenvodor.protocol.c2ss.ReqTeamApply { team_idx = MyTeam().Id }.ToBin());
				Until(() => MailManager.GetInstance().miNoticeNum == 1, "the application's notice");
				Run("click NoticeSystemBtn");
				Until(() => Shown("UINoticeSystemWindow"), "the notice window");
				Run("click ButtonGo");
				string applicant = UI + "UITeamInfoWindow/Panel/PageRoot/Page_1/PanelView/PanelTable/Item0000" + bear.Character.Id + "/";
				Until(() => Shown("UITeamInfoWindow") && TeamManager.GetInstance().GetApplyMemberList().ContainsKey(bear.Character.Id), "the applicant");
				Assert.Equal("Bear", Label(applicant + "Label_Name"));
				Run("click " + applicant + "RadioRoot/Checkbox_Add");
				Run("click Button_Confirm");
				Until(() => TeamManager.GetInstance().GetMemberInfo(bear.Character.Id) != null, "the new member");
				Assert.Contains(bear.Character, MyTeam().Members);
			}

			Run("click TeamButton");
			Until(() => Shown("UITeamWindow"), "the team window");
			Run("type " + UI + "UITeamWindow/Panel/PanelNotice/Input 周六集合");
			Run("click ButtonModifyNotice");
			Until(() => TeamManager.GetInstance().GetMyTeamInformation().notice == "周六集合", "the notice");
			Assert.Equal("周六集合", MyTeam().Notice);

			Run("click ButtonExit");
			Until(() => Notice() != null, "the leave confirmation");
			Run("click OkBtn");
			Until(() => TeamManager.GetInstance().GetMyTeamInformation() == null, "the team gone");
			Assert.Null(MyTeam());
		}

		// A rank battle with a second player's team is played in the team PvP state; leaving it gives it up, and
		// back in the rank window its box is opened.
		[Fact]
		public void ARankBattleLeavesABoxInTheRankWindow()
		{
			EnterWorld(20);
			Character bear = FoundOtherTeam("Bears").Leader;
			CreateTeam("Wolves");
			TeamFunction(0);
			Until(() => Shown("UITeamChallengeWindow"), "the rank battle window");
			Run("click ButtonMatch");
			Until(() => ly.Game.GetInstance().GetFSM().GetCurState() is PlayingGVDState && ly.Game.GetInstance().GetFSM().GetCurState().GetChild().GetID() == (uint)PlayingState.eInPlaying, "the battle");
			Assert.Contains(ly.Game.GetInstance().MainInterface.PlayerSet.Values.OfType<Robot>(), r => r.UID.obj_idx == bear.Id);
			Assert.Equal(4, MyTeam().ChallengeTimes);
			Run("click ExitInstanceBtn");
			Run("click OkBtn");
			Until(() => Shown("UIArenaRewardWindow"), "the result");
			Run("click ExitInstBtn");
			Until(() => Shown("UITeamChallengeWindow") && Says("Bears") && GameObject.Find("ButtonReward").GetComponent<UIImageButton>().isEnabled, "the rank window's box");
			Run("click ButtonReward");
			Until(() => Says("获得奖励"), "the opened box");
			lock (Server.Store)
				Assert.Empty(Arena.BoxesOf(Hero));
		}

		[Fact]
		public void ABoughtRankBattleTryIsPaidInBoundGoldFirst()
		{
			EnterWorld(20);
			CreateTeam("Wolves");
			TeamFunction(0);
			Until(() => Shown("UITeamChallengeWindow") && TeamManager.GetInstance().LeftChallengeBuyTime == 10, "the rank battle window");
			Run("click ButtonBuy");
			Until(() => Notice() != null && Notice().Contains("[c8c800]20[-]金币"), "the price");
			Run("click OkBtn");
			Until(() => TeamManager.GetInstance().LeftChallengeTime == 6, "the bought try");
			lock (Server.Store)
				Assert.Equal(80, GameServer.Items.Of(Hero).BindGold);
		}

		[Fact]
		public void TheTeamInstanceIsEntered()
		{
			EnterWorld(20);
			CreateTeam("Wolves");
			TeamFunction(1);
			Until(() => Shown("UITeamInstanceWindow") && Says("山贼老巢"), "the team instance window");
			Run("click " + UI + "UITeamInstanceWindow/PanelInstanceTable/Table/Item0/ButtonGo");
			Until(() => ly.Game.GetInstance().CurSceneTypeID == 20101u, "the instance");
			lock (Server.Store)
				Assert.Equal(20101u, Hero.Scene);
		}

		// A badge of an operator's mail is worn from the badge window's bag; with the team at the operator's level 2
		// (no battle here gives a team experience) it levels up.
		[Fact]
		public void AWornBadgeIsLevelledUp()
		{
			EnterWorld(20);
			CreateTeam("Wolves");
			Assert.Equal("mail sent to Hero", Operator.Run(Server, "mail Hero 徽章 英勇 70001 1"));
			Until(() => MailManager.GetInstance().miNoticeNum == 1, "the mail");
			Run("click NoticeSystemBtn");
			Until(() => Shown("UINoticeSystemWindow"), "the notice window");
			Run("click ButtonPick");
			Until(() => ItemManager.GetInstance().GetItemCount(70001) == 1, "the badge in the bag");
			Run("click TeamButton");
			Until(() => Shown("UITeamWindow"), "the team window");
			TeamFunction(2);
			Until(() => Shown("UITeamBagWindow"), "the badge window");
			Run("click " + UI + "UITeamBagWindow/Panel/PanelBag/PanelView/PanelTable/Page0/Item00");
			Run("click " + UI + "UIPropPopUpDlg/Panel/Panel/PanelButtons5/Button1");
			Until(() => TeamManager.GetInstance().GetMyMemberInfo().badge.badge_items[0] == 70001u && Says("英勇徽章[-] 1级"), "the worn badge");

			Assert.Equal(2, Team.SetLevel(Server, "Wolves", 2).Level);   // as the operator's line does
			Until(() => TeamManager.GetInstance().GetMyTeamInformation().level == 2, "the team's level");
			Run("click ButtonLevelup");
			Until(() => TeamManager.GetInstance().GetMyMemberInfo().badge.badge_items[0] == 70002u, "the levelled badge");
			Until(() => Says("英勇徽章[-] 2级") && Says("已达到最高等级"), "the levelled badge's name and its top level");
			lock (Server.Store)
				Assert.Equal(70002u, MyTeam().BadgesOf(Hero)[0]);
		}

		// A star is lit for the star stones that an operator gave (no battle's box here holds any).
		[Fact]
		public void AStarIsLitForItsStarStones()
		{
			EnterWorld(20);
			CreateTeam("Wolves");
			Team.SetStarStones(Server, Hero, 15);   // as the operator's line does
			TeamFunction(2);
			Until(() => Shown("UITeamBagWindow") && DBActor.LocalActorInfo.star_stone == 15, "the badge window and the stones");
			Run("click ButtonLight");
			Until(() => TeamManager.GetInstance().GetMyMemberInfo().star_level == 1, "the lit star");
			Assert.Equal(5, (int)DBActor.LocalActorInfo.star_stone);
			lock (Server.Store)
				Assert.Equal(1u, MyTeam().Stars[Hero]);
		}

		[Fact]
		public void AStarWithoutStarStonesIsRefused()
		{
			EnterWorld(20);
			CreateTeam("Wolves");
			TeamFunction(2);
			// the light button does nothing until the character's member info has come (with the team's data or the member list)
			Until(() => Shown("UITeamBagWindow") && TeamManager.GetInstance().GetMyMemberInfo() != null, "the badge window");
			Run("click ButtonLight");
			Until(() => Says("星石不足。"), "the star stone message");
		}

		[Fact]
		public void ALowCharacterIsToldTheTeamLevel()
		{
			EnterWorld(19);
			Run("click TeamButton");
			Until(() => Shown("UITeamListWindow"), "the team list");
			Run("click " + UI + "UITeamListWindow/Panel/ButtonCreate");
			Until(() => Shown("UITeamCreateWindow"), "the team creation window");
			Run("type Input_TeamName Wolves");
			Run("click " + UI + "UITeamCreateWindow/Panel/ButtonCreate");
			Until(() => Says("角色20级才能创建战队。"), "the team level message");
			Assert.Null(MyTeam());
		}

		[Fact]
		public void AListedTeamIsAppliedToAndTheApplicationCancelled()
		{
			EnterWorld(20);
			TeamRecord bears = FoundOtherTeam("Bears");
			Run("click TeamButton");
			Until(() => Says("Bears"), "the listed team");
			string op = UI + "UITeamListWindow/Panel/PanelView/PanelTable/Item00001/ButtonOp";
			Run("click " + op);
			Until(() => TeamManager.GetInstance().GetTeamInfo(bears.Id).is_apply == 1, "the application");
			lock (Server.Store)
				Assert.Contains(Hero, bears.Applicants);

			Run("click " + op);
			Until(() => TeamManager.GetInstance().GetTeamInfo(bears.Id).is_apply == 0, "the cancelled application");
			lock (Server.Store)
				Assert.Empty(bears.Applicants);
		}

		[Fact]
		public void AFullTeamHiddenByTheCanJoinBoxStaysHiddenWhenTheListIsRebuilt()
		{
			EnterWorld(20);
			TeamRecord bears = FoundOtherTeam("Bears");
			lock (Server.Store)
			{
				TeamRecord wolves = Team.Add(Server.Store, "Wolves", Seed("wolf", "Wolf", 20));
				wolves.Members.Add(Seed("cub1", "CubA", 20));
				wolves.Members.Add(Seed("cub2", "CubB", 20));
			}
			Run("click TeamButton");
			Until(() => Says("Wolves"), "the full team listed");
			const string Table = UI + "UITeamListWindow/Panel/PanelView/PanelTable";
			Run("click " + UI + "UITeamListWindow/Panel/Checkbox_ShowCanJoin");
			Assert.False(PlayerStart.Find(Table).transform.Find("Item00002").gameObject.activeSelf);
			// the application's answer rebuilds the list; the box is still checked
			Run("click " + Table + "/Item00001/ButtonOp");
			Until(() => TeamManager.GetInstance().GetTeamInfo(bears.Id).is_apply == 1, "the application");
			Assert.False(PlayerStart.Find(Table).transform.Find("Item00002").gameObject.activeSelf);
		}

		[Fact]
		public void TheCalendarKeepsALowCharacterOut()
		{
			EnterWorld(22);
			PickCompetitive(1);
			Run("click EnterBtn");
			Until(() => Says("等级不够，暂时不能进入"), "the activity level message");
			Assert.True(Shown("UIActivityWindow"));
		}

		// A second player's room is joined from the calendar's hall; the ready seat is heard by its leader, who
		// starts the room into its instance.
		[Fact]
		public void AHallRoomIsJoinedFromTheCalendarAndStartedByItsLeader()
		{
			EnterWorld(20);
			using (OtherPlayer bear = new OtherPlayer(Server, Seed("other", "Bear", 20)))
			{
				bear.Send(new zenvodor.protocol.c2ss.ReqGVEGroupCreate { bind_instance_scene_type_idx = 20201 }.ToBin());
				HallRoom room = null;
				Until(() => { lock (Server.Store) return (room = Hall.Of(Server.Store).Find(r => r.Leader == bear.Character)) != null; }, "the other player's room");
				PickCompetitive(0);
				Run("click EnterBtn");
				Until(() => Shown("UIHallWindow") && Says("等待中..."), "the hall and its room");

				Run("click RoomGrid0(Clone)");
				Until(() => Shown("UIRoomWindow") && Says("无尽武斗"), "the room");
				lock (Server.Store)
					Assert.Same(Hero, room.Seats[1]);
				Assert.Equal(bear.Character.Id, UIHallMgr.GetInstance().CurTeamInfo.member_info[0].char_idx);

				Run("click ReadyBtn");
				Until(() => UIHallMgr.GetInstance().CurTeamInfo.member_info[1].slot_status == SlotStatus.SS_GAMING, "the ready seat");
				lock (Server.Store)
					Assert.Equal(SlotStatus.SS_GAMING, room.Status[1]);
				bear.Send(new zenvodor.protocol.c2ss.ReqGroupStartGame().ToBin());
				Until(() => ly.Game.GetInstance().CurSceneTypeID == 20201u, "the room's instance");
			}
		}

		// A created room joined, readied and started into its instance, the instance left and the hall
		// closed: the room-mate's 1v1 queue and its cancel tell the creator nothing (the room is over). The other's room
		// joined, the hall closed (its button leaves no room) and opened and closed again; the 1v1 queue's cancel leaves
		// the room too, and the game goes on.
		[Fact]
		public void A1v1QueueIsJoinedAndCancelledAfterAHallRoom()
		{
			EnterWorld(28);
			using OtherPlayer bear = new OtherPlayer(Server, Seed("other", "Bear", 30));
			PickCompetitive(0);
			Run("click EnterBtn");
			Until(() => Shown("UIHallWindow"), "the hall");
			Run("click CreateRoomBtn");
			Until(() => Shown("UIRoomCreateWindow") && Says("无尽武斗"), "the room's instances");
			Run("click 20201");
			Until(() => Shown("UIRoomWindow"), "the room");
			bear.Send(new zenvodor.protocol.c2ss.ReqGVEGroupJoin { table_number = 0 }.ToBin());
			bear.Send(new zenvodor.protocol.c2ss.ReqGVEGroupUpdateReadyStatus { is_ready = true }.ToBin());
			Until(() => UIHallMgr.GetInstance().CurTeamInfo.member_info[1].slot_status == SlotStatus.SS_GAMING, "the ready seat");
			Run("click StartBtn");
			Until(() => Shown("UIInstanceWindow") && ly.Game.GetInstance().CurSceneTypeID == 20201u, "the room's instance");
			lock (Server.Store)
				Assert.Equal(20201u, Hero.Scene);
			Run("click ExitInstanceBtn");
			Run("click OkBtn");
			Until(() => Shown("UIHallWindow") && ly.Game.GetInstance().CurSceneTypeID != 20201u, "the hall again");
			Run("click " + UI + "UIHallWindow/CloseBtn");
			// the way back is done when the character stands in the city again (the calendar's enter button does nothing before)
			Until(() => Shown("UIMainmapWindow") && !Shown("UIHallWindow") && ly.Game.GetInstance().GetLocalPlayer() != null, "the main map");
			bear.Send(new zenvodor.protocol.c2ss.ReqPVPGroupJoin { pvp_type = 0 }.ToBin());
			Until(() => { lock (Server.Store) return Arena.Queues(Server.Store)[0].Contains(bear.Character); }, "the other's 1v1 queue");
			bear.Send(new zenvodor.protocol.c2ss.ReqGroupleave().ToBin());
			Until(() => { lock (Server.Store) return Arena.Queues(Server.Store)[0].Count == 0; }, "the other's cancel");
			Start.Frames(10);
			Assert.False(StandIn.QuitRequested);
			bear.Send(new zenvodor.protocol.c2ss.ReqGVEGroupCreate { bind_instance_scene_type_idx = 20201 }.ToBin());
			Until(() => { lock (Server.Store) return Hall.Of(Server.Store).Count == 1; }, "the other player's room");
			for (int i = 0; i < 2; i++)
			{
				PickCompetitive(0);
				Run("click EnterBtn");
				Until(() => Shown("UIHallWindow") && Says("等待中..."), "the hall and its room");
				if (i == 0)
					Run("click RoomGrid0(Clone)");
				Until(() => Shown("UIRoomWindow") == (i == 0), "the room");
				Run("click " + UI + "UIHallWindow/CloseBtn");
				Until(() => Shown("UIMainmapWindow") && !Shown("UIHallWindow") && ly.Game.GetInstance().GetLocalPlayer() != null, "the main map");
			}
			Join1v1();
			Until(() => Queued(), "the 1v1 queue");
			Run("click " + UI + "UIGVGWindow/Matching/Info/CancelMatchBtn");
			Until(() => !Queued(), "the cancelled queue");
			lock (Server.Store)
				Assert.DoesNotContain(Hero, Hall.Of(Server.Store)[0].Seats);
			Start.Frames(10);
			Assert.False(StandIn.QuitRequested);
		}

		// The rivals arrive in the arena manager; their slots are children of the window's missing prefab.
		[Fact]
		public void TheArenaLadderListsItsRivals()
		{
			Seed("other", "Bear", 30);
			EnterWorld(28);
			PickCompetitive(2);
			Run("click EnterBtn");
			Until(() => Shown("UIArenaWindow"), "the arena window");
			Run("click ChallengeBtn");
			Until(() => Shown("UIChallengeWindow") && UIArenaMgr.GetInstance().RobotInfo != null, "the ladder");
			Assert.Equal("Bear", UIArenaMgr.GetInstance().RobotInfo[0].name);
			Assert.Equal(1u, UIArenaMgr.GetInstance().RobotInfo[0].rank_no);
		}

		bool Queued()
		{
			lock (Server.Store)
				return Arena.Queues(Server.Store)[0].Contains(Hero);
		}
	}
}
