using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Extension methods on the collections the project passes around.
/// </summary>
public static class JALVANEXExtensions
{
	private static System.Random s_random = new System.Random();

	/// <summary>
	/// Removes, in place, the entries that are null or destroyed. With bInactiveToo it also removes
	/// those whose GameObject is inactive (returned to a pool or switched off): like destroyed
	/// ones, they never send a trigger exit.
	/// </summary>
	public static void RemoveNulls<T>(this List<T> list, bool bInactiveToo = false) where T : Object
	{
		list.RemoveAll(delegate(T item)
		{
			if (item == null)
			{
				return true;
			}
			GameObject go = item as GameObject;
			if (go == null && item is Component)
			{
				go = (item as Component).gameObject;
			}
			return bInactiveToo && go != null && !go.activeInHierarchy;
		});
	}

	/// <summary>
	/// Shuffles the list in place (Fisher-Yates), drawing from UnityEngine.Random when bUnityRandom
	/// is set (so a seeded run repeats) and from a System.Random otherwise.
	/// </summary>
	public static void Shuffle<T>(this List<T> list, bool bUnityRandom)
	{
		for (int i = list.Count - 1; i > 0; --i)
		{
			int j = bUnityRandom ? Random.Range(0, i + 1) : s_random.Next(i + 1);
			T tmp = list[i];
			list[i] = list[j];
			list[j] = tmp;
		}
	}

	/// <summary>
	/// The dictionary as JSON text (JALVANEX_MiniJSON.Json.Serialize).
	/// </summary>
	public static string toJson(this Dictionary<string, object> dict)
	{
		return JALVANEX_MiniJSON.Json.Serialize(dict);
	}
}
