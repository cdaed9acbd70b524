using UnityEngine;
using Xunit;

namespace Game.Tests.Items
{
	/// <summary>The shop, the raffle, real-money top-up, the VIP gift, the gift code.</summary>
	[Collection("Engine")]
	public class ShopPayTests : ItemsTest
	{
		const string Shop = "UIRoot(Clone)/Camera/UIShopWindow/Panel/PanelView/PanelTable/Page0/";

		[Fact]
		public void AWareIsBoughtOnceAndItsLimitHolds()
		{
			EnterWorld(25);
			Run("click MallBtn");
			Assert.Equal("[00FF00]旋风斩秘籍[-]", Label(Shop + "Item2/LabelName"));
			Run("click " + Shop + "Item2");
			Assert.Equal("购 买", Label(PopUp + "PanelButtons5/Button1"));
			Run("click " + PopUp + "PanelButtons5/Button1");
			Until(() => ly.DBActor.LocalActorInfo.gold == 980, "20 gold paid");
			Until(() => Label(Shop + "Item2/LabelCount") == "剩余[c8c800]0[-]个", "none left");
			Assert.Equal(20101u, Goods.Bag[5].Type);

			Run("click " + Shop + "Item2");
			Run("click " + PopUp + "PanelButtons5/Button1");
			Until(() => Says("限购商品，今日不能再购买"), "the limit message");
			Assert.Null(Goods.Bag[6]);
		}

		[Fact]
		public void AShopThatTheServerExpiresOffersItsWaresWithoutABuyButton()
		{
			EnterWorld(25);
			Run("click MallBtn");
			bool expired = false;
			ly.ShopManager.GetInstance().OnShopExpireCallback += id => expired = true;   // after the window's
			GameServer.Operator.Run(Server, "expire Hero 1");   // the mall's first shop, open in the window
			Until(() => expired, "the shop's expiry");
			Run("click " + Shop + "Item2");
			Assert.True(Shown("UIPropPopUpDlg"));
			Assert.False(Says("购 买"));
		}

		// The raffle opens on using a star chart, bought in the mall; more are bought in the raffle's own panel.
		[Fact]
		public void AStarChartIsBoughtAndDrawnForAPrizeOfTheRaffle()
		{
			const string Raffle = "UIRoot(Clone)/Camera/UIRaffleWindow/";
			EnterWorld(27);
			Run("click MallBtn");
			Assert.Equal("[ffffff]占星图[-]", Label(Shop + "Item4/LabelName"));
			Run("click " + Shop + "Item4");
			Run("click " + PopUp + "PanelButtons5/Button1");
			Until(() => ly.ItemManager.GetInstance().GetItemCount(300110u) == 1, "the chart bought");
			Run("click ButtonBag");
			Run("click " + Bag + "PanelProp/TableProp/PanelPage0/Item5");
			Run("click " + PopUp + "PanelButtons5/Button1");
			Until(() => Says("角色28级开放占星。"), "the raffle's level gate");
			GameServer.Operator.Run(Server, "level Hero 30");
			Until(() => ly.DBActor.LocalActorInfo.level == 30, "level 30");
			Run("click " + Bag + "PanelProp/TableProp/PanelPage0/Item5");
			Run("click " + PopUp + "PanelButtons5/Button1");
			Until(() => Shown("UIRaffleWindow"), "the raffle");
			Assert.Equal("您的占星图还剩 [ffff00]1张[-]", Label(Raffle + "RemainCountLabel"));
			Run("click RaffleBtn");
			Until(() => Label(Raffle + "TodayRemainCountLabel") == "今日幸运占星还剩 [ffff00]99次[-]", "a draw counted");
			Until(() => Label(Raffle + "RecordList").StartsWith("获得  "), "the prize shown");
			Assert.Contains(Goods.Bag[5].Type, new uint[] { 40001, 30002, 20001 });

			Run("click BuyBtn");
			Run("click IncreaseBtn");
			Assert.Equal("10金币", Label(Raffle + "BuyPanel/PriceLabel"));
			Run("click BuyConfirmBtn");
			Until(() => Label(Raffle + "RemainCountLabel") == "您的占星图还剩 [ffff00]1张[-]", "a chart bought in the raffle");
			Assert.Equal(980, ly.DBActor.LocalActorInfo.gold);
		}

		[Fact]
		public void TopUpOnThisPlatformIsRefusedAndCreditsNothing()
		{
			EnterWorld(25);
			Run("click PayBtn");
			Run("click UIRoot(Clone)/Camera/UIPayWindow/UIPayItem0");
			Assert.Equal("使用[ffff00]6[-]人民币换取[ffff00]60金币[-]？\n(额外再赠送[ffff00]0[-]金币)", Notice());
			Run("click OkBtn");
			Assert.Equal("当前平台暂不支持充值。", Notice());
			Start.Frames(10);
			Assert.Equal(1000, ly.DBActor.LocalActorInfo.gold);
			Assert.Equal(1000, Goods.Gold);
		}

		[Fact]
		public void TopUpThroughTheVendorSdkGetsABillAndCreditsNothing()
		{
			VendorAccount.Name = "tester";
			try
			{
				EnterWorld(25, null, "--platform", "EP_BELRAVEL_ANDROID", "--device", "Android", "--mode", "Game,Net");
				Run("click PayBtn");
				Run("click UIRoot(Clone)/Camera/UIPayWindow/UIPayItem0");
				Run("click OkBtn");
				// the buttons stay locked until the portal's bill number has come and gone to the SDK's pay
				BoxCollider buy = PlayerStart.Find("UIRoot(Clone)/Camera/UIPayWindow/UIPayItem0").GetComponent<BoxCollider>();
				Assert.False(buy.enabled);
				Until(() => buy.enabled, "the bill handed to the vendor SDK");
				Assert.Null(Notice());
				Start.Frames(30);
				Assert.Equal("0/100", Label("UIRoot(Clone)/Camera/UIPayWindow/LabelVipLevelInfo"));
				Assert.Equal(1000, ly.DBActor.LocalActorInfo.gold);
				Assert.Equal(1000, Goods.Gold);
			}
			finally
			{
				VendorAccount.Name = "";
			}
		}

		[Fact]
		public void TheVipGiftIsDrawnOnceItsLevelIsReached()
		{
			const string Draw = "UIRoot(Clone)/Camera/UIVIPWindow/Panel/PanelButton/ButtonDraw";
			EnterWorld(25);
			GameServer.Operator.Run(Server, "vip Hero 1");
			Run("click VIPBtn");
			Until(() => PlayerStart.Find(Draw).GetComponent<UIImageButton>().isEnabled, "the gift to draw");
			Assert.Equal("领 取", Label(Draw));
			Run("click " + Draw);
			Until(() => Label(Draw) == "已领取", "the gift drawn");
			Until(() => ly.ItemManager.GetInstance().GetItemAt(zenvodor.app.item.ItemStorageType.ITEM_STORAGE_TYPE_INVENTORY_ITEM, 5) != null, "its ruby in the bag");
			Assert.Equal(40001u, ly.ItemManager.GetInstance().GetItemAt(zenvodor.app.item.ItemStorageType.ITEM_STORAGE_TYPE_INVENTORY_ITEM, 5).type_idx);
		}

		[Fact]
		public void TheVipGiftStaysShutBelowItsLevel()
		{
			EnterWorld(25);
			Run("click VIPBtn");
			Run("click UIRoot(Clone)/Camera/UIVIPWindow/Panel/PanelButton/ButtonDraw");
			Start.Frames(10);
			Assert.False(PlayerStart.Find("UIRoot(Clone)/Camera/UIVIPWindow/Panel/PanelButton/ButtonDraw").GetComponent<UIImageButton>().isEnabled);
			Assert.Equal("VIP1礼包", Label("UIRoot(Clone)/Camera/UIVIPWindow/Panel/LabelVipGift"));
			Assert.Equal(5, Goods.FreeSlot());
		}

		// (The package rows' tabs name their targets in the prefab only, so the reward window lists no package to
		// draw: the VIP window draws one.)
		[Fact]
		public void ARedeemedCodeGivesItsPackage()
		{
			const string Code = "UIRoot(Clone)/Camera/UIRewardWindow/Root/ContentRoot/PageRoot/Page2/Item/";
			GameServer.Items.Codes(Server.Store)["ABCDEFGH12345678"] = 2;   // as the operator's `code` line
			EnterWorld(25);
			Run("click ButtonReward");
			Run("type " + Code + "Input ABCDEFGH12345678");
			Run("click " + Code + "UIRewardItem/ButtonDraw");
			Until(() => ly.RewardManager.GetInstance().GetPackageInfo(2) != null, "the VIP1 package");
			Assert.Empty(GameServer.Items.Codes(Server.Store));
		}

		[Fact]
		public void AGiftCodeOfTheWrongLengthIsRefused()
		{
			EnterWorld(25);
			Run("click ButtonReward");
			Run("type UIRoot(Clone)/Camera/UIRewardWindow/Root/ContentRoot/PageRoot/Page2/Item/Input ABC");
			Run("click UIRoot(Clone)/Camera/UIRewardWindow/Root/ContentRoot/PageRoot/Page2/Item/UIRewardItem/ButtonDraw");
			Until(() => Says("请输入16位的兑换码。"), "the message");
		}
	}
}
