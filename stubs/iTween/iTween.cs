// Stand-in for the iTween tweening library: each call adds an iTween component to the target that
// moves, scales or rotates it over frames, then sends oncomplete and removes itself.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType
	{
		linear, easeInQuad, easeOutQuad, easeInOutQuad, easeOutCubic, easeInOutCubic,
		easeInCirc, easeInOutCirc, easeOutExpo, easeInOutExpo, easeInOutBack, easeOutBounce
	}

	public enum LoopType { none, loop, pingPong }

	enum Kind { MoveTo, MoveBy, ScaleTo, RotateBy, PunchScale }

	static readonly List<iTween> s_tweens = new List<iTween>();

	Kind m_kind;
	Hashtable m_args;
	string m_name;
	float m_time, m_delay, m_running, m_percent;
	EaseType m_ease;
	LoopType m_loop;
	bool m_local, m_realTime, m_started, m_reverse;
	Vector3 m_from, m_to;
	Vector3[] m_path;
	Vector3 m_rotated;

	// ---- calls ----

	public static Hashtable Hash(params object[] args)
	{
		Hashtable h = new Hashtable(args.Length / 2);
		for (int i = 0; i + 1 < args.Length; i += 2) h[args[i]] = args[i + 1];
		return h;
	}

	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, Kind.MoveTo); }
	public static void MoveBy(GameObject target, Hashtable args) { Launch(target, args, Kind.MoveBy); }
	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, Kind.ScaleTo); }
	public static void ScaleTo(GameObject target, Vector3 scale, float time) { ScaleTo(target, Hash("scale", scale, "time", time)); }
	public static void RotateBy(GameObject target, Hashtable args) { Launch(target, args, Kind.RotateBy); }
	public static void PunchScale(GameObject target, Hashtable args) { Launch(target, args, Kind.PunchScale); }

	/// <summary>Puts the object at "position" now and moves it back to where it was.</summary>
	public static void MoveFrom(GameObject target, Hashtable args)
	{
		args = Clean(args);
		bool local = args.ContainsKey("islocal") && (bool)args["islocal"];
		Vector3 here = local ? target.transform.localPosition : target.transform.position;
		Vector3 there = Vec(args, "position", here);
		if (local) target.transform.localPosition = there; else target.transform.position = there;
		args["position"] = here;
		args.Remove("x"); args.Remove("y"); args.Remove("z");
		Launch(target, args, Kind.MoveTo);
	}

	/// <summary>Sets the object to "scale" now and scales it back to what it was.</summary>
	public static void ScaleFrom(GameObject target, Hashtable args)
	{
		args = Clean(args);
		Vector3 here = target.transform.localScale;
		target.transform.localScale = Vec(args, "scale", here);
		args["scale"] = here;
		args.Remove("x"); args.Remove("y"); args.Remove("z");
		Launch(target, args, Kind.ScaleTo);
	}

	/// <summary>Stops every tween on the object where it stands.</summary>
	public static void Stop(GameObject target)
	{
		foreach (iTween t in target.GetComponents<iTween>()) t.Dispose();
	}

	/// <summary>Stops every running tween with that "name".</summary>
	public static void StopByName(string name)
	{
		s_tweens.RemoveAll(t => t == null);
		foreach (iTween t in s_tweens.ToArray())
			if (t.m_name == name) t.Dispose();
	}

	public static void Pause(GameObject target)
	{
		foreach (iTween t in target.GetComponents<iTween>()) t.enabled = false;
	}

	public static void Resume(GameObject target)
	{
		foreach (iTween t in target.GetComponents<iTween>()) t.enabled = true;
	}

	// ---- set-up ----

	/// <summary>Lower-case keys; whole and double numbers as floats; ease and loop names as enums.</summary>
	static Hashtable Clean(Hashtable args)
	{
		Hashtable h = new Hashtable();
		foreach (DictionaryEntry e in args)
		{
			object v = e.Value;
			if (v is int || v is double) v = Convert.ToSingle(v);
			h[((string)e.Key).ToLowerInvariant()] = v;
		}
		// Only the names in this EaseType parse. A name iTween knows but this enum lacks, such as
		// easeInSine or spring, makes Enum.Parse throw here, while iTween accepts it.
		if (h["easetype"] is string) h["easetype"] = Enum.Parse(typeof(EaseType), (string)h["easetype"], true);
		if (h["looptype"] is string) h["looptype"] = Enum.Parse(typeof(LoopType), (string)h["looptype"], true);
		return h;
	}

	static Vector3 Vec(Hashtable args, string key, Vector3 start)
	{
		object v = args[key];
		Vector3 r = v is Transform ? ((Transform)v).position : v is Vector3 ? (Vector3)v : start;
		if (args.ContainsKey("x")) r.x = (float)args["x"];
		if (args.ContainsKey("y")) r.y = (float)args["y"];
		if (args.ContainsKey("z")) r.z = (float)args["z"];
		return r;
	}

	static void Launch(GameObject target, Hashtable args, Kind kind)
	{
		iTween t = target.AddComponent<iTween>();
		t.m_kind = kind;
		t.m_args = Clean(args);
		Hashtable a = t.m_args;
		t.m_name = a["name"] as string;
		// A "speed" entry is ignored, so the tween lasts "time", or 1 second without it. iTween
		// instead works out the time as the distance divided by the speed when "speed" is given.
		t.m_time = a.ContainsKey("time") ? (float)a["time"] : 1f;
		t.m_delay = a.ContainsKey("delay") ? (float)a["delay"] : 0f;
		t.m_ease = a.ContainsKey("easetype") ? (EaseType)a["easetype"] : EaseType.easeOutExpo;
		t.m_loop = a.ContainsKey("looptype") ? (LoopType)a["looptype"] : LoopType.none;
		t.m_local = a.ContainsKey("islocal") && (bool)a["islocal"];
		t.m_realTime = a.ContainsKey("ignoretimescale") && (bool)a["ignoretimescale"];
	}

	void Awake() { s_tweens.Add(this); }

	void OnDestroy() { s_tweens.Remove(this); }

	/// <summary>Reads the start values once the delay is over; an older tween of the same kind on
	/// the object is stopped.</summary>
	void Begin()
	{
		m_started = true;
		foreach (iTween other in GetComponents<iTween>())
			if (other != this && other.m_started && other.m_kind == m_kind) other.Dispose();
		Transform tr = transform;
		switch (m_kind)
		{
			case Kind.MoveTo:
				m_from = m_local ? tr.localPosition : tr.position;
				m_to = Vec(m_args, "position", m_from);
				Vector3[] path = m_args["path"] as Vector3[];
				if (path != null)
				{
					// Through the points, from where the object stands, as a Catmull-Rom curve.
					List<Vector3> pts = new List<Vector3> { m_from };
					pts.AddRange(path);
					// Both end control points are copies of the first and last points here. iTween
					// instead extends the path by mirroring the neighbouring point past each end,
					// and adds the current position only when it differs from the first path
					// point, so curves differ near the ends.
					pts.Insert(0, pts[0]);
					pts.Add(pts[pts.Count - 1]);
					m_path = pts.ToArray();
				}
				break;
			case Kind.MoveBy:
				m_from = tr.position;
				m_to = m_from + tr.rotation * Vec(m_args, "amount", Vector3.zero);
				break;
			case Kind.ScaleTo:
				m_from = tr.localScale;
				m_to = Vec(m_args, "scale", m_from);
				break;
			case Kind.RotateBy:
				m_from = Vector3.zero;
				m_to = Vec(m_args, "amount", Vector3.zero) * 360f;
				break;
			case Kind.PunchScale:
				m_from = tr.localScale;
				m_to = Vec(m_args, "amount", Vector3.zero);
				break;
		}
	}

	// ---- frames ----

	void Update()
	{
		float dt = m_realTime ? Time.unscaledDeltaTime : Time.deltaTime;
		if (m_delay > 0f)
		{
			m_delay -= dt;
			if (m_delay > 0f) return;
			dt = -m_delay;
		}
		if (!m_started) Begin();
		m_running += dt;
		m_percent = m_time > 0f ? Mathf.Clamp01(m_running / m_time) : 1f;
		Apply(m_reverse ? 1f - m_percent : m_percent);
		if (m_percent >= 1f) Complete();
	}

	void Apply(float p)
	{
		Transform tr = transform;
		switch (m_kind)
		{
			case Kind.MoveTo:
				Vector3 pos = m_path != null ? Spline(m_path, Ease(m_ease, 0f, 1f, p)) : Ease(m_from, m_to, p);
				if (m_local) tr.localPosition = pos; else tr.position = pos;
				break;
			case Kind.MoveBy:
				tr.position = Ease(m_from, m_to, p);
				break;
			case Kind.ScaleTo:
				tr.localScale = Ease(m_from, m_to, p);
				break;
			case Kind.RotateBy:
				Vector3 now = Ease(m_from, m_to, p);
				tr.Rotate(now - m_rotated);
				m_rotated = now;
				break;
			case Kind.PunchScale:
				tr.localScale = m_from + new Vector3(Punch(m_to.x, p), Punch(m_to.y, p), Punch(m_to.z, p));
				break;
		}
	}

	void Complete()
	{
		if (m_loop == LoopType.none) Dispose();
		else
		{
			m_running = 0f;
			if (m_loop == LoopType.pingPong) m_reverse = !m_reverse;
			else if (m_kind == Kind.MoveBy || m_kind == Kind.RotateBy) { m_started = false; m_rotated = Vector3.zero; }
		}
		// Only oncomplete is sent. The "onstart" and "onupdate" entries are ignored here, while
		// iTween sends them when the tween starts and on each frame.
		if (m_args.ContainsKey("oncomplete"))
		{
			GameObject receiver = m_args["oncompletetarget"] as GameObject;
			if (receiver == null) receiver = gameObject;
			receiver.SendMessage((string)m_args["oncomplete"], m_args["oncompleteparams"], SendMessageOptions.DontRequireReceiver);
		}
	}

	void Dispose()
	{
		s_tweens.Remove(this);
		enabled = false;
		Destroy(this);
	}

	// ---- curves ----

	Vector3 Ease(Vector3 a, Vector3 b, float p)
	{
		return new Vector3(Ease(m_ease, a.x, b.x, p), Ease(m_ease, a.y, b.y, p), Ease(m_ease, a.z, b.z, p));
	}

	static float Ease(EaseType e, float start, float end, float v)
	{
		float d = end - start;
		switch (e)
		{
			case EaseType.easeInQuad: return d * v * v + start;
			case EaseType.easeOutQuad: return -d * v * (v - 2f) + start;
			case EaseType.easeInOutQuad: v *= 2f; return v < 1f ? d / 2f * v * v + start : -d / 2f * ((v - 1f) * (v - 3f) - 1f) + start;
			case EaseType.easeOutCubic: v -= 1f; return d * (v * v * v + 1f) + start;
			case EaseType.easeInOutCubic: v *= 2f; if (v < 1f) return d / 2f * v * v * v + start; v -= 2f; return d / 2f * (v * v * v + 2f) + start;
			case EaseType.easeInCirc: return -d * (Mathf.Sqrt(1f - v * v) - 1f) + start;
			case EaseType.easeInOutCirc: v *= 2f; if (v < 1f) return -d / 2f * (Mathf.Sqrt(1f - v * v) - 1f) + start; v -= 2f; return d / 2f * (Mathf.Sqrt(1f - v * v) + 1f) + start;
			case EaseType.easeOutExpo: return v >= 1f ? end : d * (-Mathf.Pow(2f, -10f * v) + 1f) + start;
			case EaseType.easeInOutExpo:
				if (v <= 0f) return start; if (v >= 1f) return end;
				v *= 2f; if (v < 1f) return d / 2f * Mathf.Pow(2f, 10f * (v - 1f)) + start; v -= 1f; return d / 2f * (-Mathf.Pow(2f, -10f * v) + 2f) + start;
			case EaseType.easeInOutBack:
				float s = 1.70158f * 1.525f; v *= 2f;
				if (v < 1f) return d / 2f * (v * v * ((s + 1f) * v - s)) + start; v -= 2f; return d / 2f * (v * v * ((s + 1f) * v + s) + 2f) + start;
			case EaseType.easeOutBounce:
				if (v < 1f / 2.75f) return d * (7.5625f * v * v) + start;
				if (v < 2f / 2.75f) { v -= 1.5f / 2.75f; return d * (7.5625f * v * v + .75f) + start; }
				if (v < 2.5f / 2.75f) { v -= 2.25f / 2.75f; return d * (7.5625f * v * v + .9375f) + start; }
				v -= 2.625f / 2.75f; return d * (7.5625f * v * v + .984375f) + start;
			default: return start + d * v;
		}
	}

	/// <summary>A shake that dies away: amplitude times a decaying sine, 0 at both ends.</summary>
	static float Punch(float amplitude, float v)
	{
		if (v <= 0f || v >= 1f) return 0f;
		return amplitude * Mathf.Pow(2f, -10f * v) * Mathf.Sin(v * (2f * Mathf.PI) / 0.3f);
	}

	/// <summary>Catmull-Rom through pts[1..n-2] (the ends are doubled), t from 0 to 1.</summary>
	static Vector3 Spline(Vector3[] pts, float t)
	{
		int sections = pts.Length - 3;
		int cur = Mathf.Min(Mathf.FloorToInt(t * sections), sections - 1);
		float u = t * sections - cur;
		Vector3 a = pts[cur], b = pts[cur + 1], c = pts[cur + 2], d = pts[cur + 3];
		return .5f * ((-a + 3f * b - 3f * c + d) * (u * u * u) + (2f * a - 5f * b + 4f * c - d) * (u * u) + (-a + c) * u + 2f * b);
	}
}
