/*
 * Heals the human it is created on by healthAmount, plays m_sfx when sound effects are on, and
 * expires within the same Apply call.
 */
using UnityEngine;

public class HealthPack : PowerupBase
{
	public HumanBase m_affectedHuman;
	public float healthAmount = 10.0f;

	public AudioClip m_sfx;
	
	protected override void OnApply ()
	{
		if(OptionsHandler.IsSFXOn)
			JALVANEXGlobalVFXContainer.SpawnGlobalSFX(m_sfx, 1.0f, false, transform.position);

		m_affectedHuman.Heal(this.healthAmount);
		
		Expire();
	}
	
	protected override void OnExpire ()
	{
	}
	
	public override void Create(GameObject applyTo)
	{
		base.Create (applyTo);

		m_affectedHuman = applyTo.GetComponent<HumanBase>();
		
		Apply();
	}
}
