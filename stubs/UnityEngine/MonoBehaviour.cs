// Stand-in for the Unity engine: the base of the game's scripts. The frame loop (StandIn) calls their
// message methods by name; their coroutines are kept by the loop too.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool mStarted;

		internal override void OnAwake()
		{
			StandIn.sBehaviours.Add(this);
			StandIn.Message(this, "Awake", null);
		}

		internal override void OnEnabled()
		{
			StandIn.Message(this, "OnEnable", null);
		}

		internal override void OnDisabled()
		{
			StandIn.Message(this, "OnDisable", null);
		}

		internal override void BecameInactive()
		{
			base.BecameInactive();
			StopAllCoroutines();
		}

		internal override void Destroyed()
		{
			StopAllCoroutines();
			if (mAwoken) StandIn.Message(this, "OnDestroy", null);
			StandIn.sBehaviours.Remove(this);
		}

		// ---- coroutines ----

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return StartCoroutine(routine, null);
		}

		Coroutine StartCoroutine(IEnumerator routine, string name)
		{
			if (routine == null) return null;
			if (!gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + gameObject.name + "' is inactive!");
				return null;
			}
			return StandIn.Start(this, routine, name);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			MethodInfo m = StandIn.FindMethod(GetType(), methodName);
			if (m == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			return StartCoroutine((IEnumerator)m.Invoke(this, null), methodName);
		}

		public void StopCoroutine(string methodName)
		{
			StandIn.Stop(c => c.mOwner == this && c.mName == methodName);
		}

		public void StopCoroutine(Coroutine routine)
		{
			StandIn.Stop(c => c == routine);
		}

		public void StopAllCoroutines()
		{
			StandIn.Stop(c => c.mOwner == this);
		}
	}
}
