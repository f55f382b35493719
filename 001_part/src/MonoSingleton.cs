using UnityEngine;

/// <summary>
/// The one instance of T in the scene, reachable statically. Awake registers it (subclasses call
/// base.Awake()); until then Instance looks it up in the scene. StaticDestroy removes it.
/// </summary>
public class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T s_instance;

	public static T Instance
	{
		get
		{
			// A destroyed instance compares equal to null, so it is looked up again.
			if (s_instance == null)
			{
				s_instance = FindObjectOfType(typeof(T)) as T;
			}
			return s_instance;
		}
	}

	/// <summary>
	/// True while a registered instance is alive. Never looks one up or creates one.
	/// </summary>
	public static bool Exists()
	{
		return s_instance != null;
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

	protected virtual void Awake()
	{
		s_instance = this as T;
	}
}
