using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests.Console
{
	/// <summary>The version check in package mode against the stand-in's resource server, from the start,
	/// and the client update window.</summary>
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

		/// <summary>The start in package mode. The check starts as the game wakes, at the one resource server that cfg
		/// names (AssetsURL, the program's port); this test's server listens on another port. Before the first frame
		/// the list becomes this server, twice: the check fails over from the first entry to the next, as it does when
		/// a server is down, and the update settings come from the first.</summary>
		void OpenPackage()
		{
			Open("--mode", "UsePackage,Net");
			string assets = "http://127.0.0.1:" + Server.PortalPort + "/assets";
			AssetManager.SVersionFileAddrs = new[] { assets, assets };
		}

		[Fact]
		public void AClientBelowTheServersVersionIsSentToTheDownloadPage()
		{
			string url = "http://127.0.0.1/download/client.zip";
			File.WriteAllText(mAssets + "/ClientInfo.bytes", "ClientVersion=9.9.9\nClientUrl_0=" + url + "\n");
			File.WriteAllText(mAssets + "/ClientUpdateCfg.bytes", "ClientUpdateEnable=1\n");
			File.WriteAllText(mAssets + "/changelog.txt", "<b>9.9.9</b>");
			OpenPackage();

			Until(() => Notice() == "您的游戏版本过低，需要更新游戏", "the update message");
			Run("click OkBtn");
			Assert.Equal(new[] { url }, StandIn.OpenedURLs);

			// the update window with the server's changelog
			Until(() => Shown("UIChangelogWindow"), "the update window");
			Assert.Equal("<b>9.9.9</b>", ly.ChangelogManager.GetInstance().html);
			Run("click ButtonEnsure");
			Assert.Equal(new[] { url, url }, StandIn.OpenedURLs);
		}

		/// <summary>The tables of package mode are in the engine's bundles, which the stand-in can't make: the start
		/// goes as far as loading them.</summary>
		[Fact]
		public void AClientAtTheServersVersionReadsTheResourceListAndGoesOnToLoadTheTables()
		{
			// the highest version in the client's version.xml, which the check reads before the tables load
			File.WriteAllText(mAssets + "/ClientInfo.bytes", "ClientVersion=1.0.1\n");
			File.WriteAllText(mAssets + "/assetversion.xml", "<AssetVersion/>");
			OpenPackage();
			Until(() => PlayerStart.Find("Tip").GetComponent<UILabel>().text == "加载数据库...", "the tables' loading");
		}
	}
}
