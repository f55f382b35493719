// Stand-in for the PlayHaven SDK's PlayHavenManager (content/interstitial requests). Never shows content:
// each request is answered at once with OnErrorContentRequest, as on a phone with no connection (or
// "blocked" while PlayHavenContentRequester.s_blockRequests is set). Calls lists the placements asked for.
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
			Error error = new Error(PlayHavenContentRequester.s_blockRequests ? "blocked" : "offline");
			if (OnErrorContentRequest != null) OnErrorContentRequest(requestId, error);
			return requestId;
		}
	}

	/// <summary>Stand-in for PlayHaven's request error.</summary>
	public class Error
	{
		public string description;

		public Error(string description)
		{
			this.description = description;
		}
	}

	/// <summary>Stand-in for PlayHaven's reason content was dismissed (never dismissed here: none is shown).</summary>
	public enum DismissType
	{
	}
}
