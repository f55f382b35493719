// Stand-in for UnityEngine's audio (Unity 4 API): AudioClip, AudioSource, AudioListener and
// AudioRolloffMode. Nothing is heard: a source is playing for its clip's length (forever when it
// loops), on the audio clock, which is Time.realtimeSinceStartup (audio ignores Time.timeScale, as in
// Unity) stopped while AudioListener.pause is set.
using System;

namespace UnityEngine
{
	public enum AudioRolloffMode { Logarithmic = 0 }

	public sealed class AudioClip : Object
	{
		int m_samples, m_frequency;

		public float length { get { return m_frequency > 0 ? (float)m_samples / m_frequency : 0f; } }

		/// <summary>A silent clip of lengthSamples samples at frequency per second.</summary>
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream)
		{
			return new AudioClip { name = name, m_samples = lengthSamples, m_frequency = frequency };
		}
	}

	public sealed class AudioListener : Behaviour
	{
		static float s_pausedTotal, s_pauseStart;
		static bool s_pause;

		static AudioListener() { Engine.OnReset += () => { s_pause = false; s_pausedTotal = 0f; }; }

		public static bool pause
		{
			get { return s_pause; }
			set
			{
				if (value == s_pause) return;
				if (value) s_pauseStart = Time.realtimeSinceStartup;
				else s_pausedTotal += Time.realtimeSinceStartup - s_pauseStart;
				s_pause = value;
			}
		}

		/// <summary>Stand-in: seconds of audio played since start-up.</summary>
		internal static float Clock { get { return (s_pause ? s_pauseStart : Time.realtimeSinceStartup) - s_pausedTotal; } }
	}

	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public float pan;
		public bool loop;
		public bool playOnAwake = true;
		public AudioRolloffMode rolloffMode = AudioRolloffMode.Logarithmic;

		[NonSerialized] bool m_playing, m_paused;
		[NonSerialized] float m_start, m_pausedAt;

		internal override void EngineAwake() { if (playOnAwake && clip != null) Play(); }

		float Elapsed { get { return ((m_paused ? m_pausedAt : AudioListener.Clock) - m_start) * Mathf.Abs(pitch); } }

		public bool isPlaying
		{
			get
			{
				if (!m_playing || m_paused || clip == null || !isActiveAndEnabled) return false;
				return loop || Elapsed < clip.length;
			}
		}

		/// <summary>Starts the clip from the beginning, or resumes it after Pause.</summary>
		public void Play()
		{
			if (!isActiveAndEnabled) { Debug.LogWarning("Can not play a disabled audio source"); return; }
			if (m_playing && m_paused) { m_start += AudioListener.Clock - m_pausedAt; m_paused = false; return; }
			m_playing = true;
			m_paused = false;
			m_start = AudioListener.Clock;
		}
		/// <summary>Starts after delay samples at 44.1 kHz.</summary>
		public void Play(ulong delay)
		{
			Play();
			m_start += delay / 44100f;
		}
		public void Stop() { m_playing = false; m_paused = false; }
		public void Pause()
		{
			if (!m_playing || m_paused) return;
			m_paused = true;
			m_pausedAt = AudioListener.Clock;
		}
		/// <summary>A fire-and-forget sound: it does not change clip or isPlaying.</summary>
		public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
	}
}
