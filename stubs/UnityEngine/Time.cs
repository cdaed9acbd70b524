// Stand-in for the Unity engine: the clock. It runs on the frames that StandIn.Step plays, not on the wall clock.
namespace UnityEngine
{
	public static class Time
	{
		internal static float sTime, sDeltaTime, sUnscaledTime, sUnscaledDeltaTime, sFixedTime;
		internal static int sFrameCount;
		internal static bool sInFixed;
		static float sTimeScale = 1f;

		public static float time { get { return sInFixed ? sFixedTime : sTime; } }
		public static float deltaTime { get { return sInFixed ? fixedDeltaTime : sDeltaTime; } }
		public static float unscaledDeltaTime { get { return sUnscaledDeltaTime; } }
		public static float realtimeSinceStartup { get { return sUnscaledTime; } }
		public static float fixedTime { get { return sFixedTime; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static int frameCount { get { return sFrameCount; } }

		public static float timeScale
		{
			get { return sTimeScale; }
			set { sTimeScale = value < 0f ? 0f : value; }
		}

		internal static void Reset()
		{
			sTime = sDeltaTime = sUnscaledTime = sUnscaledDeltaTime = sFixedTime = 0f;
			sFrameCount = 0;
			sTimeScale = 1f;
			fixedDeltaTime = 0.02f;
			sInFixed = false;
		}
	}
}
