/*
 * Shotgun powerup that fires automatically at units in a cone in front of its holder. Create
 * parents it to the dropper, sets the holder's run override, picks per-level stats and leaves the
 * timer at its maximum, which counts as ready. While ready, LateUpdate looks for living units in
 * range and angle. Finding any shakes the camera, schedules KillGuys after a short delay and calls
 * Apply, whose OnApply resets the timer and shows the muzzle flash. The cooldown that follows
 * animates the range finder's alpha and ends in Expire(false).
 */
using UnityEngine;
using System.Collections.Generic;

public class Shotgun : PowerupBase
{
	protected float m_timer;
	public float m_muzzleFlashTime = 0.1f;
	public float m_fadeDownRangeFinderTime = 0.5f;

	public float [] m_radius = new float [] {20f};
	public float [] m_hitRadius = new float [] {30f};
	public float m_angle = 45f;

	public Renderer m_rangeFinder;

	public GameObject m_muzzleFlash;
	public float [] m_damageDealt = new float [] {10f};
	public float m_shotDelay = 0.05f;
	public float [] m_shotTime = new float [] {1f};

	private Dictionary<Collider, Collider> m_hitObjects = new Dictionary<Collider, Collider>();

	protected UnitBase m_dropper;

    private Vector3 m_ogMuzzleScale;

    public override bool CanKill()
    {
        return true;
    }
	
	protected float m_myShotTime;
    protected float m_myRadius;
    protected float m_myHitRadius;
    protected float m_myDamageDealt;

	public float m_rangeFinderAlpha = 0.1f;
	public float m_rangeFinderNoAmmoAlpha = 0.03f;


	private float currAlpha;

    protected override void OnApply()
    {
        m_timer = 0;
		GetComponent<RandomizeCategorySound>().Play("Shoot", false);
        m_muzzleFlash.SetActive(true);
        Vector3 newScale = m_ogMuzzleScale;
        // Random.Range(0, 2) gives 0 or 1, so half the flashes are mirrored on x, each with a
        // magnitude between 0.8 and 1.25.
        newScale.x *= Random.Range(0, 2) == 1 ? Random.Range(-1.25f, -0.8f) : Random.Range(0.8f, 1.25f);
        newScale.z *= Random.Range(0.8f, 1.2000f);
        m_muzzleFlash.transform.localScale = newScale;
		Invoke("MuzzleOff", m_muzzleFlashTime);
    }

    private void MuzzleOff()
    {
        m_muzzleFlash.SetActive(false);
    }

    protected override void OnExpire()
    {
        // The run override is cleared only once no charges remain, so the holder keeps its shotgun
        // run between shots.
        if ( ChargesLeft <= 0 )
        {
            MonoSingleton<LevelSetup>.Instance.GetPlayer().m_overrideRun = null;
        }
    }

	public override void Create(GameObject dropper)
	{
		base.Create(dropper);
		m_dropper = dropper.GetComponent<UnitBase>();
		transform.parent = dropper.transform;
		transform.position = dropper.transform.position;
        transform.localRotation = Quaternion.identity;
        // float.MaxValue is not below any shot time, so the first LateUpdate takes the ready
        // branch.
        m_timer = float.MaxValue;
		GetComponent<RandomizeCategorySound>().Play("Equip", false);

		m_ogMuzzleScale = m_muzzleFlash.transform.localScale;
		MonoSingleton<LevelSetup>.Instance.GetPlayer().m_overrideRun = "shotgun";

        Color c = Color.white;
        c.a = m_rangeFinderAlpha;
        currAlpha = m_rangeFinderAlpha;
        m_rangeFinder.material.color = c;


		if ( m_upgradeItem )
		{
			int level = m_upgradeItem.PurchasedLevel();
			// A level past the end of an array uses its last entry, so a one-entry array serves
			// every level.
			m_myShotTime = m_shotTime[Mathf.Min(m_shotTime.Length-1, level)];
			m_myRadius = m_radius[Mathf.Min(m_radius.Length-1, level)];
			m_myHitRadius = m_hitRadius[Mathf.Min(m_hitRadius.Length-1, level)];
			m_myDamageDealt = m_damageDealt[Mathf.Min(m_damageDealt.Length-1, level)];
		}
		else
		{
			m_myShotTime = m_shotTime[0];
			m_myRadius = m_radius[0];
			m_myHitRadius = m_hitRadius[0];
			m_myDamageDealt = m_damageDealt[0];
		}
	}

	protected virtual void LateUpdate()
	{
		// With shot time 1, flash time 0.1 and fade time 0.5, the range finder rises to full alpha
		// over 0 to 0.1 s and fades over 0.1 to 0.6 s. If charges remain, it then heads back
		// toward m_rangeFinderAlpha from 0.6 s, reaching it at 1 s.
		if(m_timer < m_myShotTime)
		{
			m_timer += Time.deltaTime;

			if(m_timer <= m_muzzleFlashTime)
			{
				Color c = Color.white;
                currAlpha = Mathf.Lerp(m_rangeFinderAlpha, 1f, m_timer / m_muzzleFlashTime);
				c.a = currAlpha;
				m_rangeFinder.material.color = c;
			}
			else
			{
				Color c = Color.white;
				float adjTimer = m_timer - m_muzzleFlashTime;
				if(adjTimer < m_fadeDownRangeFinderTime)
				{
                    // With no charges left, the range finder fades to 0 instead.
                    currAlpha = Mathf.Lerp(1f, ChargesLeft > 0 ? m_rangeFinderNoAmmoAlpha : 0f, adjTimer / m_fadeDownRangeFinderTime);
                    c.a = currAlpha;
					m_rangeFinder.material.color = c;
				}
                else if( ChargesLeft > 0 && adjTimer > m_myShotTime - m_fadeDownRangeFinderTime )
                {
                    currAlpha = Mathf.Lerp(m_rangeFinderAlpha, m_rangeFinderNoAmmoAlpha, (m_myShotTime - m_timer) / m_fadeDownRangeFinderTime);
                    c.a = currAlpha;
                    m_rangeFinder.material.color = c;
                }

				if(m_timer >= m_myShotTime)
				{
					Expire(false);
				}
			}
			
		}
		else
		{
			if(currAlpha != m_rangeFinderAlpha)
			{
                Color c = Color.white;
                currAlpha = Mathf.Lerp(currAlpha, m_rangeFinderAlpha, 0.4f);
                // Snaps once the difference is under 0.01, which includes any value below the
                // target.
                if (currAlpha - m_rangeFinderAlpha < 0.01f)
                    currAlpha = m_rangeFinderAlpha;
				c.a = currAlpha;
				m_rangeFinder.material.color = c;
				
			}
			
			List<UnitBase> overlapping = FindOverlapping(false);
			if(overlapping.Count > 0)
			{
				Camera.main.GetComponent<SkyCam>().OnShakeCam();

				// Damage is delayed by m_shotDelay and re-queried then with the hit radius, so
				// units that moved in the meantime still count if they are inside it.
				Invoke("KillGuys", m_shotDelay);
				// Apply resets m_timer to 0 through OnApply, starting the cooldown.
				Apply();
			}	
		}
	}

	private void KillGuys()
	{
		List<UnitBase> overlapping = FindOverlapping(true);
		foreach(UnitBase u in overlapping)
		{
			if(u != null)
			{
				u.TakeDamage(m_myDamageDealt, m_dropper);
            }

		}

	}

	private List<UnitBase> FindOverlapping(bool bForKill)
	{
		Vector3 pos = this.transform.position;
        float fRadiusCheck = bForKill ? m_myHitRadius : m_myRadius;
		
		float sqradius = m_myRadius * m_myRadius;
		// Only colliders on the layers in this mask are considered.
		const int mask = 1024;
		Collider [] overlapObjs = Physics.OverlapSphere(pos, fRadiusCheck, mask);
		
		List<UnitBase> units = new List<UnitBase>();
		for(int i = 0; i < overlapObjs.Length; i++)
		{
			Collider c = overlapObjs[i];
			if (c != this.collider && !m_hitObjects.ContainsKey(c))
            {
                // The cone spans m_angle on each side of the dropper's facing, so the default 45
                // gives a 90-degree arc.
                if (Vector3.Angle(c.transform.position - pos, m_dropper.transform.forward) > m_angle)
                    continue;
				
                UnitBase u = c.GetComponent<UnitBase>();
                if (u != null && u.m_currHealth > 0f)
                    units.Add(u);
            }
		}
		return units;
	}
	
	void OnDrawGizmos()
	{
		if(m_timer < m_myShotTime)
		{
			Gizmos.color = Color.red;
			
			// The wedge uses the aim radius, not the hit radius.
			float radius = m_myRadius;
			Quaternion rotA = Quaternion.AngleAxis(m_angle, Vector3.up);
			Quaternion rotB = Quaternion.Inverse(rotA);
			
			Transform t = this.transform;
            Vector3 forward = m_dropper != null ? m_dropper.transform.forward : t.forward;
			
			Vector3 aVec = t.position + Matrix4x4.TRS(Vector3.zero, rotA, Vector3.one).MultiplyVector(forward) * radius;
			Vector3 bVec = t.position + Matrix4x4.TRS(Vector3.zero, rotB, Vector3.one).MultiplyVector(forward) * radius;
			
			Gizmos.DrawLine(t.position, aVec);
			Gizmos.DrawLine(t.position, bVec);
			Gizmos.DrawLine(aVec, bVec);
		}
	}
}
