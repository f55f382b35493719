/*
 * Caches the player's paid tier and derives reward modifiers from it. The first read scans the
 * store items Tier_Gold, Tier_Silver and Tier_Bronze and keeps the first one purchased, or Normal
 * if none is. The setter ignores its value and only clears the cache.
 */
using UnityEngine;
using System.Xml.Serialization;

public class PlayerTier
{
	public enum ePlayerTier
	{
		Invalid = 0,	// result pre-load or on error
		Normal = 1, // default
		Bronze,
		Silver,
		Gold,

	};
	
	static ePlayerTier s_playerTier = ePlayerTier.Invalid;
	
	public static ePlayerTier CurrentTier
	{
		get
		{
			if (s_playerTier == ePlayerTier.Invalid)
			{
				// early get, check all StoreItems
				s_playerTier = ePlayerTier.Normal;
				// Counting down relies on Bronze, Silver and Gold being 2, 3 and 4, so the highest
				// tier bought wins.
				for (ePlayerTier tier = ePlayerTier.Gold; tier >= ePlayerTier.Bronze; --tier)
				{
					JALVANEXStoreItem item = SingletonResource<JALVANEXStoreRegistry>.Instance.GetItem("Tier_" + tier.ToString());
					if (item != null)
					{
						if (item.GetPurchased() > 0)
						{
							s_playerTier = tier;
							break;  // break if purchased
						}
					}
				}
				
			}
			return s_playerTier;
		}
		// use to clear cached result on logout
		set
		{
			s_playerTier = ePlayerTier.Invalid;
		}
	}
	
	
	/// <summary>
	/// Silver, for example, yields coins ×3, XP ×1, an item modifier of 0.1 and 10 extra energy.
	/// </summary>
	public static float CoinsMultiplier
	{
		get
		{
			switch (CurrentTier)
			{
				case ePlayerTier.Gold:
					return 4f;
				case ePlayerTier.Silver:
					return 3f;
				case ePlayerTier.Bronze:
					return 2f;
				default:
					return 1f;
			}
		}
	}

	public static float XPMultiplier
	{
		get
		{
			switch (CurrentTier)
			{
			case ePlayerTier.Gold:
				return 1.5f;
			default:
				return 1f;
			}
		}
	}
	
	public static float ItemModifier
	{
		get
		{
			switch (CurrentTier)
			{
			case ePlayerTier.Gold:
				return 0.2f;
			case ePlayerTier.Silver:
				return 0.1f;
			default:
				return 0f;
			}
		}
	}

	public static int EnergyExtra
	{
		get
		{
			switch (CurrentTier)
			{
			case ePlayerTier.Gold:
				return 15;
			case ePlayerTier.Silver:
				return 10;
			default:
				return 0;
			}
		}
	}
}
