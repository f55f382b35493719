using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One face on the end-of-day results screen. The player's social friends who were saved as
/// civilians in the run are remembered here, in the order they were saved; each face shows the
/// saved friend at its index and hides when fewer friends were saved.
/// </summary>
public class EOG_FBFriendFace : MonoBehaviour
{
	public int m_friendIndex;		// which saved friend this face shows, 0 for the first
	public UILabel m_nameLabel;

	private static List<string> s_savedIDs = new List<string>();
	private static List<string> s_savedNames = new List<string>();

	/// <summary>
	/// Two civilians can be given the same friend; the friend is remembered once.
	/// </summary>
	public static void AddSavedFriend(string id, string name)
	{
		if (!s_savedIDs.Contains(id))
		{
			s_savedIDs.Add(id);
			s_savedNames.Add(name);
		}
	}

	public static int HowManySavedFriends()
	{
		return s_savedIDs.Count;
	}

	/// <summary>
	/// Shows this face's friend, or hides the face when no friend was saved for it.
	/// </summary>
	public void UpdateFriend()
	{
		bool bHasFriend = m_friendIndex < s_savedIDs.Count;
		gameObject.SetActive(bHasFriend);
		if (bHasFriend)
		{
			m_nameLabel.text = s_savedNames[m_friendIndex];
		}
	}
}
