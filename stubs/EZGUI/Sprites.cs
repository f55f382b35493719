// Stand-in for EZ GUI / SpriteManager 2 sprites: SpriteRoot, SpriteBase, AutoSpriteBase,
// PackedSprite and UVAnimation. A sprite keeps its size, anchor and colour; its named animations
// run for their frame count at their frame rate over Update. There are no textures or meshes.
using System.Collections.Generic;
using UnityEngine;

public abstract class SpriteRoot : MonoBehaviour
{
	public enum ANCHOR_METHOD
	{
		UPPER_CENTER = 1, MIDDLE_CENTER = 4
	}

	public float width;
	public float height;
	public ANCHOR_METHOD anchor = ANCHOR_METHOD.MIDDLE_CENTER;
	public Color color = Color.white;

	public Color Color { get { return color; } set { SetColor(value); } }

	public void SetColor(Color c) { color = c; }

	public void SetSize(float w, float h) { width = w; height = h; }

	public void SetAnchor(ANCHOR_METHOD a) { anchor = a; }
}

public abstract class SpriteBase : SpriteRoot
{
	public delegate void AnimCompleteDelegate(SpriteBase sprite);

	protected AnimCompleteDelegate m_animComplete;

	/// <summary>Called once when a non-looping animation plays its last frame.</summary>
	public void SetAnimCompleteDelegate(AnimCompleteDelegate del) { m_animComplete = del; }

	public abstract void PlayAnim(string name);
}

/// <summary>A sprite with named frame animations.</summary>
public abstract class AutoSpriteBase : SpriteBase
{
	public UVAnimation[] animations = new UVAnimation[0];

	UVAnimation m_cur;
	int m_frame;
	int m_loopsDone;
	float m_timer;
	bool m_animating;

	public UVAnimation GetAnim(string name)
	{
		foreach (UVAnimation a in animations)
			if (a != null && a.name == name) return a;
		return null;
	}

	public override void PlayAnim(string name) { PlayAnim(name, 0); }

	/// <summary>Starts the named animation at frame; an unknown name does nothing.</summary>
	public void PlayAnim(string name, int frame)
	{
		UVAnimation anim = GetAnim(name);
		if (anim == null) return;
		m_cur = anim;
		m_frame = Mathf.Clamp(frame, 0, Mathf.Max(0, anim.GetFrameCount() - 1));
		m_loopsDone = 0;
		m_timer = 0f;
		m_animating = true;
	}

	public bool IsPlayingAnim(string name) { return m_animating && m_cur != null && m_cur.name == name; }

	public bool IsAnimating() { return m_animating; }

	/// <summary>Holds the current frame.</summary>
	public void PauseAnim() { m_animating = false; }

	public void UnpauseAnim() { if (m_cur != null) m_animating = true; }

	void Update()
	{
		if (!m_animating || m_cur.framerate <= 0f) return;
		m_timer += Time.deltaTime;
		float frameTime = 1f / m_cur.framerate;
		while (m_animating && m_timer >= frameTime)
		{
			m_timer -= frameTime;
			if (m_frame + 1 < m_cur.GetFrameCount()) { m_frame++; continue; }
			// Past the last frame: loop (-1 = for ever) or end.
			if (m_cur.loopCycles < 0 || m_loopsDone < m_cur.loopCycles) { m_loopsDone++; m_frame = 0; continue; }
			m_animating = false;
			if (m_animComplete != null) m_animComplete(this);
		}
	}
}

public class PackedSprite : AutoSpriteBase { }

/// <summary>One named animation: frameCount frames at framerate per second, replayed loopCycles
/// more times (-1 = for ever).</summary>
[System.Serializable]
public class UVAnimation
{
	public string name;
	public int frameCount = 1;
	public float framerate = 15f;
	public int loopCycles;

	public int GetFrameCount() { return frameCount; }

	/// <summary>Seconds for one pass through the frames.</summary>
	public float GetLength() { return framerate > 0f ? frameCount / framerate : 0f; }
}
