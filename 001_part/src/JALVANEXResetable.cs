/*
 * Returns a scene object to its level-start state, or removes it, in cooperation with the level
 * reset manager. Awake records the local pose and whether the level had already started, and Start
 * registers the object with the manager. Removal and reset branch the same way: pool members are
 * unregistered and returned to their pool, and objects that were not present at start are
 * unregistered and destroyed. Objects present at start are deactivated on removal and restored on
 * reset, with pose, physics, animation and particles put back. Destroying the object unregisters
 * it.
 */
using System.Collections;
using UnityEngine;

public class JALVANEXResetable : MonoBehaviour
{

	[HideInInspector] public bool m_bRegistered;

	/// <summary>
	/// Set once in Awake; ExistsAtStart reads true if this is set or m_bAlwaysExists is set.
	/// </summary>
	private bool m_bExistsAtStart = false;
	public bool m_bAlwaysExists = false;
	private Vector3 m_initialPosition;
	private Quaternion m_initialRotation;

	public bool ExistsAtStart
	{
		get { return m_bExistsAtStart || m_bAlwaysExists; }
		private set { m_bExistsAtStart = value; }
	}

	public MonoBehaviour[] MyBehaviours
	{
		get;
		private set;
	}

	public void Awake()
	{
		m_initialPosition = transform.localPosition;
		m_initialRotation = transform.localRotation;
		JALVANEXLevelResetManager mgr = AutoCreatedSingleton<JALVANEXLevelResetManager>.Instance;
		// An object spawned mid-level sees LevelStarted true, so ExistsAtStart is false unless
		// m_bAlwaysExists is set, and a reset destroys it.
		ExistsAtStart = !mgr.LevelStarted;
		MyBehaviours = GetComponentsInChildren<MonoBehaviour>(true);
	}

	private void Start ()
	{
		AutoCreatedSingleton<JALVANEXLevelResetManager>.Instance.Register(this);		
	}

	public void RegisterWithResetManager()
	{
		AutoCreatedSingleton<JALVANEXLevelResetManager>.Instance.Register(this);
	}

	public void UnregisterFromResetManager()
	{
		// Checks Exists first, so unregistering during teardown does not go through Instance when
		// no manager exists.
		if (AutoCreatedSingleton<JALVANEXLevelResetManager>.Exists())
		{
			JALVANEXLevelResetManager mgr = AutoCreatedSingleton<JALVANEXLevelResetManager>.Instance;
			mgr.Unregister(this);
		}
	}

	public static void Remove(GameObject go)
	{
		JALVANEXResetable core = go.GetComponent<JALVANEXResetable>();
		if( core )
		{
			core.RemoveImpl();
		}
		else
		{
			Debug.LogWarning("WARN: scene object " + go.name + " does not have a resettable!!!");
		}
	}

	private void RemoveImpl()
	{
		// this is not so hot - assume that if we're a pool-member, then the game logic would be careful to pool-return us when they're done with us?
		JALVANEXGameObjectPoolMember pooled = GetComponent<JALVANEXGameObjectPoolMember>();
		if( pooled != null ) {
			JALVANEXLevelResetManager mgr = AutoCreatedSingleton<JALVANEXLevelResetManager>.Instance;
			mgr.Unregister(this);
			pooled.PoolReturn();
			return;
		}

		if( !ExistsAtStart ) {
			JALVANEXLevelResetManager mgr = AutoCreatedSingleton<JALVANEXLevelResetManager>.Instance;
			mgr.Unregister(this);
			Destroy(this.gameObject);
		} else {
			// It stays registered so a later reset can reactivate it, since it is only hidden
			// rather than destroyed.
			RegisterWithResetManager();
			this.gameObject.SetActiveRecursively(false);
		}
	}

	public void JALVANEXReset()
	{
		JALVANEXGameObjectPoolMember pooled = GetComponent<JALVANEXGameObjectPoolMember>();
		if( pooled != null ) {
			JALVANEXLevelResetManager mgr = AutoCreatedSingleton<JALVANEXLevelResetManager>.Instance;
			mgr.Unregister(this);
			pooled.PoolReturn();
			return;
		}
		
		if( !ExistsAtStart ) {
			JALVANEXLevelResetManager mgr = AutoCreatedSingleton<JALVANEXLevelResetManager>.Instance;
			mgr.Unregister(this);
			Destroy(this.gameObject);
		} else {
			transform.localPosition = m_initialPosition;
			transform.localRotation = m_initialRotation;
			Collider collider = this.collider;
			if( collider != null ) {
				Rigidbody rigidbody = collider.rigidbody;
				// Only non-kinematic bodies have their velocities zeroed.
				if( rigidbody != null && !rigidbody.isKinematic ) {
					rigidbody.velocity = Vector3.zero;
					rigidbody.angularVelocity = Vector3.zero;
				}
			}
			Animation animation = this.animation;
			if( animation != null ) {
				animation.Rewind();
				if(animation.playAutomatically) {
					animation.Play();
				}
			}
			
			this.gameObject.SetActiveRecursively(true);
			
			ParticleSystem ps = particleSystem;
			if(ps != null) {
				ps.Clear();
				ps.Stop();
				ps.enableEmission = false;
				// Particles are cleared and stopped now, and RestartParticles, run on the manager,
				// resumes them a frame later.
				AutoCreatedSingleton<JALVANEXLevelResetManager>.Instance.StartCoroutine( RestartParticles(ps) );
			}
		}
	}

	private IEnumerator RestartParticles(ParticleSystem ps)
	{
		// Waits one frame before playing again.
		yield return 0;
		ps.Play();
		ps.enableEmission = true;
	}

	public void OnDestroy()
	{
		UnregisterFromResetManager();
	}

}
