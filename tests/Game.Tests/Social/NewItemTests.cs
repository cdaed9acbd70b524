using System.Linq;
using ly;
using Xunit;

namespace Game.Tests.Social
{
	/// <summary>A new item (here one bought in the shop) that is better than what the player wears is put on by the
	/// main map as it arrives.</summary>
	[Collection("Engine")]
	public class NewItemTests : SocialTest
	{
		const string Shop = "UIRoot(Clone)/Camera/UIShopWindow/Panel/PanelView/PanelTable/Page0/";

		[Fact]
		public void BetterGearThatArrivesIsPutOn()
		{
			EnterWorld();
			Until(() => DBActor.LocalActorInfo.silver == GameServer.Items.Of(Hero).Silver, "the goods");
			Run("click MallBtn");
			Assert.Contains("精钢长剑", PlayerStart.Find(Shop + "Item3/LabelName").GetComponentInChildren<UILabel>().text);
			Run("click " + Shop + "Item3");
			Run("click UIRoot(Clone)/Camera/UIPropPopUpDlg/Panel/Panel/PanelButtons5/Button1");
			Until(() => { lock (Server.Store) return GameServer.Items.Of(Hero).Worn.Any(i => i != null && i.Type == 112107); }, "the new gear put on");
			Assert.DoesNotContain(GameServer.Items.Of(Hero).Bag, i => i != null && i.Type == 112107);
		}
	}
}
