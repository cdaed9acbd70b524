// Stand-in of the game server's event news family (see Server.cs): the news that the server posts,
// listed when the client asks (NotifyActivityMsgList). Post is how one arrives (the operator's `news` line,
// Operator.cs); its picture is a URL, e.g. a file that the portal
// serves under /assets/. While nothing is posted no list is sent, so the news window stays shut.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Net;
using zenvodor.app.activity;
using zenvodor.protocol;

namespace GameServer
{
	public class NewsItem
	{
		public uint Id;
		public string Caption, Image, ButtonEvent, ButtonText;   // the event is "link|URL", "charge" or "close"
	}

	public static class News
	{
		static readonly ConditionalWeakTable<Store, List<NewsItem>> sNews = new ConditionalWeakTable<Store, List<NewsItem>>();

		public static List<NewsItem> Of(Store store)
		{
			return sNews.GetValue(store, x => new List<NewsItem>());
		}

		public static void Register(Server server)
		{
			server.On(c2ws.kMSGIDX_REQ_ACTIVITY_MSG_LIST, OnList);
		}

		public static NewsItem Post(Server server, string caption, string image, string buttonEvent, string buttonText)
		{
			lock (server.Store)
			{
				List<NewsItem> all = Of(server.Store);
				NewsItem n = new NewsItem { Id = (uint)all.Count + 1, Caption = caption, Image = image, ButtonEvent = buttonEvent, ButtonText = buttonText };
				all.Add(n);
				return n;
			}
		}

		// ActivityMsgForClient as the client reads it: id, type, time left, then four fixed-size texts.
		static void OnList(Session s, ByteArray bin)
		{
			List<NewsItem> all = Of(s.Server.Store);
			if (s.Character == null || all.Count == 0)
				return;
			ByteArray reply = Wire.Header(ws2c.kMSGIDX_NOTIFY_ACTIVITY_MSG_LIST);
			reply.Put((uint)all.Count);
			foreach (NewsItem n in all)
			{
				reply.Put(n.Id);
				reply.Put((byte)0);
				reply.Put(0u);
				reply.Put(n.Caption, activity_msg.MAX_CAPTION_LENGTH + 1);
				reply.Put(n.Image, activity_msg.MAX_IMAGE_PATH_LENGTH + 1);
				reply.Put(n.ButtonEvent, activity_msg.MAX_BUTTON_EVENT_LENGTH + 1);
				reply.Put(n.ButtonText, activity_msg.MAX_BUTTON_TEXT_LENGTH + 1);
			}
			s.Send(reply.GetData());
		}
	}
}
