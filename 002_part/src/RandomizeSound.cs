/*
 * Plays a random clip from m_SoundSelection on this object's AudioSource, automatically on enable
 * if m_playOnEnable is set. While a looping sound plays, SetSettingsChanged keeps Play subscribed
 * to OptionsHandler.sSfxSettingChanged, so a settings change re-runs Play. Stop and OnDestroy
 * remove that subscription.
 */
using System;
using UnityEngine;

public class RandomizeSound : MonoBehaviour
{
    public AudioClip[] m_SoundSelection;
    public bool m_playOnEnable = true;

    private bool m_setSettingsChanged = false;

    protected bool SetSettingsChanged
    {
        get { return m_setSettingsChanged; }
        set
        {
            // The handler is added or removed only when the flag actually changes, so it is never
            // subscribed twice.
            if (m_setSettingsChanged != value)
            {
                m_setSettingsChanged = value;
                if (value)
                {
                    OptionsHandler.sSfxSettingChanged += Play;
                }
                else
                {
                    OptionsHandler.sSfxSettingChanged -= Play;
                }
            }
        }
    }

    void OnEnable()
    {
        if (!m_playOnEnable)
            return;

        Play();
    }

    public virtual void Play()
    {
        // Only looping sources subscribe, and they stay subscribed until Stop or destruction.
        if(audio.loop)
        {
            SetSettingsChanged = true;
        }

        if (!OptionsHandler.IsSFXOn)
        {
            audio.Stop();
            return;
        }

        audio.clip = m_SoundSelection[UnityEngine.Random.Range(0, m_SoundSelection.Length)];
        audio.Play();
    }

    public void Stop()
    {
        SetSettingsChanged = false;
        audio.Stop();
    }

    void OnDestroy()
    {
        SetSettingsChanged = false;
    }
}
