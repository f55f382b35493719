// Stand-in for UnityEngine's legacy animation (Unity 4 API): Animation, AnimationState, AnimationClip,
// AnimationEvent, PlayMode and QueueMode. State only, nothing moves: a state's time
// runs with Time.time times its speed; a state that does not loop stops at its clip's end.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
	public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }

	public sealed class AnimationClip : Object
	{
		float m_length;
		public WrapMode wrapMode = WrapMode.Default;

		public float length { get { return m_length; } }
		/// <summary>Nothing is animated; the clip lasts until the curve's last key.</summary>
		public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
		{
			if (curve != null && curve.length > 0) m_length = Mathf.Max(m_length, curve[curve.length - 1].time);
		}
	}

	public sealed class AnimationEvent
	{
		public string stringParameter = string.Empty;
		public float floatParameter;
		public Object objectReferenceParameter;
	}

	public sealed class AnimationState
	{
		internal Animation m_animation;
		readonly AnimationClip m_clip;
		readonly string m_name;
		float m_time, m_stamp, m_speed = 1f;
		bool m_enabled;
		WrapMode m_wrapMode = WrapMode.Default;
		public float weight;
		public int layer;

		internal AnimationState(Animation animation, AnimationClip clip, string name) { m_animation = animation; m_clip = clip; m_name = name; }

		public string name { get { return m_name; } }
		public AnimationClip clip { get { return m_clip; } }
		public float length { get { return m_clip.length; } }
		public bool enabled { get { Settle(); return m_enabled; } set { Rebase(); m_enabled = value; } }
		public float time { get { Settle(); return Now(); } set { m_time = value; m_stamp = Time.time; } }
		public float speed { get { return m_speed; } set { Rebase(); m_speed = value; } }
		public WrapMode wrapMode { get { return m_wrapMode; } set { m_wrapMode = value; } }

		float Now() { return m_enabled ? m_time + (Time.time - m_stamp) * m_speed : m_time; }
		void Rebase() { m_time = Now(); m_stamp = Time.time; }

		bool StopsAtEnd()
		{
			WrapMode w = m_wrapMode != WrapMode.Default ? m_wrapMode : m_animation.wrapMode != WrapMode.Default ? m_animation.wrapMode : m_clip.wrapMode;
			return w == WrapMode.Once || w == WrapMode.Default;
		}

		/// <summary>A state that does not loop is stopped and rewound once it runs past an end; returns
		/// the Time.time it ended at, or null while it still plays.</summary>
		internal float? Settle()
		{
			if (!m_enabled || !StopsAtEnd() || m_speed == 0f) return null;
			float t = Now();
			if (m_speed > 0f ? t < length : t > 0f) return null;
			float endedAt = m_stamp + ((m_speed > 0f ? length : 0f) - m_time) / m_speed;
			m_enabled = false;
			m_time = 0f;
			return endedAt;
		}

		internal void Start() { if (!m_enabled) { m_stamp = Time.time; m_enabled = true; } }
		internal void Stop() { m_enabled = false; m_time = 0f; }
	}

	public sealed class Animation : Behaviour, IEnumerable
	{
		public AnimationClip clip;
		public bool playAutomatically = true;
		public WrapMode wrapMode = WrapMode.Default;
		AnimationClip[] m_clips = new AnimationClip[0];
		string[] m_names = new string[0];
		[NonSerialized] List<AnimationState> m_states;
		[NonSerialized] string m_queued;

		internal override void EngineAwake() { if (playAutomatically && clip != null) Play(); }

		List<AnimationState> States()
		{
			if (m_states == null)
			{
				m_states = new List<AnimationState>();
				for (int i = 0; i < m_clips.Length; i++) m_states.Add(new AnimationState(this, m_clips[i], m_names[i]));
				if (clip != null && m_states.All(s => s.name != clip.name)) m_states.Add(new AnimationState(this, clip, clip.name));
			}
			float? ended = null;
			foreach (AnimationState s in m_states) { float? e = s.Settle(); if (e.HasValue) ended = e; }
			if (m_queued != null && m_states.All(s => !s.enabled))
			{
				AnimationState q = m_states.FirstOrDefault(s => s.name == m_queued);
				m_queued = null;
				if (q != null) { q.Start(); if (ended.HasValue) q.time = Time.time - ended.Value; }
			}
			return m_states;
		}

		public AnimationState this[string name] { get { return States().FirstOrDefault(s => s.name == name); } }
		public IEnumerator GetEnumerator() { return States().ToList().GetEnumerator(); }
		public AnimationClip GetClip(string name) { AnimationState s = this[name]; return s == null ? null : s.clip; }

		public void AddClip(AnimationClip clip, string newName)
		{
			m_clips = m_clips.Concat(new[] { clip }).ToArray();
			m_names = m_names.Concat(new[] { newName }).ToArray();
			if (m_states != null) { m_states.RemoveAll(s => s.name == newName); m_states.Add(new AnimationState(this, clip, newName)); }
		}

		public bool isPlaying { get { return States().Any(s => s.enabled); } }
		public bool IsPlaying(string name) { AnimationState s = this[name]; return s != null && s.enabled; }

		public bool Play() { return Play(PlayMode.StopSameLayer); }
		public bool Play(PlayMode mode) { return clip != null && Play(clip.name, mode); }
		public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }
		/// <summary>Stops the other states (of the same layer, or all) and plays this one from its
		/// current time; false if there is no state of that name.</summary>
		public bool Play(string animation, PlayMode mode)
		{
			AnimationState state = this[animation];
			if (state == null)
			{
				Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
				return false;
			}
			m_queued = null;
			foreach (AnimationState s in m_states)
				if (s != state && (mode == PlayMode.StopAll || s.layer == state.layer)) s.Stop();
			state.Start();
			return true;
		}

		public void CrossFade(string animation) { Play(animation); }

		/// <summary>Plays the state once every other state has stopped (at once with QueueMode.PlayNow).</summary>
		public AnimationState CrossFadeQueued(string animation, float fadeLength = 0.3f, QueueMode queue = QueueMode.CompleteOthers, PlayMode mode = PlayMode.StopSameLayer)
		{
			AnimationState state = this[animation];
			if (state == null) return null;
			if (queue == QueueMode.PlayNow || !isPlaying) Play(animation, mode);
			else m_queued = animation;
			return state;
		}

		public void Rewind() { foreach (AnimationState s in States()) s.time = 0f; }
		/// <summary>Nothing is posed in the stand-in.</summary>
		public void Sample() { }
	}
}
