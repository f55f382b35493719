/*
 * Plays music on this object's AudioSource from a rotating queue of clips, with a timed quadratic
 * fade when the queue is replaced. PlayClips fills the queue and either starts the first track or
 * requests a fade. Update steps the fade in real time. When the volume reaches zero it stops, then
 * starts the next track unless a full stop was asked for. Otherwise it starts the next track
 * whenever playback has ended, music is on and the game is not paused. Option changes arrive
 * through OptionsHandler.sMusicSettingChanged.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MusicPlayer : SingletonResource<MusicPlayer>
{
	/// <summary>
	/// Fade length in seconds; the fade also divides by it, so it should not be zero.
	/// </summary>
	public float m_fadeOutTime;
	private float m_timer;
	/// <summary>
	/// Real time at the end of the previous Update; fades step by the difference, so they continue
	/// while Time.timeScale is zero.
	/// </summary>
	private float m_timeStamp;
	private bool m_bFadeRequested = false;
	private bool m_bStopped = false;

	void Start()
	{
		OptionsHandler.sMusicSettingChanged += MusicSettingChanged;
	}

    private Queue<AudioClip> m_trackList = new Queue<AudioClip>();

	public void FadeOut(bool bStop=true)
	{
		// A fade already under way is not restarted, so repeated calls do not lengthen it.
		if (m_bFadeRequested) return;

		m_bFadeRequested = true;
		m_timer = m_fadeOutTime;
		m_bStopped = bStop;
	}

    public void PlayClips(AudioClip [] clips, bool bRandomize)
    {
        m_trackList.Clear();
        List<AudioClip> remains = new List<AudioClip>( clips );
        
        if (bRandomize)
        {
            remains.Shuffle(true);
        }

        while ( remains.Count > 0 )
        {
            m_trackList.Enqueue( remains[ 0 ] );
            remains.RemoveAt(0);
        }

        if (audio.isPlaying)
        {
            FadeOut(false);
            // Set again because FadeOut returns early when a fade is already pending, which would
            // otherwise keep an earlier stop request.
            m_bStopped = false;
        }
        else
            PlayNextTrack();
    }

	private void PlayClip( AudioClip clip )
	{
		if (! OptionsHandler.IsMusicOn)
			return;

		audio.clip = clip;
		audio.volume = DefaultVolume;
		
		Debug.Log("music volume " + audio.volume);
        
		audio.Play();

		// A clip started cancels any fade left pending for the one before.
		m_bStopped = false;
		m_bFadeRequested = false;
	}


    public void PlayNextTrack()
    {
        if (!OptionsHandler.IsMusicOn)
            return;

        // The queue must not be empty here, since Dequeue throws on an empty queue; the track goes
        // back on the end, so the list plays round and round.
        AudioClip track = m_trackList.Dequeue();
        
        PlayClip(track);
        audio.loop = false;
        m_timer = 0;

        m_trackList.Enqueue(track);
    }

	public void PlayLooping( AudioClip clip )
	{
		PlayClip( clip );
		audio.loop = true;
		m_timer = 0;
	}

	public void MusicSettingChanged()
	{
		if ( OptionsHandler.IsMusicOn )
		{
			if ( m_trackList.Count > 0 && !audio.isPlaying )
			{
				PlayNextTrack();
			}
		}
		else
		{
			audio.Stop();
		}
	}

	/// <summary>
	/// Zero when the audio manager reports music muted; otherwise the volume stored on this
	/// object's AudioSourceExtras component.
	/// </summary>
	public float DefaultVolume { get { return AudioManager.Instance.GetMusicMuted() ? 0.0f : gameObject.GetComponent<AudioSourceExtras>().m_originalVolume; } }

	void Update()
	{
		if (audio.isPlaying && m_bFadeRequested)
		{
			m_timer = Mathf.Max(0, m_timer - ( Time.realtimeSinceStartup - m_timeStamp ));
			// Quadratic curve. Example: with m_fadeOutTime 2 and 1 second left, a is 0.5 and the
			// volume is 0.25 of the default volume.
			float a = m_timer / m_fadeOutTime;
			a *= a;
			audio.volume = a * DefaultVolume;

			if (  audio.volume <= 0 )
			{
				audio.Stop();
				m_bFadeRequested = false;

				// A fade requested with bStop true ends in silence, and the branch below also
				// holds off while m_bStopped stays set.
				if (!m_bStopped)
					PlayNextTrack();
			}
		}
        else if (m_trackList.Count > 0 && !audio.isPlaying && OptionsHandler.IsMusicOn && !m_bStopped && !PauseHandler.IsPaused() )
		{
			PlayNextTrack();
		}

		m_timeStamp = Time.realtimeSinceStartup;
	}
}
