// Stand-in for the Unity engine: input. There is no device: the start program and tests set keys, mouse, axes
// and touches with the public setters below, between frames; a change shows from the next frame that StandIn plays
// (GetKeyDown / GetMouseButtonDown and TouchPhase.Began hold in the first frame after the press, GetMouseButtonUp
// and TouchPhase.Ended in the first frame after the release).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class Input
	{
		class Press
		{
			internal int mDown, mUp = int.MaxValue;
		}

		class Finger
		{
			internal Touch mTouch;
			internal Vector2 mLast;
			internal int mBegan, mEnded = int.MaxValue;
		}

		static readonly Dictionary<KeyCode, Press> sKeys = new Dictionary<KeyCode, Press>();
		static readonly Dictionary<int, Press> sButtons = new Dictionary<int, Press>();
		static readonly List<Finger> sFingers = new List<Finger>();

		public static Vector3 mousePosition { get; set; }
		public static IMECompositionMode imeCompositionMode { get; set; }

		static int Next { get { return Time.frameCount + 1; } }

		static void Set<K>(Dictionary<K, Press> map, K key, bool down)
		{
			Press p;
			map.TryGetValue(key, out p);
			bool held = p != null && p.mUp > Time.frameCount;
			if (down && !held) map[key] = new Press { mDown = Next };
			else if (!down && held) p.mUp = Next;
		}

		static bool Held(Press p) { return p != null && p.mDown <= Time.frameCount && p.mUp > Time.frameCount; }

		/// <summary>Holds a key down (true) or lets it go (false).</summary>
		public static void SetKey(KeyCode key, bool down) { Set(sKeys, key, down); }

		/// <summary>Holds a mouse button down (true) or lets it go (false).</summary>
		public static void SetMouseButton(int button, bool down) { Set(sButtons, button, down); }

		/// <summary>Puts a finger down at a screen point, or moves it there (down true), or lifts it (down false).</summary>
		public static void SetTouch(int fingerId, Vector2 position, bool down)
		{
			Finger f = sFingers.Find(x => x.mTouch.fingerId == fingerId && x.mEnded > Time.frameCount);
			if (down && f == null)
			{
				f = new Finger { mBegan = Next, mLast = position };
				f.mTouch.fingerId = fingerId;
				f.mTouch.tapCount = 1;
				sFingers.Add(f);
			}
			if (f == null) return;
			f.mTouch.position = position;
			if (!down) f.mEnded = Next;
		}

		static bool GetKey(KeyCode key) { Press p; sKeys.TryGetValue(key, out p); return Held(p); }
		public static bool GetKeyDown(KeyCode key) { Press p; sKeys.TryGetValue(key, out p); return p != null && p.mDown == Time.frameCount; }
		public static bool GetMouseButtonDown(int button) { Press p; sButtons.TryGetValue(button, out p); return p != null && p.mDown == Time.frameCount; }
		public static bool GetMouseButtonUp(int button) { Press p; sButtons.TryGetValue(button, out p); return p != null && p.mUp == Time.frameCount; }

		/// <summary>The project's axes (its input settings, ProjectSettings/InputManager.csv beside the program): each
		/// axis's negative and positive keys.</summary>
		static Dictionary<string, KeyCode[][]> sKeyAxes;

		static Dictionary<string, KeyCode[][]> KeyAxes()
		{
			if (sKeyAxes == null)
			{
				sKeyAxes = new Dictionary<string, KeyCode[][]>();
				string[] rows = System.IO.File.ReadAllLines(System.IO.Path.Combine(System.AppContext.BaseDirectory, "ProjectSettings", "InputManager.csv"));
				for (int i = 1; i < rows.Length; i++)
				{
					string[] cells = rows[i].Split(',');
					sKeyAxes[cells[0]] = new[] { cells[1], cells[2] }.Select(keys => keys.Split(' ', System.StringSplitOptions.RemoveEmptyEntries)
						.Select(k => System.Enum.Parse<KeyCode>(k)).ToArray()).ToArray();
				}
			}
			return sKeyAxes;
		}

		/// <summary>An axis of the input settings reads its keys (-1, 0 or 1).</summary>
		public static float GetAxisRaw(string axisName)
		{
			KeyCode[][] keys = KeyAxes()[axisName];
			return (keys[1].Any(GetKey) ? 1f : 0f) - (keys[0].Any(GetKey) ? 1f : 0f);
		}

		public static float GetAxis(string axisName) { return GetAxisRaw(axisName); }

		static bool Live(Finger f) { return f.mBegan <= Time.frameCount && f.mEnded >= Time.frameCount; }

		public static int touchCount { get { return sFingers.FindAll(Live).Count; } }

		public static Touch GetTouch(int index)
		{
			Finger f = sFingers.FindAll(Live)[index];
			Touch t = f.mTouch;
			if (f.mBegan == Time.frameCount) t.phase = TouchPhase.Began;
			else if (f.mEnded == Time.frameCount) t.phase = TouchPhase.Ended;
			else t.phase = t.position == f.mLast ? TouchPhase.Stationary : TouchPhase.Moved;
			return t;
		}

		/// <summary>Called by the loop at the end of each frame: moved fingers settle, lifted ones go.</summary>
		internal static void EndFrame()
		{
			sFingers.RemoveAll(f => f.mEnded <= Time.frameCount);
			foreach (Finger f in sFingers)
			{
				if (f.mBegan <= Time.frameCount) f.mLast = f.mTouch.position;
			}
		}

		internal static void Reset()
		{
			sKeys.Clear();
			sButtons.Clear();
			sFingers.Clear();
			mousePosition = Vector3.zero;
		}
	}

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
	}

	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
		Stationary = 2,
		Ended = 3,
		Canceled = 4
	}

	public enum IMECompositionMode
	{
		Auto = 0,
		On = 1,
		Off = 2
	}

	/// <summary>The keys that our code reads, by itself or through the axes of the input settings.</summary>
	public enum KeyCode
	{
		None = 0,
		Escape = 27,
		Space = 32,
		Alpha1 = 49,
		Alpha2 = 50,
		Alpha3 = 51,
		A = 97,
		D = 100,
		J = 106,
		K = 107,
		L = 108,
		S = 115,
		U = 117,
		W = 119,
		X = 120,
		Y = 121,
		Z = 122,
		UpArrow = 273,
		DownArrow = 274,
		RightArrow = 275,
		LeftArrow = 276
	}
}
