using UnityEngine;

/// <summary>
/// Base of the humans: the player, the civilians and the defenders. It keeps the placement,
/// stealth, upgrade level and costs, routes damage through a shield, updates its components each
/// frame, and turns into a zombie when an infected kills it. The level lets only a few humans a
/// frame take their turn to act (InitHumanScheduler/PumpHumanScheduler).
/// </summary>
public class HumanBase : UnitBase
{
	[System.Serializable]
	public class UpgradeCostsTime
	{
		public UpgradeCostsTime(int cost, float time)
		{
			this.cost = cost;
			this.time = time;
		}

		public int					cost;
		public float				time;
	}

	public int						m_cost;

	/// <summary>
	/// One entry per upgrade; the entry at UpgradeLevel is the next one.
	/// </summary>
	public UpgradeCostsTime[]		m_upgradeCostsTime = new UpgradeCostsTime[0];

	/// <summary>
	/// Infected only attack or target a human once its placement is committed.
	/// </summary>
	public bool						m_bPlacementCommitted = false;

	/// <summary>
	/// Spewers ignore a stealthy human.
	/// </summary>
	public bool						m_bStealthy = false;

	protected Shield				m_shield = null;

	private HumanBaseComponent[]	m_components;

	private ScheduleToken			m_scheduleToken = null;

	private static Scheduler<HumanBase> s_humanScheduler;

	public int UpgradeLevel { get; private set; }

	/// <summary>
	/// Set when the scheduler gives this human its turn; it lasts until the end of its next Update.
	/// </summary>
	public bool HasTurn { get; private set; }

	/// <summary>
	/// A fresh schedule for the level; humans join it when their placement is committed.
	/// </summary>
	public static void InitHumanScheduler(int numActions)
	{
		s_humanScheduler = new Scheduler<HumanBase>(numActions);
	}

	/// <summary>
	/// Gives the next numActions humans in the schedule their turn and moves them to its end.
	/// </summary>
	public static void PumpHumanScheduler(int numActions)
	{
		if (s_humanScheduler == null)
			return;

		for (int i = 0; i < numActions && s_humanScheduler.Pending; ++i)
		{
			HumanBase human = s_humanScheduler.CycleSchedule();
			if (human != null)
				human.HasTurn = true;
		}
	}

	public override void Awake()
	{
		base.Awake();
		m_components = GetComponents<HumanBaseComponent>();
	}

	public override void OnDestroy()
	{
		LeaveSchedule();
		base.OnDestroy();
	}

	/// <summary>
	/// Committing puts the human in the world (infected see it, its attackers start) and at the end
	/// of the level's schedule; uncommitting takes it out again.
	/// </summary>
	public void CommitPlacement(bool bCommit)
	{
		m_bPlacementCommitted = bCommit;
		LeaveSchedule();
		if (bCommit && s_humanScheduler != null)
			m_scheduleToken = s_humanScheduler.Add(this);
	}

	private void LeaveSchedule()
	{
		if (m_scheduleToken != null && s_humanScheduler != null)
			s_humanScheduler.Remove(m_scheduleToken);
		m_scheduleToken = null;
	}

	public override void Update()
	{
		base.Update();

		// A dead human's components no longer act.
		if (m_currHealth > 0)
		{
			foreach (HumanBaseComponent comp in m_components)
				comp.UpdateHumanComponent();
		}
		HasTurn = false;
	}

	/// <summary>
	/// The attack animation's event reaches the attackers here.
	/// </summary>
	public override void AttackCallback(GameObject fxPrefab)
	{
		foreach (HumanBaseComponent comp in m_components)
		{
			HumanBaseAttacker attacker = comp as HumanBaseAttacker;
			if (attacker != null)
				attacker.OnAttackCallback(fxPrefab);
		}
	}

	public void SetShield(Shield shield)
	{
		m_shield = shield;
	}

	/// <summary>
	/// The shield's absorb amount left and at its start; both 0 without a shield.
	/// </summary>
	public void GetShieldParams(out float healthLeft, out float healthTotal)
	{
		healthLeft = 0f;
		healthTotal = 0f;
		if (m_shield != null)
			m_shield.GetShieldParams(out healthTotal, out healthLeft);
	}

	public override void TakeDamage(float amount, UnitBase instigator)
	{
		if (m_shield != null)
			amount = m_shield.TakeDamage(amount, instigator);
		if (amount > 0f)
			base.TakeDamage(amount, instigator);
	}

	public override void TakeDamagePerSecond(float amount, UnitBase instigator)
	{
		if (m_shield != null)
			amount = m_shield.TakeDamage(amount * Time.deltaTime, instigator) / Time.deltaTime;
		if (amount > 0f)
			base.TakeDamagePerSecond(amount, instigator);
	}

	public override void TakeFireDamagePerSecond(float amount, UnitBase instigator)
	{
		if (m_shield != null)
			amount = m_shield.TakeDamage(amount * Time.deltaTime, instigator) / Time.deltaTime;
		if (amount > 0f)
			base.TakeFireDamagePerSecond(amount, instigator);
	}

	/// <summary>
	/// A human killed by an infected that spreads the infection rises where it fell as one of its
	/// killer's kind, sent out by the zombie manager's emitter.
	/// </summary>
	public void CreateOnDeathZombie(UnitBase instigator)
	{
		InfectedBase killer = instigator as InfectedBase;
		if (killer == null || !killer.m_spawnZombiesOnKills || !MonoSingleton<LANBEVOZombieManager>.Exists())
			return;

		EmitCreeps emitter = MonoSingleton<LANBEVOZombieManager>.Instance.m_emitter;
		PrefabInfo info = killer.GetComponent<PrefabInfo>();
		emitter.transform.position = transform.position;
		emitter.EmitCreep(info != null ? info.m_prefab : null);
	}
}
