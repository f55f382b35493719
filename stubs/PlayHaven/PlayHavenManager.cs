// Stand-in for the PlayHaven SDK's PlayHavenManager (content/interstitial requests). Never shows content:
// each request is answered at once with OnErrorContentRequest, as on a phone with no connection. Calls
// lists the placements asked for.
using System;
using System.Collections.Generic;

namespace PlayHaven
{
	public class PlayHavenManager
	{
		public static readonly PlayHavenManager instance = new PlayHavenManager();

		public static readonly List<string> Calls = new List<string>();

		public event Action<int, Error> OnErrorContentRequest;
		public event Action<int, DismissType> OnDismissContent;
		public event Action<int> OnWillDisplayContent;

		int m_lastRequestId;

		static PlayHavenManager()
		{
			UnityEngine.Engine.OnReset += Calls.Clear;
		}

		public int ContentRequest(string placement)
		{
			return ContentRequest(placement, false);
		}

		public int ContentRequest(string placement, bool showsOverlayImmediately)
		{
			Calls.Add("ContentRequest " + placement);
			int requestId = ++m_lastRequestId;
			Error error = new Error();
			if (OnErrorContentRequest != null) OnErrorContentRequest(requestId, error);
			return requestId;
		}
	}

	/// <summary>Stand-in for PlayHaven's request error.</summary>
	public class Error
	{
	}

	/// <summary>Stand-in for PlayHaven's reason content was dismissed (never dismissed here: none is shown).</summary>
	public enum DismissType
	{
	}
}
