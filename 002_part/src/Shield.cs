/*
 * Shield powerup that makes its human absorb hits. Create parents it above the human, hides it and
 * fills the absorb amount. Apply then registers it with the human through SetShield and shows it,
 * and OnExpire unregisters it. Update fades the shield in and out near the end of its time and
 * brightens it briefly after each hit.
 */
using UnityEngine;

public class Shield : PowerupBase
{
	private float m_shieldLeft;
	public float m_damageConsumed = 10f;

	private HumanBase m_human;
	private Material m_shieldMat;

	private float m_damagePing;
	public float m_damagePingLength = 0.3f;

	public float m_flickerTime = 5f;
	public float m_flickerSpeed = 6f;

    /// <summary>
    /// Reports the starting absorb amount and what the hits have left of it, which Create copies at
    /// spawn.
    /// </summary>
    public void GetShieldParams(out float healthTotal, out float healthLeft)
    {
        healthTotal = m_damageConsumed;
        healthLeft = m_shieldLeft;
    }

    protected override void OnApply()
    {
		m_shieldMat = renderer.material;
		m_human.SetShield(this);
		renderer.enabled = true;
    }

    protected override void OnExpire()
    {
		m_human.SetShield(null);
    }

	public override void Create(GameObject human)
	{
		base.Create(human);
		m_human = human.GetComponent<HumanBase>();
		transform.parent = human.transform;
		transform.position = human.transform.position + Vector3.up;
		renderer.enabled = false;
		m_shieldLeft = m_damageConsumed;
		Apply();
	}

	public override void Update()
	{
		base.Update();
		
		if(Applied == false)
			return;
		
		if(m_timeLeft < m_flickerTime)
		{
			// The cosine is 1 when m_timeLeft reaches m_flickerTime, so the shield first turns
			// fully transparent; with m_flickerSpeed 6 it cycles about every 1.05 seconds.
			float shit = Mathf.Clamp01((1f + Mathf.Cos((m_flickerTime - m_timeLeft) * m_flickerSpeed)) /2f);
			// The hit term is added on top, and during the flicker m_damagePing is read but not
			// counted down.
			m_shieldMat.color = new Color(1f, 1f, 1f, Mathf.Lerp(0.5882353f, 0f, shit) + Mathf.Lerp(0f, 0.3137255f, (m_damagePing/m_damagePingLength)));
		}
		else if(m_damagePing > 0)
		{
			// Outside the flicker, the hit brightening decays linearly over m_damagePingLength and
			// is clamped at 0.
			m_damagePing -= Time.deltaTime;
			if(m_damagePing < 0f)
				m_damagePing = 0f;
			
			m_shieldMat.color = new Color(1f, 1f, 1f, 0.5882353f + Mathf.Lerp(0f, 0.3137255f, (m_damagePing/m_damagePingLength)));
		}
	}

    /// <summary>
    /// Absorbs the whole hit and returns 0 so nothing passes through, though the hit is taken off what
    /// is reported left; a hit during a running flash does not restart it.
    /// </summary>
    public float TakeDamage(float amount, UnitBase instigator)
    {
		if(m_damagePing <= 0f)
			m_damagePing = m_damagePingLength;
		m_shieldLeft = Mathf.Max(0f, m_shieldLeft - amount);

        return 0f;
    }

    /// <summary>
    /// Instantiates the first Shield found among the allowed powerups of the LANBEVOZombieManager
    /// pickup prefabs and applies it to target; nothing happens if none of them is a Shield.
    /// </summary>
    public static void ApplyShieldNow(GameObject target, float overridetime = -1)
    {
        GameObject[] pickupPrefabs = MonoSingleton<LANBEVOZombieManager>.Instance.m_pickupPrefabs;
        for (int j = 0; j < pickupPrefabs.Length; j++)
        {
            GameObject prefab = pickupPrefabs[j];
            if (prefab != null)
            {
                MysteryBox box = prefab.GetComponent<MysteryBox>();
                if (box != null)
                {
                    for (int i = 0; i < box.m_allowedPowerups.Count; i++)
                    {
                        if (box.m_allowedPowerups[i] != null)
                        {
                            Shield shield = box.m_allowedPowerups[i] as Shield;
                            if (shield != null)
                            {
                                PowerupBase pb = Object.Instantiate(box.m_allowedPowerups[i]) as PowerupBase;
                                pb.Create(target);
                                // Only a positive overridetime replaces the duration, so the
                                // default -1 keeps the prefab's own.
                                if (overridetime > 0.0f)
                                    ((Shield)pb).m_timeLeft = overridetime;
                                PowerupBase.s_currentPowerup = pb;
                                // Setting j past the end, together with the break, leaves both
                                // loops after the first shield.
                                j = pickupPrefabs.Length;
                                break;
                            }
                        }
                    }
                }
            }
        }
    }
	
}
