using System;
using UnityEngine;

/// It is possible for objects that are active in a hemi to be sent back to the
/// pool, with that object thinking it's still awesome and alive when it
/// actually is dead and reactivated. This is a smart pointer object that takes
/// allows objects to confirm that they're still alive.
public class JALVANEXPoolSafePtr
{
    private MonoBehaviour m_object = null;                  // The actual object.
    /// <summary>
    /// A stamp of -1 marks a behaviour with no pool member, so the staleness checks skip it and it
    /// is compared by reference alone.
    /// </summary>
    private int m_lifeStamp = 0;                            // our life stamp.
    private int m_hashCode = 0;                             // Hash of the object at creation.
    public JALVANEXPoolSafePtr() { }

    /// Static helper to create this object. This is enforced by c# static rules.
    private static JALVANEXPoolSafePtr CreateInstance(MonoBehaviour inObj)
    {
		if (inObj == null)
		{
			return null;
		}
		
		// The stamp is captured now; a later mismatch with the member's current LifeStamp means
		// the object was recycled after this pointer was made.
		JALVANEXGameObjectPoolMember pMember = inObj.GetComponent<JALVANEXGameObjectPoolMember>();
		
        JALVANEXPoolSafePtr retVal = new JALVANEXPoolSafePtr();
        retVal.m_object = inObj;
        retVal.m_hashCode = inObj.GetHashCode();
		
        if (pMember == null)
        {
            // No pool member, so there is no stamp to track.
            retVal.m_lifeStamp = -1;
            return retVal;
        }
		
        retVal.m_lifeStamp = pMember.LifeStamp;
        return retVal;
    }

    /// Override and let the inserted objects just do what they do.
    public override int GetHashCode() { return m_hashCode; }

    /// Override and let the inserted objects just do what they do, but make sure
    /// to still verify.
    public override bool Equals(object obj) 
    {
	    MonoBehaviour other = null;
		JALVANEXPoolSafePtr otherPointer = obj as JALVANEXPoolSafePtr;
		
		if (object.ReferenceEquals(otherPointer, this))
		{
			return true;
		}
		
		if(otherPointer != null)
		{
	        other = otherPointer.m_object;
		}
		else
	    {
		    other = obj as MonoBehaviour;
	    }

        // See if we still exist or match, or have a stale stamp.
        if (otherPointer != null && otherPointer.m_object != null && otherPointer.m_lifeStamp >= 0 &&
            (otherPointer.m_object.gameObject.activeInHierarchy == false ||
             otherPointer.m_object.GetComponent<JALVANEXGameObjectPoolMember>().LifeStamp != otherPointer.m_lifeStamp))
        {
            otherPointer.m_object = null;                           // THEY ARE DEAD!
            return false;
        }
		
        // If this pointer's own object is null, it equals nothing.
        return m_object != null && m_object.Equals(other);
    }
    
    /// Typed cast back to value.
    public T GetValue<T>() where T: MonoBehaviour
    {
        if (this == null)           // Lookup operators are overriden!
        {
            return null;
        }

        return m_object as T;       // Will return null if requested type doesn't match.
    }

    /// Helper to get GameObject
    public GameObject gameObject 
    {
        get 
        { 
            if (this == null)       // Lookup operators are overriden!
            {
                return null;
            }
            return m_object.gameObject; 
        }
    }

    /// Helper to get Transform
    public Transform transform 
    {
        get 
        { 
            if (this == null)       // Lookup operators are overriden!
            {
                return null;
            }
            return m_object.transform; 
        }
    }

    /// Creates a valid PoolSafePointer from a GameObject.
    public static implicit operator JALVANEXPoolSafePtr(GameObject inGO)
    {
        // Takes the first MonoBehaviour on the GameObject, so the pointer tracks whichever
        // component that returns rather than a chosen one.
        return CreateInstance(inGO.GetComponent<MonoBehaviour>());
    }

    /// Creates a valid PoolSafePointer from a behavior.
    public static implicit operator JALVANEXPoolSafePtr(MonoBehaviour inObj)
    {
        return CreateInstance(inObj);
    }

    /// Comparison operator. End users can compare a pointer to an actual
    /// MonoBehaviour. Comparisons with typed objects are not necessary, as the
    /// class typing still maintains type integrity. If you're comparing another
    /// type of object, I'm not really sure what that would even mean. Since we're
    /// comparing lifetimes, you could override that if you really needed to.
    public static bool operator ==(JALVANEXPoolSafePtr a, MonoBehaviour b) 
    {
        if(object.ReferenceEquals( a, null ))
        {
            return ( b == null );
        }
        
        // See if we still exist or match, or have a stale stamp.
        if (a.m_object != null && a.m_lifeStamp >= 0 &&
            (a.m_object.gameObject.activeInHierarchy == false ||
             a.m_object.GetComponent<JALVANEXGameObjectPoolMember>().LifeStamp != a.m_lifeStamp))
        {
            a.m_object = null;                          // THEY ARE DEAD!
        }
        
        // Uses the engine's comparison, so a cleared or destroyed pointer equals null.
        return a.m_object == b;
    }

    /// Another comparison operator that's new.
    public static bool operator !=(JALVANEXPoolSafePtr a, MonoBehaviour b)
    { 
        if(object.ReferenceEquals( a, null ))
        {
            return ( b != null );
        }
        
        // See if we still exist or match, or have a stale stamp.
        if (a.m_object != null && a.m_lifeStamp >= 0 &&
            (a.m_object.gameObject.activeInHierarchy == false ||
             a.m_object.GetComponent<JALVANEXGameObjectPoolMember>().LifeStamp != a.m_lifeStamp))
        {
            a.m_object = null;                          // THEY ARE DEAD!
        }
        
        return a.m_object != b;
    } 

    /// Change back over to a ref.
    public static implicit operator MonoBehaviour(JALVANEXPoolSafePtr lPtr) 
    {
        // A null pointer converts to null.
        return object.ReferenceEquals(lPtr, null) ? null : lPtr.m_object;
    }
}
