/*
 * Tutorial step that shows a fake finger and joystick animation while its panel is open, turning a
 * fake player to face the finger. After the panel closes, it waits for the first touch or key
 * press and then m_letPlayerRunTime seconds before completing. Entering a trigger completes it at
 * once.
 */
using UnityEngine;
using System;
using System.Collections;

public class TutorialFollowFinger : TutorialWithPanel 
{
	bool done = false;
	public float m_letPlayerRunTime;
	
	UISprite m_fakeFingerSprite;
	public Transform m_fakeFinger;
	public Animation m_fakeFingerAnim;
	private AnimationState m_fakeFingerAnimState;
	
	public Animation m_fakeJoypadAnim;
	private AnimationState m_fakeJoypadAnimState;
	
	private DateTime animStart;
	public Transform m_fakePlayer;
	

	protected override void Start()
	{
		base.Start();
		
		m_fakeFingerSprite = m_fakeFinger.GetComponent<UISprite>();
		
		// The clock starts half a second after Start, so the sampled time is negative for that
		// first half second.
		animStart = DateTime.Now.AddSeconds(0.5);
		
		m_fakeFingerAnimState = m_fakeFingerAnim["FakeFinger"];
		m_fakeJoypadAnimState = m_fakeJoypadAnim["JoystickRotate"];
		
		m_fakeFingerAnimState.time = 0f;
		m_fakeJoypadAnimState.time = 0f;
		
		m_fakeFingerAnimState.weight = 1.0f;
		m_fakeJoypadAnimState.weight = 1.0f;
		
	}
	
	public override void OnPanelClosed()
	{
		base.OnPanelClosed();
		StartCoroutine( FollowingFinger() );
	}
	
	public IEnumerator FollowingFinger()
	{
		// Checked every frame; any touch on screen counts, not only a newly begun one.
		while( Input.touchCount == 0 && !Input.anyKeyDown )
		{
			yield return 0;
		}
		yield return new WaitForSeconds( m_letPlayerRunTime );
		
		done = true;
	}
	
	public override bool IsCompleted()
	{
		return done;
	}

	public void OnTriggerEnter( Collider c )
	{
		if(c!=null)
		{
			// Stopping the coroutine prevents the wait from finishing later; any non-null collider
			// completes the step.
			StopAllCoroutines();
			done = true;
		}
	}
	
	public override void Update()
	{
		base.Update();
		
		if(m_tutorialPanel.activeSelf)
		{
			m_fakeFingerAnimState.time = (float)(DateTime.Now - animStart).TotalSeconds;
			m_fakeFingerAnim.Sample();
			
			m_fakeJoypadAnimState.time = (float)(DateTime.Now - animStart).TotalSeconds;
			m_fakeJoypadAnim.Sample();
			
			if(m_fakeFingerSprite.enabled)
			{
				Vector3 vecTarget = m_fakeFinger.position - m_fakePlayer.position;
				// Atan2(x, y) measures the angle from the +y axis toward +x in the offset's x/y
				// plane and uses it as a yaw. Example: a finger straight along +x gives 90
				// degrees.
				m_fakePlayer.localRotation = Quaternion.Euler(0f,Mathf.Atan2( vecTarget.x, vecTarget.y ) * Mathf.Rad2Deg,0f);
			}
		}
	}
}
