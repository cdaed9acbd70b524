/// <summary>
/// Provides one lazily created instance of T per type argument. The first GetInstance call builds
/// it with Activator.CreateInstance and stores it in the static field, and later calls and the
/// Instance property return that object.
/// </summary>
public class Singleton<T> where T : new() {
	[System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	protected Singleton() {
	}

	[System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static T GetInstance () {
		if (instance == null) {
			instance = System.Activator.CreateInstance<T> ();
		}
		return instance;
	}

	public static T Instance {
		[System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		get {
			return GetInstance ();
		}
	}

	protected static T instance;
}
