// Stand-in for the Unity engine: meshes, lights, projectors, 3D text and GUI textures; state kept, nothing drawn.
namespace UnityEngine
{
	public sealed class Mesh : Object
	{
	}

	public class MeshFilter : Component
	{
		public Mesh mesh { get; set; }
	}

	/// <summary>One mesh of a set to combine (meshes are not combined: nothing is drawn).</summary>
	public struct CombineInstance
	{
	}

	public class Light : Behaviour
	{
	}

	/// <summary>Would project a texture (the actors' shadow blobs) onto the ground.</summary>
	public class Projector : Behaviour
	{
		public float orthographicSize { get; set; } = 2f;
	}

	/// <summary>Text shown in the world (names over actors).</summary>
	public class TextMesh : Component
	{
		public string text { get; set; } = "";
		public TextAlignment alignment { get; set; }
		public TextAnchor anchor { get; set; }
		public float characterSize { get; set; } = 1f;
	}

	/// <summary>A picture in screen pixels (the on-screen joystick).</summary>
	public class GUITexture : Behaviour
	{
		public Texture texture { get; set; }
		public Color color { get; set; } = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		public Rect pixelInset { get; set; }
	}
}
