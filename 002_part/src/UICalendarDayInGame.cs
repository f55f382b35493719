/*
 * Holds one calendar day's display state, a day number and four flags, as bindable EZData
 * properties. Each plain property reads and writes through its Property object, so a UI bound to
 * that object follows values set through the plain property.
 */
using EZData;
using UnityEngine;
public class UICalendarDayInGame : Context {
	/// <summary>
	/// Backing properties are readonly and created with the instance, so each Property getter hands
	/// out the same object for the instance's lifetime.
	/// </summary>
	private readonly EZData.Property<int> _privateDayNumProperty = new Property<int>();
	private readonly EZData.Property<bool> _privateDayIsCompleteProperty = new Property<bool>();
	private readonly EZData.Property<bool> _privateDayHasUnlockProperty = new Property<bool>();
	private readonly EZData.Property<bool> _privateDayIsCurrentProperty = new Property<bool>();
	private readonly EZData.Property<bool> _privateDayIsLockedProperty = new Property<bool>();
	public UICalendarDayInGame() {
	}
	public Property<int> DayNumProperty {
		get {
			return this._privateDayNumProperty;
		}
	}
	public int DayNum {
		get {
			return this.DayNumProperty.GetValue();
		}
		set {
			this.DayNumProperty.SetValue(value);
		}
	}
	public Property<bool> DayIsCompleteProperty {
		get {
			return this._privateDayIsCompleteProperty;
		}
	}
	public bool DayIsComplete {
		get {
			return this.DayIsCompleteProperty.GetValue();
		}
		set {
			this.DayIsCompleteProperty.SetValue(value);
		}
	}
	public Property<bool> DayHasUnlockProperty {
		get {
			return this._privateDayHasUnlockProperty;
		}
	}
	public bool DayHasUnlock {
		get {
			return this.DayHasUnlockProperty.GetValue();
		}
		set {
			this.DayHasUnlockProperty.SetValue(value);
		}
	}
	public Property<bool> DayIsCurrentProperty {
		get {
			return this._privateDayIsCurrentProperty;
		}
	}
	public bool DayIsCurrent {
		get {
			return this.DayIsCurrentProperty.GetValue();
		}
		set {
			this.DayIsCurrentProperty.SetValue(value);
		}
	}
	public Property<bool> DayIsLockedProperty {
		get {
			return this._privateDayIsLockedProperty;
		}
	}
	/// <summary>
	/// Nothing in this class ties DayIsLocked to the other flags; callers must keep them
	/// consistent.
	/// </summary>
	public bool DayIsLocked {
		get {
			return this.DayIsLockedProperty.GetValue();
		}
		set {
			this.DayIsLockedProperty.SetValue(value);
		}
	}
}
