// Stand-in for the Unity engine: the profiler; the memory figure is the managed heap's.
using System;

namespace UnityEngine
{
	public static class Profiler
	{
		public static long GetTotalAllocatedMemory()
		{
			return GC.GetTotalMemory(false);
		}
	}
}
