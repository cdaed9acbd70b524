// Stand-in for the Unity engine: the running player. Its folders are folders of the run: dataPath is the program's
// folder (Resources/ is copied there), persistentDataPath a folder "persistent" beside it unless the start sets another.
// platform is set by the start (LinuxPlayer by default). Quit and OpenURL only record the call (StandIn.QuitRequested,
// StandIn.OpenedURLs). LoadLevel / LoadLevelAsync load a named scene, which is empty: at the end of the frame every
// object not kept by DontDestroyOnLoad is destroyed and the level's name becomes loadedLevelName.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		static readonly List<LogCallback> sCallbacks = new List<LogCallback>();
		static string sPersistent;
		static string sPendingLevel;
		static AsyncOperation sPendingOp;

		public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
		public static bool isEditor { get { return platform == RuntimePlatform.OSXEditor; } }
		public static bool isPlaying { get { return true; } }
		public static int targetFrameRate { get; set; } = -1;
		public static string loadedLevelName { get; private set; } = "";

		public static string dataPath
		{
			get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); }
		}

		public static string persistentDataPath
		{
			get
			{
				string p = sPersistent ?? Path.Combine(dataPath, "persistent");
				Directory.CreateDirectory(p);
				return p;
			}
			set { sPersistent = value; }
		}

		public static void Quit()
		{
			StandIn.QuitRequested = true;
		}

		public static void OpenURL(string url)
		{
			StandIn.OpenedURLs.Add(url);
		}

		public static void LoadLevel(string name)
		{
			sPendingLevel = name;
			sPendingOp = null;
		}

		public static AsyncOperation LoadLevelAsync(string levelName)
		{
			LoadLevel(levelName);
			sPendingOp = new AsyncOperation();
			return sPendingOp;
		}

		/// <summary>Called by the loop at the end of each frame: loads the level asked for, if any.</summary>
		internal static void EndFrame()
		{
			if (sPendingLevel == null) return;
			string level = sPendingLevel;
			AsyncOperation op = sPendingOp;
			sPendingLevel = null;
			sPendingOp = null;
			foreach (GameObject go in GameObject.sAll.ToArray())
			{
				if (Object.Alive(go) && go.transform.parent == null && !go.mKeepOnLoad) go.DestroyNow();
			}
			loadedLevelName = level;
			if (op != null) op.Finish();
			foreach (MonoBehaviour b in StandIn.sBehaviours.ToArray())
			{
				StandIn.Message(b, "OnLevelWasLoaded", 0);
			}
		}

		public static void RegisterLogCallback(LogCallback handler)
		{
			sCallbacks.Clear();
			if (handler != null) sCallbacks.Add(handler);
		}

		/// <summary>Hands a message to the log handlers, on the thread that plays the frames only (as the engine does);
		/// a message logged by a handler itself is not handed on again.</summary>
		internal static void Deliver(string condition, string stack, LogType type)
		{
			if (sDelivering || !StandIn.OnMainThread) return;
			sDelivering = true;
			try
			{
				foreach (LogCallback cb in sCallbacks.ToArray()) cb(condition, stack, type);
			}
			finally
			{
				sDelivering = false;
			}
		}

		[System.ThreadStatic]
		static bool sDelivering;

		internal static void Reset()
		{
			sPendingLevel = null;
			sPendingOp = null;
			loadedLevelName = "";
			platform = RuntimePlatform.LinuxPlayer;
		}
	}

	public enum RuntimePlatform
	{
		OSXEditor = 0,
		WindowsWebPlayer = 5,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13
	}
}
