// Stand-in for the Unity engine: the base of every engine object (names, null-on-destroy, Instantiate, Destroy, Find).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		static int sNextId;
		internal int mId = ++sNextId;
		internal bool mDestroyed;
		string mName = "";

		/// <summary>A component has the name of its game object.</summary>
		public string name
		{
			get
			{
				GameObject go = (this as Component)?.mGameObject;
				return go != null ? go.name : mName;
			}
			set
			{
				GameObject go = (this as Component)?.mGameObject;
				if (go != null) go.name = value;
				else mName = value ?? "";
			}
		}

		public override string ToString()
		{
			return mName + " (" + GetType().FullName + ")";
		}

		public override bool Equals(object other)
		{
			return ReferenceEquals(this, other) || (other == null && mDestroyed);
		}

		public override int GetHashCode()
		{
			return mId;
		}

		internal static bool Alive(Object o)
		{
			return !ReferenceEquals(o, null) && !o.mDestroyed;
		}

		public static implicit operator bool(Object o)
		{
			return Alive(o);
		}

		public static bool operator ==(Object a, Object b)
		{
			if (ReferenceEquals(a, b)) return true;
			if (ReferenceEquals(b, null)) return !Alive(a);
			if (ReferenceEquals(a, null)) return !Alive(b);
			return false;
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		/// <summary>Called when the object is really destroyed (components and game objects override).</summary>
		internal virtual void DestroyNow()
		{
			mDestroyed = true;
		}

		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			if (Alive(obj)) StandIn.ScheduleDestroy(obj, t);
		}

		public static void DestroyImmediate(Object obj)
		{
			if (Alive(obj)) obj.DestroyNow();
		}

		public static void DestroyObject(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject.mKeepOnLoad = true;
		}

		public static Object Instantiate(Object original)
		{
			return StandIn.Clone(original);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			Object copy = StandIn.Clone(original);
			Transform t = copy is GameObject ? ((GameObject)copy).transform : (copy as Component)?.transform;
			if (t != null)
			{
				t.position = position;
				t.rotation = rotation;
			}
			return copy;
		}

		/// <summary>A copy of a plain object (an asset) with the same field values.</summary>
		internal Object CopyAsset()
		{
			Object copy = (Object)MemberwiseClone();
			copy.mId = ++sNextId;
			return copy;
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			Object[] all = FindObjectsOfType(typeof(T));
			return all.Length > 0 ? (T)all[0] : null;
		}

		/// <summary>The live components (of active objects) and active game objects of the given type.</summary>
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in GameObject.sAll.ToArray())
			{
				if (!Alive(go) || !go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) found.Add(go);
				foreach (Component c in go.mComponents)
				{
					if (type.IsInstanceOfType(c)) found.Add(c);
				}
			}
			// an array of the type asked for, so that callers may cast it (as Actor[])
			Object[] typed = (Object[])Array.CreateInstance(type, found.Count);
			found.CopyTo(typed);
			return typed;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return Array.ConvertAll(FindObjectsOfType(typeof(T)), o => (T)o);
		}
	}

}
