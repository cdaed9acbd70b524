using System.Linq;
using ly;
using UnityEngine;
using Xunit;

namespace Game.Tests.Guild
{
	/// <summary>The guild list, creation, management, donations, skills and the guild war (and the guild level gate).</summary>
	[Collection("Engine")]
	public class GuildTests : Pets.MainMapTest
	{
		[Fact]
		public void ALowCharacterIsToldTheGuildLevel()
		{
			EnterWorld(17);
			Run("click TeamBtn");
			Until(() => Says("角色18级开放公会。"), "the guild level message");
			Assert.False(Shown("UIGuildListWindow"));
		}

		const string Create = "UIRoot(Clone)/Camera/UIGuildCreateWindow/Panel/";
		const string Window = "UIRoot(Clone)/Camera/UIGuildWindow/Panel/";

		/// <summary>A character of that level, VIP 3 by the operator's `vip` line, on the main map.</summary>
		void EnterAsVip(short level)
		{
			EnterWorld(level, c => GameServer.Operator.Run(Server, "vip " + c.Name + " 3"));
		}

		/// <summary>The character on the main map shakes the money tree for the silver that founding a guild asks,
		/// opens the guild list and its creation.</summary>
		void OpenCreation()
		{
			OpenMoneyTree();
			while (DBActor.LocalActorInfo.silver < 500000)
			{
				int had = DBActor.LocalActorInfo.silver;
				Run("click Button_OK");
				Until(() => DBActor.LocalActorInfo.silver > had, "the shaken silver");
			}
			Run("click TeamBtn");
			Until(() => Shown("UIGuildListWindow"), "the guild list");
			Run("click UIRoot(Clone)/Camera/UIGuildListWindow/Panel/ButtonCreate");
			Until(() => Shown("UIGuildCreateWindow"), "the guild creation");
		}

		/// <summary>The character on the main map founds the guild and waits in its window.</summary>
		void FoundAs(string name)
		{
			OpenCreation();
			Run("type " + Create + "Input " + name);
			Run("click " + Create + "ButtonCreate");
			Until(() => Shown("UIGuildWindow") && GuildManager.GetInstance().GetMyMemberInfo() != null, "the guild window");
		}

		/// <summary>Hero founds the guild Knights.</summary>
		void Found(short level = 18)
		{
			EnterAsVip(level);
			FoundAs("Knights");
		}

		/// <summary>The program started again, and another account's first character on the main map.</summary>
		void Relog(string account)
		{
			Net.NetClient.GetBaseClient().Stop();
			StandIn.Reset();
			ResetSingletons();
			LogIn(new string('\b', 6) + account);  // the login window shows the last account: erased first
			PickFirstCharacter();
		}

		const string Popup = "UIRoot(Clone)/Camera/UIFriendPopUpWindow/Panel/PanelInsider/";

		/// <summary>An entry of the guild window's menu.</summary>
		void Menu(int entry)
		{
			Run("click " + Window + "PanelBaseInfo/PanelButtons/1ButtonManager");
			Until(() => Shown("UIFriendPopUpWindow"), "the guild menu");
			Run("click " + Popup + "Button" + entry);
		}

		const string Manager = "UIRoot(Clone)/Camera/UIGuildManagerWindow/Panel/PanelContent/";

		/// <summary>Ally applies to Hero's guild Knights, and Hero lets him in from the manager window.</summary>
		GameServer.Character TakeIn()
		{
			GameServer.Character ally = Seed("ally", "Ally", 18);
			Found();
			Relog("ally");
			Run("click TeamBtn");
			Until(() => Shown("UIGuildListWindow") && Says("申请加入"), "the guild list");
			Run("click " + Item + "ButtonOp");
			Until(() => GameServer.Guild.Of(Server.Store).Single().Applicants.Contains(ally), "the application");
			Relog("tester");
			Run("click TeamBtn");
			Until(() => Shown("UIGuildWindow") && GuildManager.GetInstance().GetMyMemberInfo() != null, "the guild window");
			Menu(0);
			Until(() => Shown("UIGuildManagerWindow") && Says("Ally"), "the applicant");
			Run("click UIRoot(Clone)/Camera/UIGuildManagerWindow/Panel/PanelButtons/CheckboxApplyManager");
			Run("click " + Manager + "PanelApplyManager/PanelView/PanelTable/Item/Checkbox");
			Run("click " + Manager + "PanelApplyManager/ButtonPass");
			Until(() => GuildManager.GetInstance().GetMemberInfo(ally.Id)?.rank_idx == 4, "the new member");
			Assert.Contains(ally, GameServer.Guild.Of(Server.Store).Single().Members);
			return ally;
		}

		const string Item = "UIRoot(Clone)/Camera/UIGuildListWindow/Panel/PanelView/PanelTable/Item00001/";

		[Fact]
		public void AnApplicantTakenInWhileHisListIsOpenTurnsToTheGuildWindow()
		{
			GameServer.Character bear = Seed("bear", "Bear", 18);
			GameServer.GuildRecord knights = GameServer.Guild.Add(Server.Store, "Knights", bear);
			EnterWorld(18);
			using Teams.OtherPlayer leader = new Teams.OtherPlayer(Server, bear);
			Run("click TeamBtn");
			Until(() => Shown("UIGuildListWindow") && Says("申请加入"), "the guild list");
			Run("click " + Item + "ButtonOp");
			Until(() => knights.Applicants.Contains(Hero), "the application");
			// the leader's manager window passes him (UIGuildManagerWindow's pass: a member's rank)
			leader.Send(new zenvodor.protocol.c2ws.ReqGuildAdminAppoint { char_idx = Hero.Id, rank_idx = 4 }.ToBin());
			Until(() => Shown("UIGuildWindow") && !Shown("UIGuildListWindow"), "the guild window");
			Assert.Equal((byte)4, GuildManager.GetInstance().GetMyMemberInfo().rank_idx);
		}

		[Fact]
		public void AGuildOfTheListIsAppliedToAndCancelled()
		{
			GameServer.Character ally = Seed("ally", "Ally", 18);
			Found();
			Relog("ally");
			Run("click TeamBtn");
			Until(() => Shown("UIGuildListWindow") && Says("申请加入"), "the guild list");
			GameServer.GuildRecord knights = GameServer.Guild.Of(Server.Store).Single();

			Run("click " + Item + "ButtonOp");
			Until(() => Label(Item + "ButtonOp/Label") != "#u申请加入#n", "the application");
			Assert.Contains(ally, knights.Applicants);

			Run("click " + Item + "ButtonOp");
			Until(() => Label(Item + "ButtonOp/Label") == "#u申请加入#n", "the cancelled application");
			Assert.Empty(knights.Applicants);
		}

		[Fact]
		public void ACreatedGuildNeedsANameOfFourToEighteenBytes()
		{
			EnterAsVip(18);
			OpenCreation();
			Run("type " + Create + "Input Abc");
			Run("click " + Create + "ButtonCreate");
			Until(() => Says("请输入名称。"), "the name's refusal");
			Assert.Empty(GameServer.Guild.Of(Server.Store));

			Run("type " + Create + "Input d");
			Run("click " + Create + "ButtonCreate");
			Until(() => GuildManager.GetInstance().GetMyGuildInfo() != null, "the guild");
			Assert.Equal("Abcd", GuildManager.GetInstance().GetMyGuildInfo().name);
			Assert.Same(Hero, GameServer.Guild.Of(Server.Store).Single().Leader);
			Until(() => Shown("UIGuildWindow"), "the guild window");
		}

		[Fact]
		public void TheLeaderChangesTheNotice()
		{
			Found();
			Run("type " + Window + "PanelNotice/Input Meet at eight");
			Run("click " + Window + "PanelNotice/Panel/ButtonModifyNotice");
			Until(() => GuildManager.GetInstance().GetMyGuildInfo().notice == "Meet at eight", "the new notice");
			Assert.Equal("Meet at eight", GameServer.Guild.Of(Server.Store).Single().Notice);
		}

		/// <summary>A donation from the donate window that the guild window opens.</summary>
		void Donate(string input, string count)
		{
			Run("click " + Window + "PanelBaseInfo/PanelRank/ButtonDonate");
			Until(() => Shown("UIGuildDonateWindow"), "the donate window");
			Run("type UIRoot(Clone)/Camera/UIGuildDonateWindow/Panel/Input" + input + " " + count);
			Run("click UIRoot(Clone)/Camera/UIGuildDonateWindow/Panel/ButtonDonate" + input);
		}

		[Fact]
		public void SilverDonatedGoesToTheFund()
		{
			Found();
			int silver = DBActor.LocalActorInfo.silver - 30000;
			Run("click " + Window + "PanelBaseInfo/PanelButtons/2ButtonActivity");
			Until(() => Shown("UIGuildActivityWindow") && Says("军团捐献"), "the guild activities");
			Run("click UIRoot(Clone)/Camera/UIGuildActivityWindow/Panel/PanelItemTable/Table/Item0/ButtonGo");
			Until(() => Shown("UIGuildDonateWindow"), "the donate window");
			Run("type UIRoot(Clone)/Camera/UIGuildDonateWindow/Panel/InputSilver 3");
			Run("click UIRoot(Clone)/Camera/UIGuildDonateWindow/Panel/ButtonDonateSilver");
			Until(() => GuildManager.GetInstance().GetMyGuildInfo().fund == 3 && DBActor.LocalActorInfo.silver == silver, "the donation");
			Assert.Equal(silver, GameServer.Items.Of(Hero).Silver);
			Assert.Equal(3u, GameServer.Guild.Of(Server.Store).Single().Fund);
		}

		[Fact]
		public void TheGuildRisesALevelForItsFund()
		{
			Found();
			Menu(1);
			Until(() => Shown("UIGuildLevelUpWindow"), "the level-up window");
			Assert.Contains("[ff0000]500[-]", Label(LevelUp + "LabelLevelUpInfo"));
			Run("click " + LevelUp + "ButtonLevelUp");
			Donate("Gold", "100");
			Until(() => !Label(LevelUp + "LabelLevelUpInfo").Contains("[ff0000]"), "the fund");
			Assert.Equal((byte)1, GameServer.Guild.Of(Server.Store).Single().Level);
			Run("click " + LevelUp + "ButtonLevelUp");
			Until(() => GuildManager.GetInstance().GetMyGuildInfo().level == 2, "the new level");
			Assert.Equal(0u, GameServer.Guild.Of(Server.Store).Single().Fund);
			Assert.Contains("军团等级 : 2", Label(LevelUp + "LabelLevelUpInfo"));
		}

		const string LevelUp = "UIRoot(Clone)/Camera/UIGuildLevelUpWindow/Panel/";

		/// <summary>The rank menu of the second row of the manager window's ranks.</summary>
		void RankMenu()
		{
			Run("click " + Manager + "PanelPosManager/PanelView/PanelTable/Item1/Op");
			Until(() => Shown("UIFriendPopUpWindow"), "the rank menu");
		}

		[Fact]
		public void TheLeaderAppointsAMemberAndPutsHimOut()
		{
			GameServer.Character ally = TakeIn();
			// a row added while the window is open is named as the first (Item0): the program is started again
			Relog("tester");
			Run("click TeamBtn");
			Until(() => Shown("UIGuildWindow") && GuildManager.GetInstance().GetMyMemberInfo() != null, "the guild window");
			Menu(0);
			Run("click UIRoot(Clone)/Camera/UIGuildManagerWindow/Panel/PanelButtons/CheckboxPosManager");
			Until(() => Says("Ally"), "the member's row");
			RankMenu();
			Run("click " + Popup + "Button1");
			Until(() => GuildManager.GetInstance().GetMemberInfo(ally.Id).rank_idx == 2, "the vice leader");
			Assert.Equal((byte)2, GameServer.Guild.Of(Server.Store).Single().Ranks[ally]);
			Assert.Equal("副团长", Label(Manager + "PanelPosManager/PanelView/PanelTable/Item1/LabelPos"));
			RankMenu();
			Run("click " + Popup + "Button4");
			Until(() => Notice() == "确定开除该成员吗?", "the confirmation");
			Run("click OkBtn");
			Until(() => GuildManager.GetInstance().GetMemberInfo(ally.Id) == null, "the dismissal");
			Assert.DoesNotContain(ally, GameServer.Guild.Of(Server.Store).Single().Members);
		}

		[Fact]
		public void AMemberLeavesTheGuild()
		{
			GameServer.Character ally = TakeIn();
			Relog("ally");
			Run("click TeamBtn");
			Until(() => Shown("UIGuildWindow") && GuildManager.GetInstance().GetMyMemberInfo() != null, "the guild window");
			Menu(2);
			Until(() => Notice() != null && Notice().StartsWith("退出军团后将清空你的军团贡献"), "the confirmation");
			Run("click OkBtn");
			Until(() => GuildManager.GetInstance().GetMyGuildInfo() == null, "the leave");
			Assert.Equal(new[] { Hero }, GameServer.Guild.Of(Server.Store).Single().Members);
		}

		const string Skill = "UIRoot(Clone)/Camera/UIGuildSkillWindow/Panel/";

		[Fact]
		public void AViceLeadersResearchedSkillIsLearnt()
		{
			GameServer.Character bear = Seed("bear", "Bear", 18);
			EnterWorld(18, hero =>
			{
				GameServer.GuildRecord knights = GameServer.Guild.Add(Server.Store, "Knights", bear);
				knights.Members.Add(hero);
				knights.Ranks[hero] = 4;   // a plain member, as the leader's pass leaves him
				knights.Fund = knights.Contributed[hero] = 500;   // as his donation of 100 gold leaves them
			});
			using Teams.OtherPlayer leader = new Teams.OtherPlayer(Server, bear);
			Run("click TeamBtn");
			Until(() => Shown("UIGuildWindow") && GuildManager.GetInstance().GetMyMemberInfo() != null, "the guild window");
			Run("click " + Window + "PanelBaseInfo/PanelButtons/3ButtonSkill");
			Until(() => Shown("UIGuildSkillWindow"), "the skill window");
			Run("click " + Skill + "CheckboxStudy");
			Until(() => Says("公会强身(0/1)"), "the skill list");
			Run("click " + Skill + "PanelRight/ButtonResearch");
			Until(() => Says("你的职位不能进行公会研究。"), "the rank's refusal");
			leader.Send(new zenvodor.protocol.c2ws.ReqGuildAdminAppoint { char_idx = Hero.Id, rank_idx = 2 }.ToBin());
			Until(() => GuildManager.GetInstance().GetMyMemberInfo().rank_idx == 2, "the vice leader");
			Run("click " + Skill + "PanelRight/ButtonResearch");
			Until(() => Label(Skill + "PanelRight/LabelSkillName") == "公会强身(1/1)", "the research");
			Assert.Equal(501001u, GameServer.Guild.Of(Server.Store).Single().Skills.Single());
			Run("click " + Skill + "CheckboxLearn");
			Until(() => Label(Skill + "PanelRight/LabelSkillName") == "公会强身(0/1)", "the learning tab");
			Run("click " + Skill + "PanelRight/ButtonLearn");
			Until(() => Label(Skill + "PanelRight/LabelSkillName") == "公会强身(1/1)", "the learnt skill");
			Assert.Contains(501001u, GameServer.Skills.Of(Hero).Learnt);
		}

		const string Activity = "UIRoot(Clone)/Camera/UIGuildActivityWindow/Panel/PanelItemTable/Table/Item1/ButtonGo";

		[Fact]
		public void ALowLeaderIsToldTheGuildWarLevel()
		{
			Found();
			Run("click " + Window + "PanelBaseInfo/PanelButtons/2ButtonActivity");
			Until(() => Shown("UIGuildActivityWindow"), "the guild activities");
			Run("click " + Activity);
			Until(() => Says("帮战活动35级开放"), "the guild war level message");
			Assert.False(Shown("UIGuildWarWindow"));
		}

		/// <summary>A guild's leader enters the guild war from the guild's activities, at its first fief.</summary>
		void EnterWar()
		{
			GuildWarManager.SLastSelectID = 0;  // no fief chosen yet, as each run of the program starts
			Run("click " + Window + "PanelBaseInfo/PanelButtons/2ButtonActivity");
			Until(() => Shown("UIGuildActivityWindow"), "the guild activities");
			Run("click " + Activity);
			Until(() => Shown("UIGuildWarWindow"), "the guild war");
		}

		const string Fief = "UIRoot(Clone)/Camera/UIGuildWarWindow/PanelRoot/Panels/DragPanel/ScrollPanel/DomainPanel0/";

		/// <summary>The leader gives his guild a fund of 500 and enters the war.</summary>
		void EnterWarWithFund()
		{
			Donate("Gold", "100");
			Until(() => GuildManager.GetInstance().GetMyGuildInfo().fund == 500, "the donation");
			EnterWar();
		}

		const string Bids = Fief + "Template0(Clone)/";

		[Fact]
		public void TheLeaderBidsTheGuildsFundForAFief()
		{
			Found(35);
			EnterWarWithFund();
			Until(() => Says("1.--"), "the bids");
			Run("click " + Bids + "IBBidup");
			Assert.Equal("请输入竞价军团资金", Label(Bids + "InputRoot/LabelTitle"));
			Run("type " + Bids + "InputRoot/Input 600");
			Run("click " + Bids + "InputRoot/IBOK");
			Until(() => Says("公会资金不足，无法出价。"), "the fund's refusal");
			Run("type " + Bids + "InputRoot/Input \b\b\b300");
			Run("click " + Bids + "InputRoot/IBOK");
			Until(() => Label(Bids + "MyGuildBidupValue") == "我的军团已出价：[ffff00]300[-]", "the bid");
			Assert.Equal("1.Knights", Label(Bids + "RankingRoot/Label0"));
			Assert.Equal("1.Knights", Label(Bids + "RankingRoot/Label3"));
			Assert.Equal(200u, GameServer.Guild.Of(Server.Store).Single().Fund);
		}

		[Fact]
		public void AnInvaderMeetsTheFiefsDefender()
		{
			Seed("other", "Boss", 35);
			GameServer.Operator.Run(Server, "vip Boss 3");
			LogIn("other");
			PickFirstCharacter();
			FoundAs("Alpha");
			EnterWarWithFund();
			Until(() => Says("1.--"), "the bids");
			Run("click " + Bids + "IBBidup");
			Run("type " + Bids + "InputRoot/Input 300");
			Run("click " + Bids + "InputRoot/IBOK");
			Until(() => GameServer.Guild.Of(Server.Store).Single().Bids.ContainsKey(0), "the bid");
			// the end of the bidding, which no player brings: the operator's `war` line
			Assert.Equal("Alpha holds fief 0", GameServer.Operator.Run(Server, "war 0"));
			Hero = Seed("tester", "Hero", 35);
			GameServer.Operator.Run(Server, "vip Hero 3");
			Relog("tester");
			FoundAs("Knights");
			EnterWar();
			Until(() => Says("Alpha的军团领地"), "the fief's holder");
			Run("click " + Fief + "Template1(Clone)/InvasionIBRoot/IBJoinToInvasion");
			// the character's battle info, with its lives, comes after the defender
			Until(() => Shown("UIGuildWarBattleWindow") && Says("Boss") && Says("0胜0负"), "the defender");
			const string Battle = "UIRoot(Clone)/Camera/UIGuildWarWindow/UIGuildWarBattleWindow/Panel/";
			Assert.Equal("Hero", Label(Battle + "MyPhoto/LabelName"));
			Assert.Equal("3", Label(Battle + "BattleInfo/BottomRoot/LabelMyLife_v"));
			Run("click " + Battle + "BattleInfo/BottomRoot/IBLifeRecover");
			Until(() => Says("血量已满。"), "the full hp's refusal");
		}

		[Fact]
		public void TheLastLeaderLeavingDisbandsTheGuild()
		{
			Found();
			Menu(2);
			Until(() => Notice() == "现在退出军团，军团将解散，是否确认?", "the confirmation");
			Run("click OkBtn");
			Until(() => GuildManager.GetInstance().GetMyGuildInfo() == null, "the disbanded guild");
			Assert.Empty(GameServer.Guild.Of(Server.Store));
		}
	}
}
