/*
 * Loads rarity tiers from a CSV spreadsheet into a static table keyed by lowercased name and
 * addressable by index, then picks a random tier weighted by each tier's Chance. InitializeRarity
 * must run before any Roll or GetRarity call, because those read s_rarities. The Roll overloads
 * filter the table by id range and take the modifier from PlayerTier.ItemModifier by default, then
 * hand the list to the list-based Roll.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class Rarity
{
    static IndexedDictionary<string, Rarity> s_rarities = null;
    static bool s_initialized;

    public bool ShouldDisplay { get; private set; }

    public int Id { get; private set; }
    public LocalizedString Name { get; private set; }
    public float Chance { get; private set; }
    public Color Color { get; private set; }

    public static Rarity Roll(List<Rarity> possibilities, float modifier)
    {
        if (possibilities == null || possibilities.Count == 0)
        {
            return null;
        }
        // Sorts the caller's list in place, highest Chance first, so the cumulative scan below
        // meets the most likely tiers first.
        possibilities.Sort((x, y) => y.Chance.CompareTo(x.Chance));

        float chanceMax = 0f;
        for (int i = 0; i < possibilities.Count; i++)
        {
            chanceMax += possibilities[i].Chance;
        }
        // The modifier raises the low end of the draw, which pushes picks toward the low-chance
        // end of the sorted list. Example: chances 0.6, 0.3 and 0.1 sum to 1.0; with modifier 0.5
        // a draw of 0.7 is past 0.6 but within 0.9, so the second tier is picked.
        float chosenValue = UnityEngine.Random.Range(modifier, 1f) * chanceMax;
        chanceMax = 0f;
        Rarity chosenOne = null;
        // The last tier is skipped here and becomes the fallback below, which also covers float
        // rounding that leaves chosenValue just above the summed total.
        for (int i = 0; i < possibilities.Count - 1; i++)
        {
            Rarity rarity = possibilities[i];
            chanceMax += rarity.Chance;
            if (chosenValue <= chanceMax)
            {
                chosenOne = rarity;
                break;
            }
        }
        if (chosenOne == null)
        {
            chosenOne = possibilities[possibilities.Count - 1];
        }
        return chosenOne;
    }

    public static Rarity Roll(int minID, int maxID, float modifier)
    {
        if (minID > maxID)
        {
            return null;
        }
        
        List<Rarity> list = new List<Rarity>();
        for (int i = 0; i < s_rarities.Count; i++)
        {
            Rarity rarity = s_rarities.GetPairAtIndex(i).Value;
            // The tier at minID is kept even when its Chance is zero; tiers above it, up to maxID,
            // are kept only with a positive Chance.
            if ((rarity.Id == minID) || (rarity.Id > minID && rarity.Id <= maxID && (double)rarity.Chance > 0.0))
            {
                list.Add(rarity);
            }
        }
        return Roll(list, modifier);
    }

    public static Rarity Roll()
    {
        return Roll(new List<Rarity>(s_rarities.Values), PlayerTier.ItemModifier);
    }

    public static Rarity Roll(int minID, int maxID)
    {
        return Roll(minID, maxID, PlayerTier.ItemModifier);
    }

    public static Rarity Roll(int minID)
    {
        // Count is one past the highest Id, so every tier from minID upward qualifies.
        return Roll(minID, s_rarities.Count);
    }

    public static Rarity GetRarity(string s)
    {
        Rarity value;
        // Keys were lowercased when added, so the name lookup ignores case.
        if (!s_rarities.TryGetValue(s.ToLower(), out value))
        {
            value = null;
        }
        return value;
    }

    public static Rarity GetRarity(int i)
    {
        // Ids match insertion order, so this index is also the tier's Id.
        if (i < 0 || i >= s_rarities.Count)
        {
            return null;
        }

        return s_rarities.GetPairAtIndex(i).Value;
    }

    public static void InitializeRarity()
    {
        if (s_initialized)
        {
            Debug.LogWarning("Reinitializing Rarity", "game");
        }
        s_initialized = true;

        var csvRecords = CSVParser.LoadCSV(SpreadSheetRepository.Rarities);
        s_rarities = new IndexedDictionary<string, Rarity>();
        for (int i = 0; i < csvRecords.Count; i++)
        {
            var record = csvRecords[i];
            var rarity = new Rarity();
            rarity.Id = i;
            rarity.Chance = record["Chance"].AsFloat();
            rarity.Name = new LocalizedString(record["Name"].AsString());
            rarity.Color = ConvertColorString(record["Color"].AsString());
            // Only rows after the first three are flagged for display.
            rarity.ShouldDisplay = i > 2;

            string nameString = rarity.Name.m_string;
            s_rarities.Add(nameString.ToLower(), rarity);
        }
    }

    static Color ConvertColorString(string s)
    {
        // Expects RRGGBB hex with no prefix, e.g. "FF8000" gives (1, about 0.502, 0); any other
        // length falls back to white.
        if (s.Length != 6)
        {
            return Color.white;
        }
        try
        {
            float r = int.Parse(s.Substring(0, 2), NumberStyles.HexNumber) / 255f;
            float g = int.Parse(s.Substring(2, 2), NumberStyles.HexNumber) / 255f;
            float b = int.Parse(s.Substring(4, 2), NumberStyles.HexNumber) / 255f;
            return new Color(r, g, b);
        }
        catch (Exception)
        {
            Debug.LogWarning("Invalid Color String: " + s);
            return Color.white;
        }
    }
}
