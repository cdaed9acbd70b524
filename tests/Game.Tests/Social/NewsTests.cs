using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests.Social
{
	/// <summary>The event news that the server posted open on entering the main map, with their picture from the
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
			GameServer.News.Post(Server, "充值返利", assets + "news1.png", "charge", "去充值");
			EnterWorld();
			// the button shows once the picture has come from the resource server, a moment after the window opens
			Until(() => Shown("UIActivity2Window") && Says("去看看"), "the news and their picture");
			Transform items = PlayerStart.Find("Items").transform;
			Assert.Equal("开服活动", items.Find("Item 0").GetComponentInChildren<UILabel>().text);
			Assert.Equal("充值返利", items.Find("Item 1").GetComponentInChildren<UILabel>().text);
			Assert.Equal("去看看", PlayerStart.Find("ButtonEvent").transform.Find("Label").GetComponent<UILabel>().text);

			Run("click ButtonEvent");
			Assert.Equal(new[] { assets + "event.html" }, StandIn.OpenedURLs);
			Start.Frames(10);
			Assert.False(Shown("UIActivity2Window"));
		}
	}
}
