/*
 * Base for steps that show a panel over a paused game. OnEnable disables the pause button and
 * slows the game to a pause over three seconds. OnPaused then shows the panel and waits for a tap
 * or an auto-close. ClosePanel restores the panel's parent, hides it and speeds the game back up,
 * then calls OnPanelClosed, which re-enables pause and which subclasses extend.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

public abstract class TutorialWithPanel : TutorialBase 
{
	static public float s_timeToClickthrough = 0.5f;
	static public float s_timeToAutoClose = 4f;
	public GameObject m_tutorialPanel;
	private Transform m_ogParent;
	
	protected override void Start ()
	{
		base.Start();

		Transform pauseBG = MonoSingleton<InGameHUDControl>.Instance.m_pausePanel.transform;
		
		m_ogParent = m_tutorialPanel.transform.parent;
		// Moves the panel next to the HUD pause panel, copying that panel's position and scale;
		// the old parent is kept so ClosePanel can put it back.
		m_tutorialPanel.transform.parent = pauseBG.transform.parent;
		m_tutorialPanel.transform.position = pauseBG.transform.position;
		m_tutorialPanel.transform.localScale = pauseBG.transform.localScale;
	}

	public virtual void OnEnable()
	{
		MonoSingleton<InGameHUDControl>.Instance.DisablePause();
		StartCoroutine( JALVANEXTime.SlowToPause( 3f, OnPaused ) );
	}
	
	public virtual void OnPaused()
	{
		StartCoroutine( WaitClosePanel(s_timeToClickthrough,s_timeToAutoClose) );
	}
	
	public virtual void OnDisable()
	{
	}
	
	public IEnumerator WaitClosePanel(float clickWaitTime, float autoCloseTime )
	{
		m_tutorialPanel.SetActive(true);
		DateTime now = DateTime.Now;
		DateTime clickWait = now.AddSeconds( clickWaitTime );
		DateTime endWait = now.AddSeconds( autoCloseTime );

		// Input is ignored until clickWaitTime has passed, for example the default half second.
		while( DateTime.Now < clickWait )
		{
			yield return 0;
		}
		
		// Ends on a newly begun touch, any key down, a left mouse press, or when autoCloseTime has
		// passed since opening. With the defaults, that leaves about 3.5 seconds of listening
		// within a 4-second total.
		while( DateTime.Now < endWait && ( Input.touchCount == 0 || Input.GetTouch(0).phase != TouchPhase.Began ) && !Input.anyKeyDown && !Input.GetMouseButtonDown(0) )
		{
			yield return 0;
		}

		ClosePanel();
	}
	
	public virtual void OnPanelClosed()
	{
		MonoSingleton<InGameHUDControl>.Instance.EnablePause();
	}
	
	public void ClosePanel()
	{
		m_tutorialPanel.transform.parent = m_ogParent;
		m_tutorialPanel.SetActive(false);
		StartCoroutine( JALVANEXTime.AccelToResume( 3f, OnPanelClosed ) );
	}
}
