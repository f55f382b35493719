using UnityEngine;
using System.Xml.Serialization;

/// <summary>
/// Store item for a purchasable tier; CurrentTier looks these up by the key "Tier_" plus the tier
/// name.
/// </summary>
public class PlayerTierItem : JALVANEXStoreItemIAP, IRRGStoreItemResponder
{
	/// <summary>
	/// A tier bought or restored applies at once: the cached tier is cleared for the next read.
	/// </summary>
	public void JALVANEXBuySuccess()
	{
		PlayerTier.CurrentTier = PlayerTier.ePlayerTier.Invalid;
	}
}
