using System;
using System.Collections.Specialized;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using ly;
using UnityEngine;
using Xunit;

namespace Game.Tests.Platform
{
	/// <summary>
	/// PortalClient against a portal listening on 127.0.0.1 at the address that the
	/// config's PortalURL gives.
	/// </summary>
	[Collection("Engine")]
	public class PortalClientTests : IDisposable
	{
		private readonly HttpListener mPortal;
		private readonly int mPort;
		private string mReply;
		private Uri mLastRequest;

		public PortalClientTests()
		{
			StandIn.Reset();
			// The probed port can be taken before the portal binds it: then probe another.
			for (int tries = 1; ; tries++)
			{
				mPort = Server.ServerTest.FreePort();
				mPortal = new HttpListener();
				mPortal.Prefixes.Add("http://127.0.0.1:" + mPort + "/");
				try
				{
					mPortal.Start();
					break;
				}
				catch (HttpListenerException) when (tries < 5)
				{
					// a failed start closes the listener: the next try makes a new one
				}
			}
			Task.Run(Serve);

			ly.Game game = ly.Game.GetInstance();
			game.Platform = ly.Game.EPlatform.EP_IOS;
			typeof(ly.Game).GetField("mGameConfig", BindingFlags.NonPublic | BindingFlags.Instance)
				.SetValue(game, new cfg.Cfg("PortalURL=http://127.0.0.1:" + mPort + "/scportal"));
			// The client reads the config when it is first created.
			typeof(PortalClient).GetField("msInstance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);

			GameObject inactive = new GameObject("Main");
			inactive.SetActive(false);
			Main main = inactive.AddComponent<Main>();
			typeof(Main).GetField("mHttpReq", BindingFlags.NonPublic | BindingFlags.Instance)
				.SetValue(main, new GameObject("Core").AddComponent<HttpRequest>());
			game.MainInterface = main;
		}

		public void Dispose()
		{
			mPortal.Close();
			ly.Game.GetInstance().MainInterface = null;
			ly.Game.GetInstance().Platform = ly.Game.EPlatform.EP_None;
			typeof(PortalClient).GetField("msInstance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
			StandIn.Reset();
		}

		private void Serve()
		{
			try
			{
				while (true)
				{
					HttpListenerContext context = mPortal.GetContext();
					mLastRequest = context.Request.Url;
					byte[] body = Encoding.UTF8.GetBytes(mReply);
					context.Response.OutputStream.Write(body, 0, body.Length);
					context.Response.Close();
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>Plays frames until the portal's reply has come back as the event.</summary>
		private CEventBaseArgs Await(ClientEvent replyEvent)
		{
			CEventBaseArgs reply = null;
			ClientEventMgr.ClientEventFunc handler = args => reply = args;
			ClientEventMgr.GetInstance().SubscribeClientEvent(replyEvent, handler);
			for (int i = 0; i < 500 && reply == null; i++)
			{
				StandIn.Step();
				Thread.Sleep(10);
			}
			ClientEventMgr.GetInstance().UnsubscribeClientEvent(replyEvent, handler);
			Assert.NotNull(reply);
			return reply;
		}

		[Fact]
		public void ServerListAndLoginGoToTheConfiguredPortalAndTheRepliesAreParsed()
		{
			PortalClient portal = PortalClient.GetInstance();
			mReply = "<belravel><id>1</id><state value=\"0\" logincheck=\"lc\" time=\"0\"/><tmpKey value=\"tk1\"/>" +
				"<userInfo userName=\"tester\" password=\"pw\"/><servers><rec-server serverRealmID=\"2\"/>" +
				"<pre-server serverRealmID=\"1\"/><all-servers><server serverRealmID=\"1\" serverName=\"One\" type=\"1\"/>" +
				"<server serverRealmID=\"2\" serverName=\"Two\" type=\"2\"/></all-servers></servers></belravel>";

			portal.Start();
			Assert.Equal(0, Await(ClientEvent.CE_PORTAL_GET_SERVERLIST_REPLY).arg);

			Assert.Equal("/scportal/getServers", mLastRequest.AbsolutePath);
			NameValueCollection query = System.Web.HttpUtility.ParseQueryString(mLastRequest.Query);
			Assert.Equal("getServer", query["req"]);
			Assert.Equal("1", query["platform"]);
			Assert.Equal(PortalClient.EStep.ES_GettedServerList, portal.CurStep);
			Assert.Equal(2, portal.ServerList.Count);
			Assert.Equal("Two", portal.ServerList[2].name);
			Assert.Equal(2u, portal.RecServerID);
			Assert.Equal(1u, portal.PreServerID);
			Assert.Equal("tester", portal.User);

			mReply = "<belravel><state value=\"0\" gamecheck=\"gc1\" userName=\"tester2\"/></belravel>";
			portal.Login(2, 0);
			Assert.Equal(0, Await(ClientEvent.CE_PORTAL_LOGIN_SERVER_REPLY).arg);

			Assert.Equal("/scportal/login", mLastRequest.AbsolutePath);
			query = System.Web.HttpUtility.ParseQueryString(mLastRequest.Query);
			Assert.Equal("dologin", query["req"]);
			Assert.Equal("pw", query["password"]);
			string auth = Encoding.UTF8.GetString(Convert.FromBase64String(query["auth"]));
			Assert.StartsWith("serverRealmID=2&userName=tester&hash=", auth);
			Assert.Equal("gc1", portal.GameServer.gameCheck);
			Assert.Equal("tester2", portal.User);
		}

		[Fact]
		public void AnErrorStateFromThePortalIsReportedAndNoServerIsKept()
		{
			PortalClient portal = PortalClient.GetInstance();
			mReply = "<belravel><id>1</id><state value=\"7\" logincheck=\"\" time=\"0\"/></belravel>";

			portal.Start();
			CAccessPortalInfoArgs reply = (CAccessPortalInfoArgs)Await(ClientEvent.CE_PORTAL_GET_SERVERLIST_REPLY);

			Assert.Equal(7, reply.arg);
			Assert.Contains("7", reply.Error);
			Assert.Empty(portal.ServerList);
		}

		[Fact]
		public void AReplyWithoutThePortalsRootIsRejected()
		{
			mReply = "<html>busy</html>";

			PortalClient.GetInstance().Start();
			CAccessPortalInfoArgs reply = (CAccessPortalInfoArgs)Await(ClientEvent.CE_PORTAL_GET_SERVERLIST_REPLY);

			Assert.Equal(-999, reply.arg);
		}
	}
}
