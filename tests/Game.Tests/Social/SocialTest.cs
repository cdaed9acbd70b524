using System.Reflection;
using ly;
using ly.ui;
using Xunit;

namespace Game.Tests.Social
{
	/// <summary>A character of the server stand-in in the world, as the start reaches it: the ground of the social jobs.</summary>
	[Collection("Engine")]
	public abstract class SocialTest : Server.ServerTest
	{
		protected GameServer.Character Hero;

		protected SocialTest()
		{
			// managers that one run of the program makes once, each subscribed to that run's game
			typeof(UIChatMgr).GetField("mInstance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
			typeof(RelationManager).GetField("instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
			typeof(RelationManager).GetField("mbSendReqList", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
			typeof(Singleton<UIGoalMgr>).GetField("instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
			typeof(Activity2Manager).GetField("instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, System.Activator.CreateInstance(typeof(Activity2Manager), true));
		}

		protected void EnterWorld()
		{
			Hero = Seed("tester", "Hero", 12);
			LogIn("tester");
			PickFirstCharacter();
			Until(() => ly.Game.GetInstance().GetFSM().GetCurState() is PlayingMapState, "the world");
		}

		/// <summary>What the start's show command prints: each shown label and input.</summary>
		protected string Shown()
		{
			System.IO.StringWriter shown = new System.IO.StringWriter();
			Start.Out = shown;
			Assert.True(Start.Run("show"));
			return shown.ToString();
		}
	}
}
