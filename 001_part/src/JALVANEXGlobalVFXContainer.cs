using System.Collections.Generic;
using UnityEngine;

/// Singleton hierarchy creation for global sfx and vfx. Just call the static member
/// functions for all the spawning and despawning.
public class JALVANEXGlobalVFXContainer : AutoCreatedSingleton<JALVANEXGlobalVFXContainer>, JALVANEXNotifyReset
{
    private HashSet<GameObject> m_vfxObjects = new HashSet<GameObject>();
    private HashSet<GameObject> m_sfxObjects = new HashSet<GameObject>();
    
    public void Start()
    {            
        // Make sure it persists across sessions!
        JALVANEXResetable resetComponent = gameObject.GetComponent<JALVANEXResetable>();
        if( resetComponent == null )
        {
            resetComponent = gameObject.AddComponent<JALVANEXResetable>();
        }

        // Marking it as always existing keeps the container alive across level resets, while
        // OnReset still clears what it spawned.
        resetComponent.m_bAlwaysExists = true;
    }
    
    /// Instantiates the prefab at 0 and slaps it under this object.
    public static GameObject SpawnGlobalVFX(GameObject vfxPrefab)
    {
        return SpawnGlobalVFX(vfxPrefab, Vector3.zero, Quaternion.identity);
    }
    
    /// Instantiates the prefab at position and rotation and slaps it under this object.
    public static GameObject SpawnGlobalVFX(GameObject vfxPrefab, Vector3 position, Quaternion rotation)
    {
		GameObject objBase = null;
        // Instantiate the source and add it to our tracking array
		RRGFXLOD fxLOD = vfxPrefab.GetComponent<RRGFXLOD>();
		if(fxLOD != null)
		{
			// The LOD path ignores position and rotation at this point; they are applied below
			// once the object is parented.
			objBase = fxLOD.Instantiate() as GameObject;
		}
		else
		{
        	objBase = Instantiate(vfxPrefab, position, rotation) as GameObject;
		}
		
		// A LOD component may return nothing, so that case returns null. The plain Instantiate
		// path has no such check.
		if(fxLOD != null && objBase == null)
		{
			return null;
		}
		
        Transform tX = objBase.transform;
        JALVANEXGlobalVFXContainer instance = JALVANEXGlobalVFXContainer.Instance;
        
        // Parenting under the container lets reset and scene cleanup find every effect in one
        // place.
        tX.parent = instance.gameObject.transform;
        tX.position = position;
        tX.rotation = rotation;
        
        // determine the max particle system time before killing
        float deathTime = 0.0f;
        bool hasLoop = false;
        // One looping system keeps the whole effect alive until it is killed, so the scan stops at
        // the first loop.
        foreach (ParticleSystem p in objBase.GetComponentsInChildren<ParticleSystem>())
        {
            if (p.loop == true)
            {
                hasLoop = true;
                break;
            }
            
            // The longest emit time plus particle lifetime sets the lifetime, e.g. duration 2 and
            // startLifetime 1.5 give 3.5 seconds.
            float life = p.duration + p.startLifetime;
            if (life > deathTime)
            {
                deathTime = life;
            }
        }
        
        // if not anything looping, then kill it after a while
        if (!hasLoop && objBase.GetComponent<SelfDestruct>() == null)
        {
            SelfDestruct d = objBase.AddComponent<SelfDestruct>();
            d.m_deathTime = deathTime;
        }
        
        // Self-destructed objects stay in the set until the next reset, which is why OnReset skips
        // null entries.
        instance.m_vfxObjects.Add(objBase);
        
        return objBase;
    }
    
    /// Kills the VFX object and stops tracking it
    public static void KillGlobalVFX(GameObject vfxObj)
    {
        if (vfxObj != null)
        {
            GameObject.Destroy(vfxObj);
            JALVANEXGlobalVFXContainer instance = JALVANEXGlobalVFXContainer.Instance;
            instance.m_vfxObjects.Remove(vfxObj);
        }
    }
    
    /// Instantiates an object with sfx clip at position. loop defines looping behavior
    public static GameObject SpawnGlobalSFX(AudioClip clip, float volume, bool loop, Vector3 position)
    {
        return SpawnGlobalSFX(clip, volume, loop, position, AudioRolloffMode.Logarithmic);
    }
    
    /// Instantiates an object with sfx clip at position. loop defines looping behavior, and the
    /// rolloffmode sets the rolloff of the sound (see unity's audio for more details)
    public static GameObject SpawnGlobalSFX(AudioClip clip, float volume, bool loop, Vector3 position, AudioRolloffMode rolloff)
    {
        // sanity
        if (clip == null)
        {
            return null;
        }
        
        // init the object
        GameObject obj = new GameObject(clip.name);
        JALVANEXGlobalVFXContainer inst = JALVANEXGlobalVFXContainer.Instance;
        
        // position and attach to our container
        Transform tX = obj.transform;
        tX.parent = inst.transform;
        tX.position = position;
        
        // setup the audio source
        AudioSource audio = obj.AddComponent<AudioSource>();
        audio.volume = volume;
        audio.loop = loop;
        audio.clip = clip;
        audio.rolloffMode = rolloff;
        audio.Play();
        
        // if looping, then don't kill this object, otherwise kill it when done
        if (!loop)
        {
            SelfDestruct d = obj.AddComponent<SelfDestruct>();
            // Non-looping sounds live exactly one clip length. Looping ones must be killed through
            // KillGlobalSFX or a reset.
            d.m_deathTime = clip.length;
        }
        
        inst.m_sfxObjects.Add(obj);
        return obj;
    }
    
    /// Stop and kill the passed in object and stop tracking it
    public static void KillGlobalSFX(GameObject sfxObj)
    {
        if (sfxObj != null)
        {
            // Stopping first silences the sound right away, since Destroy only takes effect at the
            // end of the frame.
            sfxObj.audio.Stop();
            GameObject.Destroy(sfxObj);
            JALVANEXGlobalVFXContainer instance = JALVANEXGlobalVFXContainer.Instance;
            instance.m_sfxObjects.Remove(sfxObj);
        }
    }
    
    /// Member function called by reset --
    /// Destroys all of the objects
    public void OnReset()
    {
        foreach(GameObject vfx in m_vfxObjects)
        {
            if(vfx != null)
            {
                Object.Destroy(vfx);
            }
        }        
        m_vfxObjects.Clear();

        foreach (GameObject sfx in m_sfxObjects)
        {
            if (sfx != null)
            {
                sfx.audio.Stop();
                Object.Destroy(sfx);
            }
        }
        m_sfxObjects.Clear();
    }
}
