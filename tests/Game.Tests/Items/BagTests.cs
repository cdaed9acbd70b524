using Xunit;

namespace Game.Tests.Items
{
	/// <summary>The bag (use, equip, sell, unlock a slot), its sort, and the character panel.</summary>
	[Collection("Engine")]
	public class BagTests : ItemsTest
	{
		[Fact]
		public void BagItemsAreUsedEquippedSoldAndSlotsUnlocked()
		{
			EnterWorld(25);
			Run("click ButtonBag");
			Start.Frames(2);
			Assert.Equal("5/64", Label(Bag + "LabelPageStatus"));

			Run("click " + Bag + "PanelProp/TableProp/PanelPage0/Item2");
			Assert.Equal("使 用", Label(PopUp + "PanelButtons5/Button1"));
			Run("click " + PopUp + "PanelButtons5/Button1");
			Until(() => Label(Bag + "PanelProp/TableProp/PanelPage0/Item2") == "4", "a potion used");

			Run("click " + Bag + "PanelProp/TableProp/PanelPage0/Item0");
			Run("click " + PopUp + "PanelButtons5/Button1");
			UntilServer(g => g.Worn[0] != null && g.Bag[0] == null, "the weapon worn");

			Run("click " + Bag + "PanelProp/TableProp/PanelPage0/Item3");
			Assert.Equal("出 售", Label(PopUp + "PanelButtons5/Button1"));
			Run("click " + PopUp + "PanelButtons5/Button1");
			Until(() => ly.DBActor.LocalActorInfo.silver == 5010, "ten ores sold at 1 silver");

			Run("click " + Bag + "PanelProp/TableProp/PanelPage4/Item0");
			Assert.Equal("是否花费[ffff00]4[-]金币开启[ffff00]1[-]个背包格?\n(优先使用绑定金币)", Notice());
			Run("click OkBtn");
			Until(() => Label(Bag + "LabelPageStatus") == "3/65", "a slot unlocked");
			Assert.Equal(96, Goods.BindGold);
		}

		[Fact]
		public void UnlockingWithoutEnoughBoundGoldShowsTheMessage()
		{
			EnterWorld(25, g => g.Gold = g.BindGold = 0);
			Run("click ButtonBag");
			Run("click " + Bag + "PanelProp/TableProp/PanelPage4/Item0");
			Run("click OkBtn");
			Until(() => Says("金币不足，请充值。"), "the message");
			Assert.Equal(64, Goods.Unlocked);
		}

		[Fact]
		public void SortingMergesPartStacks()
		{
			EnterWorld(25, g => GameServer.Items.Add(g, 20001, 7));
			Run("click ButtonBag");
			Run("click ButtonOrder");
			UntilServer(g => g.Bag[2].Amount == 12 && g.Bag[5] == null, "the stacks merged");
			Until(() => Label(Bag + "PanelProp/TableProp/PanelPage0/Item2") == "12", "the merged stack shown");
		}

		[Fact]
		public void TheBestGearButtonWearsItAndThePanelTakesItOff()
		{
			EnterWorld(25);
			Run("click UIRoot(Clone)/Camera/UIMainmapWindow/BRAnchor/MenuPanelH/MenuBkH/ButtonPlayer");
			Assert.Equal("经验值:0/2500", Label("UIRoot(Clone)/Camera/UIActorMainWindow/Panel/LabelExp"));   // the operator's level 25
			Run("click UIRoot(Clone)/Camera/UIActorMainWindow/Panel/PanelBetter/Button0");
			UntilServer(g => g.Worn[0] != null && g.Worn[0].Type == 112101, "the sword worn");

			Until(() => ly.ItemManager.GetInstance().GetItemAt(zenvodor.app.item.ItemStorageType.ITEM_STORAGE_TYPE_CHAR_EQUIPMENT, 0) != null, "the sword on the panel");
			Run("click UIRoot(Clone)/Camera/UIActorMainWindow/Panel/PlayerItem0");
			Assert.Equal("卸 下", Label(PopUp + "PanelButtons5/Button1"));
			Run("click " + PopUp + "PanelButtons5/Button1");
			UntilServer(g => g.Worn[0] == null && g.Bag[0] != null && g.Bag[0].Type == 112101, "the sword back in the bag");
		}
	}
}
