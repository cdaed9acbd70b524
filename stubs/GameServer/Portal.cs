// Stand-in of the sign-in portal (see Server.cs) that ly/PortalClient talks to over HTTP: the server list
// (this server on 127.0.0.1), the cross server (this server too), sign-in, register, temp accounts, binding a temp account and changing
// the password. Replies are the <belravel> XML that PortalClient parses; state 0 is success, and a failure
// answers the code that the client's windows name. Request signatures are not checked: not the real
// portal's rules. Each request's last path segment (and req= for upgrade) picks its handler.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Net;
using System.Security;
using System.Text;
using System.Threading;
using System.Web;

namespace GameServer
{
	public partial class Portal
	{
		public const uint kServerId = 50001;
		// The codes that the client's windows name.
		public const int kOk = 0;
		public const int kNameTaken = -2;       // register / bind: taken, or not an e-mail name
		public const int kAlreadyBound = -3;    // bind: the device's account is no temp account
		public const int kNoUser = -16;
		public const int kWrongPassword = -19;

		private delegate string Route(NameValueCollection q);

		private readonly Server mServer;
		private readonly HttpListener mListener = new HttpListener();
		private readonly Dictionary<string, Route> mRoutes = new Dictionary<string, Route>();
		private readonly Thread mThread;
		private int mNextTemp = 1;

		public int Port { get; private set; }

		public Portal(Server server, int port)
		{
			mServer = server;
			Port = port;
			mRoutes["getServers"] = GetServers;
			mRoutes["getTmpKey"] = q => Reply("<state value=\"0\" tmpKey=\"" + Token() + "\"/>");
			mRoutes["login"] = Login;
			mRoutes["register"] = Register;
			mRoutes["userInfo"] = BindTempAccount;
			mRoutes["chgPassword"] = ChangePassword;
			mRoutes["getWorldServer"] = q => Reply("<state value=\"0\"/><server ip=\"" + IPAddress.Loopback + "\" port=\"" + mServer.Port + "\"/>"); // this server serves as the cross server
			mRoutes["device_status_register"] = q => Reply("<state value=\"0\"/>");
			mRoutes["billno"] = q => Reply("<state value=\"0\" billno=\"" + Token() + "\"/>"); // a bill number only: nothing is ever paid or credited
			mListener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			mListener.Start();
			mThread = new Thread(Run);
			mThread.IsBackground = true;
			mThread.Start();
		}

		public void Stop()
		{
			mListener.Close();
		}

		private void Run()
		{
			while (true)
			{
				HttpListenerContext ctx;
				try
				{
					ctx = mListener.GetContext();
				}
				catch (Exception)
				{
					return;
				}
				if (ServeAsset(ctx))
					continue;
				NameValueCollection q = HttpUtility.ParseQueryString(ctx.Request.Url.Query);
				string path = ctx.Request.Url.AbsolutePath;
				string name = path == "/" ? "" : path.Substring(path.TrimEnd('/').LastIndexOf('/') + 1);
				if (name == "upgrade" && q["req"] != null)
					name = q["req"];
				Route route;
				string body = null;
				if (mRoutes.TryGetValue(name, out route))
				{
					lock (mServer.Store)
						body = route(q);
				}
				else
					ctx.Response.StatusCode = 404;
				byte[] bytes = Encoding.UTF8.GetBytes(body ?? "");
				ctx.Response.ContentType = "text/xml; charset=utf-8";
				ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
				ctx.Response.Close();
			}
		}

		private static string Reply(string inner)
		{
			return "<?xml version=\"1.0\" encoding=\"utf-8\"?><belravel>" + inner + "</belravel>";
		}

		private static string State(int value)
		{
			return Reply("<state value=\"" + value + "\"/>");
		}

		private static string Attr(string s)
		{
			return SecurityElement.Escape(s ?? "");
		}

		private static string Token()
		{
			return Guid.NewGuid().ToString("N");
		}

		private static long Now()
		{
			return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		}

		// The account of a device's temp (guest) sign-in, made on its first visit. Its name has no '@'.
		private Account TempAccount(string hash)
		{
			Account a = mServer.Store.Accounts.Find(x => x.Temp && x.Device == hash);
			if (a == null)
			{
				a = mServer.Store.AddAccount("guest" + mNextTemp++, null, AssetManager.GetMD5(Token()));
				a.Temp = true;
				a.Device = hash;
			}
			return a;
		}

		// The list (this server alone) and, for the iOS sign-in (no platform SDK), the device's temp account.
		private string GetServers(NameValueCollection q)
		{
			StringBuilder s = new StringBuilder();
			s.Append("<id>1</id><state value=\"0\" logincheck=\"").Append(Token()).Append("\" time=\"").Append(Now()).Append("\"/>");
			if (q["userName"] == null && q["hash"] != null)
			{
				Account temp = TempAccount(q["hash"]);
				s.Append("<tmpKey value=\"").Append(Token()).Append("\"/>");
				s.Append("<userInfo userName=\"").Append(Attr(temp.Name)).Append("\" password=\"").Append(temp.PasswordMD5).Append("\"/>");
			}
			s.Append("<servers><rec-server serverRealmID=\"").Append(kServerId).Append("\"/><pre-server serverRealmID=\"").Append(kServerId).Append("\"/>");
			s.Append("<all-servers><server serverRealmID=\"").Append(kServerId).Append("\" serverName=\"127.0.0.1\" desc=\"stand-in\" type=\"")
				.Append((int)(ly.PortalClient.ServerInfo.EType.ET_Normal | ly.PortalClient.ServerInfo.EType.ET_CanLogin | ly.PortalClient.ServerInfo.EType.ET_CanPay))
				.Append("\"/></all-servers></servers>");
			return Reply(s.ToString());
		}

		// auth is base64 of "serverRealmID=..&userName=..&hash=..", or a vendor's ticket names the user. With a
		// password (iOS) the account must exist and match; without one the platform SDK has signed the user in, and
		// the account is made on first use. The answer names this server and a token that the game login then proves.
		private string Login(NameValueCollection q)
		{
			NameValueCollection auth = HttpUtility.ParseQueryString(Encoding.UTF8.GetString(Convert.FromBase64String(q["auth"] ?? "")));
			// 360's code or UC's sid, a ticket of the vendor sign-in stand-in (VendorAccount.Ticket), names its account
			string ticket = !string.IsNullOrEmpty(q["code"]) ? q["code"] : q["sessionid"] ?? "";
			string name = ticket.IndexOf('-') > 0 ? Encoding.UTF8.GetString(Convert.FromHexString(ticket.Substring(0, ticket.IndexOf('-')))) : auth["userName"];
			if (string.IsNullOrEmpty(name))
				name = !string.IsNullOrEmpty(q["uid"]) ? q["uid"] : "player_" + auth["hash"];
			Store store = mServer.Store;
			Account a = store.FindByName(name);
			string password = q["password"];
			if (password != null)
			{
				if (a == null)
					return State(kNoUser);
				if (a.PasswordMD5 != password)
					return State(kWrongPassword);
			}
			else if (a == null)
				a = store.AddAccount(name, null, null);
			// one token for the account, so that sign-ins that overlap prove the same one
			if (a.Token == "")
			{
				a.Token = Token();
				a.GameCheck = Token();
			}
			return Reply("<state value=\"0\" gamecheck=\"" + a.GameCheck + "\" userName=\"" + Attr(a.Name) + "\"/>"
				+ "<serverInfo ip=\"127.0.0.1\" port=\"" + mServer.Port + "\" token=\"" + a.Token + "\"/>");
		}

		private static bool IsMailName(string name)
		{
			return !string.IsNullOrEmpty(name) && name.Contains("@");
		}

		private string Register(NameValueCollection q)
		{
			string name = q["userName"];
			if (!IsMailName(name) || mServer.Store.FindByName(name) != null)
				return State(kNameTaken);
			mServer.Store.AddAccount(name, null, q["password"]);
			return State(kOk);
		}

		// Gives the device's temp account a name and password, characters kept.
		private string BindTempAccount(NameValueCollection q)
		{
			string name = q["userName"];
			if (!IsMailName(name) || mServer.Store.FindByName(name) != null)
				return State(kNameTaken);
			Account a = mServer.Store.Accounts.Find(x => x.Device == q["hash"]);
			if (a == null || !a.Temp)
				return State(kAlreadyBound);
			a.Name = name;
			a.PasswordMD5 = q["password"];
			a.Temp = false;
			return State(kOk);
		}

		private string ChangePassword(NameValueCollection q)
		{
			Account a = mServer.Store.FindByName(q["userName"]);
			if (a == null)
				return State(kNoUser);
			a.PasswordMD5 = q["password"];
			return State(kOk);
		}
	}
}
