using System;
using ly.ui;
using UnityEngine;
using Xunit;

namespace Game.Tests.Ui
{
	/// <summary>
	/// Windows as UIManager creates them by class name, each from its prefab, which here is the
	/// engine stand-in's blank placeholder under a placeholder UI root carrying UIMain.
	/// </summary>
	[Collection("Engine")]
	public class WindowTests : IDisposable
	{
		public WindowTests()
		{
			StandIn.Reset();
			UIManager.InitInstance();
			ly.DBManager.InitInstance();
			// The scene's camera, which draws every layer, and the UI root that the first scene
			// holds, with its UIMain.
			new GameObject("Camera").AddComponent<Camera>();
			GameObject root = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("UI/UIRoot"));
			root.AddComponent<UIMain>();
		}

		public void Dispose()
		{
			UIInstanceMapWindow.OnHideBuyVpWindowCallback = null;
			UIInstDescWindow.OnHideBuyVpWindowCallback = null;
			StandIn.Reset();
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

			// Without the money-tree table no purchase is left.
			Assert.Equal("[ffff00]0次", LabelText(wnd, "PriceLabel"));
			Assert.Equal("[ffff00]0金币", LabelText(wnd, "TotalPriceLabel"));
			Assert.Equal("[ffff00]0体力", LabelText(wnd, "GoldRemainLabel"));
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
		public void TheNoticeDialogShowsItsTextAndTheOkButtonAnswers()
		{
			object answered = null;
			UIManager.GetInstance().ShowNoticeDlg("hello", param => answered = "ok", null, null);
			UIBaseWindow dlg = UIManager.GetInstance().GetWindow("UINoticeDialog");

			Assert.True(dlg.IsShow);
			Assert.Equal("hello", dlg.FindChild("NoticeLabel").GetComponentInChildren<UILabel>().text);
			Assert.Equal("确 定", dlg.FindChild("OkBtn").transform.Find("Label").GetComponent<UILabel>().text);

			Click(dlg, "OkBtn");
			Assert.False(dlg.IsShow);
			Assert.Equal("ok", answered);
		}

		[Fact]
		public void AOneButtonNoticeHidesTheCancelButton()
		{
			UIManager.GetInstance().ShowNoticeDlg("only ok");
			UIBaseWindow dlg = UIManager.GetInstance().GetWindow("UINoticeDialog");

			Assert.True(dlg.FindChild("OkBtn").activeSelf);
			Assert.False(dlg.FindChild("CancelBtn").activeSelf);
		}
	}
}
