using ly.ui;
using UnityEngine;
using Xunit;

namespace Game.Tests.Ui
{
	/// <summary>
	/// Windows as UIManager creates them by class name, each from its prefab, which here is the
	/// engine stand-in's blank placeholder, on the main map as the start builds it against the
	/// server stand-in.
	/// </summary>
	[Collection("Engine")]
	public class WindowTests : Server.ServerTest
	{
		public WindowTests()
		{
			Seed("tester", "Hero", 25);
			LogIn("tester");
			PickFirstCharacter();
		}

		public override void Dispose()
		{
			UIInstanceMapWindow.OnHideBuyVpWindowCallback = null;
			UIInstDescWindow.OnHideBuyVpWindowCallback = null;
			base.Dispose();
		}

		private static void Click(UIBaseWindow wnd, string button)
		{
			wnd.FindChild(button).SendMessage("OnClick");
		}

		[Theory]
		[InlineData("UIInstanceMapWindow", "CloseBtn")]
		[InlineData("UISkillCommandWindow", "CloseBtn")]
		[InlineData("UIBuyVpWindow", "CloseBtn")]
		[InlineData("UIArenaWindow", "CloseBtn")]
		[InlineData("UIFriendsWindow", "ButtonClose")]
		[InlineData("UINoticeSystemWindow", "ButtonClose")]
		[InlineData("UIGuildListWindow", "ButtonClose")]
		[InlineData("UIGodhoodFosterWindow", "ButtonCancel")]
		[InlineData("UIActorMainWindow", "ButtonClose")]
		public void AWindowOpensByNameAndItsCloseButtonClosesIt(string name, string closeButton)
		{
			UIBaseWindow wnd = UIManager.GetInstance().CreateWindow(name);
			Assert.Equal("ly.ui." + name, wnd.GetType().FullName);
			Assert.True(wnd.HasLoadedRes);

			wnd.Show();
			Assert.True(wnd.IsShow);
			Assert.Same(wnd, UIManager.GetInstance().GetWindow(name));

			Click(wnd, closeButton);
			Assert.False(wnd.IsShow);
		}

		private static string LabelText(UIBaseWindow wnd, string label)
		{
			return wnd.FindChild(label).GetComponent<UILabel>().text;
		}

		[Fact]
		public void TheEnergyWindowShowsTheTextsItsCodeSetsOnAPlaceholderPrefab()
		{
			UIBaseWindow wnd = UIManager.GetInstance().CreateWindow("UIBuyVpWindow");
			wnd.Show();

			// VIP 0 buys stamina twice a day (vip_template), the first time for 20 gold.
			Assert.Equal("[ffff00]2次", LabelText(wnd, "PriceLabel"));
			Assert.Equal("[ffff00]20金币", LabelText(wnd, "TotalPriceLabel"));
			Assert.Equal("[ffff00]40体力", LabelText(wnd, "GoldRemainLabel"));
		}

		[Fact]
		public void ClosingTheInstanceMapClosesTheEnergyWindowOpenedOverItOnce()
		{
			UIBaseWindow map = UIManager.GetInstance().CreateWindow("UIInstanceMapWindow");
			UIBaseWindow energy = UIManager.GetInstance().CreateWindow("UIBuyVpWindow");
			map.Show();
			energy.Show();

			Click(map, "CloseBtn");
			Assert.False(energy.IsShow);

			energy.Show();
			map.Show();
			Click(map, "CloseBtn");
			Assert.True(energy.IsShow);
		}

		[Fact]
		public void TheSkillCommandWindowEditsTheSequenceItShows()
		{
			UISkillCommandWindow wnd = (UISkillCommandWindow)UIManager.GetInstance().CreateWindow("UISkillCommandWindow");
			wnd.SetSelectedSkillItem(9001);
			wnd.Show();
			Assert.Equal("", LabelText(wnd, "CommandLabel"));

			Click(wnd, "BtnForward");
			Click(wnd, "BtnForward");
			Click(wnd, "BtnAttack");
			Assert.Equal("→→攻", LabelText(wnd, "CommandLabel"));

			Click(wnd, "ClearBtn");
			Assert.Equal("", LabelText(wnd, "CommandLabel"));
		}

		[Fact]
		public void AClearedSequenceSavedForASkillLeavesTheCommandInputRunning()
		{
			UISkillCommandWindow wnd = (UISkillCommandWindow)UIManager.GetInstance().CreateWindow("UISkillCommandWindow");
			wnd.SetSelectedSkillItem(104001);
			wnd.Show();
			Click(wnd, "ClearBtn");
			Click(wnd, "SaveBtn");

			// what the local player's update runs each frame
			for (int i = 0; i < 3; i++)
				Singleton<ly.RockCommandSystem>.GetInstance().Update();
		}

		[Fact]
		public void TheNoticeDialogShowsItsTextAndTheOkButtonAnswers()
		{
			object answered = null;
			UIManager.GetInstance().ShowNoticeDlg("hello", param => answered = "ok", null, null);

			Assert.Equal("hello", Notice());
			Assert.Equal("确 定", PlayerStart.Find("OkBtn").transform.Find("Label").GetComponent<UILabel>().text);

			Run("click OkBtn");
			Assert.Null(Notice());
			Assert.Equal("ok", answered);
		}

		[Fact]
		public void AOneButtonNoticeHidesTheCancelButton()
		{
			UIManager.GetInstance().ShowNoticeDlg("only ok");

			Transform ok = PlayerStart.Find("OkBtn").transform;
			Assert.False(ok.parent.Find("CancelBtn").gameObject.activeSelf);
		}
	}
}
