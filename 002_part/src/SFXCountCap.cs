/*
 * Caps how many sounds in each group play at once and pools spawned sound instances per prefab.
 * The static state in SFXCountCapMgr is created on the first slot claim and cleared through the
 * LoadingHelpers static cleanup delegate. TrySpawnSFX claims a slot, then reuses a cached instance
 * or instantiates one. OnDisable puts the instance back in the cache and frees its slot.
 * PlayOneShot claims a slot that a timer releases after the clip's length.
 */
using UnityEngine;
using System.Collections.Generic;

public class SFXCountCapMgr
{
    /// <summary>
    /// Maps each prefab to its disabled instances that are waiting to be reused.
    /// </summary>
    public static Dictionary<GameObject, List<GameObject>> ms_sfxCache;
    /// <summary>
    /// Slots claimed in each group, indexed by (int)eCapGroups.
    /// </summary>
    public static int[] ms_playingCount;

    public static void Cleanup()
    {
        Debug.Log("-- Static cleanup: SFXCountCapMgr");
        if(ms_sfxCache != null)
        {
            ms_sfxCache.Clear();
            ms_sfxCache = null;
            // Nulling both makes the next ClaimSlot rebuild them.
            ms_playingCount = null;
        }
    }
}

public class SFXCountCap : MonoBehaviour
{
    public enum eCapGroups
    {
        GUNSHOTS, SPLATS, VO, SPAWN, 
        /// <summary>
        /// HOWMANY is the group count and sizes the counts array; ms_caps needs an entry for each
        /// group, in the same order.
        /// </summary>
        HOWMANY
    }
    public eCapGroups m_capGroup;

    /// <summary>
    /// Set only on instances that TrySpawnSFX instantiates. For any other instance it stays null,
    /// and OnDisable ignores it.
    /// </summary>
    private GameObject m_myPrefab;

    // Cap amount for simultaneous audio playing
    // eCapGroups enum must match the indexing here
    private readonly static int[] ms_caps = new int[] {
        8,  // Gunshots
        5, // Splats
        3,  // VO
        1   // Spawn                            
    };

    private static void InitLists()
    {
        if(SFXCountCapMgr.ms_sfxCache != null)
            return;

        SFXCountCapMgr.ms_sfxCache = new Dictionary<GameObject, List<GameObject>>();
        SFXCountCapMgr.ms_playingCount = new int[(int)eCapGroups.HOWMANY];
        // The null guard above means this registers once per init; after Cleanup, the next init
        // registers again.
        LoadingHelpers.m_staticCleanupDel += SFXCountCapMgr.Cleanup;
    }

    void OnDestroy()
    {
        m_myPrefab = null;
    }

    public static GameObject TrySpawnSFX(GameObject prefab, Vector3 pos, Quaternion rot)
    {
        SFXCountCap sfxCC = prefab.GetComponent<SFXCountCap>();
        if(sfxCC != null)
        {
            // The slot is claimed before the cache lookup, and ClaimSlot runs InitLists, so
            // ms_sfxCache exists below. If SFX is off or the group is full, nothing spawns.
            if(ClaimSlot(sfxCC.m_capGroup, null) == false)
                return null;

            GameObject go = null;
            if(SFXCountCapMgr.ms_sfxCache.ContainsKey(prefab))
            {
                List<GameObject> cache = SFXCountCapMgr.ms_sfxCache[prefab];
                // Destroyed instances compare equal to null in Unity, so they are discarded until
                // a live one is found or the list is empty.
                while(cache.Count > 0 && go == null)
                {
                    go = cache[0];
                    cache.RemoveAt(0);
                }

                if(go != null)
                {
                    // A reused instance is moved to pos and rot before it is enabled again.
                    go.transform.position = pos;
                    go.transform.rotation = rot;
                    go.SetActive(true);
                    return go;
                }
            }
            else
            {
                // The first spawn of a prefab creates its list, so OnDisable has a list to add to.
                SFXCountCapMgr.ms_sfxCache.Add(prefab, new List<GameObject>());
            }

            go = Instantiate(prefab, pos, rot) as GameObject;
            // This links the instance back to its prefab, so OnDisable can return it to the right
            // list.
            go.GetComponent<SFXCountCap>().m_myPrefab = prefab;
            return go;
        }

        // A prefab without SFXCountCap spawns nothing.
        return null;
    }

    void Start()
    {
        if((int)m_capGroup >= (int)eCapGroups.HOWMANY)
            Debug.LogError("ERR: invalid sfx cap capgroup set");
    }

    void OnEnable()
    {
    }

    void OnDisable()
    {
        // Disabling pools the instance and releases its slot. For example, with the Spawn cap of
        // 1, a second spawn returns null until the first instance is disabled and the count drops
        // back to 0.
        if(SFXCountCapMgr.ms_sfxCache != null && m_myPrefab != null)  // protect during cleanup order conflicts
        {
            SFXCountCapMgr.ms_sfxCache[m_myPrefab].Add(gameObject);
            --SFXCountCapMgr.ms_playingCount[(int)m_capGroup];
        }
    }

    private static bool ClaimSlot(eCapGroups capgroup, AudioClip clip)
    {
        if (!OptionsHandler.IsSFXOn)
            return false;

        InitLists();

        int playingIndex = (int)capgroup;
        // For example, with the gunshot cap of 8 and 8 slots claimed, a ninth request fails.
        if(SFXCountCapMgr.ms_playingCount[playingIndex] < ms_caps[playingIndex])
        {
            ++SFXCountCapMgr.ms_playingCount[playingIndex];
            return true;
        }

        return false;
    }

    public static bool PlayOneShot(eCapGroups capgroup, GameObject go, AudioClip clip)
    {
        if(clip == null)
            return false;

        // Slots claimed here have no instance to disable, so a timer frees them once the clip has
        // played.
        if(ClaimSlot(capgroup, clip) == false)
            return false;

        go.audio.PlayOneShot(clip);
        // The counts of this claim, which a cleanup may since have replaced.
        int[] playingCount = SFXCountCapMgr.ms_playingCount;
        Timer.CreateTimer(() => --playingCount[(int)capgroup], clip.length);
        return true;
    }

    public static bool PlayRandomOneShot(eCapGroups capgroup, GameObject go, AudioClip[] clips)
    {
        // A null or empty array plays nothing but still reports true.
        if(clips == null || clips.Length <= 0)
            return true;

        AudioClip clip = clips[Random.Range(0, clips.Length)];
        return PlayOneShot(capgroup, go, clip);
    }
}
