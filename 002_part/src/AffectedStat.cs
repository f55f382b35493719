/*
 * Loads one AffectedStat record per Stat from the AffectedStats spreadsheet and parses bonus
 * strings shaped like "Stat|min|max;Stat|min|max" into per-stat ranges. InitializeAffectedStat
 * must run first, because it creates s_stats and s_statComparer, which every lookup and every
 * dictionary made here use. Both ParseStats overloads split on ';' and pass each entry to
 * ParseStat. ParseStat adds the entry's range onto any range already stored for that stat and
 * rolls a value inside it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using System.Globalization;
using System.Text.RegularExpressions;

public class AffectedStat
{
	public enum Stat
	{
		INVALID = -1,
		HEALTH = 0,
		HEALTH_REGEN,
		SPEED,
		ENEMY_SPEED,
		COIN_VALUE,
		POWERUP_SPAWN_RATE,
		ZOMBIE_SPAWN_RATE,
		CIVILIAN_SPAWN_RATE,
		COIN_SPAWN_RATE,
		SCORE,
		MAGNETISM,
		KNOCKBACK_RESISTANCE,
		TIME,
		GIANT_CHANCE,
		GIANT_DMG,
		GIANT_SPEED,
		NUM_STATS
	}
	
	public Stat MyStat
	{
		get;
		private set;
	}
	
	public LocalizedString Name
	{
		get;
		private set;
	}
	
	public LocalizedString Desc
	{
		get;
		private set;
	}
	
	public bool IsPositiveStat
	{
		get;
		private set;
	}
	
	/// <summary>
	/// Replacing its matches with an empty string removes every whitespace character, so " speed |
	/// 2 " becomes "speed|2" before it is parsed.
	/// </summary>
	public static Regex stripSpaces = new Regex(@"\s");
	
	private static IndexedDictionary<Stat, AffectedStat> s_stats;
	
	public AffectedStat()
	{
		
	}
	
	public static AffectedStat GetAffectedStat(string str)
	{
		Stat s = ParseStatName (str);
		if (s != Stat.INVALID)
			return GetAffectedStat (s);
		return null;
	}
	
	public static AffectedStat GetAffectedStat(Stat s)
	{
		AffectedStat rtval;
		if (s_stats.TryGetValue (s, out rtval))
			return rtval;
		return null;
	}

    public static StatComparer s_statComparer
    {
        get;
        private set;
    }
	
	/// <summary>
	/// The match ignores case, so "speed" and "SPEED" both give Stat.SPEED; an unknown name is
	/// logged and returns INVALID instead of throwing.
	/// </summary>
	public static Stat ParseStatName(string str)
	{
		try
		{
			return (Stat) Enum.Parse(typeof(Stat), str, true);
		}
		catch (ArgumentException)
		{
			Debug.LogError("Invalid Affected Stat: " + str);
			return Stat.INVALID;
		}
	}
	
	private static bool s_initialized = false;
	/// <summary>
	/// A second call logs a warning and builds new s_stats and s_statComparer objects, so
	/// AffectedStat objects handed out earlier are no longer the stored ones. Rows whose Stat
	/// column doesn't parse are skipped.
	/// </summary>
	public static void InitializeAffectedStat()
	{
		if (s_initialized)
		{
			Debug.LogWarning("Reinitializing affectedstat","game");
		}
		s_initialized = true;
		List<KapiNode> CSVRows = CSVParser.LoadCSV(SpreadSheetRepository.AffectedStats);
		s_statComparer = new StatComparer ();
		s_stats = new IndexedDictionary<Stat, AffectedStat>(s_statComparer);
		for (int i = 0; i < CSVRows.Count; i++)
		{
			KapiNode n = CSVRows[i];
			
			Stat s = ParseStatName(stripSpaces.Replace (n["Stat"].AsString(),string.Empty));
			if (s != Stat.INVALID)
			{
				AffectedStat stat = new AffectedStat();
				stat.MyStat = s;
				stat.Name = new LocalizedString(n["Name"].AsString());
				stat.Desc = new LocalizedString(n["Description"].AsString());
				stat.IsPositiveStat = !n["IsNegative"].AsBool();
				
				s_stats.Add(s,stat);
			}
		}
	}
	
	/// <summary>
	/// Fills stats with one rolled value per entry, not with ranges; the min and max dictionaries
	/// are local and thrown away. A repeated stat's range is added onto the earlier one before
	/// rolling, and the later roll replaces the earlier value. For example, "Speed|1;Speed|2" rolls
	/// 1, then rolls in 3..3 and stores 3.
	/// </summary>
	public static void ParseStats(string s, ref IndexedDictionary<AffectedStat.Stat,float> stats)
	{
		
		if (stats == null)
		{
			stats = new IndexedDictionary<AffectedStat.Stat, float>(s_statComparer);
		}
		IndexedDictionary<AffectedStat.Stat, float> discarded_min = new IndexedDictionary<AffectedStat.Stat, float>(s_statComparer);
		IndexedDictionary<Stat, float> discarded_max = new IndexedDictionary<Stat, float>(s_statComparer);
		string[] pairs = s.Split(new char[]{';'}, StringSplitOptions.RemoveEmptyEntries);
		for (int i = 0; i < pairs.Length; i++)
		{
			AffectedStat stat;
			float val;
			ParseStat (pairs[i],ref discarded_min, ref discarded_max, out stat, out val);
			if (stat != null)
				stats[stat.MyStat] = val;
		}
	}
	
	/// <summary>
	/// Draws without replacement, so the stats are distinct; the list has min(num, loaded stat
	/// count) entries and is empty when num is 0 or less.
	/// </summary>
	public static List<AffectedStat.Stat> GenerateRandomStatsForUnique(int num)
	{
		List<AffectedStat.Stat> rval = new List<Stat>();
		List<AffectedStat.Stat> candidates = new List<Stat>();
		for (int i = 0; i < s_stats.Count; i++)
		{
			candidates.Add(s_stats.GetPairAtIndex(i).Key);
		}
		for (int i = 0; i < num && i < s_stats.Count; i++)
		{
			int index = UnityEngine.Random.Range(0,candidates.Count);
			Stat s = candidates[index];
			rval.Add (s);
			candidates.RemoveAt(index);
		}
		return rval;
		
	}
	
	/// <summary>
	/// Each listed stat gets 0.15..0.25, or -0.25..-0.15 for a negative stat, added onto any
	/// existing range: a positive stat at min 0.1, max 0.2 ends at 0.25 and 0.45. Every listed stat
	/// must be loaded, because GetAffectedStat's result is dereferenced.
	/// </summary>
	public static void RandomStatBonuses(ref IndexedDictionary<AffectedStat.Stat,float> min, ref IndexedDictionary<AffectedStat.Stat,float> max, List<Stat> stats)
	{
		if (min == null)
		{
			min = new IndexedDictionary<AffectedStat.Stat, float>(s_statComparer);
		}
		if (max == null)
		{
			max = new IndexedDictionary<AffectedStat.Stat, float>(s_statComparer);
		}
		for (int i = 0; i < stats.Count; i++)
		{
			AffectedStat.Stat s = stats[i];
			float cmin = .15f;
			float cmax = .25f;
			if (!GetAffectedStat(s).IsPositiveStat)
			{
				cmin = -.25f;
				cmax = -.15f;
			}
			float existingBonus;
			if (min.TryGetValue(s, out existingBonus)) {                                                                         
				cmin += existingBonus;
			}
			min[s] = cmin;
			if (max.TryGetValue(s, out existingBonus))
			{
				cmax += existingBonus;
			}
			max[s] = cmax;
		}
	}
	
	public static void ParseStats(string s, ref IndexedDictionary<AffectedStat.Stat,float> min, ref IndexedDictionary<AffectedStat.Stat,float> max)
	{
		if (min == null)
		{
			min = new IndexedDictionary<AffectedStat.Stat, float>(s_statComparer);
		}
		if (max == null)
		{
			max = new IndexedDictionary<AffectedStat.Stat, float>(s_statComparer);
		}

		string[] pairs = s.Split(new char[]{';'}, StringSplitOptions.RemoveEmptyEntries);
		for (int i = 0; i < pairs.Length; i++)
		{
			ParseStat (pairs[i],ref min, ref max);
		}
	}
	private static void ParseStat(string s, ref IndexedDictionary<AffectedStat.Stat,float> min, ref IndexedDictionary<AffectedStat.Stat,float> max)
	{
		float randVal;
		AffectedStat stat;
		ParseStat (s, ref min, ref max, out stat, out randVal);
	}
	
	/// <summary>
	/// Example: " Speed | 0.3 | 0.1 " strips to "Speed|0.3|0.1", the bounds swap to 0.1..0.3, any
	/// stored SPEED range is added on, and the roll uses the sum. "Speed|0.2" gives min = max =
	/// 0.2. A lone "Speed" stores nothing and leaves randVal at 0.
	/// </summary>
	private static void ParseStat(string s, ref IndexedDictionary<AffectedStat.Stat,float> min, ref IndexedDictionary<AffectedStat.Stat,float> max, out AffectedStat stat, out float randVal)
	{
		string[] pair = stripSpaces.Replace(s,string.Empty).Split(new char[]{'|'}, StringSplitOptions.RemoveEmptyEntries);
		stat = GetAffectedStat (pair[0]);
		randVal = 0;
		if (stat == null)
			return;
		float minVal =0;
		float maxVal = 0;
		if (pair.Length > 1)
		{
			// A min that doesn't parse counts as 0; a max that doesn't parse falls back to min,
			// which collapses the range to one value.
			if (!float.TryParse(pair[1],NumberStyles.Float,CultureInfo.InvariantCulture,out minVal))
			{
				minVal = 0;
			}
			maxVal = minVal;
		}
		
		if (pair.Length > 2)
		{
			if(!float.TryParse(pair[2],NumberStyles.Float,CultureInfo.InvariantCulture,out maxVal))
			{
				maxVal = minVal;
			}
		}
		if (minVal > maxVal)
		{
			float t = minVal;
			minVal = maxVal;
			maxVal = t;
		}
		if (minVal != 0 || maxVal != 0)
		{
			float existingBonus;
			if (min.TryGetValue(stat.MyStat,out existingBonus)) {
				minVal += existingBonus;
			}
			min[stat.MyStat] = minVal;
			if (max.TryGetValue(stat.MyStat,out existingBonus))
			{
				maxVal += existingBonus;
			}
			max[stat.MyStat] = maxVal;
			
			randVal = UnityEngine.Random.Range(minVal,maxVal);
		}
	}
}

/// <summary>
/// Equality comparer for the Stat keys of every IndexedDictionary built in AffectedStat: two keys
/// are equal only when they are the same value, and the hash is the enum's own.
/// </summary>
public class StatComparer : IEqualityComparer<AffectedStat.Stat>
{
	public bool Equals(AffectedStat.Stat x, AffectedStat.Stat y)
	{
		return x == y;
	}
	
	public int GetHashCode(AffectedStat.Stat obj)
	{
		return obj.GetHashCode();
	}
}
