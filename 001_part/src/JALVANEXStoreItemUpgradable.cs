using UnityEngine;

/// <summary>
/// A store item bought level by level: each purchase raises the level by one and the next
/// purchase costs the next entry of m_upgradeLevels; fully owned once every level is bought.
/// </summary>
public class JALVANEXStoreItemUpgradable : JALVANEXStoreItem
{
	public UpgradeInfo[] m_upgradeLevels = new UpgradeInfo[0];
	public string m_fullyUpgradedText = string.Empty;

	/// <summary>
	/// The number of levels bought, 0 to m_upgradeLevels.Length.
	/// </summary>
	public int PurchasedLevel()
	{
		return GetPurchased();
	}

	/// <summary>
	/// The next level to buy; the last level once fully owned.
	/// </summary>
	public override UpgradeInfo GetItemInfo()
	{
		return m_upgradeLevels[Mathf.Min(PurchasedLevel(), m_upgradeLevels.Length - 1)];
	}

	public override bool IsFullyOwned()
	{
		return PurchasedLevel() >= m_upgradeLevels.Length;
	}
}
