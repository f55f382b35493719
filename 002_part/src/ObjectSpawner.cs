using UnityEngine;

[RequireComponent(typeof(JALVANEXResetable))]
public class ObjectSpawner : MonoBehaviour, JALVANEXNotifyReset
{
    public GameObject m_objToSpawn;
    public float m_spawnEvery = 1.0f;
    public int m_numToSpawn = -1;
    private float m_timer;
    private int m_numSpawned;

    void Start()
    {
        OnReset();
    }

    public void OnReset()
    {
        // Starting 0.3 seconds short of the interval makes the first spawn come 0.3 seconds after
        // start or reset instead of a full interval later.
        m_timer = m_spawnEvery - 0.3f;
        m_numSpawned = 0;
        this.enabled = true;
    }

    public void Update()
    {
        // just in case spawnevery time is super big or object update took a long frame, could spawn multiple copies
        while (m_timer >= m_spawnEvery)
        {
            m_timer -= m_spawnEvery;    // keep any extra time and count down toward next one

            GameObject obj = Instantiate(m_objToSpawn, transform.position, transform.rotation) as GameObject;
            obj.SetActiveRecursively(true);

            JALVANEXResetable resetable = obj.GetComponent<JALVANEXResetable>();
            // Spawned copies are marked as not always existing, unlike objects placed in the
            // scene.
            if (resetable != null)
                resetable.m_bAlwaysExists = false;

            // Zero or negative means no limit; the default of -1 spawns forever.
            if (m_numToSpawn > 0)
            {
                ++m_numSpawned;
                if (m_numToSpawn == m_numSpawned)
                {
                    this.enabled = false;
                    break;
                }
            }
        }

        m_timer += Time.deltaTime;
    }
}
