// Stand-in for UnityEngine.Application (Unity 4 API) as the shipped Android player: scene loads go
// through Engine.SceneLoader; the data folder comes from GAME_DATA_DIR; the phone is offline unless Engine.Online.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXPlayer = 1, WindowsPlayer = 2, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
	public enum NetworkReachability { NotReachable = 0, ReachableViaLocalAreaNetwork = 2 }
	public enum LogType { Error = 0, Warning = 2, Log = 3, Exception = 4 }

	public static class Application
	{
		internal static string s_loadedLevelName = string.Empty;

		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		internal static readonly List<LogCallback> s_logCallbacks = new List<LogCallback>();

		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static NetworkReachability internetReachability { get { return Engine.Online ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable; } }
		public static int targetFrameRate { get; set; } = -1;

		public static string persistentDataPath { get { return Engine.DataPath; } }

		public static string loadedLevelName { get { return s_loadedLevelName; } }
		public static void LoadLevel(string name) { Engine.LoadLevel(name, false); }
		public static AsyncOperation LoadLevelAsync(string name) { return Engine.LoadLevel(name, false); }
		public static void LoadLevelAdditive(string name) { Engine.LoadLevel(name, true); }
		public static AsyncOperation LoadLevelAdditiveAsync(string name) { return Engine.LoadLevel(name, true); }

		/// <summary>
		/// Does nothing in this stub, where Unity hands the URL to the system to open.
		/// </summary>
		public static void OpenURL(string url) { }
		/// <summary>The player quits: every script hears OnApplicationQuit; Engine.QuitRequested is set.</summary>
		public static void Quit()
		{
			Engine.QuitRequested = true;
			Engine.SendToAll("OnApplicationQuit");
		}
		public static void RegisterLogCallback(LogCallback handler) { s_logCallbacks.Clear(); if (handler != null) s_logCallbacks.Add(handler); }
	}
}
