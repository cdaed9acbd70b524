using System.Text;
using Xunit;
using static zenvodor.protocol.c2ss;

namespace Game.Tests.Console
{
	/// <summary>Jobs 74 and 83: console lines that need the server, typed against the stand-in once logged in.</summary>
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
		public void ADotCommandGoesToTheServerWithoutTheDot()
		{
			string received = null;
			Server.On(kMSGIDX_DEBUG_COMMAND, (s, request) =>
			{
				new zenvodor.protocol.PackBaseCTS().FromBin(request);
				ushort len;
				request.Get_(out len);
				received = Encoding.UTF8.GetString(request.GetByteArray_(len));
			});
			Seed("tester", "Hero", 30);
			LogIn("tester");
			Until(() => Shown("UISelectActor"), "character selection");
			Run("console .mail send hello world");
			Until(() => received != null, "the command at the server");
			Assert.Equal("mail send hello world ", received);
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
