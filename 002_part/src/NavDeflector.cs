/*
 * Tracks which other deflectors are near each deflector. Start creates a child object with a
 * kinematic Rigidbody and a trigger sphere of radius m_nearness. That area reports other areas
 * entering and leaving back to its parent deflector, which keeps them in m_nearDeflectors.
 * Disabling a deflector tells each near one to drop it and empties its own list.
 */
using System.Collections.Generic;
using UnityEngine;

public class NavDeflector : MonoBehaviour
{
    public float m_nearness;
    public bool m_bDeflectable = true;
    protected List<NavDeflector> m_nearDeflectors;
    protected float _m_nearness;
    protected float _m_power = 1f;
    public int m_group;

    /// <summary>
    /// Only ever grows: it keeps the largest m_nearness seen since Start, so lowering the field
    /// later has no effect here.
    /// </summary>
    public float Nearness { get {
            _m_nearness = Mathf.Max(_m_nearness, m_nearness);
            return _m_nearness;
        } }
    public float Power { get { return _m_power; } }

    public virtual void OnDestroy()
    {
        m_nearDeflectors = null;
    }

    public virtual void Start()
    {
        _m_nearness = m_nearness;
        m_nearDeflectors = new List<NavDeflector>();
        GameObject areaGo = new GameObject("DeflectorArea");
        areaGo.transform.position = transform.position;
        NavDeflectorArea area = areaGo.AddComponent(typeof(NavDeflectorArea)) as NavDeflectorArea;
        area.AttachToDeflector(this);
    }

    public void OnChildTriggerEnter(NavDeflector deflector)
    {
        // Deflectors with m_bDeflectable false are ignored, and the list does not check for
        // duplicates.
        if (m_nearDeflectors != null && deflector != null && deflector.m_bDeflectable)
        {
            m_nearDeflectors.RemoveNulls(false);
            m_nearDeflectors.Add(deflector);
        }
    }

    public void OnChildTriggerExit(NavDeflector deflector)
    {
        if (m_nearDeflectors != null)
        {
            // Removes a single occurrence.
            m_nearDeflectors.Remove(deflector);
        }
    }
    
    public virtual void OnEnable()
    {
        // force move
        transform.position = transform.position;
    }

    public virtual void OnDisable()
    {
        if (m_nearDeflectors != null)
        {
            for (int i = 0; i < m_nearDeflectors.Count; ++i)
            {
                // Each neighbour drops this deflector on its side, then this list is emptied.
                NavDeflector deflector = m_nearDeflectors[i];
                if (deflector != null)
                {
                    deflector.OnChildTriggerExit(this);
                }
            }
            m_nearDeflectors.Clear();
        }
    }
}

public class NavDeflectorArea : MonoBehaviour
{
    NavDeflector m_parentDeflector;

    public void AttachToDeflector(NavDeflector parentDeflector)
    {
        transform.parent = parentDeflector.transform;
        m_parentDeflector = parentDeflector;
        // Unity only sends trigger messages when a Rigidbody is involved; making it kinematic
        // keeps physics from moving the area.
        Rigidbody rb = gameObject.AddComponent(typeof(Rigidbody)) as Rigidbody;
        rb.isKinematic = true;
        SphereCollider sc = gameObject.AddComponent(typeof(SphereCollider)) as SphereCollider;
        // The radius is read once here, so later changes to m_nearness do not resize the sphere.
        sc.radius = m_parentDeflector.m_nearness;
        sc.isTrigger = true;
    }

    void OnTriggerEnter(Collider other)
    {
        // Only other areas count, and their parent transform is taken to be the deflector that
        // owns them.
        NavDeflectorArea area = other.GetComponent<NavDeflectorArea>();
        if (area == null)
        {
            return;
        }
        NavDeflector deflector = other.transform.parent.GetComponent<NavDeflector>();
        m_parentDeflector.OnChildTriggerEnter(deflector);
    }

    void OnTriggerExit(Collider other)
    {
        NavDeflectorArea area = other.GetComponent<NavDeflectorArea>();
        if (area == null)
        {
            return;
        }
        NavDeflector deflector = other.transform.parent.GetComponent<NavDeflector>();
        m_parentDeflector.OnChildTriggerExit(deflector);
    }
}
