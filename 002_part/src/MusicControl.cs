/*
 * Hands its inspector-assigned clips to the MusicPlayer resource singleton. The main list plays
 * shuffled in rotation, each other clip plays as a one-item list, and the day-win clip loops.
 */
using UnityEngine;

public class MusicControl : MonoBehaviour
{
	public AudioClip[] m_music = null;
	public AudioClip m_startGameMusic = null;
	public AudioClip m_endMusic = null;
	public AudioClip m_areaTransitionMusic = null;
    public AudioClip m_dayWinMusic = null;

	public float m_silentTime;
	public float m_timeToEndMusic;
	private float m_timer = 0f;
	private float m_endTimer = 0;
	private bool m_bPlaying = false;


	// Use this for initialization
	void Start () {
	
	}

	public void StartMusic()
	{
        SingletonResource<MusicPlayer>.Instance.PlayClips(m_music, true);
	}

	public void RageMusic()
	{
		// PlayClips replaces the whole queue, so this single clip becomes the full track list, and
		// MusicPlayer re-enqueues it after each play.
		AudioClip[] clips = new AudioClip[1] { m_endMusic };
        SingletonResource<MusicPlayer>.Instance.PlayClips(clips, false);
	}

	public void TransitionMusic()
	{
		AudioClip[] clips = new AudioClip[1] { m_areaTransitionMusic };

        SingletonResource<MusicPlayer>.Instance.PlayClips(clips, false);
	}

    public void DayWinMusic()
    {
        SingletonResource<MusicPlayer>.Instance.PlayLooping(m_dayWinMusic);
    }
}
