/*
 * A zombie general that gathers nearby followers into a marching column. While any general is
 * registered, it raises a static global speed scale to the largest value among live generals.
 * Start creates a child RecruitArea trigger that feeds AddRecruit, and each Update rebuilds the
 * chain so the first recruit follows the general and each later one follows the recruit ahead. A
 * general joins the static list on Start and leaves it on OnDisable.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class InfectedGeneral : InfectedZombie 
{
	[System.NonSerialized] public NavFollower m_navFollower;
	private RecruitArea m_recruitArea;

	public float m_recruitRange = 20.0f;
	public float m_marchGapSize = 3.0f;
	public int m_maxRecruits = 5;

	public List<NavFollower> m_recruits = new List<NavFollower>();

	public static List<InfectedGeneral> ms_generals = new List<InfectedGeneral>();
	public static float ms_currentGlobalSpeedScale = 1.0f;
	public float m_globalZombieSpeedScale = 1.25f;
	/// <summary>
	/// Recomputes from scratch after dropping destroyed entries, starting at 1 so no value below 1
	/// applies. For example, generals with 1.25 and 1.5 give 1.5, and no generals give 1.
	/// </summary>
	private static void UpdateCurrentGlobalSpeedScale() 
	{ 
		ms_currentGlobalSpeedScale = 1.0f;
		ms_generals.RemoveNulls();
		foreach (InfectedGeneral g in ms_generals)
		{
			ms_currentGlobalSpeedScale = Mathf.Max(ms_currentGlobalSpeedScale, g.m_globalZombieSpeedScale);
		}
	}
	
	private static void AddGeneral(InfectedGeneral general) 
	{ 
		ms_generals.Add(general);
		UpdateCurrentGlobalSpeedScale();
	}
	private static void RemoveGeneral(InfectedGeneral general) 
	{ 
		ms_generals.Remove(general);
		UpdateCurrentGlobalSpeedScale();
	}
	
	public override void OnDestroy() 
	{
		base.OnDestroy();
		m_navFollower = null;
		m_recruits = null;
		m_recruitArea = null;
	}

	public override void Start () 
	{
		base.Start();

		// Grab the follower
		m_navFollower = base.gameObject.GetComponent<NavFollower>();

		// Attach recruit area
		GameObject recruitArea = new GameObject("RecruitArea");
		recruitArea.transform.position = transform.position;
		m_recruitArea = recruitArea.AddComponent(typeof(RecruitArea)) as RecruitArea;
		m_recruitArea.AttachToGeneral(this);
		
		// Booooo, the baddies get faster with each other.
		AddGeneral(this);
	}

	public override void OnDisable()
	{
		base.OnDisable();
		
		RemoveGeneral(this);
	}

	public override void GenerateHUDItems()
	{
		base.GenerateHUDItems();
		MakeHealthBar();
	}

	public override void Update () 
	{
		base.Update();
		UpdateMarchTargets();
		NavTargetQuery navTargetQuery = (NavTargetQuery)m_navFollower.TargetQuery;
		// Once the general is within 5 units of a zoo-entrance override target, the override is
		// cleared so the query no longer forces that target.
		if( navTargetQuery.m_targetOverride != null && navTargetQuery.m_targetOverride.GetComponent<NavTarget>().m_targetType == NavTarget.TargetType.ZOO_ENTRANCE )
		{
			if( ( transform.position - navTargetQuery.m_targetOverride.transform.position ).magnitude < 5.0f )
			{
				navTargetQuery.m_targetOverride = null;
			}
		}
	}

	public void UpdateMarchTargets()
	{
		// For recruits [A, B, C], A follows the general, B follows A and C follows B; removing
		// nulls first closes gaps left by destroyed recruits.
		m_recruits.RemoveNulls();
		for (int i = 0; i < m_recruits.Count; i++)
		{
			if (i == 0)
			{
				m_recruits[i].m_marchTarget = m_navFollower;
			}
			else
			{
				m_recruits[i].m_marchTarget = m_recruits[i-1];
			}
		}
	}

	public void AddRecruit(NavFollower recruit)
	{
		// RecruitArea checks this back-reference so that no follower is recruited by two generals.
		recruit.m_recruiter = this;
		m_recruits.Add(recruit);
	}

	public void RemoveRecruit(NavFollower recruit)
	{
		recruit.m_recruiter = null;
		m_recruits.Remove(recruit);
	}
}
