// Stand-in for the Unity engine: input. There is no device: the start program and tests set keys, mouse, axes
// and touches with the public setters below, between frames; a change shows from the next frame that StandIn plays
// (GetKeyDown / GetMouseButtonDown and TouchPhase.Began hold in the first frame after the press, GetMouseButtonUp
// and TouchPhase.Ended in the first frame after the release).
using System.Collections.Generic;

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
		static readonly Dictionary<string, float> sAxes = new Dictionary<string, float>();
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

		/// <summary>Sets an axis that no key drives (e.g. "Mouse ScrollWheel", or one of the game's own axes).</summary>
		public static void SetAxis(string axisName, float value) { sAxes[axisName] = value; }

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

		/// <summary>Horizontal reads A/D and the arrows, Vertical S/W and the arrows; other axes what SetAxis gave.</summary>
		public static float GetAxisRaw(string axisName)
		{
			if (axisName == "Horizontal") return Keys(KeyCode.A, KeyCode.LeftArrow, KeyCode.D, KeyCode.RightArrow);
			if (axisName == "Vertical") return Keys(KeyCode.S, KeyCode.DownArrow, KeyCode.W, KeyCode.UpArrow);
			float v;
			sAxes.TryGetValue(axisName, out v);
			return v;
		}

		public static float GetAxis(string axisName) { return GetAxisRaw(axisName); }

		static float Keys(KeyCode neg1, KeyCode neg2, KeyCode pos1, KeyCode pos2)
		{
			return (GetKey(pos1) || GetKey(pos2) ? 1f : 0f) - (GetKey(neg1) || GetKey(neg2) ? 1f : 0f);
		}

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
			sAxes.Clear();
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

	/// <summary>The keys that our code reads, by itself or through the Horizontal and Vertical axes.</summary>
	public enum KeyCode
	{
		None = 0,
		Escape = 27,
		Space = 32,
		A = 97,
		D = 100,
		S = 115,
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
