using System.Linq;
using System.Reflection;
using ly;
using UnityEngine;
using Xunit;

namespace Game.Tests.Social
{
	/// <summary>The tutorials. The village head shows a new character the quest hint, and (on a device: the
	/// joystick is read only outside the editor) the first instance shows the control guide in the hint window; holding the
	/// joystick finishes it, and the guide's progress is saved to the server. A window guide starts on low stamina.</summary>
	[Collection("Engine")]
	public class GuideTests : SocialTest
	{
		public GuideTests()
		{
			// made once by one run of the program, subscribed to that run's events
			typeof(GuideManager).GetField("mInstance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
			typeof(WindowGuideManager).GetField("SInstance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
			Combat.CombatTests.ResetQuestManagers();
		}

		[Fact]
		public void TheQuestHintAtTheVillageHeadAndTheControlGuideOfTheFirstInstanceIsDoneByHoldingTheJoystick()
		{
			Hero = Seed("tester", "Hero", 1);
			Hero.Flags = 0;   // (as created: never in the world yet)
			LogIn("tester", "--mode", "Net");
			PickFirstCharacter();
			Until(() => Says("初到青石镇"), "the first quest");
			Run("click TaskChaseBtn");
			Until(() => Shown("UIHintWindow") && Shown().Contains("UIHintWindow/TopPoint/Tween/Text: 点这里接受任务。"), "the quest hint");
			Run("click UIRoot(Clone)/Camera/UINpcTaskWindow/Task_0/TaskBtn");
			Run("click AcceptTaskBtn");
			Until(() => !Shown("UIHintWindow"), "the quest hint's end");
			// a tap on the instance portal: the player walks into it
			Tap(Object.FindObjectsOfType<PortalColliderComponent>().Single(p => p.TargetID == 0).transform.position);
			Until(() => Shown("UIInstanceMapWindow"), "the instance map");
			Run("click Hole0");
			Run("click EnterInstBtn");
			Until(() => Shown("UIHintWindow"), "the control guide");
			Assert.Contains("按住左边移动。", Shown());
			Assert.Equal(0, GuideManager.GetInstance().GuideProcess);

			Run("touch 100 100 5");
			Until(() => GuideManager.GetInstance().GuideProcess == 1, "the guide's end");
			Until(() => GameServer.Settings.Of(Hero).reserved[0] == 1, "the saved progress");
			Assert.Equal(1, GameServer.Settings.Of(Hero).reserved[1]);
		}
	
		[Fact]
		public void LowStaminaStartsTheMainMapsBuyStaminaGuideAndKeepsIt()
		{
			// the stamina that the server holds, as after a day's instances
			Hero = Seed("tester", "Hero", 12);
			GameServer.Items.Of(Hero).Vp = 10;
			LogIn("tester", "--mode", "Net");
			PickFirstCharacter();
			Assert.Null(WindowGuideManager.GetInstance().GetWindowProgress("UIMainmapWindow"));
			// the guide looks at the stamina on the player's next change, here a goal's reward
			Run("click GoalBtn");
			Until(() => Shown("UIGoalWindow"), "the goal window");
			Run("click btnGetReward");
			Until(() => WindowGuideManager.GetInstance().GetWindowProgress("UIMainmapWindow") != null, "the window guide");
			Assert.Equal((uint)WindowGuideManager.GuideStep.GS_FirstBuyVP, WindowGuideManager.GetInstance().GetWindowProgress("UIMainmapWindow").CurStep);
			string saved = System.IO.File.ReadAllText(AssetManager.GetLocalPathNoPrefix("/PlayerCfg/" + Hero.Id + "/WinGuideCfg.xml"));
			Assert.Contains("UIMainmapWindow", saved);
			Assert.Contains("2000001", saved);
		}
	}
}
