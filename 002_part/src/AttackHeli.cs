/*
 * Drives an attack helicopter that flies toward an object tagged "Emitter" and kills infected that
 * enter its trigger, at a fixed rate. When it comes within m_vipRangeToSwitch of its current
 * object, it clears it and picks a new one on the next frame. Kills drain a queue filled by
 * OnTriggerEnter. While targets remain, the firing animation and firing sound run. Both stop once
 * the queue is empty and a minimum firing time has passed. The rotor sound lives only while the
 * component is enabled.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AttackHeli : MonoBehaviour
{
	/// <summary>
	/// Minimum seconds the firing animation keeps playing after it starts.
	/// </summary>
	const float MIN_GUN_TIME = 1.0f;
	
	float m_deploymentTime;
	float m_firingTime;
	Vector3 m_velocity;
	Transform m_props;
	float m_accumTime = 0;
	PackedSprite m_sprite;
	
	Transform m_defendPlace;
	
	public float m_killsPerSecond = 10.0f;
	public float m_accel = 10;
	public float m_maxSpeed = 25;
	public float m_vipRangeToSwitch = 10;
	
	public float m_rotateSpeedFactor = 2;
	public float m_rotateSlerpFactor = 5;
	public GameObject m_rotorSoundPrefab;
	GameObject m_rotorSoundGo;
	
	public GameObject m_firingSoundPrefab;
	GameObject m_firingSoundGo;
	
	Queue<InfectedBase> m_targets = new Queue<InfectedBase>();

	void Start () 
	{
		m_props = transform.FindChild("blades");
		m_sprite = GetComponent<PackedSprite>();
		FindDefendPlace();
		// Incremented after the first FindDefendPlace call, so the first chopper's initial pick
		// takes the random branch.
		++numChoppers;
		m_sprite.PlayAnim("body_idle");
	}
	
	void OnEnable()
	{
		if (m_rotorSoundPrefab != null && m_rotorSoundGo == null)
		{
			m_rotorSoundGo = Instantiate(m_rotorSoundPrefab, Vector3.zero, Quaternion.identity) as GameObject;
			m_rotorSoundGo.transform.parent = transform;
			m_rotorSoundGo.transform.localPosition = Vector3.zero;
		}
	}
	
	void OnDisable()
	{
		if (m_rotorSoundGo != null)
		{
			Destroy(m_rotorSoundGo);
		}
	}
	
	/// <summary>
	/// Shared by all helicopters; read by FindDefendPlace to choose how to pick a destination.
	/// </summary>
	static int numChoppers = 0;
	
	void FindDefendPlace()
	{
		GameObject[] vip = GameObject.FindGameObjectsWithTag("Emitter");
		Dictionary<GameObject, int> mapping = new Dictionary<GameObject, int>();
		int maxCount = 0;
		GameObject maxKey = null;
		// Counting by emitter target runs only while exactly one chopper has started. Otherwise a
		// random tagged object is chosen.
		if (numChoppers == 1)
		{
			// figure out what vip most zombies are after..
			foreach (GameObject v in vip)
			{
				EmitCreeps emit = v.GetComponent<EmitCreeps>();
				// count how many zombies are after each vip
				if (emit != null)
				{
					GameObject key = emit.CurrTarget;
					if (mapping.ContainsKey(key))
					{
						mapping[key] = mapping[key] + 1;
					}
					else
					{
						mapping.Add(key, 1);
					}
					// Checked after every increment, so on a tie the key that first reached the
					// top count wins.
					if (mapping[key] > maxCount)
					{
						maxCount = mapping[key];
						maxKey = key;
					}
				}
			}
			
			// now go through and make decision if no one to protect
			if (maxKey != null)
			{
				m_defendPlace = maxKey.transform;
			}
			else
			{
				// The integer Random.Range excludes its upper bound, so any index from 0 to
				// Length-1 can be chosen.
				m_defendPlace = vip[UnityEngine.Random.Range(0, vip.Length)].transform;
			}
		}
		else
		{
			m_defendPlace = vip[UnityEngine.Random.Range(0, vip.Length)].transform;
		}
	}

	void Update () 
	{
		// Spins the blade child by a random angle each frame to fake rotor motion.
		m_props.Rotate(0, UnityEngine.Random.Range(0,360),0);

		if (m_firingTime > 0)
		{
			m_firingTime -= Time.deltaTime;	
		}
		
		if (m_targets.Count > 0)
		{
			if (!m_sprite.IsPlayingAnim("body_firing"))
			{
				m_sprite.PlayAnim("body_firing");
				
				if (m_firingSoundPrefab != null && m_firingSoundGo == null)
				{
					m_firingSoundGo = Instantiate(m_firingSoundPrefab, Vector3.zero, Quaternion.identity) as GameObject;
					m_firingSoundGo.transform.parent = transform;
					m_firingSoundGo.transform.localPosition = Vector3.zero;
				}
				m_firingTime = MIN_GUN_TIME;
			}
			
			// Elapsed time is banked and each kill spends 1/m_killsPerSecond of it, so fractional
			// time carries over to later frames; at 10 kills per second each kill costs 0.1 s.
			m_accumTime += Time.deltaTime;
			for (int ii = 0; ii < (int)(m_accumTime * m_killsPerSecond); ++ii)
			{
				InfectedBase target = null;
				if (m_targets != null && m_targets.Count > 0)
				{
					target = m_targets.Dequeue();
				}
				if (target != null)
				{
					// Queued entries can already be destroyed, so null results are skipped but
					// still spend their share of time.
					target.Die(null);
				}
				
				m_accumTime -= 1.0f / m_killsPerSecond;
			}
		}
		else if (m_firingTime <= 0 &&
			!m_sprite.IsPlayingAnim("body_idle"))
		{
			if (m_firingSoundGo != null)
			{
				Destroy(m_firingSoundGo);
			}
			m_sprite.PlayAnim("body_idle");
		}
		
		Vector3 curr = transform.position;
		
		Vector3 forward;
		float rotFactor = 1.0f;
		
		m_deploymentTime += Time.deltaTime;
		if (m_defendPlace == null)
		{
			FindDefendPlace();
			if (m_defendPlace != null)
			{
				forward = m_defendPlace.position - curr;
				forward.y = 0;
			}
			else
			{
				// With no place found, forward becomes zero and only the small z bias below steers
				// the heli.
				forward = Vector3.zero;
			}
		}
		else
		{
			forward = m_defendPlace.position - curr;
			forward.y = 0;
			if (forward.sqrMagnitude <= m_vipRangeToSwitch * m_vipRangeToSwitch)
			{
				// Clearing the place makes the next frame call FindDefendPlace, so the heli moves
				// on to another tagged object.
				m_defendPlace = null;
			}
		}
		
		forward.Normalize();
		
		Vector3 currForward = transform.forward;
		forward.z += 0.01f; // bias forward so we don't do 180 degree slerps

		// Turns partway toward the desired heading each frame. currForward is then nudged along it
		// and used for LookAt, so facing lags the heading.
		forward = Vector3.Slerp(currForward, forward, m_rotateSlerpFactor*rotFactor*Time.deltaTime);
		currForward += (forward*m_rotateSpeedFactor*rotFactor*Time.deltaTime);
		
		transform.LookAt(curr+currForward);
		
		m_velocity += forward*m_accel*rotFactor*Time.deltaTime;
		
		curr += m_velocity*Time.deltaTime;
		
		// The speed cap is applied after this frame's move, so it takes effect from the next
		// frame.
		if (m_velocity.sqrMagnitude > m_maxSpeed*m_maxSpeed)
		{
			m_velocity.Normalize();
			m_velocity *= m_maxSpeed;
		}
		
		transform.position = curr;
	}
	
	void OnTriggerEnter(Collider other)
	{
		InfectedBase inf = other.GetComponent<InfectedBase>();
		if (inf != null)
		{
			m_targets.Enqueue(inf);
		}
	}
}
