using GameServer;
using ly;
using Xunit;
using zenvodor.app.godhood;

namespace Game.Tests.Items
{
	/// <summary>Praying (one god or quickly), summoning a god, and the godhood bag's sell, lock, combine, equip
	/// and chip fostering.</summary>
	[Collection("Engine")]
	public class GodhoodTests : ItemsTest
	{
		const string Window = "UIRoot(Clone)/Camera/UIGodhoodWindow/Panel/";
		const string BagWindow = "UIRoot(Clone)/Camera/UIGodhoodBagWindow/Panel/";
		const string Buttons = "UIRoot(Clone)/Camera/UIGodhoodPopUpWindow/Panel/PanelInsider/PanelButtons/";

		/// <summary>What the client holds in a godhood slot (its slot widgets wake when it comes).</summary>
		static GodhoodObjectInfo Held(EGodhoodStorageType group, byte index)
		{
			return GodhoodManager.GetInstance().GetGodhoodObjectInfo(group, index);
		}

		void OpenGodhood()
		{
			Run("click GodBtn");
			Until(() => Shown("UIGodhoodWindow") && Label(Window + "LabelSilver") == "5000", "the godhood window");
		}

		void Pray(int god, string silverLeft)
		{
			Until(() => GodhoodManager.GetInstance().GetGodStatus()[god].active_status == 1, "god " + god + " awake");
			Run("click " + Window + "PanelTable/TableGod/Item" + god + "/Item");
			Until(() => Label(Window + "LabelSilver") == silverLeft, "the prayer to god " + god);
		}

		[Fact]
		public void APrayerGivesAGodhoodAndWakesTheNextGod()
		{
			EnterWorld(25);
			OpenGodhood();
			Run("click " + Window + "ButtonQuickPray");
			Until(() => Says("VIP等级不足。"), "the quick prayer's gate");
			Run("click " + Window + "PanelTable/TableGod/Item0/Item");
			Until(() => Label(Window + "LabelSilver") == "4000", "the wind god's prayer");
			Until(() => GodhoodManager.GetInstance().GetGodhoodCountInPrayZone() == 1 && Label(Window + "LabelAnger") == "1/300", "its godhood and the god's rage");
			Assert.Equal("[ffffff]风之神格[-]", Label(Window + "PanelTable/TableGodhood/Item0"));
			Run("click " + Window + "PanelTable/TableGod/Item1/Item");
			Until(() => Label(Window + "LabelSilver") == "2000", "the woken fire god's prayer");
			Run("click " + Window + "ButtonPickAll");
			Until(() => { lock (Server.Store) return Godhoods.Of(Hero).Bag[1] != null; }, "both in the godhood bag");
		}

		[Fact]
		public void QuickPrayerGoesOnUntilTheSilverIsSpent()
		{
			EnterWorld(40);
			OpenGodhood();
			Run("click " + Window + "ButtonQuickPray");
			Assert.Equal("停止祈愿", Label(Window + "ButtonQuickPray"));
			Until(() => Says("银币不足。") && Label(Window + "ButtonQuickPray") == "快速祈愿", "the silver spent");
			UntilServer(g => g.Silver <= 1000, "the prayers paid");
			Assert.True(Godhoods.Of(Hero).PrayZone.Count >= 3);
		}

		[Fact]
		public void HadesIsSummonedForGoldBoundGoldFirstAndHisChipFostersAWornGodhood()
		{
			const string Foster = "UIRoot(Clone)/Camera/UIGodhoodFosterWindow/Panel/";
			EnterWorld(25);
			OpenGodhood();
			Pray(0, "4000");
			Run("click " + Window + "PanelTable/ButtonCall");
			Run("click OkBtn");
			Until(() => Label(Window + "LabelGold") == "900" && Label(Window + "LabelBindGold") == "0", "200 gold paid");
			Until(() => !PlayerStart.Find(Window + "PanelTable").transform.Find("ButtonCall").gameObject.activeSelf, "the summon button gone");
			Pray(3, "3000");
			Until(() => GodhoodManager.GetInstance().GetGodhoodCountInPrayZone() == 2, "Hades' chip");
			Assert.Equal("[ffffff]神格碎片[-]", Label(Window + "PanelTable/TableGodhood/Item1"));
			Run("click " + Window + "ButtonPickAll");
			Run("click " + Window + "PanelTable/ButtonGodhoodBag");
			Until(() => Held(EGodhoodStorageType.EGODHOODSTORAGE_BAG, 0) != null && Label(BagWindow + "LabelChip") == "神格碎片 : [c8c800]1[-]", "the wind godhood and Hades' chip");

			Run("click " + BagWindow + "PanelRight/PanelTable/Item0");
			Run("click " + Buttons + "Button0");
			Until(() => Held(EGodhoodStorageType.EGODHOODSTORAGE_PLAYER, 0) != null, "the wind godhood worn");
			Run("click " + BagWindow + "PanelLeft/PanelTable/Panel0/Item0");
			Assert.Equal("培 养", Label(Buttons + "Button1"));
			Run("click " + Buttons + "Button1");
			Run("click " + Foster + "ButtonRight");
			Assert.Equal("1", Label(Foster + "Input"));
			Run("click " + Foster + "ButtonOK");
			Until(() => Label(BagWindow + "LabelChip") == "神格碎片 : [c8c800]0[-]", "the chip spent");
			Assert.Equal(300u, Godhoods.Of(Hero).Player[0].Exp);
		}

		[Fact]
		public void GodhoodsAreSoldLockedCombinedAndWorn()
		{
			EnterWorld(25);
			Gods gods = Godhoods.Of(Hero);
			OpenGodhood();
			Pray(0, "4000");
			Pray(1, "2000");
			Pray(0, "1000");
			Pray(0, "0");
			Run("click " + Window + "ButtonPickAll");
			Run("click " + Window + "PanelTable/ButtonGodhoodBag");
			Until(() => Held(EGodhoodStorageType.EGODHOODSTORAGE_BAG, 3) != null, "the godhood bag");
			Assert.Equal("[ffffff]风之神格[-]", Label(BagWindow + "PanelRight/PanelTable/Item3"));

			Run("click " + BagWindow + "PanelRight/PanelTable/Item3");
			Assert.Equal("出 售", Label(Buttons + "Button1"));
			Run("click " + Buttons + "Button1");
			Run("click " + BagWindow + "PanelRight/PanelTable/Item0");
			Assert.Equal("锁 定", Label(Buttons + "Button2"));
			Run("click " + Buttons + "Button2");
			UntilServer(g => gods.Bag[3] == null && gods.Bag[0].Locked == 1, "one sold, one locked");

			Run("click " + BagWindow + "PanelRight/ButtonAll");
			UntilServer(g => gods.Bag[2] == null && gods.Bag[1].Exp == 10, "the unlocked one taken in by the better");
			Assert.NotNull(gods.Bag[0]);

			Run("click " + BagWindow + "PanelRight/PanelTable/Item1");
			Run("click " + Buttons + "Button0");
			Until(() => Held(EGodhoodStorageType.EGODHOODSTORAGE_PLAYER, 0) != null, "the fire godhood worn");
			Assert.Equal("[00FF00]火之神格[-]", Label(BagWindow + "PanelLeft/PanelTable/Panel0/Item0"));
			Assert.Equal(2u, gods.Player[0].Type);
		}

		[Fact]
		public void GodhoodStaysShutBelowLevelTwenty()
		{
			EnterWorld(15);
			Run("click GodBtn");
			Until(() => Says("角色20级开放神格。"), "the message");
			Assert.False(Shown("UIGodhoodWindow"));
		}
	}
}
