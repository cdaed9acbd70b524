using System.Linq;
using ly;
using ly.ui;
using UnityEngine;
using Xunit;

namespace Game.Tests.Server
{
	/// <summary>The login window, character creation, selection, deletion and a dropped connection.</summary>
	[Collection("Engine")]
	public class LoginTests : ServerTest
	{
		static bool InWorld()
		{
			return ly.Game.GetInstance().GetFSM().GetCurState() is PlayingMapState && Shown("UIMainmapWindow")
				&& ly.Game.GetInstance().GetLocalPlayer() != null && !UIManager.GetInstance().UIMain.BackgroundIsShow;
		}

		[Fact]
		public void LoggingInWithNoCharacterOpensCharacterCreation()
		{
			LogIn("tester");
			Until(() => Shown("UICreateActor"), "character creation");
			Assert.Single(Server.Store.Accounts);
		}

		[Fact]
		public void ACreatedCharacterIsKeptAndEntersTheWorld()
		{
			LogIn("tester");
			Until(() => Shown("UICreateActor"), "character creation");
			Run("click Btn_3Mage");
			Run("type Input_Name ABCDEFGH");
			Run("click Button_OK");
			Until(() => Notice() == "名称过长，最多输入6个汉字或者6个英文字符！", "the name's refusal");
			Run("click OkBtn");
			Run("type Input_Name " + new string('\b', 8) + "Hero");
			Run("click Button_OK");
			Until(InWorld, "the world");

			GameServer.Character kept = Server.Store.Accounts.Single().Characters.Single();
			Assert.Equal("Hero", kept.Name);
			Assert.Equal(301u, kept.TypeId);
			Assert.Equal("Hero", DBActor.LocalActorInfo.name);
		}

		[Fact]
		public void APickedCharacterIsListedAndEntersTheWorld()
		{
			GameServer.Character hero = Seed("tester", "Hero", 12);
			LogIn("tester");
			Until(() => Shown("UISelectActor"), "character selection");
			Assert.Equal("Hero", Label("Label_Actor1_Name"));
			Assert.Equal("12级", Label("Label_Actor1_Desc"));

			Run("click Btn_Actor1");
			Run("click Btn_Start");
			Until(InWorld, "the world");
			Assert.Equal(hero.Scene, ly.Game.GetInstance().CurSceneTypeID);
			Assert.Equal(12, DBActor.LocalActorInfo.level);
			Assert.Equal(12, (int)ly.Game.GetInstance().GetLocalPlayer().ActorAttribute.level);
		}

		[Fact]
		public void ADeletedCharacterLeavesTheServerAndTheList()
		{
			Seed("tester", "Hero", 12);
			LogIn("tester");
			Until(() => Shown("UISelectActor"), "character selection");
			Run("click Btn_Actor1");
			Run("click Btn_Delete");
			Run("click OkBtn");
			Until(() => Server.Store.Accounts.Single().Characters.Count == 0, "the deletion");
			Until(() => ly.Game.GetInstance().CharacterList.count == 0, "the list without it");
		}

		[Fact]
		public void ADroppedConnectionShowsTheDisconnectNotice()
		{
			Seed("tester", "Hero", 12);
			LogIn("tester");
			Until(() => Shown("UISelectActor"), "character selection");
			Server.Stop();
			Until(() => Notice() == "网络已断开，请重新登录。", "the disconnect notice");
		}

		[Fact]
		public void SettingsReturnToLoginAndChangeRole()
		{
			Seed("tester", "Hero", 12);
			LogIn("tester");
			Until(() => Shown("UISelectActor"), "character selection");
			UIManager.GetInstance().CreateWindow("UISettingWindow").Show();
			Run("click Btn_Relogin");
			Run("click OkBtn");
			Until(() => Shown("UILoginWindow"), "the login window");

			Run("type PasswordLabel secret");
			Run("click Button_Enter");
			Until(() => Shown("UISelectActor"), "character selection again");
			UIManager.GetInstance().CreateWindow("UISettingWindow").Show();
			Run("click Button_ChangePassword");
			Until(() => !Shown("UISelectActor"), "leaving the character list");
			Until(() => Shown("UISelectActor"), "the character list, logged in again");
		}

		[Fact]
		public void AWrongPasswordIsRefusedAndTheRightOneLogsIn()
		{
			Server.Store.AddAccount("tester", null, AssetManager.GetMD5("right"));
			Open();
			Until(() => Shown("UILoginWindow"), "login window");
			Run("type AccountLabel tester");
			Run("type PasswordLabel wrong");
			Run("click Button_Enter");
			Until(() => Notice() == "登录失败!", "the login failure");
			Assert.Null(Server.Online(Server.Store.Accounts[0]));

			Run("click OkBtn");
			Run("type PasswordLabel \b\b\b\b\bright");
			Run("click Button_Enter");
			Until(() => Shown("UICreateActor"), "character creation");
			Assert.Single(Server.Store.Accounts);
		}

		[Fact]
		public void TheWebLaunchersCommandLineLogsIn()
		{
			// The game reads the launch query from the program's own command line, so the start runs as a program.
			string B64(string v) { return System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(v)); }
			string query = "?ip=" + B64("127.0.0.1") + "&port=" + B64(Server.Port.ToString()) + "&userName=" + B64("webber") + "&serverRealmID=50001&token=t1";
			System.Diagnostics.ProcessStartInfo info = new System.Diagnostics.ProcessStartInfo("dotnet")
			{
				WorkingDirectory = System.AppContext.BaseDirectory,
				RedirectStandardInput = true,
				RedirectStandardOutput = true,
			};
			foreach (string a in new[] { "Player.dll", query, "--platform", "EP_BELRAVEL_WEB" })
				info.ArgumentList.Add(a);
			using (System.Diagnostics.Process player = System.Diagnostics.Process.Start(info))
			{
				player.StandardInput.Write("frames 90\nshow\nquit\n");
				player.StandardInput.Close();
				string output = player.StandardOutput.ReadToEnd();
				player.WaitForExit();
				Assert.Contains("Login success.", output);
				Assert.Contains("/UICreateActor/", output);
			}
			Assert.Single(Server.Store.Accounts);
		}
	}
}
