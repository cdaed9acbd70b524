using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Game.Tests.Console
{
	/// <summary>Jobs 2 and 15: the version check in package mode against the stand-in's resource server, and the client
	/// update window.</summary>
	[Collection("Engine")]
	public class VersionTests : Game.Tests.Server.ServerTest
	{
		readonly string mAssets = Directory.CreateTempSubdirectory("assets").FullName;

		public VersionTests()
		{
			GameServer.Portal.AssetsDir = mAssets;
		}

		public override void Dispose()
		{
			base.Dispose();
			Directory.Delete(mAssets, true);
			AssetManager.SVersionFileAddrs = new string[0];
		}

		[Fact]
		public void AClientBelowTheServersVersionIsSentToTheDownloadPage()
		{
			string url = "http://127.0.0.1/download/client.zip";
			File.WriteAllText(mAssets + "/ClientInfo.bytes", "ClientVersion=9.9.9\nClientUrl_9=" + url + "\n");
			File.WriteAllText(mAssets + "/ClientUpdateCfg.bytes", "ClientUpdateEnable=1\n");
			File.WriteAllText(mAssets + "/changelog.txt", "<b>9.9.9</b>");
			Open("--mode", "UsePackage,Net");
			// The check ran at start-up against the port that cfg names (AssetsURL): it runs again against this
			// test's server, as entering the state runs it.
			Until(() => PlayerStart.Find("Tip").GetComponent<UILabel>().text.StartsWith("连接资源服务器错误"), "the first check");
			AssetManager.SVersionFileAddrs = new[] { "http://127.0.0.1:" + Server.PortalPort + "/assets" };
			typeof(ly.GameInitState).GetMethod("StateEnter_CheckingVersion", BindingFlags.NonPublic | BindingFlags.Instance)
				.Invoke(ly.Game.GetInstance().GetFSM().GetCurState(), new object[] { null });

			Until(() => Notice() == "您的游戏版本过低，需要更新游戏", "the update message");
			Run("click OkBtn");
			Assert.Equal(new[] { url }, StandIn.OpenedURLs);

			// the update window with the server's changelog
			Until(() => Shown("UIChangelogWindow"), "the update window");
			Assert.Equal("<b>9.9.9</b>", ly.ChangelogManager.GetInstance().html);
			Run("click ButtonEnsure");
			Assert.Equal(new[] { url, url }, StandIn.OpenedURLs);
		}
	}
}
