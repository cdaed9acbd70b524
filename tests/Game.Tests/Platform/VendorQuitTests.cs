using Game.Tests.Server;
using UnityEngine;
using Xunit;

namespace Game.Tests.Platform
{
	/// <summary>Job 14 on 360 and UC: Esc goes to the vendor SDK's quit, whose callback ends the game.</summary>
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

			Run("key Escape");
			Assert.True(StandIn.QuitRequested);
		}
	}
}
