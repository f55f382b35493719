using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The game's pause state and a real-time clock that timeScale does not touch. Pause and UnPause
/// are counted so that paired calls nest: game time stops (Time.timeScale 0) at the first Pause and
/// runs again, at the scale it had, at the matching last UnPause.
/// </summary>
public static class JALVANEXTime
{
	private static int s_pauseCount = 0;
	private static float s_resumeScale = 1f;

	private static int s_deltaFrame = -1;
	private static float s_deltaStart;
	private static float s_realDeltaTime;

	public static float realtimeSinceStartup
	{
		get { return Time.realtimeSinceStartup; }
	}

	/// <summary>
	/// Real seconds since the last frame that read it (0 on the very first read), also while paused.
	/// </summary>
	public static float RealDeltaTime
	{
		get
		{
			if (s_deltaFrame != Time.frameCount)
			{
				float now = Time.realtimeSinceStartup;
				s_realDeltaTime = (s_deltaFrame < 0) ? 0f : Mathf.Max(0f, now - s_deltaStart);
				s_deltaStart = now;
				s_deltaFrame = Time.frameCount;
			}
			return s_realDeltaTime;
		}
	}

	public static bool IsPaused()
	{
		return s_pauseCount > 0;
	}

	public static void Pause()
	{
		if (s_pauseCount++ == 0)
		{
			s_resumeScale = Time.timeScale;
			Time.timeScale = 0f;
		}
	}

	/// <summary>
	/// Undoes one Pause; an UnPause with no Pause outstanding does nothing.
	/// </summary>
	public static void UnPause()
	{
		if (s_pauseCount > 0 && --s_pauseCount == 0)
		{
			Time.timeScale = s_resumeScale;
		}
	}

	/// <summary>
	/// Waits the given real seconds (timeScale does not matter), then calls onDone.
	/// </summary>
	public static IEnumerator IWaitForRealtimeSeconds(float seconds, Action onDone)
	{
		float end = Time.realtimeSinceStartup + seconds;
		while (Time.realtimeSinceStartup < end)
		{
			yield return null;
		}
		if (onDone != null)
		{
			onDone();
		}
	}

	/// <summary>
	/// Slows game time down to a stop over the given real seconds, then pauses and calls onPaused.
	/// </summary>
	public static IEnumerator SlowToPause(float seconds, Action onPaused)
	{
		float scale = Time.timeScale;
		float start = Time.realtimeSinceStartup;
		for (float t = 0f; t < seconds; t = Time.realtimeSinceStartup - start)
		{
			Time.timeScale = scale * (1f - t / seconds);
			yield return null;
		}
		// Put back first, so that Pause keeps the full scale to resume at.
		Time.timeScale = scale;
		Pause();
		if (onPaused != null)
		{
			onPaused();
		}
	}

	/// <summary>
	/// Unpauses, then speeds game time up from a stop to its scale over the given real seconds, then
	/// calls onResumed.
	/// </summary>
	public static IEnumerator AccelToResume(float seconds, Action onResumed)
	{
		UnPause();
		float scale = Time.timeScale;
		float start = Time.realtimeSinceStartup;
		for (float t = 0f; t < seconds; t = Time.realtimeSinceStartup - start)
		{
			Time.timeScale = scale * t / seconds;
			yield return null;
		}
		Time.timeScale = scale;
		if (onResumed != null)
		{
			onResumed();
		}
	}
}
