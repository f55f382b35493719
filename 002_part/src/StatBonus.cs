/*
 * Holds per-stat minimum and maximum bonus ranges, either parsed from text by
 * AffectedStat.ParseStats or drawn by AffectedStat.RandomStatBonuses, and labelled with a source
 * name in From. GenerateNewBonuses rolls a value in each stat's range and adds it onto a
 * caller-owned dictionary, so bonuses from several sources add up per stat.
 */
using System.Collections.Generic;
using UnityEngine;

public class StatBonus
{
	private IndexedDictionary<AffectedStat.Stat, float>	m_minValue;
	private IndexedDictionary<AffectedStat.Stat, float>	m_maxValue;

	public StatBonus( string from )
	{
		From = from;
		m_minValue = null;
		m_maxValue = null;
	}

	public StatBonus( string bonus, string from )
	{
		From = from;
		AffectedStat.ParseStats( bonus, ref m_minValue, ref m_maxValue );
	}

	public string From
	{
		get; private set;
	}

	/// <summary>
	/// A stat missing from either table yields 0, and equal bounds return the bound without drawing
	/// a number. A given System.Random makes the roll repeatable from its seed; otherwise Unity's
	/// global Random is used. For example, min 2, max 6 and NextDouble 0.25 give 3.
	/// </summary>
	public float GenerateStatBonus( AffectedStat.Stat s, System.Random r )
	{
		float minVal, maxVal, finalVal = 0f;
		if( m_minValue.TryGetValue( s, out minVal ) &&
			m_maxValue.TryGetValue( s, out maxVal ) )
		{
			if( minVal == maxVal )
			{
				return minVal;
			}
			if( r != null )
			{
				double val = r.NextDouble();
				finalVal = Mathf.Lerp( minVal, maxVal, (float)val );
			}
			else
			{
				finalVal = UnityEngine.Random.Range( minVal, maxVal );
			}
		}
		return finalVal;
	}

	public void GenerateRandomNewBonuses( ref IndexedDictionary<AffectedStat.Stat, float> existingBonuses, System.Random r, List<AffectedStat.Stat> stats )
	{
		m_minValue = null;
		m_maxValue = null;
		AffectedStat.RandomStatBonuses( ref m_minValue, ref m_maxValue, stats );
		GenerateNewBonuses( ref existingBonuses, r );
	}
	public void GenerateNewBonuses( ref IndexedDictionary<AffectedStat.Stat, float> existingBonuses, System.Random r )
	{
		if( existingBonuses == null )
		{
			existingBonuses = new IndexedDictionary<AffectedStat.Stat, float>( 16, AffectedStat.s_statComparer );
		}

		if( m_maxValue.Count != m_minValue.Count )
		{
			Debug.LogWarning( From + ": min/max values don't match up" );
		}

		// Walks the stats in min-table order and adds each roll to any earlier total; for example,
		// an existing 1.5 plus a roll of 3 stores 4.5.
		for( int i = 0; i < m_minValue.Count; ++i )
		{
			KeyValuePair<AffectedStat.Stat,float> pair = m_minValue.GetPairAtIndex(i);
			AffectedStat.Stat s = pair.Key;

			float finalVal = GenerateStatBonus( s, r );

			float prevBonus;
			if( existingBonuses.TryGetValue( s, out prevBonus ) == false )
			{
				prevBonus = 0f;
			}
			existingBonuses[ s ] = finalVal + prevBonus;
		}
	}
}
