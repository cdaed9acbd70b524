// Stand-in for the Unity engine: Material and Shader. A material keeps the values set on it; nothing is drawn.
// Shaders are not in the repo: Shader.Find gives a blank shader of that name. A material has the properties that
// were set on it, and _Color and _MainTex (its color and mainTexture).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		Dictionary<string, object> mValues = new Dictionary<string, object>();
		// The renderer whose own copy this is (Renderer.material).
		internal Renderer mInstanceOf;
		// The material that owns mValues (a memberwise copy made by Instantiate gets values of its own).
		Material mValuesOf;

		public Material(Shader shader)
		{
			this.shader = shader;
			mValuesOf = this;
			color = Color.white;
		}

		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			mValues = new Dictionary<string, object>(source.Values);
			mValuesOf = this;
		}

		Dictionary<string, object> Values
		{
			get
			{
				if (mValuesOf != this)
				{
					mValues = new Dictionary<string, object>(mValues);
					mValuesOf = this;
				}
				return mValues;
			}
		}

		public Shader shader { get; set; }

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public Texture mainTexture
		{
			get { return Get<Texture>("_MainTex"); }
			set { Values["_MainTex"] = value; }
		}

		public bool HasProperty(string propertyName)
		{
			return propertyName == "_Color" || propertyName == "_MainTex" || Values.ContainsKey(propertyName);
		}

		T Get<T>(string key)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is T ? (T)v : default(T);
		}

		public void SetFloat(string propertyName, float value) { Values[propertyName] = value; }
		public void SetColor(string propertyName, Color value) { Values[propertyName] = value; }
		public Color GetColor(string propertyName) { return Get<Color>(propertyName); }
		public void SetVector(string propertyName, Vector4 value) { Values[propertyName] = value; }
		/// <summary>Kept under the property's name with " offset" added.</summary>
		public void SetTextureOffset(string propertyName, Vector2 offset) { Values[propertyName + " offset"] = offset; }
	}

	public sealed class Shader : Object
	{
		static readonly Dictionary<string, Shader> sFound = new Dictionary<string, Shader>();

		Shader()
		{
		}

		/// <summary>The shader of that name; the same name gives the same shader.</summary>
		public static Shader Find(string name)
		{
			Shader s;
			if (!sFound.TryGetValue(name, out s))
			{
				s = new Shader();
				s.name = name;
				sFound[name] = s;
			}
			return s;
		}
	}
}
