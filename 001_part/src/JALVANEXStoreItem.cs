using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One entry of the store, a child object of the JALVANEXStoreRegistry prefab found by its object
/// name: bought once with a currency; what it gives is done by the IRRGStoreItemResponder components
/// on its object. Purchases are kept in the player's profile under "store" and the unlocked flag
/// under "storeUnlocked", both by the object name.
/// </summary>
public class JALVANEXStoreItem : MonoBehaviour
{
	/// <summary>
	/// Prefix of the item's A/B test location, e.g. "Itm.EndlessMode".
	/// </summary>
	public const string kItemPrefix = "Itm.";

	/// <summary>
	/// Cost and texts of the item, or of one level of an upgradable item; secondDesc may hold a {0}.
	/// </summary>
	[Serializable]
	public class UpgradeInfo
	{
		public int cost;
		public string desc = string.Empty;
		public string secondDesc = string.Empty;
	}

	public string m_displayName = string.Empty;
	public string m_spriteName = string.Empty;
	public int m_currencyType = JALVANEXCurrency.SOFT;
	public UpgradeInfo m_info = new UpgradeInfo();
	public bool m_bStartsLocked = false;

	/// <summary>
	/// Called whenever the item is bought or unlocked.
	/// </summary>
	public Action m_changedDelegate;

	protected string m_key = null;

	/// <summary>
	/// The A/B test location: kItemPrefix plus the object name, built once and cached.
	/// </summary>
	public string Key
	{
		get
		{
			if( string.IsNullOrEmpty( m_key ) )
			{
				m_key = kItemPrefix + gameObject.name;
			}
			return m_key;
		}
	}

	public virtual UpgradeInfo GetItemInfo()
	{
		return m_info;
	}

	public int GetCost()
	{
		return GetItemInfo().cost;
	}

	public virtual string GetCostString()
	{
		return GetCost().ToString();
	}

	public virtual int GetCurrencyType()
	{
		return m_currencyType;
	}

	/// <summary>
	/// How many times the item was bought (an upgradable item's level).
	/// </summary>
	public int GetPurchased()
	{
		return Record("store").AsInt();
	}

	public virtual bool IsFullyOwned()
	{
		return GetPurchased() > 0;
	}

	public bool IsUnlocked()
	{
		return !m_bStartsLocked || Record("storeUnlocked").AsBool();
	}

	public void Unlock()
	{
		Record("storeUnlocked").SetValue(1);
		AutoCreatedSingleton<JALVANEXPlayer>.Instance.SetDirty();
		if (m_changedDelegate != null)
		{
			m_changedDelegate();
		}
	}

	public bool CanAfford()
	{
		return Singleton<JALVANEXCurrency>.Instance.GetCurrencyAmount(GetCurrencyType()) >= GetCost();
	}

	/// <summary>
	/// Spends the cost and gives the item; false, with nothing spent, when it is fully owned or the
	/// player cannot afford it.
	/// </summary>
	public virtual bool Buy()
	{
		if (IsFullyOwned() || !CanAfford())
		{
			return false;
		}
		Singleton<JALVANEXCurrency>.Instance.AddCurrency(GetCurrencyType(), -GetCost());
		BuySuccess();
		return true;
	}

	/// <summary>
	/// Overrides the cost from the item's A/B test data ("cost").
	/// </summary>
	public virtual void ApplyABData(Dictionary<string, string> itemData)
	{
		if (itemData.ContainsKey("cost"))
		{
			int.TryParse(itemData["cost"], out m_info.cost);
		}
	}

	/// <summary>
	/// Records the purchase, then tells the responders on this object and the change listeners.
	/// </summary>
	protected void BuySuccess()
	{
		KapiNode purchased = Record("store");
		purchased.SetValue(purchased.AsInt() + 1);
		AutoCreatedSingleton<JALVANEXPlayer>.Instance.SetDirty();

		foreach (MonoBehaviour m in GetComponents<MonoBehaviour>())
		{
			if (m is IRRGStoreItemResponder)
			{
				(m as IRRGStoreItemResponder).JALVANEXBuySuccess();
			}
		}
		if (m_changedDelegate != null)
		{
			m_changedDelegate();
		}
	}

	/// <summary>
	/// This item's node in the profile dictionary under key, which is made a dictionary on first use.
	/// </summary>
	KapiNode Record(string key)
	{
		KapiNode records = AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerData[key];
		if (!(records.Value is Dictionary<string, KapiNode>))
		{
			records.SetValue(new Dictionary<string, KapiNode>());
		}
		return records[gameObject.name];
	}
}
