/*
 * Speeds up a NavFollower and the followers trailing it for the powerup's duration. Create parents
 * it to the target, applies it and attaches a trail effect. OnApply grants a VIP knockback
 * invincibility, collects the follower snake from PickupCollector and enables the kill box above
 * upgrade level 2. Update sets the speed scale each frame, and OnExpire restores it to 1.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpeedBoost : PowerupBase
{
	public float speedMultiplier = 2f;
	public AnimationCurve m_speedCurve;

	public NavFollower m_affectedFollower;
	public List<NavFollower> m_followerSnake;

    public GameObject m_fxPrefab;
    private GameObject m_fxInstance;
    public Vector3 m_fxOffset = new Vector3(0f, 0.5f, 0f);


    public GameObject m_killBox;

    public override bool CanKill()
    {
        return m_upgradeItem.PurchasedLevel() > 2;
    }

    protected override void OnApply()
    {
		HumanVIP vip = m_affectedFollower.GetComponent<HumanVIP>();
		if(vip != null)
        	vip.SetKnockbackInvincible(m_initialDuration);

		PickupCollector pc = m_affectedFollower.GetComponent<PickupCollector>();
		if(pc != null)
		{
			m_followerSnake = pc.FollowerSnake;
		}

        m_killBox.SetActive(m_upgradeItem.PurchasedLevel() > 2);
    }
	
	public override void Update()
	{
		base.Update();
        if (Applied == false)
            return;

        if (!Expired)
        {
            // t runs from 0 at the start to 1 at expiry; a curve value of 0.5 with the default
            // multiplier of 2 gives speed 1.5.
            float t = 1f - ( m_timeLeft / m_initialDuration);
            float speed = Mathf.Lerp(1f, speedMultiplier, Mathf.Clamp01(m_speedCurve.Evaluate(t)));
            SetSpeedScale(speed);
        }
	}

    private void SetSpeedScale(float speed)
    {
        m_affectedFollower.m_logicSpeedScale = speed;
        for (int i = 0; i < m_followerSnake.Count; ++i)
        {
            if (m_followerSnake[i] != null)
            {
                m_followerSnake[i].m_logicSpeedScale = speed;
            }
        }
    }
	
    protected override void OnExpire()
    {
        SetSpeedScale(1f);
        if(m_fxInstance != null)
        {
            // Detached with autodestruct set, so the trail is left behind in the world and removes
            // itself.
            m_fxInstance.GetComponent<TrailRenderer>().autodestruct = true;
            m_fxInstance.transform.parent = null;
        }
    }

	
	public override void Create(GameObject applyTo)
	{
		base.Create(applyTo);
		m_affectedFollower = applyTo.GetComponent<NavFollower>();
		transform.parent = applyTo.transform;
		transform.position = applyTo.transform.position;
		Apply();

        m_fxInstance = Instantiate(m_fxPrefab, applyTo.transform.position, applyTo.transform.rotation) as GameObject;
        m_fxInstance.transform.parent = applyTo.transform;
        m_fxInstance.transform.localPosition = m_fxOffset;
	}
	
}
