using System.Linq;
using System.Reflection;
using ly;
using ly.ui;
using UnityEngine;
using Xunit;

namespace Game.Tests.Social
{
	/// <summary>Job 68: a reward's exp that reaches the level table's total raises the level, whose notice the main map
	/// shows.</summary>
	[Collection("Engine")]
	public class LevelTests : SocialTest
	{
		public LevelTests()
		{
			Combat.CombatTests.ResetQuestManagers();
			typeof(LevelNoticeManager).GetField("instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		}

		void EnterWorld(int exp)
		{
			Hero = Seed("tester", "Hero", 12);
			Hero.Exp = exp;
			LogIn("tester", "--mode", "Editor,Net");
			PickFirstCharacter();
		}

		[Fact]
		public void AQuestsExpThatReachesTheNextLevelShowsItsNotice()
		{
			EnterWorld(7750);
			Until(() => Says("初到青石镇"), "the quest to chase");
			Run("click TaskChaseBtn");
			Until(() => Shown("UINpcTaskWindow"), "the NPC's quests");
			Run("click UIRoot(Clone)/Camera/UINpcTaskWindow/Task_0/TaskBtn");
			Run("click AcceptTaskBtn");
			Until(() => TaskManager.GetInstance().ActiveTasks.ContainsKey(1), "the accepted quest");
			Run("click TaskChaseBtn");
			Until(() => Shown("UINpcTaskWindow"), "the NPC's quests");
			Run("click UIRoot(Clone)/Camera/UINpcTaskWindow/Task_0/TaskBtn");
			Assert.True(Says("经验 [c8c800]100[-]"));
			Run("click FinishTaskBtn");
			Until(() => Says("宠物功能开启"), "the level's notice");
			// the level-up aura (LocalPlayer.OnLevelup), a table row of its own
			Assert.True(ly.Game.GetInstance().GetLocalPlayer().AuraCtrl.IsAuraEffective(47));
			Assert.Equal(13, DBActor.LocalActorInfo.level);
			Assert.Equal(7850, DBActor.LocalActorInfo.exp);
			Assert.Equal(13, Hero.Level);
		}
	}
}
