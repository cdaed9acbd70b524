// Stand-in for Unity's iOS remote notifications (NotificationServices, RemoteNotificationType).
// There is no push service here: registering is recorded, and no device token ever arrives.
namespace UnityEngine
{
	[System.Flags]
	public enum RemoteNotificationType
	{
		None = 0,
		Badge = 1,
		Sound = 2,
		Alert = 4,
	}

	public static class NotificationServices
	{
		public static RemoteNotificationType enabledRemoteNotificationTypes { get; private set; }

		public static byte[] deviceToken { get { return null; } }

		public static void RegisterForRemoteNotificationTypes(RemoteNotificationType types)
		{
			enabledRemoteNotificationTypes = types;
		}
	}
}
