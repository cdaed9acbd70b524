// Stand-in for the Unity engine: colliders. They keep their shape and flags; Physics queries find them by their
// bounds; nothing collides.
// bounds is the world box of the shape: its centre placed by the transform, its size scaled by the lossy scale
// (rotation is not taken into account).
namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }

		/// <summary>The shape's centre and size in the object's own space.</summary>
		internal virtual Bounds LocalShape { get { return new Bounds(Vector3.zero, Vector3.zero); } }

		public Bounds bounds
		{
			get
			{
				Bounds local = LocalShape;
				Vector3 s = transform.lossyScale;
				Vector3 size = local.size;
				return new Bounds(transform.TransformPoint(local.center), new Vector3(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y), Mathf.Abs(size.z * s.z)));
			}
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;

		internal override Bounds LocalShape { get { return new Bounds(center, size); } }
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;

		internal override Bounds LocalShape
		{
			get { return new Bounds(center, new Vector3(radius * 2f, Mathf.Max(height, radius * 2f), radius * 2f)); }
		}
	}

	/// <summary>The shape of a walking character: an upright capsule.</summary>
	public class CharacterController : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;

		internal override Bounds LocalShape
		{
			get { return new Bounds(center, new Vector3(radius * 2f, Mathf.Max(height, radius * 2f), radius * 2f)); }
		}
	}
}
