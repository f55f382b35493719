/*
 * Adds dictionary lookups that return a default instead of throwing on a missing key or a null
 * dictionary. OnscreenLog is a singleton that draws tagged values and a rolling list of lines in
 * an OnGUI box. While m_bEnableLog is false, Log goes to Debug.Log, LogData does nothing, and
 * Update destroys the log's GameObject.
 */
using UnityEngine;
using System;

public static class DictionarySafeExtensions {
	public static TValue SafeGet<TKey, TValue>(this System.Collections.Generic.Dictionary<TKey, TValue> dic, TKey key) {
		TValue ret;
		if (null != dic && dic.TryGetValue(key, out ret))
			return ret;
		else
			return default(TValue);
	}

	public static string SafeGetString<TKey, TValue>(this System.Collections.Generic.Dictionary<TKey, TValue> dic, TKey key) {
		TValue ret;
		if (null != dic && dic.TryGetValue(key, out ret))
			return ret.ToString();
		else {
			ret = default(TValue);
			// A reference-type default is null, so a missing key yields an empty string instead of
			// calling ToString on null.
			if (null == ret) return string.Empty;
			return ret.ToString();
		}
	}

	/// <summary>
	/// Walks slash-separated keys through nested dictionaries: for example, "a/b/c" reads
	/// dic["a"]["b"]["c"] and returns empty when any level is missing or is not a
	/// Dictionary&lt;string, object&gt;.
	/// </summary>
	public static string SafeGetStringAtPath(this System.Collections.Generic.Dictionary<string, object> dic, string path) {
		var fragments = path.Split ('/');
		var curDic = dic;
		for (int i = 0; i < fragments.Length-1; i++) {
			curDic = curDic.SafeGet (fragments [i]) as System.Collections.Generic.Dictionary<string, object>;
			if (null == curDic)
				return string.Empty;
		}
		return curDic.SafeGetString (fragments [fragments.Length - 1]);
	}

	public static string ElementsToString<TKey, TValue>(this System.Collections.Generic.Dictionary<TKey, TValue> dic) {
		var str = string.Empty;
		foreach (var key in dic) {
			str += key.Key.ToString () + ": " + dic.SafeGetString (key.Key) + "[" + dic[key.Key].GetType().ToString() + "]\n\r";
		}
		return str;
	}
}

public class OnscreenLog : AutoCreatedSingleton<OnscreenLog> {
	public GUISkin m_skin;
	public int m_maxLines = 30;
	public Color m_textColor = Color.green;

	System.Collections.Generic.Dictionary<string, string> datalogs = new System.Collections.Generic.Dictionary<string, string>();
	System.Collections.Generic.List<string> logs = new System.Collections.Generic.List<string>();
	int m_dataMaxLen = 0;

	/// <summary>
	/// The enable log flag. If not enabled, Log functions will just route to Unity's debug.log.
	/// </summary>
	static public bool m_bEnableLog = false;

	public void Start() {
		if (null == m_skin) {
			m_skin = Resources.Load("OnscreenLogSkin", typeof(GUISkin)) as GUISkin;
		}
	}

	public static void Clear() {
		Instance.logs.Clear();
		Instance.datalogs.Clear();
		Instance.m_dataMaxLen = 0;
	}

	public static void LogData(string tag, object val) {
		if (m_bEnableLog) {
			// Tracks the longest tag so that OnGUI can pad every tag to one column width.
			Instance.m_dataMaxLen = Mathf.Max(tag.Length, Instance.m_dataMaxLen);
			Instance.datalogs[tag] = val.ToString();
		}
	}

	public static void Log(string s) {
		if (m_bEnableLog) {
			Instance.LogImpl(s);
		} else {
			Debug.Log("Onscreen: " + s, "Onscreen");
		}
	}

	protected void LogImpl(string s) {
		logs.Add(s);
		// Keeps only the newest m_maxLines entries by dropping the oldest.
		if (logs.Count > m_maxLines) logs.RemoveAt(0);
	}

	void Update() {
		if ( !m_bEnableLog)
		{
		    Destroy (gameObject);
		}
	}

	void OnGUI() {
		if (null != m_skin) GUI.skin = m_skin;
		GUI.color = m_textColor;
		GUI.backgroundColor = Color.blue;
		// The box height fits a 25-pixel header plus m_maxLines rows of 12 pixels, and the first
		// row starts 12 pixels down.
		var rect = new Rect(2, 2, 1024, 25 + 12 * m_maxLines);
		GUI.Box(rect, ":::DEBUG");
		rect = new Rect(2, 2, 1024, 25);
		rect.y += 12;

		foreach (var key in datalogs) {
			// The format {0,-N} left-aligns the tag in N characters; with a longest tag of 5, N is
			// 7.
			GUI.Label(rect, JALVANEXMiscTools.StringFormat("{0,-" + (m_dataMaxLen + 2) + "}{1}", key.Key, key.Value));
			rect.y += 12;
		}
		foreach (var log in logs) {
			GUI.Label(rect, log);
			rect.y += 12;
		}
	}
}
