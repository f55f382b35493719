/*
 * Holds one player stat row for binding: its name, which stat it is, the current and potential
 * numeric values, their display strings, a change flag and a difference string.
 */
using UnityEngine;
using EZData;

public class UIPlayerStat : Context
{
	/// <summary>
	/// Each field follows the same pattern: a readonly Property&lt;T&gt; that bindings subscribe
	/// to, plus a wrapper that reads and writes through it.
	/// </summary>
	readonly Property<string> _privateStatNameProperty = new Property<string>();

	public Property<string> StatNameProperty { get { return _privateStatNameProperty; } }

	public string StatName { get { return StatNameProperty.GetValue(); } set { StatNameProperty.SetValue(value); } }

	/// <summary>
	/// StoredStat keeps the AffectedStat.Stat enum value, so code can tell which stat a row stands
	/// for without parsing its name.
	/// </summary>
	readonly Property<AffectedStat.Stat> _privateStoredStatProperty = new Property<AffectedStat.Stat>();

	public Property<AffectedStat.Stat> StoredStatProperty { get { return _privateStoredStatProperty; } }

	public AffectedStat.Stat StoredStat { get { return StoredStatProperty.GetValue(); } set { StoredStatProperty.SetValue(value); } }

	/// <summary>
	/// Numeric values and their display strings are separate properties; setting StatValue does not
	/// update DisplayStatValue, so callers set both.
	/// </summary>
	readonly Property<float> _privateStatValueProperty = new Property<float>();

	public Property<float> StatValueProperty { get { return _privateStatValueProperty; } }

	public float StatValue { get { return StatValueProperty.GetValue(); } set { StatValueProperty.SetValue(value); } }

	readonly Property<float> _privatePotentionalStatValueProperty = new Property<float>();

	public Property<float> PotentionalStatValueProperty { get { return _privatePotentionalStatValueProperty; } }

	public float PotentionalStatValue { get { return PotentionalStatValueProperty.GetValue(); } set { PotentionalStatValueProperty.SetValue(value); } }

	readonly Property<string> _privateDisplayStatValueProperty = new Property<string>();

	public Property<string> DisplayStatValueProperty { get { return _privateDisplayStatValueProperty; } }

	public string DisplayStatValue { get { return DisplayStatValueProperty.GetValue(); } set { DisplayStatValueProperty.SetValue(value); } }

	readonly Property<string> _privateDisplayPotentionalStatValueProperty = new Property<string>();

	public Property<string> DisplayPotentionalStatValueProperty { get { return _privateDisplayPotentionalStatValueProperty; } }

	public string DisplayPotentionalStatValue { get { return DisplayPotentionalStatValueProperty.GetValue(); } set { DisplayPotentionalStatValueProperty.SetValue(value); } }

	/// <summary>
	/// The caller also sets StatHasChange and StatDifference; nothing here compares the current and
	/// potential values.
	/// </summary>
	readonly Property<bool> _privateStatHasChangeProperty = new Property<bool>();

	public Property<bool> StatHasChangeProperty { get { return _privateStatHasChangeProperty; } }

	public bool StatHasChange { get { return StatHasChangeProperty.GetValue(); } set { StatHasChangeProperty.SetValue(value); } }

	readonly Property<string> _privateStatDifferenceProperty = new Property<string>();

	public Property<string> StatDifferenceProperty { get { return _privateStatDifferenceProperty; } }

	public string StatDifference { get { return StatDifferenceProperty.GetValue(); } set { StatDifferenceProperty.SetValue(value); } }
}
