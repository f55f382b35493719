/*
 * A collectible goal item that shows its name on a child UISprite. SwitchToUnimportant stops that
 * sprite's pulsing and swaps it to a "_collected" variant. Collecting the item hides it and
 * reports it to PizzaSpawnManager and the area stats.
 */
using UnityEngine;

/// <summary>
/// Pepperoni.
/// </summary>
public class LevelGoalItem : PickupBase {

	public LocalizedString m_ItemName;
	public LocalizedString m_ItemNamePlural;

	public GameObject m_miniMapIcon;
	
	protected Transform m_rendererTrans;
	protected string cachedName;

	private Color m_miniMapUnimportantColor = Color.grey;

	protected UISprite m_cachedSprite;
	
	void Start()
	{
		// SwitchToUnimportant uses this cached sprite, so it expects Start to have found one.
		m_cachedSprite = GetComponentInChildren<UISprite>();
		if (m_cachedSprite != null)
		{
			m_cachedSprite.spriteName = m_ItemName;
		}

		cachedName = name;
	}

	public override void OnEnable()
	{
		return; // don't want to use base because we don't want to spin!
	}

	public void SwitchToUnimportant()
	{
		PulsateScale cachedPulsateScale = m_cachedSprite.GetComponent<PulsateScale>();

		if (cachedPulsateScale != null)
		{
			cachedPulsateScale.enabled = false;
		}

		m_cachedSprite.spriteName = m_cachedSprite.spriteName + "_collected";
	}

	public override void OnCollect(PickupCollector collector)
	{
		base.OnCollect(collector);
		// The item is deactivated, not destroyed.
		gameObject.SetActive(false); // hide for GC purposes

		// Once enough items of this name have been collected, each extra one pays
		// SC_per_ExtraGoalItem coins; in endless mode the method returns here, so NotifyCollected
		// and the stat are skipped.
		if (PizzaSpawnManager.Instance.CollectedEnough(name))
		{
            if (ProgressionManager.Instance.IsEndlessMode)
            {
                return;
            }

			collector.AddCoins(LANBEVO_GameInfo.SC_per_ExtraGoalItem, false);
		}
        
		PizzaSpawnManager.Instance.NotifyCollected(this, gameObject.transform.position);
		ProgressionManager.Instance.AddStatThisArea(PlayerStats.TotalStat.SUPPLIES, 1);
	}

}
