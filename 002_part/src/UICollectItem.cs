/*
 * Holds one collection goal's display state for data binding: needed count, collected text, item
 * name, sprite, number color and two flags. Each plain property delegates to a readonly EZData
 * Property, which the matching Property getter exposes for bindings.
 */
using EZData;
using UnityEngine;
public class UICollectItem : Context {
	private readonly EZData.Property<int> _privateNumNeededProperty = new Property<int>();
	/// <summary>
	/// The collected count is kept as text, not a number, so nothing here compares it with
	/// NumNeeded; whoever sets it does the formatting.
	/// </summary>
	private readonly EZData.Property<string> _privateNumCollectedProperty = new Property<string>();
	private readonly EZData.Property<bool> _privateDeliveredProperty = new Property<bool>();
	private readonly EZData.Property<string> _privateItemNameProperty = new Property<string>();
	/// <summary>
	/// Holds a sprite name as a string, not a sprite object.
	/// </summary>
	private readonly EZData.Property<string> _privateItemSpriteProperty = new Property<string>();
	/// <summary>
	/// Set by callers; this class does not derive the color from the counts.
	/// </summary>
	private readonly EZData.Property<Color> _privateItemNumColorProperty = new Property<Color>();
	/// <summary>
	/// Delivered and IsComplete are separate flags; setting one never changes the other.
	/// </summary>
	private readonly EZData.Property<bool> _privateIsCompleteProperty = new Property<bool>();
	public UICollectItem() {
	}
	public Property<int> NumNeededProperty {
		get {
			return this._privateNumNeededProperty;
		}
	}
	/// <summary>
	/// Setting NumNeeded leaves NumCollected and IsComplete untouched.
	/// </summary>
	public int NumNeeded {
		get {
			return this.NumNeededProperty.GetValue();
		}
		set {
			this.NumNeededProperty.SetValue(value);
		}
	}
	public Property<string> NumCollectedProperty {
		get {
			return this._privateNumCollectedProperty;
		}
	}
	public string NumCollected {
		get {
			return this.NumCollectedProperty.GetValue();
		}
		set {
			this.NumCollectedProperty.SetValue(value);
		}
	}
	public Property<bool> DeliveredProperty {
		get {
			return this._privateDeliveredProperty;
		}
	}
	public bool Delivered {
		get {
			return this.DeliveredProperty.GetValue();
		}
		set {
			this.DeliveredProperty.SetValue(value);
		}
	}
	public Property<string> ItemNameProperty {
		get {
			return this._privateItemNameProperty;
		}
	}
	public string ItemName {
		get {
			return this.ItemNameProperty.GetValue();
		}
		set {
			this.ItemNameProperty.SetValue(value);
		}
	}
	public Property<string> ItemSpriteProperty {
		get {
			return this._privateItemSpriteProperty;
		}
	}
	public string ItemSprite {
		get {
			return this.ItemSpriteProperty.GetValue();
		}
		set {
			this.ItemSpriteProperty.SetValue(value);
		}
	}
	public Property<Color> ItemNumColorProperty {
		get {
			return this._privateItemNumColorProperty;
		}
	}
	public Color ItemNumColor {
		get {
			return this.ItemNumColorProperty.GetValue();
		}
		set {
			this.ItemNumColorProperty.SetValue(value);
		}
	}
	public Property<bool> IsCompleteProperty {
		get {
			return this._privateIsCompleteProperty;
		}
	}
	public bool IsComplete {
		get {
			return this.IsCompleteProperty.GetValue();
		}
		set {
			this.IsCompleteProperty.SetValue(value);
		}
	}
}
