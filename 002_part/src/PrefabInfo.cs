/*
 * Instantiate clones a prefab and attaches a PrefabInfo that records its source prefab, so the
 * source can be found from the instance. The reference is cleared when the instance is destroyed.
 */
using UnityEngine;

public class PrefabInfo : MonoBehaviour
{
    public GameObject m_prefab;

    void Start()
    {

    }

    void OnDestroy()
    {
        m_prefab = null;
    }

    public static GameObject Instantiate(GameObject prefab, Vector3 pos, Quaternion quat)
    {
        GameObject go = Object.Instantiate(prefab, pos, quat) as GameObject;

        if ( go != null )
        {
            PrefabInfo info = go.AddComponent<PrefabInfo>();
            info.m_prefab = prefab;
        }

        return go;
    }
}
