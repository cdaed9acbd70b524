using ly.ui;
using UnityEngine;
using Xunit;

namespace Game.Tests.Social
{
	/// <summary>Job 64: the share window, opened from the help entry, shares to WeChat; the share service answers not shared, so no gift is asked for.</summary>
	[Collection("Engine")]
	public class ShareTests : SocialTest
	{
		[Fact]
		public void AShareThatIsNotMadeShowsTheFailure()
		{
			EnterWorld();
			Run("click HelperBtn");
			Until(() => Shown("UIHelperWindow"), "the help window");
			UICamera.Click(UIManager.GetInstance().GetWindow("UIHelperWindow").UIObject.transform.Find("Panel/PanelItemTable/Table/Item1/ButtonGo").gameObject);
			Until(() => Shown("UIShareWindow"), "the share window");
			Run("click BtnWeixin");
			Until(() => Notice() == "分享失败！no share service", "the failure notice");
		}
	}
}
