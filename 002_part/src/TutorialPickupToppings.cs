/*
 * Step that spawns topping bunches when its panel closes. It completes once every non-null entry
 * in m_toppingBunch reports AllCollected.
 */
using UnityEngine;
using System;

public class TutorialPickupToppings : TutorialWithPanel 
{
	public ToppingBunch[] m_toppingBunch;

	public Animation m_toppingAnim;
	private DateTime animStart;
	private AnimationState m_toppingAnimState;
		
	private bool bunchesSpawned;


	protected override void Start()
	{
		base.Start ();
	}
	
	public override bool IsCompleted ()
	{
		// The step never counts as complete before the spawn; after it, an empty array counts as
		// complete.
		if( !bunchesSpawned )
		{
			return false;
		}
		
		for(int i=0; i<m_toppingBunch.Length; i++)
		{
			if( m_toppingBunch[i]!=null && !m_toppingBunch[i].AllCollected)
			{
				return false;
			}
		}
		return true;
	}

	public override void OnPanelClosed()
	{
		base.OnPanelClosed();
		PizzaSpawnManager.Instance.SpawnBunches();
		bunchesSpawned = true;
	}
}
