using Game.Tests.Server;
using UnityEngine;
using Xunit;

namespace Game.Tests.Platform
{
	/// <summary>On 360 and UC, Esc on the main map goes to the vendor SDK's quit, whose callback ends the game.</summary>
	public class VendorQuitTests : ServerTest
	{
		[Theory]
		[InlineData("EP_360")]
		[InlineData("EP_UC")]
		public void EscapeQuitsThroughTheVendorSdk(string platform)
		{
			VendorAccount.Name = "vendor";
			Open("--platform", platform, "--device", "Android");
			Until(() => Shown("UICreateActor"), "character creation");
			Run("click Btn_3Mage");
			Run("type Input_Name Hero");
			Run("click Button_OK");
			Until(() => Shown("UIMainmapWindow") && ly.Game.GetInstance().GetLocalPlayer() != null, "the main map");

			Run("key Escape");
			Assert.True(StandIn.QuitRequested);
		}
	}
}
