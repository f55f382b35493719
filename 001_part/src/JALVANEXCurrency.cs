using System;
using System.Collections.Generic;

/// <summary>
/// The player's currencies, by id (the index into ms_currencies) or by name. Each balance is kept in
/// the player's profile under "currency" and the currency's name, so it is saved, loaded and
/// swapped with the profile. A negative amount spends; change delegates hear the old and new amount.
/// </summary>
public class JALVANEXCurrency : Singleton<JALVANEXCurrency>
{
	/// <summary>
	/// The ids under the names the callers use: 0 is "Cash" (soft), 1 is "Coins" (hard).
	/// </summary>
	public const int SOFT = 0, HARD = 1;
	public enum Currencies { SOFTCURRENCY = SOFT, HARDCURRENCY = HARD }
	public enum eType { TrackBall = HARD }
	public static class eCurrencyType { public const int Coins = SOFT, HeartCoins = HARD; }
	public static class CurrencyType { public const int Coins = SOFT; }

	public static string[] ms_currencies = new string[0];

	public delegate void ChangeDelegate(int oldAmount, int newAmount);
	Dictionary<int, ChangeDelegate> m_changeDelegates = new Dictionary<int, ChangeDelegate>();

	public static void SetupCurrencies(string[] names)
	{
		ms_currencies = names;
	}

	/// <summary>
	/// Empty for an id that is not a currency (an IAP item's -1).
	/// </summary>
	public string GetCurrencyName(int type)
	{
		return (type >= 0 && type < ms_currencies.Length) ? ms_currencies[type] : string.Empty;
	}

	public int GetCurrencyAmount(int type)
	{
		KapiNode balance = Balance(type);
		return balance != null ? balance.AsInt() : 0;
	}

	public void AddCurrency(string name, int amount)
	{
		AddCurrency(Array.IndexOf(ms_currencies, name), amount);
	}

	public void AddCurrency(int type, int amount)
	{
		KapiNode balance = Balance(type);
		if (balance == null)
		{
			Debug.LogError("AddCurrency: no currency " + type);
			return;
		}
		int oldAmount = balance.AsInt();
		balance.SetValue(oldAmount + amount);
		AutoCreatedSingleton<JALVANEXPlayer>.Instance.SetDirty();

		ChangeDelegate onChange;
		if (m_changeDelegates.TryGetValue(type, out onChange) && onChange != null)
		{
			onChange(oldAmount, oldAmount + amount);
		}
	}

	public void AddChangeDelegate(int type, ChangeDelegate onChange)
	{
		ChangeDelegate current;
		m_changeDelegates.TryGetValue(type, out current);
		m_changeDelegates[type] = current + onChange;
	}

	public void RemoveChangeDelegate(int type, ChangeDelegate onChange)
	{
		ChangeDelegate current;
		if (m_changeDelegates.TryGetValue(type, out current))
		{
			m_changeDelegates[type] = current - onChange;
		}
	}

	/// <summary>
	/// The profile node holding the balance, or null for an unknown id. The "currency" node is made
	/// a dictionary on first use.
	/// </summary>
	KapiNode Balance(int type)
	{
		string name = GetCurrencyName(type);
		if (name == string.Empty)
		{
			return null;
		}
		KapiNode balances = AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerData["currency"];
		if (!(balances.Value is Dictionary<string, KapiNode>))
		{
			balances.SetValue(new Dictionary<string, KapiNode>());
		}
		return balances[name];
	}
}
