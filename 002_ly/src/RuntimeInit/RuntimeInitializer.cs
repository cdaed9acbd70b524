using System.Runtime.CompilerServices;

namespace RuntimeInit
{
	internal class RuntimeInitializer
	{
		private static bool initialized;

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void Initialize()
		{
		}
	}
}
