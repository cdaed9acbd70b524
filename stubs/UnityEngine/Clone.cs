// Stand-in for the Unity engine: Instantiate. A game object is copied with all that is below it; each component
// gets the values of its serialized fields (the public ones not [NonSerialized]; the components of the engine and
// of the widget library keep all their state but their event handlers), with references into the copied tree pointed
// at the copies. The copy's behaviours wake (Awake, OnEnable) once all is copied.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public static partial class StandIn
	{
		internal static Object Clone(Object original)
		{
			if (!Object.Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject go = original as GameObject ?? (original as Component)?.gameObject;
			if (go == null)
			{
				Object asset = original.CopyAsset();
				asset.name = original.name + "(Clone)";
				return asset;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = CopyTree(go, null, map);
			copy.name = go.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> pair in map)
			{
				Component c = pair.Key as Component;
				if (c != null) CopyFields(c, (Component)pair.Value, map);
			}
			bool active = go.mActiveSelf;
			ChangeTree(copy, () => copy.mActiveSelf = active);
			return map[original];
		}

		static GameObject CopyTree(GameObject go, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(go.name);
			copy.mActiveSelf = parent != null && go.mActiveSelf;
			copy.tag = go.tag;
			copy.layer = go.layer;
			copy.mPlaceholder = go.mPlaceholder;
			Transform t = copy.transform;
			t.mParent = parent;
			if (parent != null) parent.mChildren.Add(t);
			t.mLocalPosition = go.transform.mLocalPosition;
			t.mLocalRotation = go.transform.mLocalRotation;
			t.mLocalScale = go.transform.mLocalScale;
			map[go] = copy;
			foreach (Component c in go.mComponents)
			{
				if (!Object.Alive(c)) continue;
				if (c is Transform)
				{
					map[c] = t;
					continue;
				}
				Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
				cc.mGameObject = copy;
				cc.mGrown = c.mGrown;
				copy.mComponents.Add(cc);
				Behaviour b = c as Behaviour;
				if (b != null) ((Behaviour)cc).mEnabled = b.mEnabled;
				map[c] = cc;
			}
			foreach (Transform child in go.transform.mChildren) CopyTree(child.gameObject, t, map);
			return copy;
		}

		/// <summary>The engine and the widget library: their components are copied whole.</summary>
		static bool Library(Assembly a)
		{
			string name = a.GetName().Name;
			return name == "UnityEngine" || name == "NGUI";
		}

		static void CopyFields(object from, object to, Dictionary<Object, Object> map)
		{
			for (Type t = from.GetType(); t != null && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(Transform) && t != typeof(object); t = t.BaseType)
			{
				bool engine = Library(t.Assembly);
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (engine ? typeof(Delegate).IsAssignableFrom(f.FieldType) : !Serialized(f)) continue;
					f.SetValue(to, engine ? EngineValue(f.GetValue(from), map) : CopyValue(f.GetValue(from), f.FieldType, map, 0));
				}
			}
		}

		static bool Serialized(FieldInfo f)
		{
			return f.IsPublic && !f.IsInitOnly && (f.Attributes & FieldAttributes.NotSerialized) == 0 && Kept(f.FieldType);
		}

		/// <summary>Whether the engine keeps values of this declared type: plain values, engine objects, the project's
		/// [Serializable] classes, and arrays and lists of these.</summary>
		static bool Kept(Type t)
		{
			if (t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && Kept(t.GetElementType());
			if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && Kept(t.GetGenericArguments()[0]);
			return t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false)
				&& !typeof(Delegate).IsAssignableFrom(t) && t.Assembly != typeof(object).Assembly;
		}

		/// <summary>Engine state: lists and arrays get their own copy, the rest is shared.</summary>
		static object EngineValue(object value, Dictionary<Object, Object> map)
		{
			Array a = value as Array;
			if (a != null && a.Rank == 1)
			{
				Array copy = (Array)a.Clone();
				for (int i = 0; i < a.Length; i++) copy.SetValue(Map(a.GetValue(i), map), i);
				return copy;
			}
			if (value != null && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
			{
				IList copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object e in (IList)value) copy.Add(Map(e, map));
				return copy;
			}
			return Map(value, map);
		}

		static object Map(object value, Dictionary<Object, Object> map)
		{
			Object o = value as Object;
			Object mapped;
			return o != null && map.TryGetValue(o, out mapped) ? mapped : value;
		}

		/// <summary>A serialized value of a kept type: engine objects by reference (into the copy where they were in the
		/// tree), arrays, lists and [Serializable] classes copied member by member.</summary>
		static object CopyValue(object value, Type type, Dictionary<Object, Object> map, int depth)
		{
			if (value == null || value is Object) return Map(value, map);
			if (type.IsValueType || value is string) return value;
			if (depth > 7) return null;
			if (type.IsArray)
			{
				Array a = (Array)value;
				Type et = type.GetElementType();
				Array copy = Array.CreateInstance(et, a.Length);
				for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), et, map, depth + 1), i);
				return copy;
			}
			if (type.IsGenericType)
			{
				Type et = type.GetGenericArguments()[0];
				IList list = (IList)Activator.CreateInstance(type);
				foreach (object e in (IList)value) list.Add(CopyValue(e, et, map, depth + 1));
				return list;
			}
			object made = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
			foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public))
			{
				if (Serialized(f)) f.SetValue(made, CopyValue(f.GetValue(value), f.FieldType, map, depth + 1));
			}
			return made;
		}
	}
}
