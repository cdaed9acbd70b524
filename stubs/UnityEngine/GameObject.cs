// Stand-in for the Unity engine: a game object, its components, active flags, tags, layers and messages.
// Partial: the old shortcut properties (.renderer, .animation ...) stand in another file.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed partial class GameObject : Object
	{
		internal static readonly List<GameObject> sAll = new List<GameObject>();
		internal readonly List<Component> mComponents = new List<Component>();
		internal bool mActiveSelf = true;
		internal bool mKeepOnLoad;
		/// <summary>A blank stand-in for a prefab that is not in the repo: grows what code looks up in it.</summary>
		internal bool mPlaceholder;
		/// <summary>A prefab asset: outside the scene, never active in the hierarchy.</summary>
		internal bool mAsset;
		Transform mTransform;
		string mTag = "Untagged";

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			this.name = name;
			mTransform = new Transform();
			mTransform.mGameObject = this;
			mComponents.Add(mTransform);
			sAll.Add(this);
		}

		public Transform transform { get { return mTransform; } }
		public GameObject gameObject { get { return this; } }
		public int layer { get; set; }
		public string tag
		{
			get { return mTag; }
			set { mTag = value ?? "Untagged"; }
		}

		public bool activeSelf { get { return mActiveSelf; } }

		public bool activeInHierarchy
		{
			get
			{
				if (!mActiveSelf || mDestroyed) return false;
				Transform p = mTransform.parent;
				return p == null ? !mAsset : p.gameObject.activeInHierarchy;
			}
		}

		/// <summary>The old flag: reads activeInHierarchy, writes SetActive.</summary>
		public bool active
		{
			get { return activeInHierarchy; }
			set { SetActive(value); }
		}

		public void SetActive(bool value)
		{
			if (value == mActiveSelf || mDestroyed) return;
			StandIn.ChangeTree(this, () => mActiveSelf = value);
		}

		// ---- components ----

		public Component AddComponent(Type type)
		{
			if (type == typeof(Transform)) return mTransform;
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				Type need = r.mType;
				if (need != null && !need.IsAbstract && GetComponents(need).Length == 0) AddComponent(need);
			}
			Component c = (Component)Activator.CreateInstance(type, true);
			c.mGameObject = this;
			mComponents.Add(c);
			if (activeInHierarchy) c.BecameActive();
			return c;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(string className)
		{
			Type t = StandIn.FindType(className);
			return t == null ? null : AddComponent(t);
		}

		internal static bool Matches(Component c, Type type)
		{
			return Alive(c) && type.IsInstanceOfType(c);
		}

		/// <summary>A type of the engine or of the widget library, not of the game's own code.</summary>
		static bool Library(Type type)
		{
			return type.Assembly == typeof(GameObject).Assembly || type.Assembly.GetName().Name == "NGUI";
		}

		/// <summary>A class of the game's that others of the game's derive from.</summary>
		static bool Family(Type type)
		{
			bool family;
			if (sFamilies.TryGetValue(type, out family)) return family;
			Type[] all;
			try
			{
				all = type.Assembly.GetTypes();
			}
			catch (System.Reflection.ReflectionTypeLoadException e)
			{
				all = e.Types;
			}
			return sFamilies[type] = Array.Exists(all, t => t != null && t.IsSubclassOf(type));
		}

		static readonly Dictionary<Type, bool> sFamilies = new Dictionary<Type, bool>();

		/// <summary>On a placeholder a missing component is added on first use; of an abstract type, its first concrete
		/// subclass by name (the prefab held one of them).</summary>
		internal Component Grow(Type type)
		{
			if (!mPlaceholder || !typeof(Component).IsAssignableFrom(type) || type.IsInterface) return null;
			if (type.IsAbstract)
			{
				Type[] all = type.Assembly.GetTypes();
				Array.Sort(all, (a, b) => string.CompareOrdinal(a.Name, b.Name));
				type = Array.Find(all, t => t.IsSubclassOf(type) && !t.IsAbstract);
			}
			if (type == null) return null;
			// a placeholder that code has already given one of the game's own components (an actor
			// body's loading stand-in given its Npc ...) held none other of the game's; one holding only grown ones (a
			// window and its grid, a portal and its title ...) grows no class that others of the game's derive from: which
			// of them an object is (an Actor's Npc, Monster, LocalPlayer ...), code gives it itself
			if (!Library(type) && mComponents.Exists(c => !Library(c.GetType()) && (!c.mGrown || Family(type))))
				return null;
			Component grown = AddComponent(type);
			grown.mGrown = true;
			// its inspector fields as the prefab held them: objects (templates ...) as blank children named as the fields,
			// arrays and lists empty
			foreach (System.Reflection.FieldInfo f in type.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public))
			{
				Type ft = f.FieldType;
				if (f.IsNotSerialized || f.GetValue(grown) != null) continue;
				if (ft == typeof(GameObject)) f.SetValue(grown, mTransform.Find(f.Name).gameObject);
				// an engine or widget component (a grid, a label ...) on that child; the game's own classes never grow
				else if (typeof(Component).IsAssignableFrom(ft) && Library(ft))
					f.SetValue(grown, mTransform.Find(f.Name).gameObject.GetComponent(ft));
				else if (ft.IsArray) f.SetValue(grown, Array.CreateInstance(ft.GetElementType(), 0));
				else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(grown, Activator.CreateInstance(ft));
			}
			return grown;
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in mComponents)
			{
				if (Matches(c, type)) return c;
			}
			return Grow(type);
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		public Component GetComponent(string type)
		{
			foreach (Component c in mComponents)
			{
				if (Alive(c) && c.GetType().Name == type) return c;
			}
			Type t = mPlaceholder ? StandIn.FindType(type) : null;
			return t == null ? null : Grow(t);
		}

		internal Component[] GetComponents(Type type)
		{
			return mComponents.FindAll(c => Matches(c, type)).ToArray();
		}

		public T[] GetComponents<T>()
		{
			return Array.ConvertAll(GetComponents(typeof(T)), c => (T)(object)c);
		}

		internal void Collect(Type type, bool includeInactive, List<Component> into, bool first)
		{
			if (!includeInactive && !activeInHierarchy) return;
			foreach (Component c in mComponents)
			{
				if (Matches(c, type))
				{
					into.Add(c);
					if (first) return;
				}
			}
			foreach (Transform child in mTransform.mChildren.ToArray())
			{
				child.gameObject.Collect(type, includeInactive, into, first);
				if (first && into.Count > 0) return;
			}
		}

		internal Component GetComponentInChildren(Type type, bool includeInactive)
		{
			List<Component> found = new List<Component>();
			Collect(type, includeInactive, found, true);
			return found.Count > 0 ? found[0] : Grow(type);
		}

		public T GetComponentInChildren<T>()
		{
			return (T)(object)GetComponentInChildren(typeof(T), false);
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
		}

		internal Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			List<Component> found = new List<Component>();
			Collect(type, includeInactive, found, false);
			// a placeholder holding none: the prefab held them on children that the asking code picks by name
			if (found.Count == 0 && mPlaceholder && Library(type))
			{
				foreach (string name in NamesAskedFor()) found.Add(mTransform.Find(name).gameObject.GetComponent(type));
			}
			return found.ToArray();
		}

		static readonly Dictionary<System.Reflection.MethodBase, List<string>> sNamesAskedFor = new Dictionary<System.Reflection.MethodBase, List<string>>();

		/// <summary>The names that the game's method that asked compares with the name of what it found (a string
		/// constant beside a read of Object.name in its code): the children it picks by name.</summary>
		static List<string> NamesAskedFor()
		{
			return NamesAskedFor(Asker());
		}

		/// <summary>Whether the game's method that asked reads children by their index (Transform.GetChild), and is no walk
		/// of the tree (a method that calls itself).</summary>
		internal static bool AskedByIndex()
		{
			System.Reflection.MethodBase m = Asker();
			NamesAskedFor(m);
			return m != null && sByIndex.Contains(m);
		}

		static readonly HashSet<System.Reflection.MethodBase> sByIndex = new HashSet<System.Reflection.MethodBase>();

		static System.Reflection.MethodBase Asker()
		{
			foreach (System.Diagnostics.StackFrame f in new System.Diagnostics.StackTrace().GetFrames())
			{
				System.Reflection.MethodBase caller = f.GetMethod();
				if (caller == null || caller.DeclaringType == null || caller.DeclaringType.Assembly == typeof(GameObject).Assembly) continue;
				return Library(caller.DeclaringType) ? null : caller;
			}
			return null;
		}

		static List<string> NamesAskedFor(System.Reflection.MethodBase m)
		{
			List<string> names;
			if (m == null) return new List<string>();
			if (sNamesAskedFor.TryGetValue(m, out names)) return names;
			byte[] il = m.GetMethodBody()?.GetILAsByteArray();
			List<KeyValuePair<int, string>> constants = new List<KeyValuePair<int, string>>();
			List<int> nameReads = new List<int>();
			bool byIndex = false, walk = false;
			// ldstr (0x72) of a string token (0x70......), call / callvirt (0x28 / 0x6F) of a method token (0x06/0x0A/0x2B......)
			for (int i = 0; il != null && i + 4 < il.Length; i++)
			{
				int token = BitConverter.ToInt32(il, i + 1);
				try
				{
					if (il[i] == 0x72 && il[i + 4] == 0x70)
						constants.Add(new KeyValuePair<int, string>(i, m.Module.ResolveString(token)));
					else if ((il[i] == 0x28 || il[i] == 0x6F) && (il[i + 4] == 0x06 || il[i + 4] == 0x0A || il[i + 4] == 0x2B))
					{
						System.Reflection.MethodBase called = m.Module.ResolveMethod(token, m.DeclaringType.GetGenericArguments(), m.IsGenericMethod ? m.GetGenericArguments() : null);
						if (called.Name == "get_name" && called.DeclaringType == typeof(Object)) nameReads.Add(i);
						byIndex |= called.Name == "GetChild" && called.DeclaringType == typeof(Transform);
						walk |= called.Module == m.Module && called.MetadataToken == m.MetadataToken;
					}
				}
				catch (Exception)
				{
				}
			}
			names = new List<string>();
			foreach (KeyValuePair<int, string> c in constants)
			{
				if (c.Value.Length > 0 && c.Value.IndexOf('/') < 0 && nameReads.Exists(at => Math.Abs(at - c.Key) <= 12) && !names.Contains(c.Value)) names.Add(c.Value);
			}
			if (byIndex && !walk) sByIndex.Add(m);
			sNamesAskedFor[m] = names;
			return names;
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return Array.ConvertAll(GetComponentsInChildren(typeof(T), includeInactive), c => (T)(object)c);
		}

		// ---- messages ----

		public void SendMessage(string methodName)
		{
			SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value)
		{
			SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			SendMessage(methodName, null, options);
		}

		/// <summary>Calls the method of that name (public or not) on every behaviour of this object, if it is active.</summary>
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			if (activeInHierarchy)
			{
				foreach (Component c in mComponents.ToArray())
				{
					received |= StandIn.Message(c, methodName, value);
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		// ---- finding ----

		/// <summary>An active object by name, or by path from a root when the name holds '/'.</summary>
		public static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				bool rooted = name.StartsWith("/");
				string path = name.TrimStart('/');
				int cut = path.IndexOf('/');
				string first = cut < 0 ? path : path.Substring(0, cut);
				foreach (GameObject go in sAll.ToArray())
				{
					if (!Alive(go) || go.name != first || rooted && go.transform.parent != null) continue;
					Transform t = cut < 0 ? go.transform : go.transform.Find(path.Substring(cut + 1));
					if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
				}
				return null;
			}
			foreach (GameObject go in sAll)
			{
				if (Alive(go) && go.name == name && go.activeInHierarchy) return go;
			}
			return null;
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return sAll.FindAll(go => Alive(go) && go.mTag == tag && go.activeInHierarchy).ToArray();
		}

		internal override void DestroyNow()
		{
			if (mDestroyed) return;
			StandIn.DestroyTree(this);
		}
	}

	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1
	}
}
