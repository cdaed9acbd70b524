using Xunit;

namespace Game.Tests.Items
{
	/// <summary>Buying stamina and shaking the money tree for gold.</summary>
	[Collection("Engine")]
	public class PerkTests : ItemsTest
	{
		// The count that the window buys is its count label's text, which only the missing prefab sets (README).
		[Fact]
		public void TheStaminaWindowPricesTheNextPurchaseAndBuysNoneWithoutACount()
		{
			const string Panel = "UIRoot(Clone)/Camera/UIBuyVpWindow/BuyPanel/";
			EnterWorld(25);
			Run("click AddPowerBtn");
			Assert.Equal("[ffff00]20金币", Label(Panel + "TotalPriceLabel"));
			Assert.Equal("[ffff00]40体力", Label(Panel + "GoldRemainLabel"));
			Run("click " + Panel + "BuyConfirmBtn");
			Start.Frames(10);
			Assert.Equal(100, ly.DBActor.LocalActorInfo.vp);
		}

		[Fact]
		public void TheMoneyTreeGivesTheSilverItShows()
		{
			const string Tree = "UIRoot(Clone)/Camera/UIMoneyTreeWindow/";
			EnterWorld(25);
			OpenMoneyTree();
			Start.Frames(2);
			Assert.Equal("2", Label(Tree + "Label_Use"));
			Assert.Equal("39590", Label(Tree + "Label_CanGet"));
			Run("click Button_OK");
			Until(() => Label(Tree + "Label_Desc") == "今日剩余: [6e6e10]2[-]次", "one shake used");
			Assert.Equal(998, ly.DBActor.LocalActorInfo.gold);
			Assert.Equal(44590, ly.DBActor.LocalActorInfo.silver);
		}

		[Fact]
		public void NoShakeIsLeftOnceTodaysAreUsed()
		{
			EnterWorld(25, g => g.MoneyTreeTimes = 3);
			OpenMoneyTree();
			Run("click Button_OK");
			Assert.Equal("剩余次数不够!\n提升vip等级可增加开启宝藏次数", Notice());
		}
	}
}
