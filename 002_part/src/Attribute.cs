/*
 * Loads attributes from the Attributes spreadsheet, indexes them by name and groups them by
 * rarity, so one can be drawn at random for a given rarity. Each attribute wraps a StatBonus built
 * from its row, and the three Generate methods just forward to it. InitializeAttribute must run
 * before GetAttribute or GetRandomAttribute, because they read the static tables it creates.
 */
using UnityEngine;
using System.Collections.Generic;

public class Attribute {
	
	
	public int Id
	{
		get;
		private set;
	}
	
	public LocalizedString Name
	{
		get;
		private set;
	}
	
	public Rarity MyRarity
	{
		get;
		private set;
	}
	
	public float ValueMultiplier
	{
		get;
		private set;
	}
	
	private StatBonus MyBonus
	{
		get;
		set;
	}
	
	private static IndexedDictionary<Rarity, List<Attribute>> s_rarityToAttributes;
	
	/// <summary>
	/// A null rarity is treated as COMMON; a rarity with no loaded attributes returns null.
	/// </summary>
	public static Attribute GetRandomAttribute(Rarity r)
	{
		if (r == null)
		{
			r = Rarity.GetRarity(RarityIndex.COMMON);
		}
		List<Attribute> attribs;
		if (s_rarityToAttributes.TryGetValue(r, out attribs))
		{
			if (attribs == null || attribs.Count == 0)
				return null;
			return attribs[UnityEngine.Random.Range(0,attribs.Count)];
		}
		return null;
	}
	
	private static IndexedDictionary<string, Attribute> s_attributes = null;
	
	public static Attribute GetAttribute(string name)
	{
		Attribute rval;
		if (s_attributes.TryGetValue (name, out rval))
			return rval;
		return null;
	}
	
	public float GenerateStatBonus(AffectedStat.Stat s, System.Random r)
	{
		return MyBonus.GenerateStatBonus(s,r);
	}
	
	public void GenerateNewBonuses(ref IndexedDictionary<AffectedStat.Stat,float> existingBonuses, System.Random r)
	{
		MyBonus.GenerateNewBonuses(ref existingBonuses, r);
	}
	
	public void GenerateRandomNewBonuses(ref IndexedDictionary<AffectedStat.Stat, float> existingBonuses, System.Random r, List<AffectedStat.Stat> stats )
	{
		MyBonus.GenerateRandomNewBonuses(ref existingBonuses, r,stats);
	}
	
	private static bool s_initialized = false;
	/// <summary>
	/// A row is skipped if its name is blank once whitespace is removed, or if its rarity is
	/// unknown. Id is the row index, so skipped rows leave gaps in the Ids.
	/// </summary>
	public static void InitializeAttribute()
	{
		if (s_initialized)
		{
			Debug.LogWarning("Reinitializing Attribute","game");
		}
		s_initialized = true;
		List<KapiNode> CSVRows = CSVParser.LoadCSV(SpreadSheetRepository.Attributes);
		s_attributes = new IndexedDictionary<string, Attribute>();
		s_rarityToAttributes = new IndexedDictionary<Rarity, List<Attribute>>();
		
		for (int i = 0; i < CSVRows.Count; i++)
		{
			KapiNode n = CSVRows[i];
			
			string name = n["Name"].AsString();
			if (string.IsNullOrEmpty(AffectedStat.stripSpaces.Replace(name,string.Empty)))
				continue;
			Rarity r = Rarity.GetRarity(AffectedStat.stripSpaces.Replace(n["Rarity"].AsString(),string.Empty));
			if (r == null)
				continue;
			Attribute attr = new Attribute();
			attr.Id = i;
			attr.Name = new LocalizedString(name);
			attr.MyRarity = r;
			attr.ValueMultiplier = n["ValueMultiplier"].AsFloat();
			// The row named exactly "Unique" gets a StatBonus built without its Stats column.
			if (name == "Unique")
			{
				attr.MyBonus = new StatBonus(name + "(Attribute)");
			}
			else
			{
				attr.MyBonus = new StatBonus (n["Stats"].AsString(), name + "(Attribute)");
			}
			
			// Keyed by the name string as written in the row, whitespace included, so GetAttribute
			// needs that exact string.
			s_attributes.Add(attr.Name.m_string,attr);
			
			List<Attribute> attribs;
			if (!s_rarityToAttributes.TryGetValue(r, out attribs))
			{
				attribs = new List<Attribute>();
				s_rarityToAttributes.Add(r, attribs);
			}
			attribs.Add(attr);
		}
	}
}
