using ly;
using ly.ui;
using UnityEngine;
using Xunit;

namespace Game.Tests.Server
{
	/// <summary>Sign-in through the portal stand-in, which lists this server, then the game login.</summary>
	[Collection("Engine")]
	public class PortalTests : ServerTest
	{
		// the iOS sign-in: the portal's account window, and a temp account for the device
		void OpenAccountWindow()
		{
			Open("--platform", "EP_IOS", "--device", "IPhonePlayer");
			Until(() => Shown("UIAccountInputWindow"), "the account window");
		}

		// a named account through the account window, up to character creation
		GameServer.Account SignIn()
		{
			GameServer.Account account = Server.Store.AddAccount("a@b.c", null, AssetManager.GetMD5("pw"));
			OpenAccountWindow();
			Run("type InputAccount a@b.c");
			Run("type InputPassword pw");
			Run("click BtnLoginOK");
			Until(() => Shown("UICreateActor"), "character creation");
			return account;
		}

		// the settings window's change to pw2, given the old password
		void ChangePassword(string oldPassword)
		{
			UIManager.GetInstance().CreateWindow("UISettingWindow").Show();
			Run("type Input_OldPassword " + oldPassword);
			Run("type Input_NewPassword pw2");
			Run("type Input_ConfirmNewPassword pw2");
			Run("click BtnChangePsdOK");
		}

		[Fact]
		public void APortalAccountSignsInAndLogsIn()
		{
			Server.Store.AddAccount("a@b.c", null, AssetManager.GetMD5("pw"));
			OpenAccountWindow();
			Run("type InputAccount a@b.c");
			Run("type InputPassword pw");
			Run("click BtnLoginOK");
			Until(() => Shown("UICreateActor"), "character creation");
			Assert.Equal("a@b.c", ly.Game.GetInstance().Account);
		}

		[Fact]
		public void AWrongPortalPasswordIsRefusedWithThePortalsCode()
		{
			Server.Store.AddAccount("a@b.c", null, AssetManager.GetMD5("pw"));
			OpenAccountWindow();
			Run("type InputAccount a@b.c");
			Run("type InputPassword nope");
			Run("click BtnLoginOK");
			Until(() => Notice() == "密码错误", "the password refusal");
			Assert.False(Shown("UICreateActor"));
		}

		[Fact]
		public void ARegisteredAccountIsKeptAndLogsIn()
		{
			OpenAccountWindow();
			Run("click BtnRegister");
			Run("type InputNewAccount new@b.c");
			Run("type InputNewPassword pw");
			Run("type InputNewPasswordConfirm pw");
			Run("click BtnOK");
			Until(() => Shown("UICreateActor"), "character creation");
			Assert.Equal(AssetManager.GetMD5("pw"), Server.Store.FindByName("new@b.c").PasswordMD5);
		}

		[Fact]
		public void TheDevicesTempAccountLogsIn()
		{
			OpenAccountWindow();
			Run("click IBLoginTempAccount");
			Until(() => Shown("UICreateActor"), "character creation");
			Assert.True(PortalClient.IsTmpAccount(ly.Game.GetInstance().Account));
			Assert.True(Server.Store.FindByName(ly.Game.GetInstance().Account).Temp);
		}

		[Fact]
		public void ABoundTempAccountKeepsItsCharactersUnderItsNewName()
		{
			OpenAccountWindow();
			GameServer.Account temp = Server.Store.Accounts.Find(a => a.Temp);
			Server.Store.AddCharacter(temp, "Hero", 1);
			Run("click IBLoginTempAccount");
			Until(() => Shown("UISelectActor"), "character selection");

			UIManager.GetInstance().CreateWindow("UIBindAccountWindow").Show();
			Run("type Input_Account me@b.c");
			Run("type Input_Password pw");
			Run("type Input_PasswordConfirm pw");
			Run("click BtnBindAccountOK");
			Until(() => !temp.Temp, "the binding");
			Assert.Equal("me@b.c", temp.Name);
			Assert.Equal(AssetManager.GetMD5("pw"), temp.PasswordMD5);
			Assert.Single(temp.Characters);
		}

		[Fact]
		public void AChangedPasswordIsKeptByThePortal()
		{
			GameServer.Account account = SignIn();
			ChangePassword("pw");
			Until(() => account.PasswordMD5 == AssetManager.GetMD5("pw2"), "the new password");
		}

		[Fact]
		public void APasswordChangeWithAWrongOldPasswordIsRefused()
		{
			GameServer.Account account = SignIn();
			ChangePassword("nope");
			Until(() => Notice() != null, "the answer");
			Assert.Equal("密码错误", Notice());
			Assert.Equal(AssetManager.GetMD5("pw"), account.PasswordMD5);
		}

		[Theory]
		[InlineData("EP_360")]
		[InlineData("EP_UC")]
		public void APlatformSdkSignInIsListedThisServerAndLogsInAsTheVendorsAccount(string platform)
		{
			VendorAccount.Name = "vendor";
			Open("--platform", platform, "--device", "Android");
			Until(() => Shown("UICreateActor"), "character creation");
			Assert.Single(Server.Store.Accounts);
			Assert.Equal("vendor", Server.Store.Accounts[0].Name);
			Assert.Equal("vendor", ly.Game.GetInstance().Account);
		}
	}
}
