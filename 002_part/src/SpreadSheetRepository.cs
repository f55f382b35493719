/*
 * Serves the game's spreadsheet text assets through static string properties. Each getter returns
 * its static cache if that cache has been set. Otherwise it reads the matching TextAsset from the
 * singleton instance and runs it through JALVANEXCrypt.ValidateFileHash, giving an empty string on
 * failure. Getter results are never stored; only the setters fill a cache, and the Need*
 * properties report which caches are still empty.
 */
using System.Security.Cryptography;
using UnityEngine;

public class SpreadSheetRepository : SingletonResource<SpreadSheetRepository>
{
	public TextAsset m_items;
	public TextAsset m_attributes;
	public TextAsset m_rarities;
	public TextAsset m_affected_stats;
	public TextAsset m_level_stats;
	public TextAsset m_player_stats;
	public TextAsset m_missions;
	public TextAsset m_achievements;
	public TextAsset m_progression;

	/// <summary>
	/// These caches are shared by all callers. string.Empty marks a cache as not set, so an empty
	/// value cannot itself be cached.
	/// </summary>
	private static string s_itemsString = string.Empty;
	private static string s_attributesString = string.Empty;
	private static string s_raritiesString = string.Empty;
	private static string s_affected_statsString = string.Empty;
	private static string s_player_statsString = string.Empty;
	private static string s_level_statsString = string.Empty;
	private static string s_missionsString = string.Empty;
	private static string s_achievementsString = string.Empty;
	private static string s_progressionString = string.Empty;

	/// <summary>
	/// ValidateFileHash works on a local copy passed by ref, and whatever it leaves in that copy is
	/// returned. A failure is logged with the asset name and reported as an empty string.
	/// </summary>
	private static string ValidatedString(string in_string, string which)
	{
		string s = in_string;

		if( JALVANEXCrypt.ValidateFileHash(ref s) == false )
		{
			Debug.LogError(which + " failed validation" );
			return string.Empty;
		}
		return s;

	}

	public static string Items
	{
		get { 

			// While the cache is empty, every get reads and validates the asset again. Assigning
			// the property stores the text so later gets skip validation, and assigning
			// string.Empty restores the asset path.
			return (s_itemsString != string.Empty) ? 
				s_itemsString : 
				ValidatedString(SingletonResource<SpreadSheetRepository>.Instance.m_items.text,SingletonResource<SpreadSheetRepository>.Instance.m_items.name); ;

		}	
		set { s_itemsString = value; }	
	}

	public static string Attributes	
	{
		get { 
			
			return (s_attributesString != string.Empty) ? 
			  s_attributesString : 
			  ValidatedString(SingletonResource<SpreadSheetRepository>.Instance.m_attributes.text,SingletonResource<SpreadSheetRepository>.Instance.m_attributes.name); ;
		}
		set { s_attributesString = value; }	
	}

	public static string Rarities	
	{
		get { 

			return (s_raritiesString != string.Empty) ? 
				 s_raritiesString : 
				 ValidatedString(SingletonResource<SpreadSheetRepository>.Instance.m_rarities.text,SingletonResource<SpreadSheetRepository>.Instance.m_rarities.name); ;
		}
		set { s_raritiesString = value; }	
	}

	public static string AffectedStats	
	{
		get {

			return (s_affected_statsString != string.Empty) ? 
				s_affected_statsString : 
				ValidatedString(SingletonResource<SpreadSheetRepository>.Instance.m_affected_stats.text,SingletonResource<SpreadSheetRepository>.Instance.m_affected_stats.name); ;
		}
		set { s_affected_statsString = value; }	
	}

	public static string PlayerStats
	{
		get { 

			return (s_player_statsString != string.Empty) ? 
				s_player_statsString : 
				ValidatedString(SingletonResource<SpreadSheetRepository>.Instance.m_player_stats.text,SingletonResource<SpreadSheetRepository>.Instance.m_player_stats.name); ;
		}
		set { s_player_statsString = value; }	
	}

	public static string LevelStats
	{
		get { 

			return (s_level_statsString != string.Empty) ? 
				s_level_statsString : 
				ValidatedString(SingletonResource<SpreadSheetRepository>.Instance.m_level_stats.text,SingletonResource<SpreadSheetRepository>.Instance.m_level_stats.name); ;
		}
		set { s_level_statsString = value; }	
	}

	public static string Missions
	{
		get
		{
			return (s_missionsString != string.Empty) ?
				s_missionsString :
				ValidatedString(SingletonResource<SpreadSheetRepository>.Instance.m_missions.text, SingletonResource<SpreadSheetRepository>.Instance.m_missions.name); ;
		}
		set { s_missionsString = value; }
	}

	public static string Achievements
	{
		get
		{
			return (s_achievementsString != string.Empty) ?
				s_achievementsString :
				ValidatedString(SingletonResource<SpreadSheetRepository>.Instance.m_achievements.text, SingletonResource<SpreadSheetRepository>.Instance.m_achievements.name); ;
		}
		set { s_achievementsString = value; }
	}

	public static string Progression
	{
		get
		{
			return (s_progressionString != string.Empty) ?
				s_progressionString :
				ValidatedString(SingletonResource<SpreadSheetRepository>.Instance.m_progression.text, SingletonResource<SpreadSheetRepository>.Instance.m_progression.name); ;
		}
		set { s_progressionString = value; }
	}

	/// <summary>
	/// Stays true until all four item caches (items, attributes, rarities, affected stats) have
	/// been set to non-empty text.
	/// </summary>
	public static bool NeedItemAssets
	{
		get { 

			return s_affected_statsString == string.Empty || s_raritiesString == string.Empty || s_attributesString == string.Empty || s_itemsString == string.Empty;
		}
	}

	/// <summary>
	/// Each of these checks only its own cache, so it reports true even though the getter can still
	/// read the asset; it turns false once the matching setter receives non-empty text.
	/// </summary>
	public static bool NeedLevelAsset
	{
		get { 

			return s_level_statsString == string.Empty; 
		}
	}

	public static bool NeedPlayerAsset
	{
		get { 
		
			return s_player_statsString == string.Empty; 
		}
	}

	public static bool NeedMissionsAsset
	{
		get
		{
			return s_missionsString == string.Empty;
		}
	}

	public static bool NeedAchievementsAsset
	{
		get
		{
			return s_achievementsString == string.Empty;
		}
	}

	public static bool NeedProgressionAsset
	{
		get
		{
			return s_progressionString == string.Empty;
		}
	}

}
