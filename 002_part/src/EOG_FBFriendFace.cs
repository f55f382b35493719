using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One face on the end-of-day results screen. The player's social friends who were saved as
/// civilians in the run are remembered here, in the order they were saved; each face shows the
/// picture and name of the saved friend at its index, and hides when fewer friends were saved.
/// </summary>
public class EOG_FBFriendFace : MonoBehaviour
{
	public int m_friendIndex;		// which saved friend this face shows, 0 for the first
	public UITexture m_picture;
	public UILabel m_nameLabel;

	private static List<string> s_savedIDs = new List<string>();
	private static List<string> s_savedNames = new List<string>();
	private static LevelSetup s_savedInLevel;	// the level the friends were saved in

	private string m_shownID;

	/// <summary>
	/// Two civilians can be given the same friend; the friend is remembered once.
	/// </summary>
	public static void AddSavedFriend(string id, string name)
	{
		StartOverInNewLevel();
		if (!s_savedIDs.Contains(id))
		{
			s_savedIDs.Add(id);
			s_savedNames.Add(name);
		}
	}

	public static int HowManySavedFriends()
	{
		StartOverInNewLevel();
		return s_savedIDs.Count;
	}

	/// <summary>
	/// The run is the level being played: a new level (the next day, or the day played again)
	/// starts the list over.
	/// </summary>
	private static void StartOverInNewLevel()
	{
		LevelSetup level = MonoSingleton<LevelSetup>.Exists() ? MonoSingleton<LevelSetup>.Instance : null;
		if (level != null && level != s_savedInLevel)
		{
			s_savedIDs.Clear();
			s_savedNames.Clear();
			s_savedInLevel = level;
		}
	}

	/// <summary>
	/// Shows this face's friend, fetching the picture when the friend changed, or hides the face.
	/// </summary>
	public void UpdateFriend()
	{
		bool bHasFriend = m_friendIndex < HowManySavedFriends();
		gameObject.SetActive(bHasFriend);
		if (bHasFriend)
		{
			m_nameLabel.text = s_savedNames[m_friendIndex];
			if (m_shownID != s_savedIDs[m_friendIndex])
			{
				m_shownID = s_savedIDs[m_friendIndex];
				StartCoroutine(LoadPicture(m_shownID));
			}
		}
	}

	/// <summary>
	/// A picture that cannot be fetched (no connection) leaves the face as it is.
	/// </summary>
	private IEnumerator LoadPicture(string id)
	{
		WWW www = new WWW(AutoCreatedSingleton<JALVANEXFacebook>.Instance.GetPictureURL(id));
		yield return www;
		if (string.IsNullOrEmpty(www.error) && id == m_shownID)
		{
			m_picture.material = new Material(m_picture.material);
			m_picture.material.mainTexture = www.texture;
		}
	}
}
