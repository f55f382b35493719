using UnityEngine;
using System.Collections.Generic;

/// This script keeps track of all of the events that occur in the main game's
/// into sequence, and turns managing the first intro off.

public class JALVANEXIntroSequence : MonoSingleton<JALVANEXIntroSequence>, JALVANEXNotifyReset
{
    // Need a struct to store the time, gameobject, type and loop bool all together        
    public struct IntroSequenceEntry
    {
        public IntroSequenceObjectType type;
        public GameObject obj;
        public bool loopingTutorial;
        
        public IntroSequenceEntry(IntroSequenceObjectType t, GameObject o, bool l)
        {
            type = t;
            obj = o;
            loopingTutorial = l;
        }
    }
    
    // The below 4 Lists are indexed into, with one index variable. So, 
    // index 3 in each respective list refers to one LevelIntroObject.
    [HideInInspector]
    public List<GameObject> m_eventObjs = new List<GameObject>();
    
    [HideInInspector]
    public List<float> m_eventTimes = new List<float>();
    
    [HideInInspector]
    public List<IntroSequenceObjectType> m_objTypes = new List<IntroSequenceObjectType>();
    
    [HideInInspector]
    public List<bool> m_isLoopingTutorial = new List<bool>();
    
    private float m_curTime;
    private int m_curIndex;
    private List<GameObject> m_toMakeInactive = new List<GameObject>();
    
    protected override void Awake()
    {
        base.Awake();
        
        // This fixes missing GameObjects, Types and Booleans in the lists below
        // in the case that they don't match in count. ie. Add missing HUDObject stuff.
        if (m_objTypes.Count != m_eventObjs.Count)
        {
            // Only pads lists that are shorter; a longer types or looping list is left as is and
            // is cut back to the object count by Sort.
            int m = m_eventObjs.Count - m_objTypes.Count;
            for (int i = 0; i < m; i++)
            {
                m_objTypes.Add(IntroSequenceObjectType.SCENEOBJECT);
            }
        }
        
        if (m_isLoopingTutorial.Count != m_eventObjs.Count)
        {
            int m = m_eventObjs.Count - m_isLoopingTutorial.Count;
            for (int i = 0; i < m; i++)
            {
                m_isLoopingTutorial.Add(false);
            }
        }
        
        // Mark the resetables on our game objects as always existing so that
        // JALVANEXLevelResetManager keeps them around between resets.
        for (int i = 0; i < m_eventObjs.Count; i++)
        {
            // only do it if it's a SCENEOBJECT and not NULL
            if (m_objTypes[i] == IntroSequenceObjectType.SCENEOBJECT &&
                m_eventObjs[i] != null)
            {
                // Keeping these objects across level resets lets this sequence switch them back on
                // after a restart.
                JALVANEXResetable res = m_eventObjs[i].GetComponent<JALVANEXResetable>();
                if (res != null)
                {
                    res.m_bAlwaysExists = true;
                }
            }
        }
        
        // Let the MonoSingleton prep to manage the guts of this script 
        // at the appropriate time.
        OnReset(); 
        // Then sort out the lists.
        Sort();
        // Clear out the list that will or won't
        // be filled after this script has began
        // managing things, depending on std comp
        // or not.
        m_toMakeInactive.Clear();
    }
    
    
    // Simple Sort, nothing fancy, but because this happens 90% of
    // the times at compile time, I don't think we need to worry
    // about speed that much... if it turns out we do... we may
    // need to come up with an radix sort, or something algorithmic.
    public void Sort()
    {
        // Copy lists down
        List<KeyValuePair<float, JALVANEXIntroSequence.IntroSequenceEntry>> iseKeylist = new List<KeyValuePair<float, JALVANEXIntroSequence.IntroSequenceEntry>>();
        
        // All four lists must be at least as long as m_eventObjs, or this indexing throws. Awake
        // pads types and looping flags, but not times.
        for (int i = 0; i < m_eventObjs.Count; i++)
        {
            JALVANEXIntroSequence.IntroSequenceEntry ise = new JALVANEXIntroSequence.IntroSequenceEntry(m_objTypes[i], m_eventObjs[i], m_isLoopingTutorial[i]);
            iseKeylist.Add(new KeyValuePair<float, JALVANEXIntroSequence.IntroSequenceEntry>(m_eventTimes[i], ise));
        }
        
        // Sort the keys
        iseKeylist.Sort(delegate(KeyValuePair<float, JALVANEXIntroSequence.IntroSequenceEntry> x, KeyValuePair<float, JALVANEXIntroSequence.IntroSequenceEntry> y)
        {
            // List.Sort is not stable, so entries with equal times may swap order.
            return x.Key.CompareTo(y.Key);
        });
        
        // Copy back out the lists
        for (int i = 0; i < iseKeylist.Count; i++)
        {
            m_eventTimes[i] = iseKeylist[i].Key;
            m_objTypes[i] = iseKeylist[i].Value.type;
            m_eventObjs[i] = iseKeylist[i].Value.obj;
            m_isLoopingTutorial[i] = iseKeylist[i].Value.loopingTutorial;
        }
    }
    
    /// Called on reset; turns everything off and restarts the sequence
    public void OnReset()
    {
        // turn everything off to start
        for (int i = 0; i < m_eventObjs.Count; ++i)
        {
            GameObject obj = m_eventObjs[i];
            if (obj != null)
            {
                // Deactivate our game object as well.
                // We'll turn them back on when it's
                // their time to shine.
                obj.SetActiveRecursively(false);
            }
        }
        // reset the timer and index
        m_curTime = 0;
        m_curIndex = 0;
        // Update turns the component off when the sequence ends, so a reset must turn it back on.
        base.enabled = true;    // re-enable the update if disabled
    }
    
    /// Override for MonoBehaviour's update
    public void Update()
    {
        // Only do this if it can't be done by scene loading.
        // Because we're not caching gameobjectstates yet, and 
        // this is supposed to be cached. SetActiveRecursively
        // could potentially be a major call here.

        for(int i = 0; i < m_toMakeInactive.Count; ++i)
        {
            // Hiding is done here instead of in AddHUDObject, so objects registered during a frame
            // are hidden on the next Update.
            m_toMakeInactive[i].SetActiveRecursively(false);
        }
        m_toMakeInactive.Clear();
        
        // update the time
        m_curTime += Time.deltaTime;
            
        // if there is no more items then return
        // unless we haven't gotten through all the
        // objects, a restart button press that
        // jettisons away the script and sequence
        // can happen in the middle of a sequence,
        // so we do a check to see if we're done
        while (m_curIndex < m_eventTimes.Count &&
               m_eventTimes[m_curIndex] <= m_curTime)
        {
            GameObject obj = m_eventObjs[m_curIndex];
            if (obj != null)
            {
                // activate recursive to turn the object's children on
                obj.SetActiveRecursively(true);
            }
            ++m_curIndex;
        }
        if (m_curIndex == m_eventTimes.Count)
        {
            base.enabled = false;
        }
    }
    
    /// Just add a HUD Object of a certain type
    public void AddHUDObject(
        IntroSequenceObjectType type, 
        GameObject obj, 
        float offset = 0)
    {   
        // just sanity check
        if (type != IntroSequenceObjectType.SCENEOBJECT)
        {
            // Get the type
            int i = 0;
            for (i = 0; i < m_objTypes.Count; ++i)
            {
                if (m_objTypes[i] == type)
                {
                    break;
                }
            }
            
            // If the type wasn't found then don't bother. Also, if we've
            // moved past the appropriate time for this to occur, then don't
            // bother either (JALVANEXDifficultySystemCommand might be delayed)
            int ind = i;
            // The object is hidden and scheduled only when a slot of this type exists and its
            // offset time is still ahead; otherwise it is left as it is.
            if (ind != m_objTypes.Count && m_eventTimes[ind] + offset > m_curTime)
            {
                // Nuke it for now, if there's an offset, we're going to
                // ride it all the way home.
                m_toMakeInactive.Add(obj);
            
                if (type == IntroSequenceObjectType.FIRSTKEG)
                {
                    // Add a new index to accomodate keg.
                    m_eventObjs.Insert(ind + 1, obj);
                    m_eventTimes.Insert(ind + 1, m_eventTimes[ind] + offset);
                    m_objTypes.Insert(ind + 1, 
                                        IntroSequenceObjectType.SCENEOBJECT);
                    m_isLoopingTutorial.Insert(ind + 1, false);
                    Sort();
                }
                else
                {
                    // Otherwise, just move everything, change type, and sort.
                    m_eventObjs[ind] = obj;
                    // The offset is added on top of the slot's time, e.g. slot time 4 and offset
                    // 1.5 give an event at 5.5 seconds.
                    m_eventTimes[ind] += offset;
                    m_objTypes[ind] = IntroSequenceObjectType.SCENEOBJECT;
                    m_isLoopingTutorial[ind] = false;
                    if (ind < m_curIndex)
                    {
                        --m_curIndex;
                    }
                    Sort();
                }
            }
        }
    }
}
