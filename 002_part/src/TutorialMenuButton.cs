/*
 * Menu tutorial step that completes when one specific button is pressed. While enabled, it
 * registers as the single static active step, disables listed scroll panels and buttons, shows
 * arrows, can dim the screen and publishes its award amounts. OnDisable undoes this. Menu code
 * asks CheckTutorialActive whether a click may pass, and reports presses through
 * PressedTutorialButton, which calls Click on the active step when the enum value matches. Click
 * sets the completion flag and completes the matching manager state.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialMenuButton : TutorialBase 
{
	public enum Button
	{
		TAB_DELIVER,
		TAB_SHOP,
		TAB_INVENTORY,
		
		SHOP_SCITEM,
		SHOP_HCITEM,

		INVENTORY_ITEM_SELECTED,
		INVENTORY_EQUIP_SLOT,
		INVENTORY_SELL,
		INVENTORY_COMBINE,

		BACK_MAIN,

		MAIN_FREEITEM,

		END_TUTORIAL
	}

	/// <summary>
	/// Holds one step at a time; a second OnEnable replaces the first and logs an error.
	/// </summary>
	public static TutorialMenuButton s_activeTutorial;
	
	public Button m_whichButton;
	/// <summary>
	/// Click completes the manager state only when the current state equals this value.
	/// </summary>
	public TutorialManager.eState m_completedTutorialState = TutorialManager.eState.Invalid;
	
	public UIDraggablePanel[] m_scrollToDisable;
	public List<UIButton> m_buttonsToDisable;
	public List<Transform> m_watchedButtons;
	public List<GameObject> m_arrowsToActivate;

	private bool m_clicked;

	public bool m_dimScreen;
	public bool m_allowOtherClicks;

	/// <summary>
	/// Clicks pass when no step is active, when the tutorial state is Complete,
	/// when the step allows other clicks, or when the button is watched.
	/// </summary>
	public static bool CheckTutorialActive( Transform button )
	{
		if(s_activeTutorial == null)return true;
		// Depends on enum order: any state at or after Complete lets every click through.
		if(TutorialManager.CurrentState >= TutorialManager.eState.Complete)return true;

		if( s_activeTutorial.m_allowOtherClicks )
		{
			return true;
		}

		List<Transform> watched = s_activeTutorial.m_watchedButtons;
		for(int i=0; i<watched.Count; i++)
		{
			if( watched[i] == button )
			{
				return true;
			}
		}

		return false;
	}
	
	public static void PressedTutorialButton( Button button )
	{
		if(s_activeTutorial != null && s_activeTutorial.m_whichButton == button)
		{
			s_activeTutorial.Click();
		}
	}
	
	protected virtual void OnEnable()
	{
		for(int i=0; i<m_scrollToDisable.Length; i++)
		{
			if(m_scrollToDisable[i] != null)
			{
				m_scrollToDisable[i].enabled = false;
			}
		}
		 
		for( int i=0; i<m_buttonsToDisable.Count; i++ )
		{
			if( m_buttonsToDisable[i] != null )
			{
				m_buttonsToDisable[i].isEnabled = false;
			}
		}
		
		// Copies this step's award amounts into the menu view context as the step starts.
		MonoSingleton<MainMenuControl>.Instance.m_menuViewModel.Context.TutorialHCAward = m_HCawarded;
		MonoSingleton<MainMenuControl>.Instance.m_menuViewModel.Context.TutorialSCAward = m_SCawarded;

		m_clicked = false;
		// The conflict is only logged; this step still takes over the slot.
		if(s_activeTutorial != null)
		{
			Debug.LogError("TutorialMenuButton: both "+name+" and "+s_activeTutorial.name+" are active!");
		}
		s_activeTutorial = this;

		for(int i=0; i<m_arrowsToActivate.Count; i++)
		{
			if(m_arrowsToActivate[i] != null)
			{
				m_arrowsToActivate[i].SetActive( true );
			}
		}
		
		if(m_dimScreen)
		{
			MonoSingleton<MainMenuControl>.Instance.ScreenDimMainOnly(true);
		}
	}
	
	protected virtual void OnDisable()
	{
		// The slot is cleared even when another step held it, after logging.
		if(s_activeTutorial != this)
		{
			Debug.LogError("TutorialMenuButton: "+name+" not active when it should be");
		}
		s_activeTutorial = null;
		
		for(int i=0; i<m_arrowsToActivate.Count; i++)
		{
			if(m_arrowsToActivate[i] != null)
			{
				m_arrowsToActivate[i].SetActive( false );
			}
		}
		
		for( int i=0; i<m_buttonsToDisable.Count; i++ )
		{
			if( m_buttonsToDisable[i] != null )
			{
				m_buttonsToDisable[i].isEnabled = true;
			}
		}
		
		if(m_dimScreen)
		{
			MonoSingleton<MainMenuControl>.Instance.ScreenDimMainOnly(false);
		}
		
		for(int i=0; i<m_scrollToDisable.Length; i++)
		{
			if(m_scrollToDisable[i] != null)
			{
				m_scrollToDisable[i].enabled = true;
			}
		}
		
	}
	
	public void Click()
	{
		if(s_activeTutorial == this)
		{
			m_clicked = true;

			// A click in any other manager state still sets m_clicked but completes nothing.
			if( TutorialManager.CurrentState == m_completedTutorialState )
			{
				TutorialManager.CompleteTutorial( m_completedTutorialState );
				
				// opt to sync here because it didnt sync immediately after completing the tutorial
				JALVANEXPlayer.Instance.SetDirty(); 
			}
		}
	}
	
	public override bool IsCompleted()
	{
		return m_clicked;
	}
}
