// Stand-in for the Unity engine: assets loaded by name from the folder Resources/ beside the program (the build copies
// 002_ly/Resources there). Names are matched without extension and without regard to case, as the engine does.
// A file found there loads as a TextAsset. Art is not in the repo: a name under a "sound"/"audio" folder loads as an
// empty AudioClip, one under a "texture(s)" folder as an empty Texture2D, and anything else (a prefab) as a blank
// placeholder GameObject that grows the children and components that code looks up in it. The same name gives the
// same asset each time. Prefab assets are not in the scene: they never wake or update; Instantiate copies them in.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		static Dictionary<string, string> sFiles;
		static readonly Dictionary<string, Object> sLoaded = new Dictionary<string, Object>();

		static string Key(string path)
		{
			return path.Replace('\\', '/').Trim('/').ToLowerInvariant();
		}

		/// <summary>The files under Resources/, by lower-case name without extension.</summary>
		static Dictionary<string, string> Files
		{
			get
			{
				if (sFiles != null) return sFiles;
				sFiles = new Dictionary<string, string>();
				string root = Path.Combine(AppContext.BaseDirectory, "Resources");
				if (!Directory.Exists(root)) return sFiles;
				foreach (string f in Directory.GetFiles(root, "*", SearchOption.AllDirectories))
				{
					string rel = Path.GetRelativePath(root, f);
					string ext = Path.GetExtension(rel);
					sFiles[Key(rel.Substring(0, rel.Length - ext.Length))] = f;
				}
				return sFiles;
			}
		}

		public static Object Load(string path)
		{
			string key = Key(path);
			Object asset;
			if (sLoaded.TryGetValue(key, out asset) && Object.Alive(asset)) return asset;
			string file;
			if (Files.TryGetValue(key, out file)) asset = new TextAsset(Path.GetFileNameWithoutExtension(file), File.ReadAllBytes(file));
			else asset = Blank(path);
			sLoaded[key] = asset;
			return asset;
		}

		/// <summary>Art that is not in the repo, by its folder or extension: an empty clip or texture, else a placeholder prefab.</summary>
		internal static Object Blank(string path)
		{
			string key = Key(path);
			string ext = Path.GetExtension(key);
			List<string> folders = new List<string>(key.Split('/'));
			folders.RemoveAt(folders.Count - 1);
			Object asset;
			if (ext == ".wav" || ext == ".mp3" || ext == ".ogg" || folders.Exists(f => f == "sound" || f == "audio")) asset = new AudioClip();
			else if (ext == ".png" || ext == ".jpg" || ext == ".tga" || folders.Exists(f => f == "texture" || f == "textures")) asset = new Texture2D();
			else return Placeholder(Path.GetFileNameWithoutExtension(path));
			asset.name = Path.GetFileNameWithoutExtension(path);
			return asset;
		}

		/// <summary>A blank prefab asset: outside the scene, it grows what is looked up in it.</summary>
		internal static GameObject Placeholder(string name)
		{
			GameObject go = new GameObject(name);
			go.mPlaceholder = true;
			go.mAsset = true;
			GameObject.sAll.Remove(go);
			return go;
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			AsyncOperation op = new AsyncOperation();
			op.Finish();
			return op;
		}

		internal static void Reset()
		{
			sLoaded.Clear();
		}
	}
}
