/*
 * On Start, creates a separate GameObject at this position with an AudioSource playing m_sfx. The
 * new object is marked as SFX through AudioSourceExtras. For non-looping sounds it also gets
 * FXKeepAliveWithSound.
 */
using UnityEngine;

public class SpawnSFX : MonoBehaviour
{
    public AudioClip m_sfx;
    public bool m_bLooping;
    public bool m_bWaitForCurrentSfxComplete;
    public float m_volume = 1.0f;
    
	void Start ()
    {
        if(m_sfx == null)
        {
            Debug.LogError(name + " is missing audio clip!");
            return;
        }

        GameObject newObj = new GameObject();
        newObj.transform.position = transform.position;

        AudioSource source = newObj.AddComponent<AudioSource>();
        source.clip = m_sfx;
        if(m_bWaitForCurrentSfxComplete)
            source.Play((ulong)(44100 * source.clip.length));
        else
            source.Play();
        // Loop and volume are set after the Play call.
        source.loop = m_bLooping;
        source.volume = m_volume;

        // add helper to find custom volume setting on play
        AudioSourceExtras extras = newObj.AddComponent<AudioSourceExtras>();
        extras.m_SoundType = AudioSourceExtras.eType.SFX;

        if (!m_bLooping)
        {
            newObj.AddComponent<FXKeepAliveWithSound>();
        }
	}
}
