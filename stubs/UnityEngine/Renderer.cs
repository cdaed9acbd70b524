// Stand-in for the Unity engine: renderers. They keep their materials and flags and draw nothing.
// As in the engine, reading material (materials) gives this renderer its own copy of the shared material(s);
// a renderer that has none gets a blank material on first use.
namespace UnityEngine
{
	public class Renderer : Component
	{
		Material[] mMaterials = new Material[0];

		public bool enabled { get; set; } = true;

		public Material material
		{
			get { return materials[0]; }
			set { mMaterials = new Material[] { value }; }
		}

		public Material[] materials
		{
			get
			{
				if (mMaterials.Length == 0) mMaterials = new Material[] { new Material(Shader.Find("Diffuse")) };
				for (int i = 0; i < mMaterials.Length; i++)
				{
					Material m = mMaterials[i];
					if (m != null && m.mInstanceOf != this)
					{
						mMaterials[i] = new Material(m);
						mMaterials[i].name = m.name + " (Instance)";
						mMaterials[i].mInstanceOf = this;
					}
				}
				return (Material[])mMaterials.Clone();
			}
			set { mMaterials = value == null ? new Material[0] : (Material[])value.Clone(); }
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh { get; set; }
		public Transform[] bones { get; set; } = new Transform[0];
		public Transform rootBone { get; set; }
	}

	public class TrailRenderer : Renderer
	{
	}

	public class ParticleSystemRenderer : Renderer
	{
	}
}
