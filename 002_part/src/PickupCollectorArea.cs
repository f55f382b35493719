/*
 * Builds a kinematic trigger sphere that follows the collector as its child. When a pickup enters
 * it during a live level, the pickup is marked collected and moved toward the player over
 * kSlurpTime seconds, then OnCollect hands it to the collector.
 */
using UnityEngine;
using System.Collections;

// on top layer, spawns outwards
// Add collider at certain radius, include player layer for (collision)
// if collides w/ powerup, zoom it to middle (of player)

public class PickupCollectorArea : MonoBehaviour 
{
	PickupCollector m_parentCollector;
	/// <summary>
	/// Duration in seconds of the pull toward the player.
	/// </summary>
	const float kSlurpTime = 0.15f;
	
	public void AttachToCollector(PickupCollector parentCollector)
	{
		gameObject.layer = PickupBase.PICKUP_LAYER;
		
		m_parentCollector = parentCollector;
		transform.parent = m_parentCollector.transform;
		
		Rigidbody rb = gameObject.AddComponent(typeof(Rigidbody)) as Rigidbody;
			rb.isKinematic = true;
			
		SphereCollider coll = gameObject.AddComponent(typeof(SphereCollider)) as SphereCollider;
			// The radius is read once here from the MAGNETISM stat; later stat changes do not
			// resize the sphere.
			coll.radius = AutoCreatedSingleton<PlayerStats>.Instance.GetStatValue(AffectedStat.Stat.MAGNETISM);
			coll.isTrigger = true;
	}
	
	void OnTriggerEnter(Collider other)
	{		
        if (!MonoSingleton<LevelSetup>.Exists() || !MonoSingleton<LevelSetup>.Instance.IsLevelLive)
        {
            return;
        }

		PickupBase pickup = other.GetComponent<PickupBase>();
		if (pickup == null || pickup.IsCollected) 
        {
			return;
        }

        //collide w/ power up
        StartCoroutine(LerpPickup(pickup));
    }

    IEnumerator LerpPickup(PickupBase pickup)
    {        
        Transform pickupTrans = pickup.transform;
        Vector3 start = pickupTrans.position;
        Vector3 end = m_parentCollector.transform.position;
        end = new Vector3(end.x, start.y, end.z);
        
        // Marked before the first yield so a repeated trigger entry is rejected at the IsCollected
        // check instead of starting a second pull.
        pickup.IsCollected = true;

        float t = 0.0f;
        while (t < kSlurpTime)
        {
            // If the collector is destroyed mid-pull, the coroutine stops and the pickup is never
            // collected.
            if (m_parentCollector == null)
            {
                yield break;
            }

            // Lerps toward the collector's current position each frame, so the pickup tracks a
            // moving player. The loop ends once t reaches kSlurpTime, so the last frame can stop
            // short of t = 1.
            pickupTrans.position = Vector3.Lerp(start, m_parentCollector.transform.position, t / kSlurpTime);
            t += Time.deltaTime;
            yield return 0;
        }
        
        if (m_parentCollector != null)
        {
            pickup.OnCollect(m_parentCollector);
        }
    }
}
