using UnityEngine;

/// <summary>
/// A behaviour plugged into a human (firearm, melee...), configured from the unit's sheet row and
/// updated by its owner each frame.
/// </summary>
public class HumanBaseComponent : MonoBehaviour
{
	private HumanBase m_owner;

	/// <summary>
	/// The human on the same object.
	/// </summary>
	public HumanBase Owner
	{
		get
		{
			if (m_owner == null)
				m_owner = GetComponent<HumanBase>();
			return m_owner;
		}
	}

	/// <summary>
	/// Reads the component's values from the unit's row; called on the prefab.
	/// </summary>
	public virtual void GameConfigure(DataDictionary row, InfectedObjectCatalogue.UnitInfo info)
	{
	}

	public virtual void Start()
	{
	}

	/// <summary>
	/// Called when the owner finishes the upgrade at its UpgradeLevel.
	/// </summary>
	public virtual void OnUpgradeComplete()
	{
	}

	/// <summary>
	/// Called by the owner each frame while it lives, in place of Update.
	/// </summary>
	public virtual void UpdateHumanComponent()
	{
	}

	public virtual void OnDestroy()
	{
		m_owner = null;
	}
}
