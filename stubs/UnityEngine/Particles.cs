// Stand-in for UnityEngine's particles (Unity 4 API): ParticleSystem (Shuriken) and the legacy
// ParticleEmitter, ParticleAnimator and ParticleRenderer. State only, nothing is drawn: particles are
// counted from the emission rate over the last lifetime of emission, on Time.time.
using System;

namespace UnityEngine
{
	/// <summary>Stand-in only: the particles alive now from steady emission over [from, until], for
	/// particles living lifetime seconds.</summary>
	internal struct ParticleCount
	{
		internal float from, until;

		internal int Alive(float rate, float lifetime, float cleared)
		{
			float now = Time.time, start = Mathf.Max(from, Mathf.Max(now - lifetime, cleared)), end = Mathf.Min(until, now);
			return end > start ? Mathf.CeilToInt((end - start) * rate) : 0;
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

		[NonSerialized] bool m_playing;
		[NonSerialized] float m_start, m_cleared = float.MinValue, m_stopped = float.MaxValue;
		[NonSerialized] ParticleCount m_count;

		internal override void EngineAwake() { if (playOnAwake) Play(false); }

		float EmitEnd { get { return Mathf.Min(m_stopped, loop ? float.MaxValue : m_start + startDelay + duration); } }

		/// <summary>From Play until Stop, or until a system that does not loop has no particles left.</summary>
		public bool isPlaying { get { return m_playing && m_stopped == float.MaxValue && (Time.time < EmitEnd || particleCount > 0); } }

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
		/// <summary>Starts emitting from the start.</summary>
		public void Play(bool withChildren)
		{
			if (!m_playing || Time.time >= EmitEnd) { m_start = Time.time; m_stopped = float.MaxValue; m_playing = true; }
			if (withChildren) ForChildren(p => p.Play(false));
		}
		/// <summary>Stops emitting; the particles already out live on.</summary>
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren)
		{
			if (m_playing && m_stopped == float.MaxValue) m_stopped = Mathf.Max(Time.time, m_start + startDelay);
			if (withChildren) ForChildren(p => p.Stop(false));
		}
		public void Clear() { Clear(true); }
		public void Clear(bool withChildren)
		{
			m_cleared = Time.time;
			if (withChildren) ForChildren(p => p.Clear(false));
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
		public float maxEnergy = 3f;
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
