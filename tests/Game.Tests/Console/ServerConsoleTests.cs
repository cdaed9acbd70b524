using Xunit;

namespace Game.Tests.Console
{
	/// <summary>Console lines that need the server (the GM command that the help names carried out by the stand-in), typed against the stand-in once logged in.</summary>
	[Collection("Engine")]
	public class ServerConsoleTests : Game.Tests.Server.ServerTest
	{
		void EnterWorld()
		{
			Seed("tester", "Hero", 30);
			LogIn("tester");
			PickFirstCharacter();
		}

		[Fact]
		public void TheGmMailCommandOfTheHelpSendsTheSenderAMailThatTheMainMapCounts()
		{
			EnterWorld();
			Run("console .mail send 问候 欢迎");
			Until(() => ly.MailManager.GetInstance().miNoticeNum == 1, "the GM mail");
			Assert.Equal("1", Label("UIRoot(Clone)/Camera/UIMainmapWindow/LeftAnchor/NoticeSystemBtn/NoticeNumSprite"));
			GameServer.Mail mail = GameServer.Social.Mails(Server.Store.FindCharacter("Hero"))[0];
			Assert.Equal(("问候", "欢迎"), (mail.Subject, mail.Body));
		}

		[Fact]
		public void PetskillOpensThePetSkillWindowOnTheMainMap()
		{
			EnterWorld();
			Assert.False(Shown("UIPetSkillWindow"));
			Run("console petskill");
			Assert.True(Shown("UIPetSkillWindow"));
		}

		[Fact]
		public void HofTransfersToTheHallOfFameWithItsWindowAndCrossWaitsForItsActivity()
		{
			EnterWorld();
			System.IO.TextWriter stdout = System.Console.Out;
			System.IO.StringWriter printed = new System.IO.StringWriter();
			System.Console.SetOut(printed);
			Run("console cross");
			System.Console.SetOut(stdout);
			// the stand-in opens no activity
			Assert.Contains("活动未开启或状态错误", printed.ToString());
			Run("console hof");
			Until(() => Shown("UICrossWorshipWindow"), "the hall of fame window");
			Assert.Equal(1009u, ly.Game.GetInstance().CurSceneTypeID);
		}
	}
}
