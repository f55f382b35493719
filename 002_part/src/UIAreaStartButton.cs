/*
 * Holds the bindable state of an area start button: a lock flag, the stamina cost and the colour
 * to draw it in, and text for the unlock level and the area number.
 */
using UnityEngine;
using EZData;

public class UIAreaStartButton : Context
{
	readonly Property<bool> _privateButtonLockedProperty = new Property<bool>();

	public Property<bool> ButtonLockedProperty { get { return _privateButtonLockedProperty; } }

	public bool ButtonLocked { get { return ButtonLockedProperty.GetValue(); } set { ButtonLockedProperty.SetValue(value); } }

	/// <summary>
	/// StaminaCost and its colour are held separately, so whoever sets the cost also chooses the
	/// colour; nothing here links the two.
	/// </summary>
	readonly Property<int> _privateStaminaCostProperty = new Property<int>();

	public Property<int> StaminaCostProperty { get { return _privateStaminaCostProperty; } }

	public int StaminaCost { get { return StaminaCostProperty.GetValue(); } set { StaminaCostProperty.SetValue(value); } }

	readonly Property<Color> _privateStaminaCostColorProperty = new Property<Color>();

	public Property<Color> StaminaCostColorProperty { get { return _privateStaminaCostColorProperty; } }

	public Color StaminaCostColor { get { return StaminaCostColorProperty.GetValue(); } set { StaminaCostColorProperty.SetValue(value); } }

	/// <summary>
	/// The unlock level and area number are strings, so callers format them before setting them.
	/// </summary>
	readonly Property<string> _privateUnlockedAtLevelNumProperty = new Property<string>();

	public Property<string> UnlockedAtLevelNumProperty { get { return _privateUnlockedAtLevelNumProperty; } }

	public string UnlockedAtLevelNum { get { return UnlockedAtLevelNumProperty.GetValue(); } set { UnlockedAtLevelNumProperty.SetValue(value); } }

	readonly Property<string> _privateAreaStartNumProperty = new Property<string>();

	public Property<string> AreaStartNumProperty { get { return _privateAreaStartNumProperty; } }

	public string AreaStartNum { get { return AreaStartNumProperty.GetValue(); } set { AreaStartNumProperty.SetValue(value); } }
}
