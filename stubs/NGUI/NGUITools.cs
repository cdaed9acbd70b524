// Stand-in for the widget library: the helpers our code calls (sound, lookups, colour codes).
using UnityEngine;

public static class NGUITools
{
	/// <summary>Volume of the interface sounds, 0 to 1.</summary>
	public static float soundVolume = 1f;

	public static AudioSource PlaySound(AudioClip clip)
	{
		return PlaySound(clip, 1f, 1f);
	}

	/// <summary>Plays the clip on the listener's object (the main camera's without a listener); null when
	/// there is no clip or no volume. Nothing is heard, so the pitch is not kept.</summary>
	public static AudioSource PlaySound(AudioClip clip, float volume, float pitch)
	{
		volume *= soundVolume;
		if (clip == null || volume <= 0.01f) return null;
		AudioListener listener = Object.FindObjectOfType<AudioListener>();
		GameObject go = listener != null ? listener.gameObject : Camera.main != null ? Camera.main.gameObject : null;
		if (go == null) return null;
		AudioSource[] sources = go.GetComponents<AudioSource>();
		AudioSource source = sources.Length > 0 ? sources[0] : go.AddComponent<AudioSource>();
		source.clip = clip;
		source.volume = volume;
		source.Play();
		return source;
	}

	/// <summary>The first component of type T on the object or above it.</summary>
	public static T FindInParents<T>(GameObject go) where T : Component
	{
		if (go == null) return null;
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			T[] found = t.GetComponents<T>();
			if (found.Length > 0) return found[0];
		}
		return null;
	}

	public static bool GetActive(GameObject go)
	{
		return go != null && go.activeInHierarchy;
	}

	/// <summary>The camera that draws the layer, or null.</summary>
	public static Camera FindCameraForLayer(int layer)
	{
		foreach (Camera cam in Object.FindObjectsOfType<Camera>())
		{
			if ((cam.cullingMask & (1 << layer)) != 0) return cam;
		}
		return null;
	}

	/// <summary>"RRGGBB" in upper-case hex.</summary>
	public static string EncodeColor(Color c)
	{
		return string.Format("{0:X2}{1:X2}{2:X2}", Channel(c.r), Channel(c.g), Channel(c.b));
	}

	/// <summary>The colour of the six hex digits at offset; a character that is not a hex digit counts as 0.</summary>
	public static Color ParseColor(string text, int offset)
	{
		return new Color(Hex(text, offset) / 255f, Hex(text, offset + 2) / 255f, Hex(text, offset + 4) / 255f, 1f);
	}

	static int Channel(float v)
	{
		return Mathf.RoundToInt(Mathf.Clamp01(v) * 255f);
	}

	static int Hex(string text, int at)
	{
		return Digit(text[at]) * 16 + Digit(text[at + 1]);
	}

	static int Digit(char c)
	{
		if (c >= '0' && c <= '9') return c - '0';
		if (c >= 'a' && c <= 'f') return c - 'a' + 10;
		if (c >= 'A' && c <= 'F') return c - 'A' + 10;
		return 0;
	}
}
