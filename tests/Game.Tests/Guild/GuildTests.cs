using System.Linq;
using ly;
using UnityEngine;
using Xunit;

namespace Game.Tests.Guild
{
	/// <summary>Jobs 43–45: the guild list, creation, management and donations (and the guild level gate).</summary>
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

		/// <summary>A character that may found a guild opens the guild list and its creation.</summary>
		void OpenCreation()
		{
			EnterWorld(18, c => { GameServer.Goods g = GameServer.Items.Of(c); g.Silver = 500000; g.VipLevel = 1; });
			Run("click TeamBtn");
			Until(() => Shown("UIGuildListWindow"), "the guild list");
			Run("click UIRoot(Clone)/Camera/UIGuildListWindow/Panel/ButtonCreate");
			Until(() => Shown("UIGuildCreateWindow"), "the guild creation");
		}

		const string Item = "UIRoot(Clone)/Camera/UIGuildListWindow/Panel/PanelView/PanelTable/Item00001/";

		static string Label(string path)
		{
			return PlayerStart.Find(path).GetComponent<UILabel>().text;
		}

		[Fact]
		public void AGuildOfTheListIsAppliedToAndCancelled()
		{
			GameServer.Account other = Server.Store.AddAccount("other", null, null);
			GameServer.GuildRecord alpha = GameServer.Guild.Add(Server.Store, "Alpha", Server.Store.AddCharacter(other, "Boss", 1));
			EnterWorld(18);
			Run("click TeamBtn");
			Until(() => Shown("UIGuildListWindow") && Says("申请加入"), "the guild list");

			Run("click " + Item + "ButtonOp");
			Until(() => Label(Item + "ButtonOp/Label") != "#u申请加入#n", "the application");
			Assert.Contains(Hero, alpha.Applicants);

			Run("click " + Item + "ButtonOp");
			Until(() => Label(Item + "ButtonOp/Label") == "#u申请加入#n", "the cancelled application");
			Assert.Empty(alpha.Applicants);
		}

		[Fact]
		public void ACreatedGuildNeedsANameOfFourToEighteenBytes()
		{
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
			OpenCreation();
			Run("type " + Create + "Input Knights");
			Run("click " + Create + "ButtonCreate");
			Until(() => Shown("UIGuildWindow"), "the guild window");
			Run("type " + Window + "PanelNotice/Input Meet at eight");
			Run("click " + Window + "PanelNotice/Panel/ButtonModifyNotice");
			Until(() => GuildManager.GetInstance().GetMyGuildInfo().notice == "Meet at eight", "the new notice");
			Assert.Equal("Meet at eight", GameServer.Guild.Of(Server.Store).Single().Notice);
		}

		[Fact]
		public void SilverDonatedGoesToTheFund()
		{
			OpenCreation();
			Run("type " + Create + "Input Knights");
			Run("click " + Create + "ButtonCreate");
			Until(() => Shown("UIGuildWindow"), "the guild window");
			Run("click " + Window + "PanelBaseInfo/PanelRank/ButtonDonate");
			Until(() => Shown("UIGuildDonateWindow"), "the donate window");
			Run("type UIRoot(Clone)/Camera/UIGuildDonateWindow/Panel/InputSilver 3");
			Run("click UIRoot(Clone)/Camera/UIGuildDonateWindow/Panel/ButtonDonateSilver");
			Until(() => GuildManager.GetInstance().GetMyGuildInfo().fund == 3 && DBActor.LocalActorInfo.silver == 470000, "the donation");
			Assert.Equal(470000, GameServer.Items.Of(Hero).Silver);
			Assert.Equal("3", Label("UIRoot(Clone)/Camera/UIGuildWindow/LabelFund"));
		}

		[Fact]
		public void TheLastLeaderLeavingDisbandsTheGuild()
		{
			OpenCreation();
			Run("type " + Create + "Input Knights");
			Run("click " + Create + "ButtonCreate");
			Until(() => Shown("UIGuildWindow") && GuildManager.GetInstance().GetMyMemberInfo() != null, "the guild window");
			Run("click " + Window + "PanelBaseInfo/PanelButtons/1ButtonManager");
			Until(() => Shown("UIFriendPopUpWindow"), "the guild menu");
			Run("click UIRoot(Clone)/Camera/UIFriendPopUpWindow/Panel/PanelInsider/Button2");
			Until(() => Notice() == "现在退出军团，军团将解散，是否确认?", "the confirmation");
			Run("click OkBtn");
			Until(() => GuildManager.GetInstance().GetMyGuildInfo() == null, "the disbanded guild");
			Assert.Empty(GameServer.Guild.Of(Server.Store));
		}
	}
}
