using System;
using System.IO;
using System.Reflection;
using ly;
using ly.ui;
using UnityEngine;
using Xunit;

namespace Game.Tests.Start
{
	/// <summary>
	/// Offline, through Main as the start (PlayerStart) builds it with its default options
	/// (GameMode Editor, Platform EP_PC). The game's singletons are made afresh for each test, as each run of the
	/// program makes them.
	/// </summary>
	[Collection("Engine")]
	public class StartTests : IDisposable
	{
		readonly StringWriter mOut = new StringWriter();
		readonly PlayerStart mStart;

		public StartTests()
		{
			StandIn.Reset();
			Fresh();
			mStart = new PlayerStart { Out = mOut };
			Run("frames 20");
		}

		public void Dispose()
		{
			StandIn.Reset();
			Fresh();
		}

		static void Fresh()
		{
			Server.ServerTest.ResetSingletons();
		}

		void Run(string command)
		{
			Assert.True(mStart.Run(command));
		}

		static fsm.Machine.State State()
		{
			return ly.Game.GetInstance().GetFSM().GetCurState();
		}

		[Fact]
		public void TheBootLoadsEveryTableAndShowsTheLoginWindow()
		{
			Assert.True(DBManager.GetInstance().IsAllLoaded);
			Assert.IsType<GameInitState>(State());
			Assert.True(UIManager.GetInstance().GetWindow<UILoginWindow>().IsShow);
			Run("show");
			Assert.Contains("UILoginWindow/AccountLabel: ", mOut.ToString());
			Assert.False(StandIn.QuitRequested);
		}

		[Fact]
		public void TheDebugBoxLeadsToTheTestInstanceWithTheLocalPlayerAndItsMonsters()
		{
			Run("click Checkbox_Debug");
			Run("click Button_Enter");
			Run("frames 10");
			Assert.IsType<PlayingTestState>(State());

			Run("console instance 20001");
			Run("frames 10");
			Assert.IsType<TestInstanceState>(State());
			Assert.Equal("SC_Inst01", Application.loadedLevelName);
			Assert.IsType<LocalPlayer>(ly.Game.GetInstance().GetLocalPlayer());
			// the two init_monsters of instance 20001 in instance.xml
			Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<Monster>().Length);
			Assert.False(StandIn.QuitRequested);
		}

		[Fact]
		public void EscapeThenOkQuitsAndSavesTheSettings()
		{
			GlobalSettings.GetInstance().LastAccount = "quitter";
			Run("key Escape");
			Assert.True(UIManager.GetInstance().GetWindow<UIQuitNoticeWindow>().IsShow);
			Assert.False(StandIn.QuitRequested);

			Run("click OkBtn");
			Assert.True(StandIn.QuitRequested);
			Assert.Equal("quitter", PlayerPrefs.GetString("LastAccount"));
		}
	}
}
