using UnityEngine;

/// <summary>
/// Coin.
/// </summary>
public class Coin : PickupBase {
	
	public int value = 1;

	public override void OnEnable()
	{
		return; // don't want to use base because we don't want to spin!
	}

	public override void OnCollect(PickupCollector collector)
	{
		// The coin stat is rounded per coin, so a multiplier of 1.4 gives 1 coin per unit value
		// and 1.5 gives 2.
		collector.AddCoins(value * Mathf.RoundToInt(PlayerStats.Instance.GetStatValue(AffectedStat.Stat.COIN_VALUE)), true);
		Destroy(gameObject);
	}

}
