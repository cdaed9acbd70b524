using UnityEngine;
using Xunit;

namespace Game.Tests.Social
{
	/// <summary>The settings window, opened from the main map, keeps mute, the graphics level and the volume in PlayerPrefs.</summary>
	[Collection("Engine")]
	public class SettingsTests : SocialTest
	{
		[Fact]
		public void MuteGraphicsLevelAndVolumeAreSavedToPlayerPrefs()
		{
			EnterWorld();
			Run("click SettingBtn");
			Until(() => Shown("UISettingWindow"), "the settings window");
			Run("click Checkbox_Vol");
			Run("click Checkbox_Low");
			// what dragging the music slider does
			PlayerStart.Find("Slider_Music").GetComponent<UISlider>().sliderValue = 0.25f;
			Run("click Btn_Close");

			Assert.Equal(1, PlayerPrefs.GetInt("Mute"));
			Assert.Equal(2, PlayerPrefs.GetInt("GraphicLevel"));
			Assert.Equal(0.25f, PlayerPrefs.GetFloat("MusicVolume"));
			Assert.Equal(0f, NGUITools.soundVolume);
		}
	}
}
