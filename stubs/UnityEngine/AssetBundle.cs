// Stand-in for the Unity engine: an asset bundle. The bundle format is the engine's and art is not in the repo, so a
// bundle made from a file that exists holds blank assets (see Resources: clips, textures, placeholder prefabs).
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public class AssetBundle : Object
	{
		readonly Dictionary<string, Object> mAssets = new Dictionary<string, Object>();

		internal AssetBundle(string name)
		{
			this.name = name;
		}

		public static AssetBundle CreateFromFile(string path)
		{
			return File.Exists(path) ? new AssetBundle(Path.GetFileNameWithoutExtension(path)) : null;
		}

		public Object mainAsset { get { return Load(name); } }

		public Object Load(string name)
		{
			Object asset;
			if (!mAssets.TryGetValue(name, out asset)) mAssets[name] = asset = Resources.Blank(name);
			return asset;
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
			mAssets.Clear();
		}
	}
}
