using UnityEngine;

/// <summary>
/// The one instance of T, made from the Resources prefab named after T and kept across scene
/// loads. CreateInstance (or the first read of Instance) instantiates the prefab; StaticDestroy
/// removes the instance so that the next use loads a fresh copy.
/// </summary>
public class SingletonResource<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T s_instance;

	public static T Instance
	{
		get
		{
			// A copy that is still in its own Awake (or one placed in the scene) is found rather
			// than loaded a second time.
			if (s_instance == null)
			{
				s_instance = FindObjectOfType(typeof(T)) as T;
			}
			CreateInstance();
			return s_instance;
		}
	}

	/// <summary>
	/// True while the instance is alive. Never creates one.
	/// </summary>
	public static bool Exists()
	{
		return s_instance != null;
	}

	/// <summary>
	/// Instantiates the prefab if there is no live instance. A missing prefab is logged and leaves
	/// the instance null.
	/// </summary>
	public static void CreateInstance()
	{
		if (s_instance != null)
		{
			return;
		}

		Object prefab = Resources.Load(typeof(T).Name);
		if (prefab == null)
		{
			Debug.LogError("No resource prefab " + typeof(T).Name);
			return;
		}

		GameObject go = Instantiate(prefab) as GameObject;
		DontDestroyOnLoad(go);
		s_instance = go.GetComponent<T>();
	}

	/// <summary>
	/// Destroys the instance's GameObject (at the end of the frame) and forgets it.
	/// </summary>
	public static void StaticDestroy()
	{
		if (s_instance != null)
		{
			Destroy(s_instance.gameObject);
		}
		s_instance = null;
	}
}
