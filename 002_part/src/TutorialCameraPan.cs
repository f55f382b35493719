using UnityEngine;
using System.Collections;
using System;

public class TutorialCameraPan : TutorialWithPanel
{	
	/// <summary>
	/// The target we want to pan to
	/// </summary>
	public Transform m_target;
	
	//! Whether or not the camera has ever been panned to see the civilian
	protected bool cameraPanned = false;
	
	private bool mainHUDPanelActive = false;
	private bool goalEffectActive = false;
	
	//! There can only be one active camera pan at once.
	protected static bool ms_bCameraPanOccupied = false;
	
	//! Whether this instance currently holds the camera pan lock.
	private bool m_holdsPanLock = false;
	
	//! Enable
	/*! Upon enable, we need to create the tutorial panel (if it isn't already there).
	 	We then need to camera pan to the target (optionally add a cylinder marker over the civ).
	*/
	public override void OnEnable()
	{
		// Only one pan may hold the static lock. An early return leaves the HUD untouched.
		if (ms_bCameraPanOccupied) {
			Debug.LogError("ARGH! shouldn't be here, another camera thingie is on!");
			return;
		}
		
		mainHUDPanelActive = false;
		goalEffectActive = false;
					
		ms_bCameraPanOccupied = true;
		m_holdsPanLock = true;
		
		if (MonoSingleton<InGameHUDControl>.Exists()) {
			// Records which HUD parts were showing so that OnPanelClosed restores only those.
			mainHUDPanelActive = MonoSingleton<InGameHUDControl>.Instance.m_mainHUDPanel.activeInHierarchy;
			goalEffectActive = (MonoSingleton<InGameHUDControl>.Instance.m_goalItemEffect != null);
		}
		
		if (mainHUDPanelActive) {
			MonoSingleton<InGameHUDControl>.Instance.m_mainHUDPanel.SetActive(false);
		}
		if (goalEffectActive) {
			MonoSingleton<InGameHUDControl>.Instance.m_goalItemEffect.GetComponent<GoalItemCollectEffect>().Hide();
		}
		cameraPanned = false;
		
		base.OnEnable();
	}
	
	public override void OnPaused()
	{
		m_tutorialPanel.SetActive(true);
		
		// sent the camera into waiting
		StartCoroutine(PanCamera());
	}

	public IEnumerator PanCamera()
	{
		// start the pan
		yield return StartCoroutine(MonoSingleton<SkyCam>.Instance.PanCamera(m_target, false));
		
		// The wait uses wall-clock time, so it is not affected by Time.timeScale.
		DateTime now = DateTime.Now;
		DateTime clickWait = now.AddSeconds( s_timeToClickthrough );
		DateTime endWait = now.AddSeconds( s_timeToAutoClose );
		// wait specified number of seconds before allowing a click
		while( DateTime.Now < clickWait ) {
			yield return 0;
		}
		
		// wait for screen to be tapped before continuing
		while( DateTime.Now < endWait && (Input.touchCount == 0 || (Input.touchCount > 0 && Input.GetTouch(0).phase != TouchPhase.Began))
				&& !Input.anyKeyDown && !Input.GetMouseButtonDown(0) ) {
			yield return 0;
		}

		yield return StartCoroutine(OnPanned());
		
		// The lock is released only after OnPanned has finished.
		ms_bCameraPanOccupied = false;
		m_holdsPanLock = false;
	}
	
	public override void OnDisable()
	{
		base.OnDisable();
		// A disabled object stops its coroutines, so the lock is released here.
		if (m_holdsPanLock) {
			ms_bCameraPanOccupied = false;
			m_holdsPanLock = false;
		}
	}
	
	protected virtual IEnumerator OnPanned()
	{	
		yield return StartCoroutine(WaitClosePanel(0, 0));
	}
	
	public override bool IsCompleted ()
	{
		return cameraPanned;
	}
	
	public override void OnPanelClosed()
	{
		base.OnPanelClosed();
		cameraPanned = true;
		
		if (mainHUDPanelActive) {
			MonoSingleton<InGameHUDControl>.Instance.m_mainHUDPanel.SetActive(true);
		}
		// The effect is checked again because it may have been removed during the pan.
		if (goalEffectActive && MonoSingleton<InGameHUDControl>.Instance.m_goalItemEffect != null) {
			MonoSingleton<InGameHUDControl>.Instance.m_goalItemEffect.GetComponent<GoalItemCollectEffect>().Show();
		}
	}
}
