// Stand-in for UnityEngine.PlayerPrefs (Unity 4 API): kept in PlayerPrefs.json in the data folder,
// written on every change.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, object> s_prefs;
		static string FilePath { get { return Path.Combine(Engine.DataPath, "PlayerPrefs.json"); } }

		static Dictionary<string, object> Prefs
		{
			get
			{
				if (s_prefs != null) return s_prefs;
				s_prefs = new Dictionary<string, object>();
				if (File.Exists(FilePath))
					foreach (JsonProperty p in JsonDocument.Parse(File.ReadAllText(FilePath)).RootElement.EnumerateObject())
					{
						// Each value is kept as [kind, value] so that an int and a string stay apart.
						string kind = p.Value[0].GetString();
						JsonElement v = p.Value[1];
						s_prefs[p.Name] = kind == "i" ? (object)v.GetInt32() : v.GetString();
					}
				return s_prefs;
			}
		}

		internal static void Reload() { s_prefs = null; }

		/// <summary>
		/// Unity writes PlayerPrefs to disk on Save or when the application quits; this stub
		/// rewrites the whole file on every SetInt and SetString.
		/// </summary>
		static void Set(string key, object value) { Prefs[key] = value; Save(); }
		static T Get<T>(string key, T defaultValue) { object v; return Prefs.TryGetValue(key, out v) && v is T ? (T)v : defaultValue; }

		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value ?? string.Empty); }
		public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
		public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }
		public static void Save()
		{
			Directory.CreateDirectory(Engine.DataPath);
			Dictionary<string, object[]> file = new Dictionary<string, object[]>();
			foreach (KeyValuePair<string, object> p in Prefs)
				file[p.Key] = new object[] { p.Value is int ? "i" : "s", p.Value };
			File.WriteAllText(FilePath, JsonSerializer.Serialize(file));
		}
	}
}
