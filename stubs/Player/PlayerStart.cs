// The start program, standing in for the Unity player: it builds what the game's first scene held (the object "Main"
// with Camera, CameraControl, AudioSource and the Main component, whose inspector fields come from the options) and
// what each later scene held (see Open), plays the engine stand-in's frames at about 30 a second, and between frames
// runs the commands typed on standard input, as a player's taps and keys (see Run). Tests build the same scene with
// new PlayerStart(options) and call Run.
//   dotnet run --project stubs/Player -- [--mode Editor] [--platform EP_PC] [--device LinuxPlayer] [--server IP]
//       [--port N] [--account NAME] [--password PW] [--replay FILE]
// --mode takes Game.EGameMode names joined by ',' (GM_ may be left out), --device an Application.platform.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using UnityEngine;

public class PlayerStart
{
	/// <summary>Where `show` and the answers to wrong commands print.</summary>
	public TextWriter Out = Console.Out;

	/// <summary>Whether frames are played at about 30 a second (the program) or as fast as they run (tests).</summary>
	public bool Paced;

	public Main Main { get; private set; }

	readonly Dictionary<string, string> mOptions = new Dictionary<string, string>();
	readonly System.Diagnostics.Stopwatch mClock = System.Diagnostics.Stopwatch.StartNew();
	long mFrames;

	public PlayerStart(params string[] args)
	{
		// a leading argument that is no option is the web launcher's launch query, which the game reads itself
		for (int i = args.Length > 0 && !args[0].StartsWith("--") ? 1 : 0; i + 1 < args.Length; i += 2)
		{
			mOptions[args[i].TrimStart('-')] = args[i + 1];
		}
		Application.platform = Enum.Parse<RuntimePlatform>(Option("device", Application.platform.ToString()));
		// The UI root prefab is art, not in the repo (a placeholder, which grows what is looked up in it): it holds what
		// the game's UI code takes from it, UIMain on the root and the UI camera that the windows attach to.
		GameObject uiRoot = (GameObject)Resources.Load("UI/UIRoot");
		uiRoot.GetComponent<UIMain>();
		uiRoot.transform.Find("Camera").GetComponent<UICamera>().GetComponent<Camera>();
		// The portal prefabs and the monster invasion's invader (art) hold the trigger box that the player walks into.
		foreach (string portal in new string[] { "core/prefabs/PortaToMap", "core/prefabs/PortalPVE", "Core/Prefabs/InvasionLoading" })
		{
			((GameObject)Resources.Load(portal)).AddComponent<BoxCollider>().isTrigger = true;
		}
		GameObject scenes = new GameObject("PlayerStart");
		UnityEngine.Object.DontDestroyOnLoad(scenes);
		scenes.AddComponent<Scenes>().mStart = this;
		Open("");
	}

	/// <summary>Opens each scene as the engine loads it.</summary>
	class Scenes : MonoBehaviour
	{
		internal PlayerStart mStart;

		void OnLevelWasLoaded(int level)
		{
			mStart.Open(Application.loadedLevelName);
		}
	}

	/// <summary>Builds what the scene held that the game's code needs (scenes are not in the repo): the loading scene
	/// its SceneLoader, each other scene the object "Main", whose inspector fields are set before it wakes, and the
	/// scenes after the first (the maps) their ground.</summary>
	void Open(string level)
	{
		if (level == "MapLoading")
		{
			new GameObject("SceneLoader").AddComponent<SceneLoader>();
			return;
		}
		GameObject go = new GameObject("Main");
		go.SetActive(false);
		go.tag = "MainCamera";
		// the scene's camera stands above the ground (CameraControl moves it along x and z only)
		go.transform.position = new Vector3(0f, 30f, 0f);
		go.AddComponent<Camera>();
		go.AddComponent<CameraControl>();
		go.AddComponent<AudioSource>();
		Main = go.AddComponent<Main>();
		Main.GameMode = Enum.Parse<ly.Game.EGameMode>(string.Join(",", Array.ConvertAll(Option("mode", "Editor").Split(','), m => m.StartsWith("GM_") ? m : "GM_" + m)));
		Main.Platform = Enum.Parse<ly.Game.EPlatform>(Option("platform", "EP_PC"));
		Main.ServerIP = Option("server", "");
		Main.ServerPort = int.Parse(Option("port", "0"));
		Main.Account = Option("account", "");
		Main.Password = Option("password", "");
		Main.mReplayFileName = Option("replay", "");
		// the inspector fields are set: the scene opens, and Main wakes
		go.SetActive(true);
		if (level != "")
		{
			// a map's ground (art): flat at height 0, on the default layer, where Main.SGetHeight and a tap find it
			new GameObject("Ground").AddComponent<BoxCollider>().size = new Vector3(100000f, 0f, 100000f);
		}
	}

	string Option(string name, string value)
	{
		string v;
		return mOptions.TryGetValue(name, out v) ? v : value;
	}

	/// <summary>Runs one typed command; false for `quit`.</summary>
	public bool Run(string line)
	{
		string[] w = line.Trim().Split(new char[] { ' ', '\t' }, 2, StringSplitOptions.RemoveEmptyEntries);
		string rest = w.Length > 1 ? w[1].Trim() : "";
		string[] a = rest.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
		try
		{
			switch (w.Length > 0 ? w[0] : "")
			{
				case "": break;
				case "click": UICamera.Click(Find(rest)); break;
				case "press":
					GameObject pressed = Find(a[0]);
					UICamera.Press(pressed, true);
					Frames(int.Parse(a[1]));
					UICamera.Press(pressed, false);
					break;
				case "type":
					int cut = rest.IndexOfAny(new char[] { ' ', '\t' });
					UICamera.Type(Find(rest.Substring(0, cut)), rest.Substring(cut + 1));
					break;
				case "submit": UICamera.Submit(Find(rest)); break;
				case "key":
					KeyCode key = Enum.Parse<KeyCode>(a[0], true);
					Input.SetKey(key, true);
					Frames(a.Length > 1 ? int.Parse(a[1]) : 1);
					Input.SetKey(key, false);
					break;
				case "touch":
					// a device also moves the mouse to the touch and holds its button
					Vector2 at = new Vector2(float.Parse(a[0]), float.Parse(a[1]));
					Input.mousePosition = at;
					Input.SetTouch(0, at, true);
					Input.SetMouseButton(0, true);
					Frames(a.Length > 2 ? int.Parse(a[2]) : 1);
					Input.SetTouch(0, at, false);
					Input.SetMouseButton(0, false);
					break;
				case "console": UnityEngine.Object.FindObjectOfType<DebugUI>().InputCommand(rest); break;
				case "show": Show(); break;
				case "frames": Frames(int.Parse(rest)); break;
				case "quit": return false;
				default: Out.WriteLine("? unknown command: " + w[0]); break;
			}
		}
		catch (Exception e) when (e is ArgumentException || e is FormatException || e is IndexOutOfRangeException)
		{
			Out.WriteLine("? " + e.Message);
		}
		catch (Exception e)
		{
			// the game's own fault in a tap's or a key's handler: logged, as the engine does
			Debug.LogException(e);
		}
		return true;
	}

	/// <summary>Plays n frames (at about 30 a second when Paced); stops once the game asked to quit.</summary>
	public void Frames(int n)
	{
		for (int i = 0; i < n && !StandIn.QuitRequested; i++)
		{
			StandIn.Step();
			mFrames++;
			long wait = (long)(mFrames * StandIn.FrameTime * 1000) - mClock.ElapsedMilliseconds;
			if (Paced && wait > 0) Thread.Sleep((int)wait);
		}
	}

	/// <summary>What the player does when it closes: OnApplicationQuit to every object.</summary>
	public void Quit()
	{
		foreach (GameObject go in UnityEngine.Object.FindObjectsOfType<GameObject>())
		{
			go.SendMessage("OnApplicationQuit", null, SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>Each active object under the UI root that has a label or an input, as "path: text".</summary>
	public void Show()
	{
		foreach (UIRoot root in UnityEngine.Object.FindObjectsOfType<UIRoot>())
		{
			GameObject last = null;
			foreach (Component c in root.GetComponentsInChildren<Component>())
			{
				UIInput input = c as UIInput;
				if (c.gameObject == last || input == null && !(c is UILabel)) continue;
				last = c.gameObject;
				Out.WriteLine(PathOf(c.transform) + ": " + (input != null ? input.text : ((UILabel)c).text));
			}
		}
	}

	static string PathOf(Transform t)
	{
		return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
	}

	/// <summary>The active object at that path from the scene root, or the one active object of that name.</summary>
	public static GameObject Find(string path)
	{
		List<GameObject> found = new List<GameObject>();
		foreach (GameObject go in UnityEngine.Object.FindObjectsOfType<GameObject>())
		{
			if (path.Contains("/") ? PathOf(go.transform) == path.Trim('/') : go.name == path) found.Add(go);
		}
		if (found.Count != 1) throw new ArgumentException((found.Count == 0 ? "no active object " : "more than one object ") + path);
		return found[0];
	}
}

static class Program
{
	static int Main(string[] args)
	{
		PlayerStart start = new PlayerStart(args) { Paced = true };
		BlockingCollection<string> lines = new BlockingCollection<string>();
		Thread reader = new Thread(() =>
		{
			string line;
			while ((line = Console.ReadLine()) != null) lines.Add(line);
			lines.CompleteAdding();
		});
		reader.IsBackground = true;
		reader.Start();
		while (!StandIn.QuitRequested)
		{
			string line;
			if (lines.TryTake(out line))
			{
				if (!start.Run(line)) break;
			}
			else if (lines.IsCompleted) break;
			else start.Frames(1);
		}
		start.Quit();
		return 0;
	}
}
