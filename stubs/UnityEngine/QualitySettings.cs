// Stand-in for the Unity engine: the quality settings. Nothing is drawn, so a level changes nothing.
namespace UnityEngine
{
	public static class QualitySettings
	{
		public static int masterTextureLimit { get; set; }

		public static void SetQualityLevel(int index)
		{
		}
	}
}
