/*
 * Keeps loaded unit prefabs by resource name and pools deactivated instances. Pooled instances are
 * keyed by GameObject name. CreateMeshFor reuses a pooled instance or instantiates a new one named
 * after its resource. That name lets ReturnMesh file the instance back under the same key.
 * SetupExisting runs a static one-shot callback.
 */
using System.Collections.Generic;
using UnityEngine;

public class UnitAssetRegistry : SingletonResource<UnitAssetRegistry>
{
	private Dictionary<string, List<GameObject>> m_cachedInstances = new Dictionary<string, List<GameObject>>();

	public Dictionary<string, GameObject> m_resources = new Dictionary<string, GameObject>();

    public Vector3 m_assetOffset;

	public delegate void ExistingObjectDelegate();
	static public ExistingObjectDelegate m_existingObjectDel;

	private void OnDestroy()
	{
		m_cachedInstances.Clear();
		m_cachedInstances = null;
		m_resources.Clear();
		m_resources = null;
	}

	public void ClearCache()
	{
	}

	/// <summary>
	/// Names already loaded are skipped, so repeated calls load only new entries.
	/// </summary>
	public void PreloadResources(List<string> units)
	{
		foreach (string unitResource in units)
		{
			if (!m_resources.ContainsKey(unitResource))
			{
				GameObject asset = Resources.Load(unitResource) as GameObject;
				m_resources.Add(unitResource, asset);
			}
		}
	}

	public GameObject CreateMeshFor(string resourceName)
	{
		if (!m_resources.ContainsKey(resourceName))
		{
			Debug.LogWarning("UnitAssetRegistry: tried to create a mesh for somebody who isn't preloaded: " + resourceName);
			var units = new List<string>();
			units.Add(resourceName);
			PreloadResources(units);
		}

		// Takes the oldest pooled instance. A destroyed one is logged and dropped, and the method
		// retries until it finds a live instance or the pool is empty.
		if (m_cachedInstances.ContainsKey(resourceName) && m_cachedInstances[resourceName].Count > 0)
		{
			GameObject mesh = m_cachedInstances[resourceName][0];
			m_cachedInstances[resourceName].RemoveAt(0);

			if (mesh == null)
			{
				Debug.LogWarning("Resource Destroyed: " + resourceName);
				return CreateMeshFor(resourceName);
			}

			// Reactivated instances get the prefab's rotation back.
			mesh.SetActiveRecursively(true);
			mesh.transform.rotation = m_resources[resourceName].transform.rotation;
			return mesh;
		}
		else
		{
			GameObject asset = m_resources[resourceName];
			GameObject meshgo = Instantiate(asset) as GameObject;
            // The resource name becomes the pool key in ReturnMesh.
            meshgo.name = resourceName;
			asset = null;

			return meshgo;
		}
	}

	public void ReturnMesh(GameObject meshgo)
	{
		if (meshgo == null)
		{
			return;
		}

		meshgo.transform.parent = null;
		meshgo.SetActiveRecursively(false);
		string assetname = meshgo.name;

		if (!m_cachedInstances.ContainsKey(assetname))
		{
			m_cachedInstances.Add(assetname, new List<GameObject>());
		}

		m_cachedInstances[assetname].Add(meshgo);
	}

	void Start()
	{
	}

	/// <summary>
	/// Invokes the callback once and clears it, so later calls do nothing until it is assigned
	/// again.
	/// </summary>
	public void SetupExisting()
	{
		if (m_existingObjectDel != null)
		{
			m_existingObjectDel();
			m_existingObjectDel = null;
		}
	}
}
