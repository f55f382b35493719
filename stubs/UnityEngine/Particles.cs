// Stand-in for UnityEngine's particles (Unity 4 API): ParticleSystem (Shuriken) and the legacy
// ParticleEmitter, ParticleAnimator and ParticleRenderer. State only, nothing is drawn: particles are
// counted from the emission rate over the last lifetime of emission, on Time.time.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>Stand-in only: the particles alive now from steady emission over [from, until] plus
	/// the bursts, for particles living lifetime seconds.</summary>
	internal struct ParticleCount
	{
		internal float from, until;
		internal List<KeyValuePair<float, int>> bursts;

		internal int Alive(float rate, float lifetime, float cleared)
		{
			float now = Time.time, start = Mathf.Max(from, Mathf.Max(now - lifetime, cleared)), end = Mathf.Min(until, now);
			int n = end > start ? Mathf.CeilToInt((end - start) * rate) : 0;
			if (bursts != null)
				foreach (var b in bursts) if (b.Key > now - lifetime && b.Key >= cleared) n += b.Value;
			return n;
		}
	}

	public sealed class ParticleSystem : Component
	{
		public float duration = 5f;
		public bool loop = true;
		public bool playOnAwake = true;
		public float startDelay;
		public float startLifetime = 5f;
		public float emissionRate = 10f;
		public int maxParticles = 1000;
		public bool enableEmission = true;

		[NonSerialized] bool m_playing, m_paused;
		[NonSerialized] float m_start, m_pausedAt, m_cleared = float.MinValue, m_stopped = float.MaxValue;
		[NonSerialized] ParticleCount m_count;

		internal override void EngineAwake() { if (playOnAwake) Play(false); }

		float Now { get { return m_paused ? m_pausedAt : Time.time; } }
		float EmitEnd { get { return Mathf.Min(m_stopped, loop ? float.MaxValue : m_start + startDelay + duration); } }

		/// <summary>From Play until Stop, or until a system that does not loop has no particles left.</summary>
		public bool isPlaying { get { return m_playing && !m_paused && m_stopped == float.MaxValue && (Now < EmitEnd || particleCount > 0); } }
		public bool isPaused { get { return m_paused; } }
		public bool isStopped { get { return !isPlaying && !m_paused; } }

		public int particleCount
		{
			get
			{
				m_count.from = m_start + startDelay;
				m_count.until = enableEmission && m_playing ? EmitEnd : m_count.from;
				return Mathf.Min(maxParticles, m_count.Alive(emissionRate, startLifetime, m_cleared));
			}
		}

		public void Play() { Play(true); }
		/// <summary>Starts emitting from the start (or resumes after Pause).</summary>
		public void Play(bool withChildren)
		{
			if (m_paused) { m_start += Time.time - m_pausedAt; m_paused = false; }
			else if (!m_playing || Time.time >= EmitEnd) { m_start = Time.time; m_stopped = float.MaxValue; m_playing = true; }
			if (withChildren) ForChildren(p => p.Play(false));
		}
		/// <summary>Stops emitting; the particles already out live on.</summary>
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren)
		{
			if (m_playing && m_stopped == float.MaxValue) m_stopped = Mathf.Max(Now, m_start + startDelay);
			m_paused = false;
			if (withChildren) ForChildren(p => p.Stop(false));
		}
		public void Pause() { Pause(true); }
		public void Pause(bool withChildren)
		{
			if (m_playing && !m_paused) { m_paused = true; m_pausedAt = Time.time; }
			if (withChildren) ForChildren(p => p.Pause(false));
		}
		public void Clear() { Clear(true); }
		public void Clear(bool withChildren)
		{
			m_cleared = Time.time;
			if (withChildren) ForChildren(p => p.Clear(false));
		}
		public void Emit(int count)
		{
			if (m_count.bursts == null) m_count.bursts = new List<KeyValuePair<float, int>>();
			m_count.bursts.Add(new KeyValuePair<float, int>(Time.time, count));
		}
		public bool IsAlive() { return IsAlive(true); }
		public bool IsAlive(bool withChildren)
		{
			if (isPlaying || particleCount > 0) return true;
			if (withChildren) foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true)) if (p != this && p.IsAlive(false)) return true;
			return false;
		}

		void ForChildren(Action<ParticleSystem> act)
		{
			foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true)) if (p != this) act(p);
		}
	}

	public class ParticleEmitter : Component
	{
		bool m_emit = true;
		public float minEnergy = 3f, maxEnergy = 3f;
		public float minEmission = 50f, maxEmission = 50f;

		[NonSerialized] ParticleCount m_count;

		internal override void EngineAwake() { if (m_emit) { m_count.from = Time.time; m_count.until = float.MaxValue; } }

		/// <summary>Emission on or off; the particles already out live for maxEnergy seconds.</summary>
		public bool emit
		{
			get { return m_emit; }
			set
			{
				if (value == m_emit) return;
				m_emit = value;
				if (value) { m_count.from = Time.time; m_count.until = float.MaxValue; }
				else m_count.until = Time.time;
			}
		}
		public int particleCount { get { return m_count.Alive((minEmission + maxEmission) * 0.5f, maxEnergy, float.MinValue); } }
	}

	public sealed class ParticleAnimator : Component
	{
		/// <summary>Kept only: the stand-in has no per-frame hook to destroy the object.</summary>
		public bool autodestruct;
	}

	public sealed class ParticleRenderer : Renderer { }
}
