using UnityEngine;
using System.Collections;
using System.Collections.Generic;


/// Pool of instances of a prefab.
///
/// To take an object from the pool, call SpawnObject(position).
/// To return an object to the pool, call ReturnObject(GameObject).
///
/// Each spawned object gets an JALVANEXGameObjectPoolMember component, which
/// forwards OnPoolSpawn() to every JALVANEXGameObjectPoolReceiver on the object.
public class JALVANEXGameObjectPool : MonoBehaviour
{
    public GameObject m_prefab;

    public int m_initialPoolSize;

    /// Whether to locate pooled objects under a root folder in hierarchy
    /// or return objects directly into the scene root.
    public bool 
        m_spawnInRootFolder = true; //spawns object on root folder of pool
    /// Whether the object that is received by our clients
    /// remains in the folder where they came from after having been spawned.
    public bool 
        m_keepInRootFolder = true;

    /// Objects to disable pool and do manual memory
    public bool m_bDisablePool = false;

    Stack<JALVANEXGameObjectPoolMember> m_objects = new Stack<JALVANEXGameObjectPoolMember>();

    Transform m_rootFolder;

    /// <summary>
    /// Counts every instance ever created, including ones currently handed out. It is never
    /// decremented, so it also numbers instance names.
    /// </summary>
    int m_count;

    /// Detects if an object spawned from pool and returned to pool is not dangling.
    /// In other words, disabled objects are not alive.
    public static bool IsAlive(object o) {
        MonoBehaviour a = o as MonoBehaviour;
        return 
            a != null && 
            a.gameObject.activeInHierarchy;
    }

    /// other scripts can call to check if pool is already full.
    public bool PoolFull {
        get {
            // True only when every created instance is back in the stack. With pooling disabled
            // nothing is pushed, so this stays false once anything has been created.
            return m_count == m_objects.Count;
        }
    }

    /// Fills pool with objects so spawn is available immediately.
    void Awake() {
        // Created even when pooling is disabled, because CreateNew always parents new instances
        // here.
        m_rootFolder = new GameObject(m_prefab.name + "_pool").transform;

        if(!m_bDisablePool) //prefab pooling enabled?
        {
            for (int i = 0; i < m_initialPoolSize; ++i)
            {
                // Going through ReturnObject deactivates each new instance and pushes it. It also
                // sends OnPoolReturn to each one.
                ReturnObject(CreateNew(Vector3.zero, Quaternion.identity));
            }
        }
    }

    GameObject CreateNew(Vector3 pos, Quaternion rot) {
        GameObject g = Instantiate(m_prefab) as GameObject;
        g.transform.parent = m_rootFolder;
        g.transform.position = pos;
        g.transform.rotation = rot;
        g.name = m_prefab.name + "(inst " + m_count + ")";

        ++m_count;

        JALVANEXGameObjectPoolMember p = g.GetComponent<JALVANEXGameObjectPoolMember>();
        if(p == null) {
            p = g.AddComponent<JALVANEXGameObjectPoolMember>();
        }

        p.PoolSetOwner(this);
        return g;
    }

    /// <summary>
    /// Destroys only idle instances in the stack; spawned ones are left alive. Unity's null check
    /// catches members already destroyed elsewhere.
    /// </summary>
    void OnDestroy() {
        while(m_objects.Count > 0) {
            JALVANEXGameObjectPoolMember p = m_objects.Pop();
            if(p != null) {
                GameObject g = p.gameObject;
                if(g != null) {
                    Destroy(g);
                }
            }
        }
    }

    /// Spawn object with the prefab's rotation
    public GameObject SpawnObject(Vector3 pos) {
        return SpawnObject(pos, m_prefab.transform.rotation);
    }

    /// Main logic (and most used) -  spawns a new object
    /// from pool.
    public GameObject SpawnObject(Vector3 pos, Quaternion rot) {
        GameObject g = null;

        JALVANEXGameObjectPoolMember p = null;

        if(m_objects.Count > 0) {
            p = m_objects.Pop();
            g = p.gameObject;
            g.transform.position = pos;
            g.transform.rotation = rot;
            // Reused instances get the prefab's scale, like new ones.
            g.transform.localScale = m_prefab.transform.localScale;
            g.SetActive(true);
        }else {
            g = CreateNew(pos, rot);
            p = g.GetComponent<JALVANEXGameObjectPoolMember>();
        }

        // Bumped before OnPoolSpawn so receivers see the new LifeStamp.
        p.IncrLifeStamp();

        p.OnPoolSpawn();

        // When m_keepInRootFolder is set, the instance stays under the root folder from CreateNew.
        if (!m_keepInRootFolder)
        {
            if (m_spawnInRootFolder)
            {
                g.transform.parent = m_rootFolder;
            }
            else
            {
                g.transform.parent = null;
            }
        }

        return g;
    }

    /// overloaded to handle pool pointer objects easily
    public void ReturnObject(JALVANEXPoolSafePtr ptr) {
        if(ptr != null) {
            ReturnObject(ptr.gameObject);
        }
    }

    /// Called to return an object into pool
    public void ReturnObject(GameObject inst) {
        inst.SendMessage("OnPoolReturn", SendMessageOptions.DontRequireReceiver);

        if (m_bDisablePool)
        {
            Destroy(inst);  //fully dispose gameobject memory
        }
        else
        {
            // Only this mode moves spawned instances to the scene root, so only this mode needs
            // re-parenting.
            if (!m_spawnInRootFolder && !m_keepInRootFolder)
            {
                inst.transform.parent = m_rootFolder;
            }

            // Deactivating makes IsAlive report false for any reference still held.
            inst.SetActive(false);

            m_objects.Push(inst.GetComponent<JALVANEXGameObjectPoolMember>());
        }
    }
}
