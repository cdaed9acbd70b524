// Stand-in for the Unity engine: a component of a game object; forwards the object's lookups and messages.
// Partial: the old shortcut properties (.renderer, .animation ...) stand in another file.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class Component : Object
	{
		internal GameObject mGameObject;
		/// <summary>Grown by a placeholder (the prefab held it), not given by code.</summary>
		internal bool mGrown;

		public GameObject gameObject { get { return mGameObject; } }
		public Transform transform { get { return mGameObject == null ? null : mGameObject.transform; } }

		public string tag
		{
			get { return mGameObject.tag; }
			set { mGameObject.tag = value; }
		}

		public bool CompareTag(string t) { return mGameObject.tag == t; }

		/// <summary>The object became active in the hierarchy (or this component was added to an active one).</summary>
		internal virtual void BecameActive()
		{
		}

		internal virtual void BecameInactive()
		{
		}

		internal override void DestroyNow()
		{
			if (mDestroyed) return;
			if (this is Transform)
			{
				Debug.LogError("Destroying the transform component is not allowed.");
				return;
			}
			if (mGameObject.activeInHierarchy) BecameInactive();
			Destroyed();
			mDestroyed = true;
			mGameObject.mComponents.Remove(this);
		}

		/// <summary>Last call before the component is gone (OnDestroy).</summary>
		internal virtual void Destroyed()
		{
		}

		public Component GetComponent(Type type) { return mGameObject.GetComponent(type); }
		public T GetComponent<T>() { return mGameObject.GetComponent<T>(); }
		public Component GetComponent(string type) { return mGameObject.GetComponent(type); }
		public T[] GetComponents<T>() { return mGameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return mGameObject.GetComponentInChildren<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive) { return mGameObject.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>() { return mGameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return mGameObject.GetComponentsInChildren<T>(includeInactive); }
		public void SendMessage(string methodName) { mGameObject.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { mGameObject.SendMessage(methodName, value); }
		public void SendMessage(string methodName, SendMessageOptions options) { mGameObject.SendMessage(methodName, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { mGameObject.SendMessage(methodName, value, options); }
	}
}
