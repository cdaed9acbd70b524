using ly.ui;
using UnityEngine;
using Xunit;

namespace Game.Tests.Social
{
	/// <summary>The share window, opened from the help entry, shares to WeChat; the share made, the gift is asked for.</summary>
	[Collection("Engine")]
	public class ShareTests : SocialTest
	{
		[Fact]
		public void AShareToWeChatAsksForItsGift()
		{
			EnterWorld();
			Run("click HelperBtn");
			Until(() => Shown("UIHelperWindow"), "the help window");
			UICamera.Click(UIManager.GetInstance().GetWindow("UIHelperWindow").UIObject.transform.Find("Panel/PanelItemTable/Table/Item1/ButtonGo").gameObject);
			Until(() => Shown("UIShareWindow"), "the share window");
			Run("click BtnWeixin");
			Until(() => Notice() == "分享成功！", "the success notice");
			Until(() => GameServer.Social.Shares(Hero).Count == 1, "the gift asked for");
			Assert.Equal((byte)zenvodor.app.unit.ESharePlatform.SHARE_PLATFORM_WECHAT, GameServer.Social.Shares(Hero)[0]);
		}
	}
}
