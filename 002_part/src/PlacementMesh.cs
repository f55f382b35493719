/*
 * Once the level reports ready, makes this object a collider from the NavMesh singleton's mesh,
 * laid flat. It then builds a child render copy of that mesh with the VIP base material and
 * instantiates a projector. MoveVIPProjector shows both and places the projector over a point, and
 * DisableVIPProjector hides them. Both methods use objects made in OnLevelReady, so they must run
 * after it.
 */
using UnityEngine;

public class PlacementMesh : MonoBehaviour
{
    public Material m_vipLayerBaseMat;
    public GameObject m_vipProjectorPrefab;

    private GameObject m_vipLayerMesh;
    private GameObject m_vipProjector;

    private void Start()
    {
        // Setup is deferred to the level-ready callback instead of running here.
        MonoSingleton<LevelSetup>.Instance.AddLevelReadyDelegate(OnLevelReady);
    }

    public void OnLevelReady()
    {
        // Make this object an invisible mesh collider
        MeshCollider mc = (MeshCollider)gameObject.AddComponent("MeshCollider");
        MeshFilter meshFilter = MonoSingleton<NavMesh>.Instance.GetComponent<MeshFilter>();
        if (meshFilter)
        {
            mc.sharedMesh = meshFilter.mesh;
        }
        else
        {
            Debug.Log("Failed to find meshfilter");
        }        

        // Lay it flat
        transform.rotation = Quaternion.Euler(-90.0f, 0.0f, 0.0f);

        m_vipLayerMesh = new GameObject();
        m_vipLayerMesh.name = "vipPlacementRender";
        m_vipLayerMesh.layer = this.gameObject.layer;
        MeshFilter vlmf = m_vipLayerMesh.AddComponent<MeshFilter>();
        vlmf.sharedMesh = meshFilter.mesh;
        MeshRenderer vlmr = m_vipLayerMesh.AddComponent<MeshRenderer>();
        vlmr.material = m_vipLayerBaseMat;
        m_vipLayerMesh.transform.parent = transform;
        // With the parent rotation above and no scaling, this offset puts the render mesh 0.5
        // units above the collider.
        m_vipLayerMesh.transform.localPosition = new Vector3(0.0f, 0.0f, 00.5f);
        m_vipLayerMesh.transform.localRotation = Quaternion.identity;

        m_vipProjector = Instantiate(m_vipProjectorPrefab) as GameObject;
        // Rotating 90 degrees about X turns the projector's forward axis to point straight down.
        m_vipProjector.transform.rotation = Quaternion.Euler(90.0f, 0.0f, 0.0f);

        DisableVIPProjector();
    }

    public void MoveVIPProjector(Vector3 pos, float rad)
    {
        m_vipProjector.active = true;
        m_vipLayerMesh.active = true;
        Vector3 offsetPos = pos;
        offsetPos.y += 10.0f;
        m_vipProjector.transform.position = offsetPos;
        // The projector sits 10 units above the point, with half-size one unit larger than the
        // radius; a radius of 3 gives 4.
        m_vipProjector.GetComponent<Projector>().orthoGraphicSize = rad + 1.0f;
    }

    public void DisableVIPProjector()
    {
        m_vipProjector.active = false;
        m_vipLayerMesh.active = false;
    }
}
