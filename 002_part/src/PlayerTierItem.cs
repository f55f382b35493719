using UnityEngine;
using System.Xml.Serialization;

/// <summary>
/// Store item for a purchasable tier; CurrentTier looks these up by the key "Tier_" plus the tier
/// name.
/// </summary>
public class PlayerTierItem : JALVANEXStoreItemIAP
{
	
}
