using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using ly;
using ly.ui;
using UnityEngine;
using Xunit;

namespace Game.Tests.Server
{
	/// <summary>
	/// Plays the start (PlayerStart, the scene that stubs/Player builds) against the game server stand-in,
	/// which the test starts on free loopback ports. The game's singletons are made afresh for each test,
	/// as each run of the program makes them.
	/// </summary>
	[Collection("Engine")]
	public abstract class ServerTest : IDisposable
	{
		protected readonly GameServer.Server Server = new GameServer.Server();
		protected PlayerStart Start;

		readonly string mDevice = Application.persistentDataPath;
		readonly string mVendorAccount = VendorAccount.Name;
		readonly RuntimePlatform mPlatform = Application.platform;
		// a device of its own: saved settings start empty
		readonly string mOwnDevice = Path.Combine(Path.GetTempPath(), "server-test-" + Guid.NewGuid().ToString("N"));

		protected ServerTest()
		{
			StandIn.Reset();
			Application.persistentDataPath = mOwnDevice;
			ResetSingletons();
			// The probed port can be taken before the portal binds it: then probe another.
			for (int tries = 1; ; tries++)
			{
				try
				{
					Server.Start(0, FreePort());
					break;
				}
				catch (HttpListenerException) when (tries < 5)
				{
					Server.Stop();
				}
			}
		}

		public virtual void Dispose()
		{
			Server.Stop();
			Net.NetClient.GetBaseClient().Stop();
			StandIn.Reset();
			Application.persistentDataPath = mDevice;
			ResetSingletons();
			if (Directory.Exists(mOwnDevice))
				Directory.Delete(mOwnDevice, true);
			VendorAccount.Name = mVendorAccount;
			Application.platform = mPlatform;
		}

		// A port free on the loopback when asked (another can take it before it is bound).
		internal static int FreePort()
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return port;
		}

		// What one run of the program makes once: the game, its windows, its events and messages, the portal
		// client and the connection.
		internal static void ResetSingletons()
		{
			SetStatic(typeof(ly.Game), "msInstance");
			SetStatic(typeof(UIManager), "mInstance");
			SetStatic(typeof(PortalClient), "msInstance");
			SetStatic(typeof(Net.NetClient), "msBase");
			SetStatic(typeof(Net.NetClient), "msCross");
			SetStatic(typeof(Net.NetClient), "msCrossToggle");
			SetStatic(typeof(CrossServerIntegration), "msInstance");
			SetStatic(typeof(GlobalSettings), "msInstance");
			SetStatic(typeof(ClientEventMgr), "sInstance");
			SetStatic(typeof(MailManager), "sInstance");
			SetStatic(typeof(LevelNoticeManager), "instance");
			SetStatic(typeof(UINotifyMessageManager), "instance");
			SetStatic(typeof(ActivityManager), "instance");
			SetStatic(typeof(CampWarManager), "instance");
			if (CrossEliminateManager.mInstance != null)
				GC.SuppressFinalize(CrossEliminateManager.mInstance);  // its finaliser would unsubscribe from the new game
			CrossEliminateManager.mInstance = null;
			DBActor.LocalActorInfo = null;
			GameInitState.HavenInitUCSDK = false;
			DBActor.OnPlayerInfoCallback = null;
			UIMyDragObject.mCanDragSwitch = false;
			SetStatic(typeof(PlayerPrefs), "sValues");
			((System.Collections.IDictionary)typeof(com.branevia.AndroidMachine).GetField("sValues", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Clear();   // the Android device's store
		}

		static void SetStatic(Type t, string field)
		{
			t.GetField(field, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		}

		/// <summary>Builds the scene with the start's options, pointed at the stand-in (its portal too).</summary>
		protected void Open(params string[] options)
		{
			string[] all = new string[options.Length + 4];
			options.CopyTo(all, 0);
			new[] { "--server", "127.0.0.1", "--port", Server.Port.ToString() }.CopyTo(all, options.Length);
			Start = new PlayerStart(all);
			PortalClient.GetInstance().mPortalURL = "http://127.0.0.1:" + Server.PortalPort + "/scportal";
		}

		/// <summary>Plays frames until done holds (the server answers on its own threads).</summary>
		protected void Until(Func<bool> done, string what)
		{
			for (int i = 0; i < 900; i++)
			{
				if (done())
				{
					// as a player does, look before tapping: the shown window settles for a frame
					Start.Frames(1);
					return;
				}
				Assert.False(StandIn.QuitRequested, "the game quit while waiting for " + what);
				Start.Frames(1);
				Thread.Sleep(2);
			}
			Assert.Fail("no " + what + "; notice: " + Notice());
		}

		/// <summary>A typed command of the start, which must find what it names.</summary>
		protected void Run(string command)
		{
			StringWriter answer = new StringWriter();
			Start.Out = answer;
			Assert.True(Start.Run(command));
			Assert.Equal("", answer.ToString());
		}

		protected static bool Shown(string window)
		{
			UIBaseWindow w = UIManager.GetInstance().GetWindow(window);
			return w != null && w.UIObject != null && w.UIObject.activeInHierarchy;
		}

		/// <summary>The text of the notice dialog while it is shown.</summary>
		protected static string Notice()
		{
			BindingFlags own = BindingFlags.Instance | BindingFlags.NonPublic;
			UINoticeDialog w = (UINoticeDialog)typeof(UIManager).GetField("mNoticeDlg", own).GetValue(UIManager.GetInstance());
			if (w == null || !w.IsShow)
				return null;
			return ((UILabel)typeof(UINoticeDialog).GetField("mNoticeLabel", own).GetValue(w)).text;
		}

		/// <summary>The login window's account typed and Enter clicked: the character list or creation follows.</summary>
		protected void LogIn(string account, params string[] options)
		{
			Open(options);
			Until(() => Shown("UILoginWindow"), "login window");
			Run("type AccountLabel " + account);
			Run("type PasswordLabel secret");
			Run("click Button_Enter");
		}

		/// <summary>Picks the first character of the list and waits on the main map, with the local player.</summary>
		protected void PickFirstCharacter()
		{
			Until(() => Shown("UISelectActor"), "character selection");
			Run("click Btn_Actor1");
			Run("click Btn_Start");
			Until(() => Shown("UIMainmapWindow") && ly.Game.GetInstance().GetLocalPlayer() != null, "the main map");
		}

		/// <summary>A tap where the camera shows that point of the map, once it shows it (after a map loads, the camera
		/// backs away from the player).</summary>
		protected void Tap(Vector3 point)
		{
			Camera camera = ly.Game.GetInstance().MainInterface.GetCamera();
			Until(() => camera.WorldToScreenPoint(point).z > 0 && new Rect(0, 0, Screen.width, Screen.height).Contains(camera.WorldToScreenPoint(point)), "the point in view");
			Vector3 at = camera.WorldToScreenPoint(point);
			Run("touch " + at.x + " " + at.y);
		}

		/// <summary>The money tree, the activity calendar's second entry, opened from the main map.</summary>
		protected void OpenMoneyTree()
		{
			Run("click ActivityBtn");
			Until(() => Shown("UIActivityWindow"), "the activities");
			Assert.Equal("摇钱树", Label("UIRoot(Clone)/Camera/UIActivityWindow/ButtonGrid/Activity1/Name"));
			Run("click UIRoot(Clone)/Camera/UIActivityWindow/ButtonGrid/Activity1");
			Start.Frames(2);
			Run("click EnterBtn");
			Until(() => Shown("UIMoneyTreeWindow"), "the money tree");
		}

		/// <summary>Whether a label of an open window or of the message roll reads text.</summary>
		protected static bool Says(string text)
		{
			return UnityEngine.Object.FindObjectsOfType<UILabel>().Any(l => l.gameObject.activeInHierarchy && l.text != null && l.text.Contains(text));
		}

		/// <summary>The text of the label at that path (or of its first label).</summary>
		protected static string Label(string path)
		{
			return PlayerStart.Find(path).GetComponentInChildren<UILabel>().text;
		}

		/// <summary>An account of the stand-in with one character, as a portal sign-up and an earlier creation leave it.</summary>
		protected GameServer.Character Seed(string account, string character, short level)
		{
			GameServer.Account a = Server.Store.AddAccount(account, null, null);
			GameServer.Character c = Server.Store.AddCharacter(a, character, 2);
			GameServer.Level.Set(Server, c, level);   // as the operator's `level` line
			c.Flags = 1;
			return c;
		}
	}
}
