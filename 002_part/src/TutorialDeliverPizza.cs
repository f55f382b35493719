/*
 * Tutorial step that plays a hand-sampled delivery animation while its panel is shown. After the
 * panel closes, it spawns the tutorial delivery location. It completes once m_deliveryLocation is
 * disabled and m_delayAfterDelivery seconds have passed.
 */
using UnityEngine;
using System;
using System.Collections;

public class TutorialDeliverPizza : TutorialWithPanel 
{
	public DeliveryLocation m_deliveryLocation;
	public Animation m_deliveryAnim;
	private DateTime animStart;
	private AnimationState m_deliveryAnimState;
	private bool m_deliveryCompleted;
	public float m_delayAfterDelivery = 2f;


	protected override void Start()
	{
		base.Start();
		
		animStart = DateTime.Now;
		
		// The Animation must contain a state named "FakeDelivery", and Update scrubs it by hand.
		m_deliveryAnimState = m_deliveryAnim["FakeDelivery"];
		m_deliveryAnimState.time = 0f;
		m_deliveryAnimState.weight = 1.0f;
		
	}
	
	public override bool IsCompleted()
	{
		return m_deliveryCompleted;
	}
	
	public override void OnPanelClosed()
	{
		base.OnPanelClosed();
		
		PizzaSpawnManager.Instance.SpawnTutorialDeliveryLocation();
		
		StartCoroutine( WaitDeliveryComplete() );
		
	}

	IEnumerator WaitDeliveryComplete()
	{
		do
		{
			// Polls once per frame and moves on in the first frame the location's enabled flag
			// reads false.
			yield return 0;
		}while(m_deliveryLocation.enabled);
		
		yield return new WaitForSeconds( m_delayAfterDelivery );
		
		m_deliveryCompleted = true;
	}
	
	public override void Update()
	{
		base.Update();
		
		if(m_tutorialPanel.activeSelf)
		{
			// Wall-clock time drives the animation, so it keeps moving while game time is slowed
			// for the panel.
			m_deliveryAnimState.time = (float)(DateTime.Now - animStart).TotalSeconds;
			m_deliveryAnim.Sample();
		}
	}
}
