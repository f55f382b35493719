// Stand-in for UnityEngine.Debug (Unity 4 API): the log goes to standard output and to the
// callbacks given to Application.RegisterLogCallback; the drawing calls draw nothing.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		static void Write(object message, LogType type, string stackTrace = "")
		{
			string text = message == null ? "Null" : message.ToString();
			Console.WriteLine(type == LogType.Log ? text : type + ": " + text);
			foreach (Application.LogCallback cb in Application.s_logCallbacks.ToArray()) cb(text, stackTrace, type);
		}

		public static void Log(object message) { Write(message, LogType.Log); }
		public static void LogWarning(object message) { Write(message, LogType.Warning); }
		public static void LogWarning(object message, Object context) { Write(message, LogType.Warning); }
		public static void LogError(object message) { Write(message, LogType.Error); }
		public static void LogException(Exception exception) { Write(exception.GetType().Name + ": " + exception.Message, LogType.Exception, exception.StackTrace ?? ""); }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest) { }
	}
}
