using System.Linq;
using ly;
using ly.ui;
using UnityEngine;
using Xunit;

namespace Game.Tests.Pets
{
	/// <summary>Logs in with a character of a level and plays from the main map, as the start builds it, against the server stand-in.</summary>
	public abstract class MainMapTest : Server.ServerTest
	{
		protected GameServer.Character Hero;

		/// <summary>Logs in with a character of that level (what setup gives it first) and waits on the main map.</summary>
		protected void EnterWorld(short level, System.Action<GameServer.Character> setup = null)
		{
			Hero = Seed("tester", "Hero", level);
			if (setup != null)
				setup(Hero);
			LogIn("tester");
			PickFirstCharacter();
		}

		/// <summary>The competitive tab of the calendar, on the button of the activity at index (its activities by level:
		/// hall, invasion, arena, tournament, guild war, camp war, as activity.csv lists them).</summary>
		protected void PickCompetitive(int index)
		{
			Run("click CompetitiveBtn");
			Until(() => Shown("UIActivityWindow") && Says("怪物入侵"), "the competitive calendar");
			Run("click Activity" + index);
		}

		/// <summary>The 1v1 queue joined: the arena of the competitive calendar, its PvP window and its 1v1 button.</summary>
		protected void Join1v1()
		{
			PickCompetitive(2);
			Run("click EnterBtn");
			Until(() => Shown("UIArenaWindow"), "the arena window");
			Run("click GVGBtn");
			Until(() => Shown("UIGVGWindow"), "the PvP window");
			Run("click 1v1Btn");
		}
	}

	/// <summary>From a new character at the pet level (the operator's `level` line): getting a pet (and its
	/// level gate), feeding it with the biscuits of an operator's mail, its star-up for the stuff of the shop and
	/// training and advancing its inner skills.</summary>
	[Collection("Engine")]
	public class PetsTests : MainMapTest
	{
		[Fact]
		public void ALowCharacterIsToldThePetLevel()
		{
			EnterWorld(12);
			Run("click PetBtn");
			Until(() => Says("角色13级开放宠物。"), "the pet level message");
			Assert.False(Shown("UIPetShowWindow"));
		}

		/// <summary>The pet show window's second starter picked; the pet window opens.</summary>
		void PickPet()
		{
			Run("click PetBtn");
			Until(() => Shown("UIPetShowWindow"), "the pet show window");
			Run("click UIRoot(Clone)/Camera/UIPetShowWindow/Panel/PanelProp/TableProp/PageGrid/PetInfo_1/CommonButton");
			Until(() => PetManager.GetInstance().HasPet(), "the pet");
			Run("click PetBtn");
			Until(() => Shown("UIPetMainWindow"), "the pet window");
		}

		[Fact]
		public void APickedStarterBecomesThePet()
		{
			EnterWorld(13);
			PickPet();
			Assert.Equal(1002u, GameServer.Pets.Of(Hero).avatar_idx);
			Assert.Equal(1002u, PetManager.GetInstance().PetInfo.avatar_idx);
			Assert.True(Says("雷鹰"));
			// the window of its looks lists the one the character holds, worn
			Run("click UIRoot(Clone)/Camera/UIPetMainWindow/Panel/ButtonChangeDisplay");
			string look = "UIRoot(Clone)/Camera/UIPetShowWindow/Panel/PanelProp/TableProp/PageGrid/PetInfo_0/";
			// a window of its looks made anew has no pads until the server's list comes, a frame or more later
			Until(() => Shown("UIPetShowWindow") && Says("已装备"), "the pet's looks");
			Assert.Equal("已装备", Label(look + "CommonButton/Label"));
			Assert.Equal("雷鹰", Label(look + "Name"));
			Assert.False(Says("岩龟"));   // the other starters' pads are hidden
		}

		/// <summary>Biscuits (the first attribute's food) sent by the operator's `mail` line and taken in the notice window.</summary>
		void TakeBiscuits(ushort count)
		{
			Assert.Equal("mail sent to Hero", GameServer.Operator.Run(Server, "mail Hero 口粮 饼干 400723 " + count));
			Until(() => MailManager.GetInstance().miNoticeNum == 1, "the mail");
			Run("click NoticeSystemBtn");
			Until(() => Shown("UINoticeSystemWindow"), "the notice window");
			Run("click ButtonPick");
			Until(() => ItemManager.GetInstance().GetItemCount(PetManager.SFood0) == count, "the biscuits in the bag");
		}

		/// <summary>The pet's star stuff bought in the mall, one at a time.</summary>
		void BuyStuff(int count)
		{
			const string Shop = "UIRoot(Clone)/Camera/UIShopWindow/Panel/PanelView/PanelTable/Page0/";
			Run("click MallBtn");
			Assert.Equal("[ffffff]宠物口粮[-]", Label(Shop + "Item1/LabelName"));
			for (int i = 1; i <= count; i++)
			{
				Run("click " + Shop + "Item1");
				Run("click UIRoot(Clone)/Camera/UIPropPopUpDlg/Panel/Panel/PanelButtons5/Button1");
				Until(() => ItemManager.GetInstance().GetItemCount(50001) == i, "the bought stuff");
			}
		}

		const string Feed = "UIRoot(Clone)/Camera/UIPetFeedWindow/Panel/";

		/// <summary>The pet window's feed button, then the first attribute's food checked and fed.</summary>
		void FeedPet()
		{
			Run("click UIRoot(Clone)/Camera/UIPetMainWindow/Panel/ButtonFeed");
			Until(() => Shown("UIPetFeedWindow"), "the feed window");
			Run("click " + Feed + "FoodItems/Item 0/Checkbox");
			Run("click " + Feed + "ButtonFeed");
			Until(() => ly.Game.GetInstance().mServerCDCtrl.IsInCD(PetManager.PET_FEED_CD), "the digestion");
		}

		[Fact]
		public void AFedPetGrowsAndItsDigestionIsClearedForBoundGold()
		{
			EnterWorld(13);
			TakeBiscuits(2);
			PickPet();
			FeedPet();
			Until(() => Says("成长值： 10/10"), "the grown pet");
			Assert.Equal(10u, PetManager.GetInstance().PetInfo.bin_feedinfos.feed_infos[0].feed_exp);
			Run("click " + Feed + "ButtonFeed");
			Until(() => Says("喂养间隔太短，请稍后再试。"), "the feed interval message");
			Run("click " + Feed + "ButtonFinished");
			Until(() => Notice() == "本次消除CD需要消耗[c8c800]60[-]金币/绑定金币", "the price of the digestion");
			Run("click OkBtn");
			Until(() => !ly.Game.GetInstance().mServerCDCtrl.IsInCD(PetManager.PET_FEED_CD), "the cleared digestion");
			Assert.Equal(40, GameServer.Items.Of(Hero).BindGold);

			Run("click " + Feed + "ButtonFeed");
			Until(() => ly.Game.GetInstance().mServerCDCtrl.IsInCD(PetManager.PET_FEED_CD) && Says("LV 2"), "the second digestion");
			Assert.DoesNotContain(GameServer.Items.Of(Hero).Bag, i => i != null && i.Type == PetManager.SFood0);
		}

		/// <summary>Fed to full growth, the pet's star-up window with that many of the star's stuff.</summary>
		void OpenStarUp(int stuff)
		{
			EnterWorld(13);
			TakeBiscuits(1);
			BuyStuff(stuff);
			PickPet();
			FeedPet();
			Until(() => Says("成长值： 10/10"), "the grown pet");
			Run("click " + Feed + "ButtonAdvance");
			Until(() => Shown("UIPetAdvanceWindow"), "the star-up window");
			Run("click UIRoot(Clone)/Camera/UIPetAdvanceWindow/Panel/ButtonEnsure");
		}

		[Fact]
		public void AGrownPetGainsAStarForItsStuff()
		{
			OpenStarUp(5);
			Until(() => PetManager.GetInstance().PetInfo.star_level == 2 && Says("成长值：0/20") && Says("宠物口粮:[ff0000]0[-]/10"), "the second star");
			Assert.Equal(2, GameServer.Pets.Of(Hero).star_level);
			Assert.DoesNotContain(GameServer.Items.Of(Hero).Bag, i => i != null && i.Type == 50001);
		}

		[Fact]
		public void AStarUpShortOfStuffIsRefused()
		{
			OpenStarUp(4);
			Until(() => Says("材料不足。"), "the stuff message");
			Assert.Equal(1, GameServer.Pets.Of(Hero).star_level);
		}

		const string Inhesion = "UIRoot(Clone)/Camera/UIPetSkillWindow/Panel/InhesionItems/Item ";

		[Fact]
		public void InnerSkillsTrainedToTheirCapAdvanceAStarForItsStuff()
		{
			OpenStarUp(6);
			Until(() => PetManager.GetInstance().PetInfo.star_level == 2, "the second star");
			Run("click PetBtn");
			Run("click ButtonSkill");
			Until(() => Shown("UIPetSkillWindow"), "the inner skills window");
			Assert.Equal("[ffffff]利爪[-]", Label(Inhesion + "0/Root/LabelName"));
			zenvodor.app.unit.PetInhesion[] kept = GameServer.Pets.Of(Hero).bin_inhesions.pet_inhesions;
			int full = -1, trained = 0;
			for (; full < 0 && trained < 30; trained++)
			{
				object before = PetManager.GetInstance().PetFosterInfo;
				Run("click ButtonBetter");
				Until(() => PetManager.GetInstance().PetFosterInfo != before, "the training");
				Run("click ButtonEnsure");
				Until(() => kept.All(i => i.mod_value == PetManager.GetInstance().PetFosterInfo.ValueOf(i.mod_id)), "the kept values");
				full = System.Array.FindIndex(kept, i => i.mod_value == 10);
			}
			Assert.Equal(1100 - 10 * trained, GameServer.Items.Of(Hero).BindGold + GameServer.Items.Of(Hero).Gold);

			Run("click " + Inhesion + full + "/Root/ButtonAdvance");
			Until(() => Notice() == "本次进阶需要消耗[c8c800]1[-]宠物口粮", "the price of the advance");
			Run("click OkBtn");
			Until(() => PetManager.GetInstance().PetInfo.bin_inhesions.pet_inhesions[full].star_level == 2, "the advanced inner skill");
			Assert.Equal("20", Label(Inhesion + full + "/Root/LabelValueMax"));
			Assert.Equal(2, kept[full].star_level);
			Assert.DoesNotContain(GameServer.Items.Of(Hero).Bag, i => i != null && i.Type == 50001);
		}
	}
}
