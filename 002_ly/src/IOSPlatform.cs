/*
 * Wraps native iOS functions compiled into the app behind static C# methods. These cover keyboard
 * return-key relabelling, the OS version and device identifiers, starting and finishing in-app
 * purchases, and a key-value store with delete. They also cover a per-account password digest
 * store, notification clearing, and voice recording and playback. Each public method checks
 * Application.platform first. In the macOS editor it skips the native call and returns a fixed
 * value, so nothing crosses into native code there. No state is kept on the C# side; every stored
 * value lives behind the native functions.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using UnityEngine;

public class IOSPlatform
{
	/// <summary>
	/// The "__Internal" library name binds these externs to functions linked into the app binary
	/// itself rather than to a separate library; each private extern is reached only through the
	/// public wrapper of matching purpose below.
	/// </summary>
	[DllImport("__Internal")]
	private static extern void IOSRenameReturnToSend();

	[DllImport("__Internal")]
	private static extern void IOSRenameReturnToDone();

	[DllImport("__Internal")]
	private static extern string IOS_GetVersion();

	[DllImport("__Internal")]
	private static extern string IOS_GetDeviceHash();

	[DllImport("__Internal")]
	private static extern void IOS_Buy(string productTag);

	[DllImport("__Internal")]
	private static extern void IOS_TransactionFinish(string transactionId);

	[DllImport("__Internal")]
	private static extern void IOS_SetDeviceId(string did);

	[DllImport("__Internal")]
	private static extern string IOS_GetDeviceId();

	[DllImport("__Internal")]
	private static extern void IOS_DeleteTmpKey();

	[DllImport("__Internal")]
	private static extern void IOS_DeleteValue(string key);

	[DllImport("__Internal")]
	private static extern void IOS_SetTmpKey(string did);

	[DllImport("__Internal")]
	private static extern string IOS_GetTmpKey();

	[DllImport("__Internal")]
	private static extern string IOS_GetValue(string key, string def);

	[DllImport("__Internal")]
	private static extern void IOS_SetValue(string key, string value);

	[DllImport("__Internal")]
	private static extern void IOS_SavePasswordMD5(string account, string passwordMD5);

	[DllImport("__Internal")]
	private static extern string IOS_GetPasswordMD5(string account);

	[DllImport("__Internal")]
	private static extern void IOS_ClearNotifications();

	[DllImport("__Internal")]
	private static extern bool IOS_StartRecord();

	[DllImport("__Internal")]
	private static extern bool IOS_StopRecord();

	[DllImport("__Internal")]
	private static extern bool IOS_StartPlay(string filename);

	[DllImport("__Internal")]
	private static extern string IOS_NameOfTheRecordedVoice();

	[DllImport("__Internal")]
	private static extern bool IOS_StopPlay();

	[DllImport("__Internal")]
	private static extern double IOS_RecordedTimeInterval();

	[DllImport("__Internal")]
	private static extern bool IOS_IsRecordingFinished();

	/// <summary>
	/// Only the macOS editor is short-circuited; every other platform, other editors included, goes
	/// straight to the native call.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public static void RenameReturnToSend()
	{
		if (Application.platform == RuntimePlatform.OSXEditor)
		{
			return;
		}
		IOSPlatform.IOSRenameReturnToSend();
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public static void RenameReturnToDone()
	{
		if (Application.platform == RuntimePlatform.OSXEditor)
		{
			return;
		}
		IOSPlatform.IOSRenameReturnToDone();
	}

	/// <summary>
	/// Returns "Unknown" in the macOS editor; otherwise the native string is passed through
	/// unchanged.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public static string GetIOSVersion()
	{
		if (Application.platform == RuntimePlatform.OSXEditor)
		{
			return "Unknown";
		}
		return IOSPlatform.IOS_GetVersion();
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public static string GetDeviceHashImpl()
	{
		if (Application.platform == RuntimePlatform.OSXEditor)
		{
			return "Unknown";
		}
		return IOSPlatform.IOS_GetDeviceHash();
	}

	/// <summary>
	/// Starts a native purchase for productTag and returns at once; the log line is written only
	/// after the native call returns, and this method reports no purchase outcome.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public static void Buy(string productTag)
	{
		if (Application.platform == RuntimePlatform.OSXEditor)
		{
			return;
		}
		IOSPlatform.IOS_Buy(productTag);
		Debug.Log("Begin Buy item:" + productTag);
	}

	/// <summary>
	/// In the macOS editor both this and Buy return before logging, so no purchase lines appear in
	/// the editor log.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public static void TransactionFinish(string transactionId)
	{
		if (Application.platform == RuntimePlatform.OSXEditor)
		{
			return;
		}
		IOSPlatform.IOS_TransactionFinish(transactionId);
		Debug.Log("TransactionFinish:" + transactionId);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public static void SetDeviceId(string did)
	{
		if (Application.platform == RuntimePlatform.OSXEditor)
		{
			return;
		}
		IOSPlatform.IOS_SetDeviceId(did);
	}

	/// <summary>
	/// Returns an empty string in the macOS editor, where SetDeviceId also stores nothing, so a
	/// set-then-get round trip there yields "".
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public static string GetDeviceId()
	{
		if (Application.platform == RuntimePlatform.OSXEditor)
		{
			return "";
		}
		return IOSPlatform.IOS_GetDeviceId();
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public static void DeleteTmpKey()
	{
		if (Application.platform == RuntimePlatform.OSXEditor)
		{
			return;
		}
		IOSPlatform.IOS_DeleteTmpKey();
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public static void DeleteValue(string key)
	{
		if (Application.platform == RuntimePlatform.OSXEditor)
		{
			return;
		}
		IOSPlatform.IOS_DeleteValue(key);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public static void SetTmpKey(string did)
	{
		if (Application.platform == RuntimePlatform.OSXEditor)
		{
			return;
		}
		IOSPlatform.IOS_SetTmpKey(did);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public static string GetTmpKey()
	{
		if (Application.platform == RuntimePlatform.OSXEditor)
		{
			return "";
		}
		return IOSPlatform.IOS_GetTmpKey();
	}

	/// <summary>
	/// In the macOS editor def comes back as is, so reads behave as if every key were absent; on
	/// device def is handed to the native side along with key.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public static string GetValue(string key, string def)
	{
		if (Application.platform == RuntimePlatform.OSXEditor)
		{
			return def;
		}
		return IOSPlatform.IOS_GetValue(key, def);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public static void SetValue(string key, string value)
	{
		if (Application.platform == RuntimePlatform.OSXEditor)
		{
			return;
		}
		IOSPlatform.IOS_SetValue(key, value);
	}

	/// <summary>
	/// Stores whatever digest string the caller supplies under account; no hashing happens here,
	/// and GetPasswordMD5 returns "" in the macOS editor.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public static void SavePasswordMD5(string account, string passwordMD5)
	{
		if (Application.platform == RuntimePlatform.OSXEditor)
		{
			return;
		}
		IOSPlatform.IOS_SavePasswordMD5(account, passwordMD5);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public static string GetPasswordMD5(string account)
	{
		if (Application.platform == RuntimePlatform.OSXEditor)
		{
			return "";
		}
		return IOSPlatform.IOS_GetPasswordMD5(account);
	}

	/// <summary>
	/// Logs before the platform check, so this line appears in the editor too, unlike Buy and
	/// TransactionFinish, which log only after a native call.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public static void ClearNotifications()
	{
		Debug.Log("_____ClearNotifications()");
		if (Application.platform == RuntimePlatform.OSXEditor)
		{
			return;
		}
		IOSPlatform.IOS_ClearNotifications();
	}

	/// <summary>
	/// The OR short-circuits, so in the macOS editor the result is true without a native call;
	/// StartRecord, StopRecord, StartPlay and StopPlay all report success there.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public static bool StartRecord()
	{
		Debug.Log("_____StartRecord()");
		return Application.platform == RuntimePlatform.OSXEditor || IOSPlatform.IOS_StartRecord();
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public static bool StopRecord()
	{
		Debug.Log("_____StopRecord()");
		return Application.platform == RuntimePlatform.OSXEditor || IOSPlatform.IOS_StopRecord();
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public static bool StartPlay(string filename)
	{
		Debug.Log("_____StartPlay()");
		return Application.platform == RuntimePlatform.OSXEditor || IOSPlatform.IOS_StartPlay(filename);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public static string NameOfTheRecordedVoice()
	{
		Debug.Log("_____NameOfTheRecordedVoice()");
		if (Application.platform == RuntimePlatform.OSXEditor)
		{
			return "";
		}
		return IOSPlatform.IOS_NameOfTheRecordedVoice();
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public static bool StopPlay()
	{
		Debug.Log("_____StopPlay()");
		return Application.platform == RuntimePlatform.OSXEditor || IOSPlatform.IOS_StopPlay();
	}

	/// <summary>
	/// Returns 0.0 in the macOS editor, where no recording is ever made.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public static double RecordedTimeInterval()
	{
		Debug.Log("_____RecordedTimeInterval()");
		if (Application.platform == RuntimePlatform.OSXEditor)
		{
			return 0.0;
		}
		return IOSPlatform.IOS_RecordedTimeInterval();
	}

	/// <summary>
	/// Uses AND, the reverse of the recording wrappers: in the macOS editor the result is false
	/// without a native call, so a loop waiting for this to become true never ends there.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public static bool IsRecordingFinished()
	{
		Debug.Log("_____IsRecordingFinished()");
		return Application.platform != RuntimePlatform.OSXEditor && IOSPlatform.IOS_IsRecordingFinished();
	}
}
