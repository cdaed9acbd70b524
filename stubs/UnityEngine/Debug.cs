// Stand-in for the Unity engine: the log, written to standard output and handed to the log handlers
// registered with Application.RegisterLogCallback. Lines are drawn nowhere.
using System;

namespace UnityEngine
{
	public enum LogType
	{
		Error = 0,
		Assert = 1,
		Warning = 2,
		Log = 3,
		Exception = 4
	}

	public static class Debug
	{
		internal static void Write(LogType type, string message, string stack)
		{
			Console.WriteLine(type == LogType.Log ? message : type + ": " + message);
			Application.Deliver(message, stack, type);
		}

		public static void Log(object message) { Write(LogType.Log, Text(message), ""); }
		public static void LogWarning(object message) { Write(LogType.Warning, Text(message), ""); }
		public static void LogError(object message) { Write(LogType.Error, Text(message), Environment.StackTrace); }
		public static void LogException(Exception exception)
		{
			Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "");
		}

		/// <summary>Pauses the editor; there is none.</summary>
		public static void Break() { }

		static string Text(object message)
		{
			return message == null ? "Null" : message.ToString();
		}
	}
}
