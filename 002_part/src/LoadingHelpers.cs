/*
 * Logs what Unity currently has loaded and switches scenes through a level named "empty" so the
 * old scene, several singletons and their assets can be released before the target level loads.
 * Each Print method gathers objects through one of Unity's find calls, sorts them by name and logs
 * them. LoadThroughEmptyLevel_impl runs as a coroutine on this component. It loads the empty level
 * and forces garbage collection, then destroys four singletons and runs the registered static
 * cleanup delegate. It then unloads unused assets twice around a second empty load, loads the
 * requested level and destroys its own GameObject.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;

public class LoadingHelpers : MonoBehaviour
{

	public delegate void StaticCleanupDelegate();
	
	/// <summary>
	/// Hook for other code to clear its own static state. It is invoked once during a level switch
	/// and then reset to null, so handlers must be registered again before each switch.
	/// </summary>
	public static StaticCleanupDelegate m_staticCleanupDel = null;

    /// <summary>
    /// Walks each GameObject up through its transform parents to the top and logs each distinct
    /// root once. FindObjectsOfTypeAll also returns objects that are not part of the loaded scene,
    /// so roots left over from earlier scenes appear here.
    /// </summary>
    private void PrintDestroyedAndUndeletedRoots()
    {
        List<GameObject> objs = new List<GameObject>();

        GameObject[] allObjectsArray = Resources.FindObjectsOfTypeAll( typeof( GameObject ) ) as GameObject[];
        List<GameObject> allObjects = new List<GameObject>(allObjectsArray);
        allObjects.Sort(delegate(GameObject g1, GameObject g2) { return g1.name.CompareTo(g2.name); });
        Debug.Log("PrintDestroyedAndUndeletedRoots " + allObjects.Count);
        int n = 0;
        foreach (GameObject go in allObjects)
        {
            GameObject p = go;
            while (p.transform.parent != null)
            {
                p = p.transform.parent.gameObject;
            }

            if (!objs.Contains( p ))
            {
                objs.Add(p);
            }
        }

        n = 0;
        foreach (GameObject go in objs)
        {
            Debug.LogWarning("root " + (n++) + " " + go.name );
        }
    }


    /// <summary>
    /// Same listing as the one above, but without walking up to the root, so every GameObject found
    /// is logged once.
    /// </summary>
    private void PrintDestroyedAndUndeletedObjects()
    {
        List<GameObject> objs = new List<GameObject>();

        GameObject[] allObjectsArray = Resources.FindObjectsOfTypeAll(typeof(GameObject)) as GameObject[];
        List<GameObject> allObjects = new List<GameObject>(allObjectsArray);
        allObjects.Sort(delegate(GameObject g1, GameObject g2) { return g1.name.CompareTo(g2.name); });
        Debug.Log("PrintDestroyedAndUndeletedRoots " + allObjects.Count);
        int n = 0;
        foreach (GameObject go in allObjects)
        {
            GameObject p = go;

            if (!objs.Contains(p))
            {
                objs.Add(p);
            }
        }

        n = 0;
        foreach (GameObject go in objs)
        {
            Debug.LogWarning("root " + (n++) + " " + go.name);
        }
    }


    private void PrintAllObjectsOfType( Type t )
    {
        // FindObjectsOfType returns only active loaded objects, so inactive objects and assets of
        // type t are not counted.
        UnityEngine.Object[] allObjectsArray = UnityEngine.Object.FindObjectsOfType( t );
        List<UnityEngine.Object> allObjects = new List<UnityEngine.Object>(allObjectsArray);
        allObjects.Sort(delegate(UnityEngine.Object g1, UnityEngine.Object g2) { return g1.name.CompareTo(g2.name); });

        Debug.Log("PrintAllObjectsOfType(" + t + ") " + allObjects.Count);
        int n = 0;
        foreach (UnityEngine.Object g in allObjects)
        {
            Debug.Log( n++ + " ##" + g.name + "## type:" + g.GetType() );
        }
    }


    private void PrintAllGameObjects()
    {
        GameObject [] allObjectsArray = UnityEngine.Object.FindObjectsOfType( typeof( GameObject ) ) as GameObject[];
        List<GameObject> allObjects = new List<GameObject>(allObjectsArray);
        allObjects.Sort(delegate(GameObject g1, GameObject g2) { return g1.name.CompareTo(g2.name); });

        Debug.Log("PrintAllGameObjects " + allObjects.Count);
        int n =0 ;
        foreach ( GameObject g in allObjects ) 
        {
            Debug.Log( n++ + " " + g.name);
        }
    }
    
    private void PrintAllTextures()
    {
        // The first count includes texture assets and the second counts only scene objects, so
        // comparing the two shows textures held outside the scene.
        Texture [] allObjectsArray = UnityEngine.Object.FindObjectsOfTypeIncludingAssets( typeof( Texture ) ) as Texture[];
        
        Debug.Log("SuperDeleteTextures 1 " + allObjectsArray.Length);
        foreach ( Texture g in allObjectsArray ) 
        {
            Debug.Log( g.name);
        }
        Texture [] xarray = UnityEngine.Object.FindSceneObjectsOfType( typeof( Texture ) ) as Texture[];
        Debug.Log("SuperDeleteTextures 2 " + xarray.Length );
    }


    /// <summary>
    /// Must be run with StartCoroutine: it collects twice, waits one frame, then collects once
    /// more.
    /// </summary>
    public static IEnumerator SimpleCleanup()
    {
        System.GC.Collect();
        System.GC.Collect();
        yield return 1;
        System.GC.Collect();
    }

	protected IEnumerator LoadThroughEmptyLevel_impl( string lvl )
	{
        yield return Application.LoadLevelAsync( "empty" );
        yield return 1; yield return 1;

        System.GC.Collect();
        System.GC.Collect();
        yield return 1; yield return 1;

        // These run after the old scene is gone and before UnloadUnusedAssets, so assets that only
        // these singletons still referenced can be released by the unload below.
        SingletonResource<InfectedObjectCatalogue>.StaticDestroy();
        SingletonResource<GameConfig>.StaticDestroy();
        SingletonResource<UnitAssetRegistry>.StaticDestroy();
        MonoSingleton<NavMesh>.StaticDestroy();

        if ( m_staticCleanupDel != null )
        {
        	m_staticCleanupDel();
        	// Cleared after the call so the next level switch does not run the same handlers
        	// again.
        	m_staticCleanupDel = null;
        }

        System.GC.Collect();
        System.GC.Collect();
        yield return 1; yield return 1;

        Resources.UnloadUnusedAssets();
        // A second empty load, with another collection and unload after it, releases assets freed
        // by the steps above before the real level loads.
        yield return Application.LoadLevelAsync("empty");
        yield return 1; yield return 1;
        yield return 1; yield return 1;

        System.GC.Collect();
        System.GC.Collect();
        yield return 1; yield return 1;

        Resources.UnloadUnusedAssets();
        yield return 1; yield return 1;

        yield return Application.LoadLevelAsync( lvl );

        // Runs only after the target level has finished loading; if this object were destroyed by
        // the load, the coroutine would stop before reaching here.
        GameObject.Destroy( gameObject );
	}
}
