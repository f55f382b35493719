/*
 * Holds one row of a stats listing for binding: a category name and colour, a stat name and
 * number, a headline flag, and child rows of the same type.
 */
using UnityEngine;
using EZData;

public class UIStatItem : Context
{
	readonly Property<string> _privateCategoryNameProperty = new Property<string>();

	public Property<string> CategoryNameProperty { get { return _privateCategoryNameProperty; } }

	public string CategoryName { get { return CategoryNameProperty.GetValue(); } set { CategoryNameProperty.SetValue(value); } }

	readonly Property<string> _privateStatNameProperty = new Property<string>();

	public Property<string> StatNameProperty { get { return _privateStatNameProperty; } }

	public string StatName { get { return StatNameProperty.GetValue(); } set { StatNameProperty.SetValue(value); } }

	readonly Property<float> _privateStatNumProperty = new Property<float>();

	public Property<float> StatNumProperty { get { return _privateStatNumProperty; } }

	public float StatNum { get { return StatNumProperty.GetValue(); } set { StatNumProperty.SetValue(value); } }

	/// <summary>
	/// isHeadline is only a flag for bindings; nothing here behaves differently because of it.
	/// </summary>
	readonly Property<bool> _privateisHeadlineProperty = new Property<bool>();

	public Property<bool> isHeadlineProperty { get { return _privateisHeadlineProperty; } }

	public bool isHeadline { get { return isHeadlineProperty.GetValue(); } set { isHeadlineProperty.SetValue(value); } }

	readonly Property<Color> _privateCategoryColorProperty = new Property<Color>();

	public Property<Color> CategoryColorProperty { get { return _privateCategoryColorProperty; } }

	public Color CategoryColor { get { return CategoryColorProperty.GetValue(); } set { CategoryColorProperty.SetValue(value); } }

	/// <summary>
	/// The collection is created once and the field is readonly, so children are added and removed
	/// in place. Each child has its own SubStat, which lets rows nest to any depth.
	/// </summary>
	readonly Collection<UIStatItem> _privateSubStat = new Collection<UIStatItem>(false);

	public Collection<UIStatItem> SubStat
	{
		get
		{
			return _privateSubStat;
		}
	}
}
