using ly;
using Xunit;

namespace Game.Tests.Pets
{
	/// <summary>A skill's level and the shortcut slots, from the skill window of the main map; a new character
	/// has learnt its class's first skill.</summary>
	[Collection("Engine")]
	public class SkillsTests : MainMapTest
	{
		const string Skill = "UIRoot(Clone)/Camera/UISkillWindow/Panel/InitiativePanel/";

		[Fact]
		public void ALearntSkillIsLevelledUpForItsSilver()
		{
			EnterWorld(5);
			Run("click SkillBtn");
			Until(() => Shown("UISkillWindow") && SkillManager.GetInstance().GetSelfSkillByIDPre(204) != null, "the skill window");
			Run("click " + Skill + "SelectedPanel/BTNLevelUp");
			Until(() => SkillManager.GetInstance().GetSelfSkillByIDPre(204).muiID == 204002, "the skill's next level");
			Assert.Equal(new uint[] { 201001, 202001, 204002 }, GameServer.Skills.Of(Hero).Learnt);
			Assert.Equal(4900, GameServer.Items.Of(Hero).Silver);
		}

		[Fact]
		public void AnUnlockedSlotTakesASkillAndGivesItBack()
		{
			EnterWorld(1);
			Run("click SkillBtn");
			Until(() => Shown("UISkillWindow") && SkillManager.GetInstance().GetSelfSkillByIDPre(204) != null, "the skill window");
			Run("click " + Skill + "SkillShortCuts/SkillShortCut0");
			Until(() => Notice().StartsWith("开启该技能格需花费"), "the unlock's price");
			Run("click OkBtn");
			Until(() => SkillManager.GetInstance().UnlockShortCut == 1, "the unlocked slot");

			Run("click " + Skill + "SelectedPanel/BTNFitOut");
			Until(() => SkillManager.GetInstance().GetShortCutSkillID(0) == 204001, "the skill in the slot");
			Assert.Equal(204001u, GameServer.Skills.Of(Hero).Slots[0]);

			Run("click " + Skill + "SelectedPanel/BTNGetOff");
			Until(() => SkillManager.GetInstance().GetShortCutSkillID(0) == 0, "the emptied slot");
			Assert.Equal(0u, GameServer.Skills.Of(Hero).Slots[0]);
		}
	}
}
