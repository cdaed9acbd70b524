using ly.ui;
using UnityEngine;
using Xunit;

namespace Game.Tests.Social
{
	/// <summary>The help encyclopedia lists a topic's entries from helper.csv and helper_item.csv; an entry opens its window once the level allows.</summary>
	[Collection("Engine")]
	public class HelpTests : SocialTest
	{
		static GameObject Part(string path)
		{
			return UIManager.GetInstance().GetWindow("UIHelperWindow").UIObject.transform.Find(path).gameObject;
		}

		[Fact]
		public void ATopicListsItsEntriesAndAnEntryOpensItsWindow()
		{
			EnterWorld();
			Run("click HelperBtn");
			Until(() => Shown("UIHelperWindow"), "the help window");
			UICamera.Click(Part("Panel/PanelTitleTable/Table/Item1"));
			Start.Frames(1);
			Assert.Equal("连招", Part("Panel/PanelItemTable/Table/Item0/LabelName").GetComponent<UILabel>().text);
			Assert.Equal("城池", Part("Panel/PanelItemTable/Table/Item1/LabelName").GetComponent<UILabel>().text);

			UICamera.Click(Part("Panel/PanelItemTable/Table/Item1/ButtonGo"));
			Until(() => Shown().Contains("城池30级开放"), "the level message");
			Assert.False(Shown("UIPolisWindow"));

			Run("click HelperBtn");
			Until(() => Shown("UIHelperWindow"), "the help window");
			UICamera.Click(Part("Panel/PanelTitleTable/Table/Item1"));
			UICamera.Click(Part("Panel/PanelItemTable/Table/Item0/ButtonGo"));
			Until(() => Shown("UISkillWindow"), "the skill window");
		}
	}
}
