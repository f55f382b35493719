/*
 * Plays UI sounds through a fixed pool of AudioSources created under this object in Start, which
 * must run before any PlaySound. The Play* wrappers pass a clip to PlaySound. PlaySound takes the
 * lowest free source, plays the clip, stamps its start ticks, and returns an action that stops it.
 * Non-looping sounds are freed by WaitForClip after the clip's length. The stamped ticks act as a
 * token, so a stale stopper or coroutine cannot stop a source that has since been reused.
 */
using UnityEngine;
using System.Collections;
using System;

public class UISounds : SingletonResource<UISounds>
{
    public AudioClip m_genericButtonClick;

    [SerializeField]
    private AudioClip m_dayEndFanfare;
    [SerializeField]
    private AudioClip m_fanfare1;
    [SerializeField]
    private AudioClip m_fanfare2;
    [SerializeField]
    private AudioClip m_counter;

    [SerializeField]
    private AudioClip m_itemLevelUp;
    [SerializeField]
    private AudioClip m_itemCombine;
    [SerializeField]
    private AudioClip m_itemBoxReveal;
    [SerializeField]
    private AudioClip m_itemGained;

    [SerializeField]
    private AudioClip m_purchaseMade;

    [SerializeField]
    private AudioClip m_missionComplete;

    [SerializeField]
    private AudioClip m_panelWhoosh;

    [SerializeField]
    private AudioClip m_pause;

    [SerializeField]
    private AudioClip m_calendarMarker;
    [SerializeField]
    private AudioClip m_calendarWhoosh;
    [SerializeField]
    private AudioClip m_calendarImpact;
    [SerializeField]
    private AudioClip m_caldendarComplete;

    [SerializeField]
    private AudioClip m_healthPack;
    [SerializeField]
    private AudioClip m_speedBoost;

    /// <summary>
    /// Returns the stopper. expireCallback runs only if the fanfare reaches its end without being
    /// stopped first.
    /// </summary>
    public Action PlayDayEndSound( Action expireCallback )
    {
        return PlaySound(m_dayEndFanfare, false, 1, 1, expireCallback);
    }

    public void PlayFanfare1Sound()
    {
        PlaySound( m_fanfare1, false, 1 );
    }

    public void PlayFanfare2Sound()
    {
        PlaySound(m_fanfare2, false, 1);
    }

    public void PlayCounterSound(float pitch)
    {
        PlaySound(m_counter, false, pitch);
    }

    public void PlayItemLevelUp()
    {
        PlaySound( m_itemLevelUp, false, 1 );
    }

    public void PlayItemCombine()
    {
        PlaySound( m_itemCombine, false, 1 );
    }

    public void PlayItemReveal()
    {
        PlaySound(m_itemBoxReveal, false, 1);
    }

    public void PlayItemGained()
    {
        PlaySound( m_itemGained, false, 1 );
    }

    public void PlayPurchaseMade()
    {
        PlaySound( m_purchaseMade, false, 1 );
    }

    public void PlayMissionComplete()
    {
        PlaySound( m_missionComplete, false, 1 );
    }

    public void PlayPanelWhoosh()
    {
        PlaySound( m_panelWhoosh, false, 1 );
    }

    public void PlayGamePaused()
    {
        PlaySound(m_pause, false, 1);
    }

    public void PlayCalendarMarker()
    {
        PlaySound(m_calendarMarker, false, 1);
    }

    public void PlayCalendarWhoosh()
    {
        PlaySound(m_calendarWhoosh, false, 1);
    }

    public void PlayCalendarImpact()
    {
        PlaySound(m_calendarImpact, false, 1);
    }

    public void PlayCalendarDayComplete()
    {
        PlaySound(m_caldendarComplete, false, 1);
    }

    public void PlayHealthPack()
    {
        PlaySound(m_healthPack, false, 1);
    }

    public void PlaySpeedBoost()
    {
        PlaySound(m_speedBoost, false, 1);
    }

    /// <summary>
    /// Set in the inspector; with 0, every PlaySound fails with the "too many sounds" error.
    /// </summary>
    public int m_sourcePoolSize = 0;
    private AudioSource[] m_sourcePool;
    /// <summary>
    /// Start ticks of each source's current sound; 0 marks a freed source.
    /// </summary>
    private long[] m_sourceStartTimes;
    /// <summary>
    /// Lowest index that may be free; every index below it is in use.
    /// </summary>
    private int m_nextOpenSource = 0;

    void Start()
    {
        m_sourcePool = new AudioSource[m_sourcePoolSize];
        m_sourceStartTimes = new long[m_sourcePoolSize];
        for (int i = 0; i < m_sourcePoolSize; ++i)
        {
            GameObject go = new GameObject("Source" + i);
            go.transform.parent = transform;

            m_sourcePool[i] = go.AddComponent<AudioSource>();
            m_sourcePool[i].playOnAwake = false;
            m_sourcePool[i].enabled = false;
        }
    }

    /// <summary>
    /// Returns true only if the source at index still holds the sound that started at these ticks.
    /// </summary>
    private bool StopSound(int index, long ticks)
    {
        if (index >= m_sourcePool.Length)
        {
            Debug.LogError("Bad index passed to StopSound");
            return false;
        }

        // A mismatch means the source was stopped or reused since then, so an old stopper or
        // coroutine does nothing.
        if (ticks != m_sourceStartTimes[index])
        {
            return false;
        }

        m_sourceStartTimes[index] = 0;

        m_sourcePool[index].Stop();
        m_sourcePool[index].enabled = false;

        // This keeps m_nextOpenSource at the lowest free index. For example, with sources 0 to 2
        // playing and next at 3, stopping 1 sets next to 1.
        if (index < m_nextOpenSource)
        {
            m_nextOpenSource = index;
        }

        return true;
    }

    public Action PlaySound(AudioClip clip, bool loop, float pitch, float volume = 1, Action expireCallback = null)
    {
        if (!OptionsHandler.IsSFXOn)
            return null;

        if (clip == null)
        {
            Debug.LogError("Null clip in UISounds.PlaySound");
            return null;
        }

        // Every source is busy.
        if (m_nextOpenSource >= m_sourcePool.Length)
        {
            Debug.LogError("Too many sounds, not playing clip: " + clip.name);
            return null;
        }

        int index = m_nextOpenSource;
        // The search starts past index and skips enabled sources, so it never returns the source
        // being claimed here.
        FindNextOpenSource();

        AudioSource source = m_sourcePool[index];
        source.enabled = true;
        source.clip = clip;
        source.loop = loop;
        source.pitch = pitch;
        source.volume = volume;
        source.Play();

        // Recorded after Play; the returned stopper keeps these ticks, so it only stops this sound.
        long startTicks = DateTime.Now.Ticks;
        m_sourceStartTimes[index] = startTicks;

        if (!loop)
        {
            // The coroutine gets the same ticks as the stopper, so whichever runs second does
            // nothing.
            StartCoroutine(WaitForClip(index, clip.length, m_sourceStartTimes[index], expireCallback));
        }

        // The lambda captures index and startTicks.
        return () => { StopSound(index, startTicks); };
    }

    private void FindNextOpenSource()
    {
        ++m_nextOpenSource;

        // Stops at the first disabled source, or at the pool length, which means the pool is full.
        // For example, after claiming 0 while 1 and 2 play, the search ends at 3.
        while (m_nextOpenSource < m_sourcePool.Length && m_sourcePool[m_nextOpenSource].enabled)
        {
            ++m_nextOpenSource;
        }
    }

    private IEnumerator WaitForClip(int index, float length, long ticks, Action expireCallback)
    {
        yield return new WaitForSeconds(length);
        // Waits one extra frame after the clip's length before freeing the source.
        yield return 0;

        // If the sound was already stopped through its stopper, StopSound returns false and the
        // callback is skipped.
        if (StopSound(index, ticks) && expireCallback != null)
        {
            expireCallback();
        }
    }
}
