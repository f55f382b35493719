/*
 * Keeps the music and sound-effect switches as static state saved to PlayerPrefs under "music" and
 * "sfx". Changes are announced through the static sMusicSettingChanged and sSfxSettingChanged
 * delegates. The getters create the singleton instance on first read if none exists. Music counts
 * as on only when the saved setting is on, no user music is reported and the snapped flag is
 * clear. OnApplicationPause switches music off while the app is paused and reloads the saved
 * setting on resume.
 */
using UnityEngine;

public class OptionsHandler : AutoCreatedSingleton<OptionsHandler>
{
	public delegate void SettingChanged();

	/// <summary>
	/// Saved music setting alone; IsMusicOn combines it with the user-music and snapped flags.
	/// </summary>
	private static bool m_bMusicOn;
	private static bool m_bUserMusicOn = false;
	private static bool m_bSfxOn = true;
	private static bool m_isSnapped = false;

	public static bool IsMusicOn
	{
		get
		{
			if (!Exists())
				CreateInstance();

			return !m_bUserMusicOn && m_bMusicOn && !m_isSnapped;
		}
		
		set
		{
			// Compared with the raw saved flag rather than the combined getter, so an unchanged
			// value neither saves nor notifies.
			if (value == m_bMusicOn)
				return;
			
			m_bMusicOn = value;

			PlayerPrefs.SetInt( "music", m_bMusicOn ? 1 : 0 );

			if (sMusicSettingChanged != null)
			{
				sMusicSettingChanged();
			}
		}
	}

	public static bool IsSFXOn
	{
		get 
		{
			if (!Exists())
				CreateInstance();

            return m_bSfxOn && !m_isSnapped;
		}
		
		set
		{
			if (value == m_bSfxOn)
				return;
			
			m_bSfxOn = value;

			PlayerPrefs.SetInt( "sfx", m_bSfxOn ? 1 : 0 );

			if (sSfxSettingChanged != null)
			{
				sSfxSettingChanged();
			}
		}
	}

    void OnSnapChanged(Vector3 snapSettings)
	{
        AudioListener.pause = false;

        m_isSnapped = false;

        if ( sSfxSettingChanged != null )
        {
            sSfxSettingChanged();
        }

        if (sMusicSettingChanged != null)
        {
            sMusicSettingChanged();
        }
	}

    private bool IsUserMusicPlaying()
    {
		return false;
    }

    protected override void Awake()
	{
		base.Awake();

		// When that singleton exists, the listener is unpaused, the snapped flag is cleared and
		// both listeners are told to re-read the settings.
		if (AutoCreatedSingleton<JALVANEXMetroBridge>.Exists())
			OnSnapChanged(new Vector3(Screen.width, Screen.height, 0));
	}

	// Use this for initialization
	void Start () 
	{
        m_bUserMusicOn = IsUserMusicPlaying();

        if (m_bUserMusicOn)
        {
            IsMusicOn = false;
        }
        else
        {
                    // Defaults to on (1) when nothing has been saved.
                    IsMusicOn = PlayerPrefs.GetInt("music", 1) > 0;
}

		IsSFXOn = PlayerPrefs.GetInt("sfx", 1) > 0;

        JALVANEXMiscTools.SetImmersiveMode();  
	}

	public static SettingChanged sMusicSettingChanged;
	public static SettingChanged sSfxSettingChanged;

	void OnApplicationPause(bool bPause)
	{
        if (bPause)
        {
            bool musicState = IsMusicOn;
            // The field is cleared directly, so the off state is not written to PlayerPrefs;
            // listeners hear about it only if music was on before.
            m_bMusicOn = false;
            if (musicState && sMusicSettingChanged != null)
            {
                sMusicSettingChanged();
            }
        }
        else
        {
            JALVANEXMiscTools.SetImmersiveMode();  

            bool bUserMusic = IsUserMusicPlaying();
            if (m_bUserMusicOn != bUserMusic)
            {
                m_bUserMusicOn = bUserMusic;
            }

            // Reloaded from PlayerPrefs instead of keeping the paused value; listeners are
            // notified only if music ends up on.
            m_bMusicOn = PlayerPrefs.GetInt("music", 1) > 0;
            if (IsMusicOn && sMusicSettingChanged != null)
            {
                sMusicSettingChanged();
            }
        }
	}
}
