/*
 * Holds one achievement row for data binding: name, description, sprite name, progress both as a
 * percentage and as current and total counts, and whether the progress bar shows.
 */
using UnityEngine;
using EZData;

public class UIAchievementItem : Context
{
	/// <summary>
	/// Each value lives in a readonly Property&lt;T&gt; that bindings look up and subscribe to; the
	/// plain property beside it reads and writes through GetValue and SetValue on that same object.
	/// </summary>
	readonly Property<string> _privateAchNameProperty = new Property<string>();

	public Property<string> AchNameProperty { get { return _privateAchNameProperty; } }

	public string AchName { get { return AchNameProperty.GetValue(); } set { AchNameProperty.SetValue(value); } }

	readonly Property<string> _privateAchDescProperty = new Property<string>();

	public Property<string> AchDescProperty { get { return _privateAchDescProperty; } }

	public string AchDesc { get { return AchDescProperty.GetValue(); } set { AchDescProperty.SetValue(value); } }

	/// <summary>
	/// The percentage and the two counts are separate properties, and nothing here derives one from
	/// another, so a caller that changes progress must set each of them.
	/// </summary>
	readonly Property<float> _privateAchProgressPercentageProperty = new Property<float>();

	public Property<float> AchProgressPercentageProperty { get { return _privateAchProgressPercentageProperty; } }

	public float AchProgressPercentage { get { return AchProgressPercentageProperty.GetValue(); } set { AchProgressPercentageProperty.SetValue(value); } }


	/// <summary>
	/// AchSprite stores the sprite as a name string, not as a sprite object.
	/// </summary>
	readonly Property<string> _privateAchSpriteProperty = new Property<string>();

	public Property<string> AchSpriteProperty { get { return _privateAchSpriteProperty; } }

	public string AchSprite { get { return AchSpriteProperty.GetValue(); } set { AchSpriteProperty.SetValue(value); } }


	readonly Property<bool> _privateAchProgBarEnabledProperty = new Property<bool>();

	public Property<bool> AchProgBarEnabledProperty { get { return _privateAchProgBarEnabledProperty; } }

	public bool AchProgBarEnabled { get { return AchProgBarEnabledProperty.GetValue(); } set { AchProgBarEnabledProperty.SetValue(value); } }
	
	readonly Property<int> _privateAchTotalNumProperty = new Property<int>();
	
	public Property<int> AchTotalNumProperty { get { return _privateAchTotalNumProperty; } }
	
	public int AchTotalNum { get { return AchTotalNumProperty.GetValue(); } set { AchTotalNumProperty.SetValue(value); } }
	
	readonly Property<int> _privateAchCurrNumProperty = new Property<int>();
	
	public Property<int> AchCurrNumProperty { get { return _privateAchCurrNumProperty; } }
	
	public int AchCurrNum { get { return AchCurrNumProperty.GetValue(); } set { AchCurrNumProperty.SetValue(value); } }


}
