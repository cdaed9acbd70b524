// Stand-ins for the device-side Java classes that AndroidPlatform and AndroidPushPlugin reach
// through AndroidJavaClass: the device id and value store, the voice recorder and the push
// services. This machine has no microphone and no push service: recording and playing fail, and
// pushes are dropped.
namespace com.branevia
{
	public class AndroidMachine
	{
		private static readonly System.Collections.Generic.Dictionary<string, string> sValues = new System.Collections.Generic.Dictionary<string, string>();
		private static string sTmpKey = "";

		public static string getUDID()
		{
			byte[] hash = System.Security.Cryptography.MD5.HashData(System.Text.Encoding.UTF8.GetBytes(System.Environment.MachineName));
			return new System.Guid(hash).ToString();
		}

		public static string getStaticValue(string key, string def)
		{
			string value;
			return sValues.TryGetValue(key, out value) ? value : def;
		}

		public static bool setStaticValue(string key, string value)
		{
			sValues[key] = value;
			return true;
		}

		public static string getTmpKey() { return sTmpKey; }

		public static bool setTmpKey(string tmpKey)
		{
			sTmpKey = tmpKey;
			return true;
		}

		public static void PushNotification(int id, string title, string text) { }
		public static void ClearAllNotification() { }
	}
}

namespace com.belravel.oggspeex
{
	public class OggSpeexController
	{
		public static bool StartRecord() { return false; }
		public static bool StopRecord() { return false; }
		public static bool StartPlay(string filename) { return false; }
		public static bool StopPlay() { return false; }
		public static string NameOfTheRecordedVoice() { return ""; }
		public static double RecordedTimeInterval() { return 0; }
		public static bool IsRecordingFinished() { return true; }
	}
}

namespace com.belravel.ps
{
	public class PushManager
	{
		public static void SetPushRequesterInfo(int type, string name, string serverId, string secret, int flags) { }
		public static void StartPushService() { }
		public static void BindPushService() { }
		public static void UnbindPushService() { }
	}
}

namespace com.belravel.android.common
{
	public class NotificationService
	{
		public static void startService4Unity(string serverId, string userId, string hash) { }
	}
}
