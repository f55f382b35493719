/*
 * Clones the prefab that the index table maps to the current quality level, naming the clone after
 * this object.
 */
using System.Collections.Generic;
using UnityEngine;

public class RRGFXLOD : MonoBehaviour {
    public List<GameObject> m_objLODs;
    public List<int> m_qualityToObj;

    public GameObject Instantiate()
    {
        int quality = QualitySettings.GetQualityLevel();

        GameObject obj = null;

        // A negative table entry yields null for that quality level.
        if (m_qualityToObj[quality] >= 0)
        {
            obj = Instantiate(m_objLODs[m_qualityToObj[quality]]) as GameObject;
            obj.name = this.name + " (Clone)";
        }
        return obj;
    }
}
