using UnityEngine;

/// <summary>
/// The one instance of T, made on first use: reading Instance (or calling CreateInstance) with no
/// live instance creates a GameObject named after T with a T on it. Awake registers the instance
/// (subclasses call base.Awake()) and keeps its GameObject across scene loads.
/// </summary>
public class AutoCreatedSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T s_instance;

	public static T Instance
	{
		get
		{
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
	/// Creates the instance if there is none alive (a destroyed one compares equal to null).
	/// </summary>
	public static void CreateInstance()
	{
		if (s_instance == null)
		{
			// AddComponent runs Awake, which registers the instance already.
			s_instance = new GameObject(typeof(T).Name).AddComponent<T>();
		}
	}

	protected virtual void Awake()
	{
		s_instance = this as T;
		DontDestroyOnLoad(gameObject);
	}

	/// <summary>
	/// Sent by the engine when the application quits. Nothing to do here; subclasses override it
	/// and call the base.
	/// </summary>
	public virtual void OnApplicationQuit()
	{
	}
}
