// Stand-in for the Unity engine: the player loop that the real engine runs. Tests and the start program drive it:
//   StandIn.Step()        plays one frame (FrameTime seconds, scaled by Time.timeScale):
//                         Start of new behaviours, FixedUpdate (as often as fixed steps fit), Update,
//                         coroutines waiting on a frame / seconds / WWW / AsyncOperation, LateUpdate, OnGUI,
//                         coroutines waiting for the end of the frame, due Destroy calls, then a pending level load.
//   StandIn.Step(n)       plays n frames.
//   StandIn.Reset()       destroys every object and clears the clock, input and coroutines (for tests).
//   StandIn.FrameTime     seconds a frame lasts (1/30 by default).
//   StandIn.QuitRequested / StandIn.OpenedURLs   what Application.Quit and Application.OpenURL asked for.
// The start and tests also set what a device would give: Input.SetKey / SetMouseButton / SetTouch and
// Input.mousePosition, Screen.width / height, Application.platform and Application.persistentDataPath.
// Messages (Awake, Update, OnClick ...) are found by name, public or not, and called by reflection; an exception in
// one is logged (Debug.LogException) and the frame goes on, as in the engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static partial class StandIn
	{
		public static float FrameTime = 1f / 30f;

		internal static readonly List<MonoBehaviour> sBehaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> sCoroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, float>> sDestroys = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<string, MethodInfo> sMethods = new Dictionary<string, MethodInfo>();
		static readonly Dictionary<string, Type> sTypes = new Dictionary<string, Type>();

		public static void Step(int frames)
		{
			for (int i = 0; i < frames; i++) Step();
		}

		static System.Threading.Thread sMainThread;

		/// <summary>Whether the caller runs on the thread that plays the frames (any thread before the first frame).</summary>
		internal static bool OnMainThread
		{
			get { return sMainThread == null || sMainThread == System.Threading.Thread.CurrentThread; }
		}

		public static void Step()
		{
			sMainThread = System.Threading.Thread.CurrentThread;
			// a level asked for between frames (a tap of the start or a test) loads before the frame, as the engine's does
			Application.EndFrame();
			float dt = FrameTime * Time.timeScale;
			Time.sFrameCount++;
			Time.sDeltaTime = dt;
			Time.sTime += dt;
			Time.sUnscaledDeltaTime = FrameTime;
			Time.sUnscaledTime += FrameTime;

			foreach (MonoBehaviour b in sBehaviours.ToArray())
			{
				if (b.mRunning && !b.mStarted)
				{
					b.mStarted = true;
					Message(b, "Start", null);
				}
			}
			while (Time.fixedDeltaTime > 0f && Time.sFixedTime + Time.fixedDeltaTime <= Time.sTime)
			{
				Time.sFixedTime += Time.fixedDeltaTime;
				Time.sInFixed = true;
				try
				{
					Each("FixedUpdate");
				}
				finally
				{
					Time.sInFixed = false;
				}
			}
			Triggers.Step();
			Each("Update");
			Resume(Due);
			Each("LateUpdate");
			Each("OnGUI");
			Resume(c => c.mWait is WaitForEndOfFrame);
			foreach (KeyValuePair<Object, float> d in sDestroys.ToArray())
			{
				if (d.Value > Time.sTime) continue;
				sDestroys.Remove(d);
				Object.DestroyImmediate(d.Key);
			}
			Input.EndFrame();
			Application.EndFrame();
		}

		/// <summary>Set once the game called Application.Quit.</summary>
		public static bool QuitRequested;

		/// <summary>The addresses the game asked to open with Application.OpenURL, in order.</summary>
		public static readonly List<string> OpenedURLs = new List<string>();

		public static void Reset()
		{
			foreach (GameObject go in GameObject.sAll.ToArray())
			{
				if (Object.Alive(go) && go.transform.parent == null)
				{
					try
					{
						go.DestroyNow();
					}
					catch (Exception e)
					{
						Debug.LogException(e);
					}
				}
			}
			GameObject.sAll.Clear();
			sBehaviours.Clear();
			sCoroutines.Clear();
			sDestroys.Clear();
			sMainThread = null;
			QuitRequested = false;
			OpenedURLs.Clear();
			Time.Reset();
			Input.Reset();
			Application.Reset();
			Resources.Reset();
		}

		static void Each(string message)
		{
			foreach (MonoBehaviour b in sBehaviours.ToArray())
			{
				if (b.mRunning && b.mStarted && !b.mDestroyed && !Doomed(b)) Message(b, message, null);
			}
		}

		// ---- messages ----

		/// <summary>The instance method of that name (public or not, declared here or in a base class) taking at most one argument.</summary>
		internal static MethodInfo FindMethod(Type type, string name)
		{
			string key = type.FullName + ":" + name;
			MethodInfo found;
			if (sMethods.TryGetValue(key, out found)) return found;
			for (Type t = type; t != null && found == null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition)
					{
						found = m;
						break;
					}
				}
			}
			sMethods[key] = found;
			return found;
		}

		/// <summary>Calls a message method on a behaviour; a method that returns IEnumerator runs as a coroutine.
		/// Returns whether the behaviour has the method.</summary>
		internal static bool Message(Component c, string name, object arg)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if (!Object.Alive(b)) return false;
			MethodInfo m = FindMethod(b.GetType(), name);
			if (m == null) return false;
			ParameterInfo[] ps = m.GetParameters();
			object[] args = null;
			if (ps.Length == 1)
			{
				Type pt = ps[0].ParameterType;
				args = new object[] { arg == null && pt.IsValueType ? Activator.CreateInstance(pt) : arg };
			}
			try
			{
				IEnumerator routine = m.Invoke(b, args) as IEnumerator;
				if (routine != null && b.gameObject.activeInHierarchy) Start(b, routine, name);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
			catch (ArgumentException e)
			{
				Debug.LogException(e);
			}
			return true;
		}

		/// <summary>A component class by its name, in any loaded assembly.</summary>
		internal static Type FindType(string name)
		{
			Type found;
			if (sTypes.TryGetValue(name, out found)) return found;
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try
				{
					types = a.GetTypes();
				}
				catch (ReflectionTypeLoadException e)
				{
					types = e.Types;
				}
				foreach (Type t in types)
				{
					if (t != null && (t.Name == name || t.FullName == name) && typeof(Component).IsAssignableFrom(t))
					{
						found = t;
						break;
					}
				}
				if (found != null) break;
			}
			sTypes[name] = found;
			return found;
		}

		// ---- coroutines ----

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string name)
		{
			Coroutine c = new Coroutine { mOwner = owner, mRoutine = routine, mName = name };
			sCoroutines.Add(c);
			Advance(c);
			return c;
		}

		static void Advance(Coroutine c)
		{
			while (!c.mDone)
			{
				bool more;
				try
				{
					more = c.mRoutine.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					more = false;
				}
				if (c.mDone) return;
				if (!more)
				{
					Finish(c);
					return;
				}
				object w = c.mRoutine.Current;
				IEnumerator nested = w as IEnumerator;
				if (nested != null) w = Start(c.mOwner, nested, null);
				c.mWait = w;
				c.mFrame = Time.sFrameCount;
				WaitForSeconds s = w as WaitForSeconds;
				if (s != null) c.mUntil = Time.sTime + s.mSeconds;
				Coroutine child = w as Coroutine;
				if (child == null || !child.mDone) return;
			}
		}

		static void Finish(Coroutine c)
		{
			c.mDone = true;
			sCoroutines.Remove(c);
			foreach (Coroutine waiter in sCoroutines.ToArray())
			{
				if (waiter.mWait == c) Advance(waiter);
			}
		}

		static bool Due(Coroutine c)
		{
			if (c.mFrame >= Time.sFrameCount) return false;
			object w = c.mWait;
			if (w is WaitForSeconds) return Time.sTime >= c.mUntil;
			if (w is IWait) return ((IWait)w).Done;
			return !(w is WaitForEndOfFrame || w is Coroutine);
		}

		static void Resume(Predicate<Coroutine> ready)
		{
			foreach (Coroutine c in sCoroutines.ToArray())
			{
				if (!c.mDone && ready(c)) Advance(c);
			}
		}

		internal static void Stop(Predicate<Coroutine> which)
		{
			foreach (Coroutine c in sCoroutines.FindAll(which))
			{
				c.mDone = true;
				sCoroutines.Remove(c);
			}
		}

		// ---- tree ----

		static void PreOrder(GameObject go, List<GameObject> into)
		{
			into.Add(go);
			foreach (Transform c in go.transform.mChildren) PreOrder(c.gameObject, into);
		}

		/// <summary>Makes a change to the tree under go, then delivers Awake/OnEnable or OnDisable to the objects whose activeInHierarchy changed.</summary>
		internal static void ChangeTree(GameObject go, Action change)
		{
			List<GameObject> tree = new List<GameObject>();
			PreOrder(go, tree);
			bool[] before = tree.ConvertAll(g => g.activeInHierarchy).ToArray();
			change();
			for (int i = 0; i < tree.Count; i++)
			{
				bool now = tree[i].activeInHierarchy;
				if (now == before[i]) continue;
				foreach (Component c in tree[i].mComponents.ToArray())
				{
					if (c.mDestroyed) continue;
					if (now) c.BecameActive();
					else c.BecameInactive();
				}
			}
		}

		internal static void DestroyTree(GameObject go)
		{
			List<GameObject> tree = new List<GameObject>();
			PreOrder(go, tree);
			bool[] active = tree.ConvertAll(g => g.activeInHierarchy).ToArray();
			for (int i = 0; i < tree.Count; i++)
			{
				if (!active[i]) continue;
				foreach (Component c in tree[i].mComponents.ToArray()) c.BecameInactive();
			}
			foreach (GameObject g in tree)
			{
				foreach (Component c in g.mComponents.ToArray())
				{
					if (c.mDestroyed) continue;
					try
					{
						c.Destroyed();
					}
					finally
					{
						c.mDestroyed = true;
					}
				}
				g.mDestroyed = true;
			}
			Transform p = go.transform.mParent;
			if (p != null) p.mChildren.Remove(go.transform);
			foreach (GameObject g in tree) GameObject.sAll.Remove(g);
		}

		/// <summary>Whether Destroy(b) or Destroy(its object) is due this frame: it gets no more frame messages.</summary>
		static bool Doomed(MonoBehaviour b)
		{
			return sDestroys.Exists(d => d.Value <= Time.sTime && (ReferenceEquals(d.Key, b) || ReferenceEquals(d.Key, b.gameObject)));
		}

		internal static void ScheduleDestroy(Object obj, float t)
		{
			sDestroys.Add(new KeyValuePair<Object, float>(obj, Time.sTime + t));
		}
	}

	/// <summary>A yield the loop resumes after once Done (WWW, AsyncOperation).</summary>
	internal interface IWait
	{
		bool Done { get; }
	}
}
