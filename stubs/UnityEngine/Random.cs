// Stand-in for the Unity engine: Random, a pseudo-random source.
namespace UnityEngine
{
	public static class Random
	{
		static readonly System.Random sRandom = new System.Random();

		/// <summary>A number in [0, 1], both ends included.</summary>
		public static float value { get { return (float)(sRandom.Next(0, 0x1000001) / (double)0x1000000); } }

		/// <summary>An int in [min, max); min when the range is empty.</summary>
		public static int Range(int min, int max) { return max > min ? sRandom.Next(min, max) : min; }

		/// <summary>A float in [min, max], both ends included.</summary>
		public static float Range(float min, float max) { return min + (max - min) * value; }
	}
}
