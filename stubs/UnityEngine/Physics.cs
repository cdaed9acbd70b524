// Stand-in for the Unity engine: Physics, Rigidbody, joints and hits. No world is simulated: queries are answered
// from the enabled colliders of active objects, each taken as its axis-aligned bounds (see Collider.bounds); a ray
// or cast that starts inside a box does not hit it. Bodies and joints keep their settings.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Rigidbody : Component
	{
		public bool useGravity { get; set; } = true;
		public bool isKinematic { get; set; }
		public bool detectCollisions { get; set; } = true;
	}

	/// <summary>A ragdoll bone's joint; its body and collider are those of its object.</summary>
	public class CharacterJoint : Component
	{
	}

	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Collider collider { get; set; }
	}

	public static class Physics
	{
		/// <summary>The colliders that a query with this layer mask may find.</summary>
		static List<Collider> Candidates(int layerMask)
		{
			List<Collider> found = new List<Collider>();
			foreach (Collider c in Object.FindObjectsOfType<Collider>())
			{
				if (c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0)
					found.Add(c);
			}
			return found;
		}

		/// <summary>Where a ray (unit direction) enters the box grown by radius: the distance, or -1 for a miss or a
		/// start inside.</summary>
		static float Enter(Bounds b, float radius, Vector3 origin, Vector3 direction)
		{
			Vector3 min = b.min - Vector3.one * radius;
			Vector3 max = b.max + Vector3.one * radius;
			float near = float.NegativeInfinity, far = float.PositiveInfinity;
			for (int i = 0; i < 3; i++)
			{
				if (Mathf.Abs(direction[i]) < 1e-6f)
				{
					if (origin[i] < min[i] || origin[i] > max[i])
						return -1f;
					continue;
				}
				float t1 = (min[i] - origin[i]) / direction[i];
				float t2 = (max[i] - origin[i]) / direction[i];
				near = Mathf.Max(near, Mathf.Min(t1, t2));
				far = Mathf.Min(far, Mathf.Max(t1, t2));
			}
			return near <= far && near > 0f ? near : -1f;
		}

		/// <summary>The hits of a sphere swept along the ray, nearest first.</summary>
		static List<RaycastHit> Cast(Vector3 origin, float radius, Vector3 direction, float maxDistance, int layerMask)
		{
			direction = direction.normalized;
			List<KeyValuePair<float, RaycastHit>> hits = new List<KeyValuePair<float, RaycastHit>>();
			foreach (Collider c in Candidates(layerMask))
			{
				float t = Enter(c.bounds, radius, origin, direction);
				if (t >= 0f && t <= maxDistance)
				{
					RaycastHit hit = new RaycastHit();
					hit.point = origin + direction * t;
					hit.collider = c;
					hits.Add(new KeyValuePair<float, RaycastHit>(t, hit));
				}
			}
			hits.Sort((a, b) => a.Key.CompareTo(b.Key));
			return hits.ConvertAll(h => h.Value);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
		{
			return Cast(origin, 0f, direction, maxDistance, layerMask).Count > 0;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			List<RaycastHit> hits = Cast(origin, 0f, direction, maxDistance, layerMask);
			hitInfo = hits.Count > 0 ? hits[0] : new RaycastHit();
			return hits.Count > 0;
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
		}

		public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance, int layerMask)
		{
			return Cast(origin, radius, direction, maxDistance, layerMask).ToArray();
		}

		/// <summary>The colliders whose box lies within radius of the position.</summary>
		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
		{
			return Candidates(layerMask).FindAll(c =>
			{
				Bounds b = c.bounds;
				Vector3 nearest = Vector3.Max(b.min, Vector3.Min(b.max, position));
				return (nearest - position).sqrMagnitude <= radius * radius;
			}).ToArray();
		}
	}
}
