using UnityEngine;
using System.Collections;
using System;

public class TutorialCivilian : TutorialCameraPan
{
	/// <summary>
	/// The screen stencil, which is just an all-white screen to stencil off from
	/// </summary>
	public GameObject m_screenStencil;
	
	/// <summary>
	/// How close should the zombie get before we notice the hungry civilian?
	/// </summary>
	public float m_distToNotice = 50;
	
	//! Enable, but create the tutorial panel
	/*! Overriden from TutorialWithPanel because we need to wait until the message comes in
		otherwise the hints will disappear
	*/
	public override void OnEnable()
	{
		// Strips "(Clone)" so that the name matches the registry entry looked up in
		// TutorialBase.Start.
		if( name.EndsWith("(Clone)") ) {
			name = name.Substring(0, name.Length - "(Clone)".Length);
		}
		// base.OnEnable is not called here. It runs from WaitCivilian once a target is found,
		// which also takes the pan lock.
		m_tutorialPanel.SetActive(false);
		
		StartCoroutine(WaitCivilian());
		
		if (m_screenStencil != null) {
			iTween.ScaleFrom( m_screenStencil, iTween.Hash("time", 1.0f, "scale", new Vector3(2500, 2500, 1), "ignoretimescale", true ));
			m_screenStencil.SetActive(true);
		}
	}
	
	protected IEnumerator WaitCivilian()
	{
		// Squared distances avoid a square root, for example 50 * 50 = 2500.
		float targetSqrDist = m_distToNotice * m_distToNotice;
		while( m_target == null )
		{
			// No search happens while another pan is running or while the game is slowed or
			// paused.
			if( !TutorialCameraPan.ms_bCameraPanOccupied && Time.timeScale >= 1.0f ) {
				int vipCount = MonoSingleton<LevelSetup>.Instance.GetVIPCount();
				if( vipCount > 1 ) { // don't choose the true VIP (super hungry and stuffs)
					Vector3 playerPos = MonoSingleton<LevelSetup>.Instance.GetPlayer().transform.position;
					// Index 0 is skipped. A civilian is chosen only when there are at least two
					// VIPs.
					for (int i = 1; i < vipCount; ++i) {
						var vip = MonoSingleton<LevelSetup>.Instance.GetVIP(i);
						if( vip == null ) { continue; }
						
						float sqrDist = ( vip.transform.position - playerPos ).sqrMagnitude;
						if( sqrDist <= targetSqrDist ) {
							m_target = vip.transform;
							// The civilian is kept invincible until OnPanned clears the flag.
							vip.IsInvicible = true;
							base.OnEnable();
							break;
						}
					}
				}
			}
			
			yield return 0;
		}
	}
	
	protected override IEnumerator OnPanned()
	{
		if (m_screenStencil != null) {
			m_screenStencil.SetActive(false);
		}
		if( SingletonResource<ProgressionManager>.Instance.IsEndlessMode ) {
			TutorialManager.SetGeneralTutorialStatus( TutorialManager.eGeneralTutorial.Endless_Civ_tut, true );
		}
		else {
			TutorialManager.SetGeneralTutorialStatus( TutorialManager.eGeneralTutorial.Civilian_Tut, true );
		}

		// The camera target is cleared before the panel closes.
		yield return StartCoroutine(MonoSingleton<SkyCam>.Instance.ClearTarget(false, false));
		yield return StartCoroutine(WaitClosePanel(0, 0));
		
		if (m_target != null) {
			HumanVIP vip = m_target.GetComponent<HumanVIP>();
			if (vip != null) {
				vip.IsInvicible = false;
			}
		}
	}
}
