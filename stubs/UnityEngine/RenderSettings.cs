// Stand-in for the Unity engine: the scene's render settings, kept and used by nothing (nothing is drawn).
namespace UnityEngine
{
	public static class RenderSettings
	{
		public static bool fog { get; set; }
	}
}
