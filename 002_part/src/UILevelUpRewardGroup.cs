/*
 * Holds one level-up reward entry for data binding: a flag, a currency sprite name and amount, and
 * a reward text. Each plain property reads and writes a readonly EZData Property exposed by the
 * matching Property getter.
 */
using EZData;
using UnityEngine;
public class UILevelUpRewardGroup : Context {
	/// <summary>
	/// Nothing here keeps the flag in step with which other fields are filled; callers set all four
	/// themselves.
	/// </summary>
	private readonly EZData.Property<bool> _privateisRewardTextProperty = new Property<bool>();
	private readonly EZData.Property<string> _privatecurrencySpriteNameProperty = new Property<string>();
	private readonly EZData.Property<int> _privatecurrencyRewardAmountProperty = new Property<int>();
	private readonly EZData.Property<string> _privaterewardTextProperty = new Property<string>();
	public UILevelUpRewardGroup() {
	}
	public Property<bool> isRewardTextProperty {
		get {
			return this._privateisRewardTextProperty;
		}
	}
	public bool isRewardText {
		get {
			return this.isRewardTextProperty.GetValue();
		}
		set {
			this.isRewardTextProperty.SetValue(value);
		}
	}
	public Property<string> currencySpriteNameProperty {
		get {
			return this._privatecurrencySpriteNameProperty;
		}
	}
	public string currencySpriteName {
		get {
			return this.currencySpriteNameProperty.GetValue();
		}
		set {
			this.currencySpriteNameProperty.SetValue(value);
		}
	}
	public Property<int> currencyRewardAmountProperty {
		get {
			return this._privatecurrencyRewardAmountProperty;
		}
	}
	/// <summary>
	/// Plain int with no range check; any value, including zero or negative, is stored as given.
	/// </summary>
	public int currencyRewardAmount {
		get {
			return this.currencyRewardAmountProperty.GetValue();
		}
		set {
			this.currencyRewardAmountProperty.SetValue(value);
		}
	}
	public Property<string> rewardTextProperty {
		get {
			return this._privaterewardTextProperty;
		}
	}
	public string rewardText {
		get {
			return this.rewardTextProperty.GetValue();
		}
		set {
			this.rewardTextProperty.SetValue(value);
		}
	}
}
