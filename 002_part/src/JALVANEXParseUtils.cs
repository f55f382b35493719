/*
 * Holds audio helpers and a string-keyed data store. AudioManager is a lazily created singleton.
 * It combines mute flags saved in PlayerPrefs with temporary mutes and pushes the result onto
 * every AudioSource in the scene through that source's AudioSourceExtras. It can also pause the
 * playing sources of one sound type and resume them later. AudioSourceExtras records each source's
 * starting volume and silences it from OptionsHandler settings. DataDictionary stores values as
 * strings and parses ints and floats when they are read.
 */
using UnityEngine;
using System.Collections.Generic;


public class AudioManager
{
   
    private static AudioManager _instance;

    /// <summary>
    /// PlayerPrefs keys are indexed by eType value, so their order must follow MUSIC, SFX,
    /// SFX_RESULTS, with one entry per type.
    /// </summary>
    public static string[] MUTE_FLAGS = new string[]{ "OptionsMusicMuted", "OptionsSoundMuted", "OptionsSoundResultsMuted" };

    public bool[] m_tempMuted = new bool[(int)AudioSourceExtras.eType.NUM_TYPES];

    // Instance of the class:
    public static AudioManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new AudioManager();
            }
            return _instance;
        }
    }

    private void Start()
    {
    }

    private void Update()
    {
    }

    public bool GetTypeMuted( AudioSourceExtras.eType audioType )
    {
        return m_tempMuted[(int)audioType] || GetTypeSavedMuted(audioType);
    }
    public bool GetTypeSavedMuted(AudioSourceExtras.eType audioType)
    {
        return PlayerPrefs.GetInt(MUTE_FLAGS[(int)audioType], 0) == 1;
    }

    public void SetTypeMuted( AudioSourceExtras.eType audioType, bool val )
    {
        PlayerPrefs.SetInt(MUTE_FLAGS[(int)audioType], val ? 1 : 0);
        if (audioType == AudioSourceExtras.eType.SFX)
            SetTypeMuted(AudioSourceExtras.eType.SFX_RESULTS, val);
        UpdateExistingAudios(audioType);
    }

    public void SetTypeTempMuted( AudioSourceExtras.eType audioType, bool val )
    {
        m_tempMuted[(int)audioType] = val;
        UpdateExistingAudios(audioType);
    }

    public void UpdateExistingAudios(AudioSourceExtras.eType audioType)
    {
        // Holds true when the type is audible, so audible sources get their recorded volume back
        // and the rest drop to 0.
        bool muted = !GetTypeMuted(audioType);
        AudioSource[] allAudioSources = (AudioSource[])Object.FindObjectsOfType(typeof(AudioSource));
        foreach (AudioSource aSrc in allAudioSources)
        {
            AudioSourceExtras body = aSrc.GetComponent<AudioSourceExtras>();
            if (body == null)
                Debug.LogWarning("AudioSource needs AudioSourceExtras Component " + aSrc.name);
            else if(body.m_SoundType == audioType)
                aSrc.volume = muted ? body.m_originalVolume : 0.0f;
        }
    }

    public float GetVolumeForType( AudioSourceExtras.eType audioType )
    {
        return GetTypeMuted(audioType) ? 0.0f : 1.0f;
    }

    public bool GetSfxMuted()
    {
        return GetTypeMuted(AudioSourceExtras.eType.SFX);
    }
    public bool GetMusicMuted()
    {
        return GetTypeMuted(AudioSourceExtras.eType.MUSIC);
    }

    public float GetSfxVolume()
    {
        return GetVolumeForType(AudioSourceExtras.eType.SFX);
    }
    public float GetMusicVolume()
    {
        return GetVolumeForType(AudioSourceExtras.eType.MUSIC);
    }

    public void PlayRandomSoundOneShot(GameObject go, AudioClip[] clips )
    {
        if ( clips == null || clips.Length == 0 )
            return;

        // The int overload of Random.Range excludes its upper bound, so the index stays within 0
        // to Length - 1.
        go.audio.PlayOneShot(clips[Random.Range(0, clips.Length)]);
    }

    /// <summary>
    /// Per-type lists of the sources PauseType stopped; an entry is null when nothing is waiting to
    /// be resumed.
    /// </summary>
    private List<AudioSource>[] m_pausedSourcesMap = new List<AudioSource>[(int)AudioSourceExtras.eType.NUM_TYPES];

    public void PauseType( AudioSourceExtras.eType eAudioType )
    {
        int eAudioTypeInt = (int)eAudioType;
        // Each call starts a fresh list for the type, replacing any list that has not been resumed
        // yet.
        m_pausedSourcesMap[eAudioTypeInt] = new List<AudioSource>();
        AudioSource[] allAudioSources = (AudioSource[])Object.FindObjectsOfType(typeof(AudioSource));
        foreach (AudioSource aSrc in allAudioSources)
        {
            AudioSourceExtras body = aSrc.GetComponent<AudioSourceExtras>();
            if (body == null)
                continue;
            if (body.m_SoundType != eAudioType )
                continue;
            // Only sources that were playing are paused and recorded, so ResumeType does not start
            // sources that were idle.
            if (aSrc.isPlaying == false)
                continue;
            aSrc.Pause();
            m_pausedSourcesMap[eAudioTypeInt].Add(aSrc);
        }
    }

    public void ResumeType( AudioSourceExtras.eType eAudioType )
    {
        int eAudioTypeInt = (int)eAudioType;
        if (m_pausedSourcesMap[eAudioTypeInt] == null)
            return;
        foreach (AudioSource audioSrc in m_pausedSourcesMap[eAudioTypeInt])
        {
            // Sources destroyed since the pause compare equal to null in Unity and are skipped.
            if (audioSrc == null)
                continue;

            audioSrc.Play();
        }
        m_pausedSourcesMap[eAudioTypeInt] = null;
    }
}

[RequireComponent(typeof(AudioSource))]
public class AudioSourceExtras : MonoBehaviour
{
    public enum eType
    {
        MUSIC       = 0
        ,SFX      = 1
        ,SFX_RESULTS = 2
        ,NUM_TYPES
    };

    /// <summary>
    /// Set in Start so that OnEnable, which Unity runs before Start on first enable, does not apply
    /// a volume before the original has been read.
    /// </summary>
    private bool m_started = false;

    public bool m_bCallPlay = false;
    public eType m_SoundType = eType.SFX;

    public float m_originalVolume = 1.0f;

    public bool Muted
    {
        get
        {
            // SFX_RESULTS falls into the SFX branch, so it follows the SFX option here.
            if ( m_SoundType == eType.MUSIC )
                return !OptionsHandler.IsMusicOn;
            else
                return !OptionsHandler.IsSFXOn;
        }
    }

	void Start()
	{
        m_started = true;
        AudioSource aSrc = gameObject.audio;
        if ( aSrc )
	    {
            m_originalVolume = aSrc.volume;
            aSrc.volume = Muted ? 0.0f : m_originalVolume;
            if ( m_bCallPlay && !Muted )
                aSrc.Play();
	    }   
	}

    void OnEnable()
    {
        AudioSource aSrc = gameObject.audio;
        if( aSrc != null && m_started )
        {
            aSrc.volume = Muted ? 0.0f : m_originalVolume;
        }
    }
}

public class DataDictionary
{
	private Dictionary<string, object> m_data;
	
	public DataDictionary(Dictionary<string, object> inDict)
	{
		// Keeps the caller's dictionary reference, so later writes through this object change that
		// dictionary too.
		m_data = inDict;
	}
	
	public DataDictionary()
	{
		m_data = new Dictionary<string, object>();
	}
	
	public string GetValue(string key)
	{
		if (m_data.ContainsKey(key))
		{
			// A stored value that is not a string makes this cast throw InvalidCastException.
			return (string) m_data[key];
		}
		return string.Empty;
	}
	
	public int GetInt(string key)
	{
		if (m_data.ContainsKey(key))
		{
			int val;
			// TryParse uses the current culture and leaves val at 0 when parsing fails, so "12"
			// gives 12 and "abc" gives 0.
			int.TryParse(GetValue(key), out val);
			return val;
		}
		return 0;
	}
	
	public float GetFloat(string key)
	{
		if (m_data.ContainsKey(key))
		{
			float val;
			// The invariant culture means "1.5" parses as 1.5 on any locale; a failed parse
			// returns 0.
			float.TryParse(GetValue(key),
			              System.Globalization.NumberStyles.Float |
			              System.Globalization.NumberStyles.AllowLeadingSign,
				System.Globalization.CultureInfo.InvariantCulture, out val);
			return val;
		}
		return 0f;
	}
	
	public void SetValue(string key, string value)
	{
        if ( !m_data.ContainsKey(key) )
            m_data.Add(key, value);
        else
		    m_data[key] = value;
	}
	
	public void SetValue(string key, int value)
	{
		SetValue(key, value.ToString());
	}
	
	public void SetValue(string key, float value)
	{
		// Written with the invariant culture so GetFloat reads back the same number.
		SetValue(key, value.ToString(System.Globalization.CultureInfo.InvariantCulture));
	}
	
	public void ClearValue(string key)
	{
		m_data.Remove(key);
	}
}
