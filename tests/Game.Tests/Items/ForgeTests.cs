using Xunit;

namespace Game.Tests.Items
{
	/// <summary>Strengthening and compounding worn gear, and setting a gem in it.</summary>
	[Collection("Engine")]
	public class ForgeTests : ItemsTest
	{
		void WearTheSword()
		{
			Run("click UIRoot(Clone)/Camera/UIMainmapWindow/BRAnchor/MenuPanelH/MenuBkH/ButtonPlayer");
			Run("click UIRoot(Clone)/Camera/UIActorMainWindow/Panel/PanelBetter/Button0");
			Until(() => ly.ItemManager.GetInstance().GetItemAt(zenvodor.app.item.ItemStorageType.ITEM_STORAGE_TYPE_CHAR_EQUIPMENT, 0) != null, "the sword worn");
		}

		[Fact]
		public void WornGearIsStrengthenedForSilver()
		{
			const string Right = "UIRoot(Clone)/Camera/UIStrengthenWindow/Panel/PanelStrengthen/PanelRight/";
			EnterWorld(25);
			WearTheSword();
			Run("click UIRoot(Clone)/Camera/UIMainmapWindow/BRAnchor/MenuPanelH/MenuBkH/ButtonStrengthen");
			Assert.Equal("物攻      [c8c800]+10[-]\n强化消耗:  [c8c800]100银币[-]", Label(Right + "LabelInfo"));
			Run("click " + Right + "ButtonStrengthen");
			Until(() => Label(Right + "LabelLevel") == "[75923c]青铜一级[-]" && ly.DBActor.LocalActorInfo.silver == 4900, "the first level for 100 silver");
			Assert.Equal(1, Goods.Worn[0].Strengthen);
		}

		[Fact]
		public void GearIsNotStrengthenedPastTheCharactersLevel()
		{
			EnterWorld(25, g => g.Bag[0].Strengthen = 25);
			WearTheSword();
			Run("click UIRoot(Clone)/Camera/UIMainmapWindow/BRAnchor/MenuPanelH/MenuBkH/ButtonStrengthen");
			Run("click UIRoot(Clone)/Camera/UIStrengthenWindow/Panel/PanelStrengthen/PanelRight/ButtonStrengthen");
			Until(() => Says("强化等级不能超过角色等级。"), "the message");
			Assert.Equal(25, Goods.Worn[0].Strengthen);
		}

		[Fact]
		public void TheWornSwordIsCompoundedWithItsDrawing()
		{
			const string Right = "UIRoot(Clone)/Camera/UIStrengthenWindow/Panel/PanelCompound/PanelRight/";
			EnterWorld(25, g => { GameServer.Items.Add(g, 60002, 1); GameServer.Items.Add(g, 30002, 2); });
			WearTheSword();
			Run("click UIRoot(Clone)/Camera/UIMainmapWindow/BRAnchor/MenuPanelH/MenuBkH/ButtonStrengthen");
			Run("click UIRoot(Clone)/Camera/UIStrengthenWindow/Panel/SpriteCompound");
			Assert.Equal("[00FF00]精钢长剑[-]", Label(Right + "LabelName"));
			Assert.Equal("10[-]/5", Label(Right + "PanelView/PanelComRightItem3/LabelNum"));
			Run("click " + Right + "ButtonCompound");
			Until(() => ly.ItemManager.GetInstance().GetItemCount(112107) == 1 && ly.DBActor.LocalActorInfo.silver == 4500, "the new sword for 500 silver");
			Assert.Equal(0, ly.ItemManager.GetInstance().GetItemCount(112101));
			Assert.Equal(5, ly.ItemManager.GetInstance().GetItemCount(30001));
		}

		[Fact]
		public void NoCompoundIsAskedWithoutAllItsItems()
		{
			EnterWorld(25);
			WearTheSword();
			Run("click UIRoot(Clone)/Camera/UIMainmapWindow/BRAnchor/MenuPanelH/MenuBkH/ButtonStrengthen");
			Run("click UIRoot(Clone)/Camera/UIStrengthenWindow/Panel/SpriteCompound");
			Run("click UIRoot(Clone)/Camera/UIStrengthenWindow/Panel/PanelCompound/PanelRight/ButtonCompound");
			Until(() => Says("材料不足。"), "the message");
			Assert.Equal(112101u, Goods.Worn[0].Type);
		}

		[Fact]
		public void AGemIsSetInANewHole()
		{
			const string Window = "UIRoot(Clone)/Camera/UIDiamondWindow/";
			EnterWorld(25);
			WearTheSword();
			Run("click DiamondBtn");
			Run("click " + Window + "EquipItemPage/EquipItem0");
			Run("click " + Window + "PanelPage0/Item0");
			Assert.Equal("镶 嵌", Label(PopUp + "PanelButtons5/Button1"));
			Run("click " + PopUp + "PanelButtons5/Button1");
			Assert.Equal("当前镶嵌格数已满，是否消耗[ff9900]0[-]绑定金币开启新的镶嵌格", Notice());
			Run("click OkBtn");
			Until(() => ly.ItemManager.GetInstance().GetItemAt(zenvodor.app.item.ItemStorageType.ITEM_STORAGE_TYPE_CHAR_EQUIPMENT, 0).enchase[0].has_hole, "the hole");

			Run("click " + Window + "PanelPage0/Item0");
			Run("click " + PopUp + "PanelButtons5/Button1");
			Until(() => ly.ItemManager.GetInstance().GetItemAt(zenvodor.app.item.ItemStorageType.ITEM_STORAGE_TYPE_CHAR_EQUIPMENT, 0).enchase[0].gem_type_id == 40001, "the ruby set");
			Assert.Null(Goods.Bag[4]);
		}
	}
}
