using UnityEngine;
using System.Collections.Generic;

/// Attached dynamically by object pools. Contains a list of components
/// that receive the OnPoolSpawn() notification.
/// In order to receive it, a script must implement JALVANEXGameObjectPoolReceiver
public class JALVANEXGameObjectPoolMember : MonoBehaviour
{
    JALVANEXGameObjectPool m_owner;
    JALVANEXGameObjectPoolReceiver[] m_myScripts;

    /// keep track of spawn count to prevent delayed destroys from returning dangling pointers
    int m_stamp;

    void Awake() {
        // Receivers are gathered once and cached. Components added later are never notified.
        if(m_myScripts == null) {
            // Inactive children are excluded by default, so their receivers are skipped.
            MonoBehaviour[] scripts = GetComponentsInChildren<MonoBehaviour>();
            List<JALVANEXGameObjectPoolReceiver> list = new List<JALVANEXGameObjectPoolReceiver>();
            foreach(MonoBehaviour m in scripts) {
                if(m is JALVANEXGameObjectPoolReceiver) {
                    list.Add(m as JALVANEXGameObjectPoolReceiver);
                }
            }
            m_myScripts = list.ToArray();
        }
    }

    /// Number of times this object has been spawned
    public int LifeStamp { get { return m_stamp; } }

    public void OnPoolSpawn() {
        if(m_myScripts == null) 
        {
            Awake();
        }

        foreach(JALVANEXGameObjectPoolReceiver sr in m_myScripts) {
            sr.OnPoolSpawn();
        }
    }

    public void PoolSetOwner(JALVANEXGameObjectPool owner) {
        m_owner = owner;
    }

    public void IncrLifeStamp() {
        ++m_stamp;
    }

    /// <summary>
    /// Needs PoolSetOwner first. Only pool-created instances have an owner.
    /// </summary>
    public void PoolReturn() {
        m_owner.ReturnObject(gameObject);
    }
}
