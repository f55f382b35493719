/*
 * Builds a name-to-prefab table from the inspector array in Awake and publishes itself as the
 * static Instance for lookups by name.
 */
using System.Collections.Generic;
using UnityEngine;

public class PrefabRegistry : MonoBehaviour
{
    public GameObject[] m_prefabs;

    private Dictionary<string, GameObject> m_prefabLut = new Dictionary<string, GameObject>();

    // Static singleton property
    public static PrefabRegistry Instance { get; set; }

    void Awake()
    {
        Instance = this;
        foreach (GameObject go in m_prefabs)
        {
            // Keyed by GameObject name; when two prefabs share a name, the later one in the array
            // wins.
            m_prefabLut[go.name] = go;
        }
    }

    void Update()
    {

    }

    public GameObject FindPrefab( string name )
    {
        // An unknown name logs a message and returns null instead of throwing.
        GameObject go = m_prefabLut.ContainsKey(name) ? m_prefabLut[name] : null ;
        if (go == null)
        {
            Debug.Log( "Prefab registry can't find " + name );
        }
        return go;
    }

}
