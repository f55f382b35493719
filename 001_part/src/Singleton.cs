/// <summary>
/// The one instance of a plain (non-Unity) class, made with new T() on first use.
/// </summary>
public class Singleton<T> where T : class, new()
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
	/// True once the instance has been made. Never creates one.
	/// </summary>
	public static bool Exists()
	{
		return s_instance != null;
	}

	public static void CreateInstance()
	{
		if (s_instance == null)
		{
			s_instance = new T();
		}
	}
}
