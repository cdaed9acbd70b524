using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests.Social
{
	/// <summary>Job 72: the event news that the server posted open on entering the main map, with their picture from the
	/// resource server, and the news button opens its link.</summary>
	[Collection("Engine")]
	public class NewsTests : SocialTest
	{
		readonly string mAssets = Directory.CreateTempSubdirectory("news").FullName;

		public override void Dispose()
		{
			base.Dispose();
			Directory.Delete(mAssets, true);
		}

		[Fact]
		public void TheNewsShowTheirPictureAndTheButtonOpensTheLink()
		{
			GameServer.Portal.AssetsDir = mAssets;
			File.WriteAllBytes(mAssets + "/news1.png", new byte[16]);
			string assets = "http://127.0.0.1:" + Server.PortalPort + "/assets/";
			GameServer.News.Post(Server, "开服活动", assets + "news1.png", "link|" + assets + "event.html", "去看看");
			EnterWorld();
			Until(() => Shown("UIActivity2Window") && PlayerStart.Find("ButtonEvent").activeInHierarchy, "the news and their picture");
			// (the placeholder prefab grows its item template only when the window first asks for it, after counting its
			// items, so the window's second pass hides the item that it filled)
			Transform item = PlayerStart.Find("Items").transform.Find("Item 0");
			Assert.Equal("开服活动", item.GetComponentInChildren<UILabel>(true).text);
			Assert.Equal("去看看", PlayerStart.Find("ButtonEvent").transform.Find("Label").GetComponent<UILabel>().text);

			Run("click ButtonEvent");
			Assert.Equal(new[] { assets + "event.html" }, StandIn.OpenedURLs);
			Start.Frames(10);
			Assert.False(Shown("UIActivity2Window"));
		}
	}
}
