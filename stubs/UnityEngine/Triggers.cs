// Stand-in for the Unity engine: trigger messages. Once a frame, after the fixed updates, each enabled trigger
// collider whose bounds overlap those of another enabled collider (of another object, both active) sends
// OnTriggerEnter the first frame, OnTriggerStay while they overlap and OnTriggerExit once they part, to the
// scripts of both objects, each given the other's collider.
using System.Collections.Generic;

namespace UnityEngine
{
	internal static class Triggers
	{
		static HashSet<KeyValuePair<Collider, Collider>> sTouching = new HashSet<KeyValuePair<Collider, Collider>>();

		internal static void Step()
		{
			Collider[] all = Object.FindObjectsOfType<Collider>();
			HashSet<KeyValuePair<Collider, Collider>> now = new HashSet<KeyValuePair<Collider, Collider>>();
			foreach (Collider t in all)
			{
				if (!t.enabled || !t.isTrigger) continue;
				foreach (Collider c in all)
				{
					if (c.enabled && c.gameObject != t.gameObject && !now.Contains(new KeyValuePair<Collider, Collider>(c, t)) && Overlap(t.bounds, c.bounds))
						now.Add(new KeyValuePair<Collider, Collider>(t, c));
				}
			}
			HashSet<KeyValuePair<Collider, Collider>> was = sTouching;
			sTouching = now;
			foreach (KeyValuePair<Collider, Collider> p in now)
				Send(p, was.Contains(p) ? "OnTriggerStay" : "OnTriggerEnter");
			foreach (KeyValuePair<Collider, Collider> p in was)
			{
				if (!now.Contains(p) && Object.Alive(p.Key) && Object.Alive(p.Value))
					Send(p, "OnTriggerExit");
			}
		}

		static bool Overlap(Bounds a, Bounds b)
		{
			Vector3 amin = a.min, amax = a.max, bmin = b.min, bmax = b.max;
			return amin.x <= bmax.x && bmin.x <= amax.x && amin.y <= bmax.y && bmin.y <= amax.y && amin.z <= bmax.z && bmin.z <= amax.z;
		}

		static void Send(KeyValuePair<Collider, Collider> p, string message)
		{
			p.Key.gameObject.SendMessage(message, p.Value, SendMessageOptions.DontRequireReceiver);
			p.Value.gameObject.SendMessage(message, p.Key, SendMessageOptions.DontRequireReceiver);
		}
	}
}
