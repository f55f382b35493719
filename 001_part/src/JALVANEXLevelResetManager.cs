using System;
using System.Collections.Generic;
using UnityEngine;

/// The purpose of this class is to provide a centralized way of resetting level
/// information in a way that doesn't make startup time suffer. This is because
/// required resetes happen on Awake, and if those components are already active
/// without an object pool, it can cause rendering problems.
public class JALVANEXLevelResetManager : AutoCreatedSingleton<JALVANEXLevelResetManager>
{
    private HashSet<JALVANEXResetable> m_resetableObjects = new HashSet<JALVANEXResetable>();     // data-driven list of things to reset.
    private HashSet<JALVANEXNotifyReset> m_resetNotifyBehaviors = new HashSet<JALVANEXNotifyReset>();         // array of types that request reset strokes.
    private bool m_bLevelStarted = false;										// Set once the level has had its first update.
    public bool LevelStarted { get { return m_bLevelStarted; } }                // Accessor for this.

    /// This acts as a catchall for checking, essentially the Start() for the
    /// level. If this doesn't happen, no reset ever happens for the lifetime
    /// of the game.
    private void Update()
    {
        // Runs once: the first frame marks the level as started, then turns off further updates.
        m_bLevelStarted = true;
        enabled = false;
    }
    
    /// This is a special case where a behavior may have resetable requirements,
    /// and should be notified when this happens.
    private void ModifyResetNotifyBehaviorState(MonoBehaviour m, bool add)
    {
        // Only behaviours that implement the notify interface are tracked; all others are ignored.
        JALVANEXNotifyReset resetter = m as JALVANEXNotifyReset;
        if (resetter != null)
        {
            if (add)
            {
                m_resetNotifyBehaviors.Add(resetter);
            }
            else
            {
                m_resetNotifyBehaviors.Remove(resetter);
            }
        }
    }

    /// Just a tiny helper to pummel in the resetter information to the correct
    /// HashSet
    private void ModifyJALVANEXNotifyResets(JALVANEXResetable obj, bool add)
    {
        foreach (MonoBehaviour m in obj.MyBehaviours)
        {
            ModifyResetNotifyBehaviorState(m, add);
        }
        
    }

    /// Add a resetable to the list
    public void Register(JALVANEXResetable obj)
    {
        // This may be called from OnEnable, and may also be called from Awake,
        // so just always check the state to avoid duplicates.
        if (obj.m_bRegistered == false)
        {
            // The m_bRegistered flag, not the set, guards against adding twice, so the notify
            // behaviours are also added only once.
            m_resetableObjects.Add(obj);
            ModifyJALVANEXNotifyResets(obj, true);
            obj.m_bRegistered = true;
        }
    }

    /// Remove a resetable from the list
    public void Unregister(JALVANEXResetable obj)
    {
        // This gets called from ONDestroy, so don't include it unless it's
        // already been registered before. Also, OnDestroy could get called
        // multiple times.
        if (obj.m_bRegistered == true)
        {
            m_resetableObjects.Remove(obj);
            ModifyJALVANEXNotifyResets(obj, false);
            obj.m_bRegistered = false;
        }
    }

    /// Call OnReset on all objects in our resetable array which are not
    /// serialized. Then all the OnReset calls on scripts that need reset support
    public void Reset()
    {
		// Copy the collections over so we can write to them, because calling
		// OnReset for both the JALVANEXNotifResets combined with OnReset for JALVANEXRestables
		// might cause them to unregister themselves.
		JALVANEXResetable[] resetables = new JALVANEXResetable[m_resetableObjects.Count];
		// Snapshots are used because the reset calls may register or unregister objects while the
		// loops run.
		JALVANEXNotifyReset[] resetBehaviors = new JALVANEXNotifyReset[m_resetNotifyBehaviors.Count];
		
		m_resetableObjects.CopyTo(resetables);
		m_resetNotifyBehaviors.CopyTo(resetBehaviors);
		
        Debug.EnableChannel("Reset", false);
        // All resetables are reset before any notify behaviour runs, so the notify callbacks see
        // objects already reset.
        foreach (JALVANEXResetable obj in resetables)
        {
            // Destroyed Unity objects compare equal to null, so objects destroyed earlier in this
            // reset are skipped.
            if (obj != null)
            {
                Debug.Log("Reset: " + obj.name, "Reset");
                obj.JALVANEXReset();
            }
        }
        
        foreach (JALVANEXNotifyReset cb in resetBehaviors)
        {
            if (cb != null)
            {
                Debug.Log("ResetBehavior: " + cb.GetType(), "Reset");
                cb.OnReset();
            }
        }
    }
}
