/*
 * Drives the end-of-area results screen. ResetToStart clears the panels and sets the day label.
 * TransitionSequence then plays a timed coroutine that counts up coins, shows a rolled or
 * picked-up item or a survivor currency reward, and finally brings in a collect button.
 * AttemptGainItem decides the reward up front and leaves its outcome in m_newItemGained,
 * m_survivorCurrencyGained and m_itemGainedTemp, which the sequence reads and clears at its end.
 * CollectButtonPressed then moves CoinsGained into PlayerCoins and shows the day-end buttons. Most
 * steps can be cut short with the back-arrow key, and m_hudViewModel must be fetched by
 * ResetToStart before any of these run.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System;

public class AreaTransitionController : MonoBehaviour 
{
    public GameObject m_normalGroup;
    public GameObject m_tutorialGroup;

    /// <summary>
    /// Its EndOfGameSequence coroutine runs to completion inside TransitionSequence before the
    /// area-complete panel appears.
    /// </summary>
    public EndOfGameController m_endOfGameControllerHACK;

    /// <summary>
    /// Seconds of pause between stages of TransitionSequence, and the length of each skippable wait
    /// after a reward panel.
    /// </summary>
    public float m_areaCompleteSequencePauseTime;

    /// <summary>
    /// Pause after the picked-up item panel, used in place of m_areaCompleteSequencePauseTime for
    /// that stage.
    /// </summary>
    private float m_pickedupItemPauseTime = 1.7f;

    public GameObject m_survivorsSavedLabel;
    public GameObject m_currencyGainedLabel;
    public GameObject m_currentScoreLabel;

    public GameObject m_areaTransitionInfoPanel;
    public GameObject m_ItemGainedPanel;
    public GameObject m_currencyReward;

	public GameObject m_itemBox;
	public GameObject m_noSurvivorRescuedGroup;
    public GameObject[] m_dayEndButtons;
	
	public GameObject m_itemGained;
    public GameObject m_missionCompleteNotification;
    public GameObject m_collectButton;
    public GameObject m_collectParticleFX;

    public GameObject[] m_survivorSaveMessagePlural;
    public GameObject[] m_survivorSaveMessageSingular;

    public EOG_FBFriendFace[] m_FBFriendFaces;

    public InGameHUDControl m_hudControl;
    public HUDUi m_hudViewModel;

    public GameObject m_fbLoginButton;

    public GameObject[] m_itemHighlights;

    private bool m_itemGainedOkPressed = false;
	/// <summary>
	/// Set by AttemptGainItem when a civilian roll wins an item; it blocks further rolls and
	/// selects the item branch of TransitionSequence until cleared at its end.
	/// </summary>
	private bool m_newItemGained = false;
    /// <summary>
    /// Set by AttemptGainItem whenever no item was won but at least one civilian was saved, whether
    /// coins or cash were given.
    /// </summary>
    private bool m_survivorCurrencyGained = false;

    /// <summary>
    /// Chance per saved civilian, compared against UnityEngine.Random.value; it is static, so every
    /// instance shares one value.
    /// </summary>
    public static float m_itemChance = 0f;
    /// <summary>
    /// Filled by the RollForItem callback, possibly later; TransitionSequence polls it each frame
    /// until it is non-null.
    /// </summary>
    private InventoryItem m_itemGainedTemp = null;

    public void ResetToStart()
    {
        // Refreshed here because every later method reads the HUD context through this field.
        m_hudViewModel = m_hudControl.m_HUDViewModel.Context;

		// Turn off labels
    	m_currencyGainedLabel.SetActive( false );
    	m_survivorsSavedLabel.SetActive( false );
    	m_currentScoreLabel.SetActive( false );

        NGUITools.SetActive( m_areaTransitionInfoPanel, false );
    	NGUITools.SetActive( m_ItemGainedPanel, false );
        NGUITools.SetActive( m_currencyReward, false );
		m_noSurvivorRescuedGroup.SetActive(false);
		
		this.TextAnimateReset(m_currentScoreLabel);

        foreach ( GameObject gameObj in m_dayEndButtons )
        {
            gameObj.SetActive( false );
        }

        m_collectButton.SetActive( false );

        // sometimes these get moved for color fading
        m_currencyGainedLabel.transform.localPosition = new Vector3( 0.0f, m_currencyGainedLabel.transform.localPosition.y, m_currencyGainedLabel.transform.localPosition.z );

        ResetItemGained();

        // Set Level info
        if ( SingletonResource<ProgressionManager>.Instance.IsTutorialLevel )
        {
            // In a tutorial both groups stay hidden and the HUD's AreaTransitionEnd is invoked
            // after 0.1 s; MainMenu is first loaded additively when no MainMenuControl exists yet.
            m_hudViewModel.AreasSurvived = "Tutorial";
            m_normalGroup.SetActive(false);
            m_tutorialGroup.SetActive(false);
			
			if(!MonoSingleton<MainMenuControl>.Exists())
			{				
				MainMenuControl.HackLoadedFromTutorialLevel = true;
				Application.LoadLevelAdditive("MainMenu");
			}
			
			MonoSingleton<InGameHUDControl>.Instance.Invoke("AreaTransitionEnd",0.1f);
        }
        else
        {
        	m_normalGroup.SetActive(true);
            m_tutorialGroup.SetActive(false);
        	// The day number wraps every 30: a LEVELS stat of 0 gives iArea 1 and "Day 1", 34
        	// gives iArea 35 and "Day 5", and 30 wraps back to "Day 1".
        	int iArea = SingletonResource<ProgressionManager>.Instance.GetStatThisArea( PlayerStats.TotalStat.LEVELS ) + 1;
        	m_hudViewModel.AreasSurvived = "Day " + ( ( ( iArea - 1 ) % 30 ) + 1 );
		}
    }

    /// <summary>
    /// Puts the item box back at y = 0 and clears the OK flag so the next item panel starts from
    /// its rest position.
    /// </summary>
    public void ResetItemGained()
    {
        m_itemBox.transform.localPosition = new Vector3( m_itemBox.transform.localPosition.x, 0.0f, m_itemBox.transform.localPosition.z );
        m_itemGainedOkPressed = false;
    }

    /// <summary>
    /// Entry point; ResetToStart must run first because it fetches m_hudViewModel, which
    /// TransitionSequence uses from its first lines.
    /// </summary>
    public void AreaTransitionSequenceStart()
    {
        ResetToStart();
        StartCoroutine( TransitionSequence() );
    }

    /// <summary>
    /// Chooses at most one survivor reward per sequence. Each saved civilian gets one roll at
    /// m_itemChance, and the first success grants an item and stops rolling. If no item is won, it
    /// gives hard coins when the cooldown has passed and a random check succeeds, and otherwise
    /// cash scaled by civilians saved. With zero civilians neither flag is set, and
    /// TransitionSequence shows the no-survivor group.
    /// </summary>
    private void AttemptGainItem()
	{
        // Guard so a second call before TransitionSequence clears the flags cannot grant a second
        // reward.
        if (m_newItemGained || m_survivorCurrencyGained)
        {
            return;
        }

        m_itemGainedTemp = null;

    	int civsSaved = SingletonResource<ProgressionManager>.Instance.GetStatThisArea( PlayerStats.TotalStat.CIVILIANS_SAVED );
    	if (civsSaved <= 0)
			return;
    	
		// For example, 3 civilians and an m_itemChance of 0.2 give up to three rolls; any hit ends
		// the loop.
		for ( int i = 0; i < civsSaved; ++i )
		{
			if (UnityEngine.Random.value <= m_itemChance)
			{
				m_newItemGained = true;

                SingletonResource<ProgressionManager>.Instance.AddStatThisArea( PlayerStats.TotalStat.ITEMS_FROM_CIVILIANS, 1 );
                m_hudViewModel = m_hudControl.m_HUDViewModel.Context;

                // The item arrives through the callback, so the sequence waits on m_itemGainedTemp
                // rather than assuming it is set on return.
                InventoryItem.RollForItem(delegate(InventoryItem newItem)
                {
                    m_itemGainedTemp = newItem;
                    PlayerStats.Instance.m_inventory.AddToInventory(newItem, true);
                });
					
				break;
			}
		}

        if (!m_newItemGained)
        {
            DateTime lastCoinTime;
            string timeString = JALVANEXPlayer.Instance.PlayerExtra["lastCoinTime"].AsString();
            // On first use the stored time is backdated by (cooldown - ToFirstCoin) hours, so the
            // first coin becomes possible after ToFirstCoin hours: with a cooldown of 24 and
            // ToFirstCoin of 2, the time is set 22 hours ago.
            if (timeString == string.Empty)
            {
                lastCoinTime = DateTime.UtcNow.AddHours(-(double)(LANBEVO_GameInfo.HC_per_Saved_Cooldown - LANBEVO_GameInfo.HC_per_Saved_ToFirstCoin));
                JALVANEXPlayer.Instance.PlayerExtra["lastCoinTime"].SetValue(Convert.ToString(lastCoinTime, CultureInfo.InvariantCulture));
            }
            else
            {
                // If parsing fails, TryParse leaves lastCoinTime at DateTime.MinValue, so the
                // elapsed hours exceed any cooldown.
                DateTime.TryParse(timeString, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out lastCoinTime);
            }

            m_survivorCurrencyGained = true;

            Debug.Log("Timeleft: " + (DateTime.UtcNow - lastCoinTime).TotalHours + "   rndChance: " + LANBEVO_GameInfo.HC_per_civ_randChance, "game");

            // Three conditions must all hold: a positive cooldown, at least that many hours since
            // the last coin, and a random draw below HC_per_civ_randChance. A zero cooldown
            // therefore always falls through to cash.
            if ((LANBEVO_GameInfo.HC_per_Saved_Cooldown > 0) && ((DateTime.UtcNow - lastCoinTime).TotalHours >= LANBEVO_GameInfo.HC_per_Saved_Cooldown) && ((UnityEngine.Random.value < LANBEVO_GameInfo.HC_per_civ_randChance)))
            {
                // Stores the grant time so the cooldown restarts from now.
                JALVANEXPlayer.Instance.PlayerExtra["lastCoinTime"].SetValue(Convert.ToString(DateTime.UtcNow, CultureInfo.InvariantCulture));

                m_hudViewModel.survivorGivenAmount = LANBEVO_GameInfo.HC_per_Saved_Amount;
                m_hudViewModel.survivorGivenCurrency = "Coins";
                JALVANEXAnalytics.LogGivenCurrency(JALVANEXCurrency.HARD, LANBEVO_GameInfo.HC_per_Saved_Amount);

                JALVANEXCurrency.Instance.AddCurrency(JALVANEXCurrency.HARD, LANBEVO_GameInfo.HC_per_Saved_Amount);
                
                JALVANEXPlayer.Instance.SetDirty();
            }
            else
            {
                // The multiplier is the FB bonus when any saved survivor is a friend, and 1
                // otherwise.
                float bonus = (EOG_FBFriendFace.HowManySavedFriends() > 0) ? LANBEVO_GameInfo.SC_Saved_FB_Bonus : 1;

                // For example, 4 civilians at 10 each with a bonus of 1.5 gives 60 cash, which is
                // also added to the first VIP's PickupCollector.
                m_hudViewModel.survivorGivenAmount = Mathf.RoundToInt(civsSaved * LANBEVO_GameInfo.SC_per_SavedCivilian * bonus);
                m_hudViewModel.survivorGivenCurrency = "Cash";
                LevelSetup.Instance.GetVIP(0).GetComponent<PickupCollector>().AddCoins(m_hudViewModel.survivorGivenAmount, false);
            }
        }
	}

    /// <summary>
    /// Main results coroutine. It runs AttemptGainItem and the mission check, waits for the
    /// end-of-game controller, then reveals the area panel and counts CoinsGained up. Next it shows
    /// the picked-up item stage if there is one, followed by exactly one of the rolled item, the
    /// survivor currency or the no-survivor group. Finally it clears the reward flags and brings in
    /// the collect button. Inner waits are stepped through MoveNext so back-arrow presses can be
    /// checked each frame.
    /// </summary>
    public IEnumerator TransitionSequence()
    {
        // For example, 125 collected coins with a multiplier of 1.2 round to 150.
        int newCoins = Mathf.RoundToInt(PickupCollector.m_staticcoins * PlayerTier.CoinsMultiplier);
        int civsSaved = SingletonResource<ProgressionManager>.Instance.GetStatThisArea( PlayerStats.TotalStat.CIVILIANS_SAVED );

        // The login button is shown only when not already logged in.
        bool bNeedsSignin = !AutoCreatedSingleton<JALVANEXFacebook>.Instance.IsLoggedIn();
        m_fbLoginButton.SetActive( bNeedsSignin );

        // Gain an item or currency
        this.AttemptGainItem();

        // Mission complete checks
        StartCoroutine( MissionCompleteNotificationCheck() );

        // Refresh missions
        MonoSingleton<InGameHUDControl>.Instance.RefreshMissionItems();
		
		
		NGUITools.SetActive(MonoSingleton<InGameHUDControl>.Instance.m_endOfGamePanel,true);

		// Blocks here until the end-of-game controller's sequence finishes; its panel is switched
		// off right after.
		yield return StartCoroutine(m_endOfGameControllerHACK.EndOfGameSequence());
		
		NGUITools.SetActive(MonoSingleton<InGameHUDControl>.Instance.m_endOfGamePanel,false);

        {
            // Stepping the wait enumerator by hand yields each frame from inside this coroutine
            // instead of starting a separate one.
            IEnumerator wait = WaitForTime( m_areaCompleteSequencePauseTime );
            while ( wait.MoveNext() )
                yield return wait.Current;
        }

        NGUITools.SetActive(m_areaTransitionInfoPanel, true);

        SingletonResource<UISounds>.Instance.PlayPanelWhoosh();
        m_areaTransitionInfoPanel.animation.Play( "AreaCompleteAnimEnter" );
        yield return new WaitForSeconds( 0.3f );

		bool bSkip = false;

        m_currencyGainedLabel.SetActive( true );
		
        int cashBeforeDay = 0;

        // Coins count up from zero, so the label always starts empty.
        m_hudViewModel.CoinsGained = cashBeforeDay;

        yield return new WaitForSeconds( 0.4f );
        
        iTween.ScaleTo( m_currencyGainedLabel, iTween.Hash( "time", 0.4f, "scale", new Vector3( 1.2f, 1.2f, 1.0f ), "easetype", iTween.EaseType.easeInOutCubic, "delay", 0.1f ) );
        
        // Counts CoinsGained from 0 to newCoins over one second.
        IEnumerator it = MainMenuViewModel.CountUpNum( m_hudViewModel.CoinsGainedProperty, cashBeforeDay, ( newCoins + cashBeforeDay ), 1.0f );

        while ( it.MoveNext() )
        {
            // Back arrow jumps the counter to its final value and also skips the following pause.
            if ( Input.GetKeyDown( FrontEndBase.BACK_ARROW ) )
            {
                m_hudViewModel.CoinsGainedProperty.SetValue( ( newCoins + cashBeforeDay ) );
                bSkip = true;
                break;
            }
            else
                yield return it.Current;
        }

        iTween.ScaleTo( m_currencyGainedLabel, iTween.Hash( "time", 0.2f, "scale", Vector3.one, "easetype", iTween.EaseType.easeOutQuad ) );

        m_survivorsSavedLabel.SetActive( true );
        
        if ( !bSkip )
        {
            IEnumerator wait = WaitForTime( m_areaCompleteSequencePauseTime );
            while ( wait.MoveNext() )
                yield return wait.Current;
        }
		else
		{
			// After a skip, the scale-down tween just started is stopped and the scale is set
			// directly.
			iTween.Stop( m_currencyGainedLabel );
			m_currencyGainedLabel.transform.localScale = Vector3.one;
		}
        
		bSkip = false;

        // make sure we showsingular or plural messages depending on the amount of civs saved
        foreach ( GameObject message in m_survivorSaveMessagePlural )
            message.SetActive( civsSaved > 1 );

        // Zero and one civilian both use the singular messages; only two or more use the plural
        // ones.
        foreach ( GameObject message in m_survivorSaveMessageSingular )
            message.SetActive( civsSaved <= 1 );

        
        // Stage for an item the player picked up during the area, shown before the survivor
        // reward.
        if ( m_hudViewModel.InvItemsPickedUp > 0 )
		{
			// Waits one frame at a time until the pickup's item data is available.
			while ( m_hudViewModel.InvItemPickedUpItem.ItemData == null )
			{
                yield return 1;
			}
			
			m_hudViewModel.GainedItem.SetFromItem( m_hudViewModel.InvItemPickedUpItem.ItemData );
            PlayerStats.Instance.m_inventory.AddToInventory( m_hudViewModel.InvItemPickedUpItem.ItemData, true );

			yield return new WaitForSeconds( 0.7f );

            yield return StartCoroutine( ItemGainedPanelSequence() );
			
            IEnumerator wt = WaitForTime( m_pickedupItemPauseTime );
            // The loop ends when the pause runs out or back arrow sets bSkip; continue re-tests
            // the condition and so exits.
            while ( wt.MoveNext() && !bSkip )
            {
                if ( Input.GetKeyDown( FrontEndBase.BACK_ARROW ) )
                {
                    bSkip = true;
                    continue;
                }
                else
                    yield return wt.Current;
            }
			
			bSkip = false;

            // Clears the pickup so it is not shown again, then shrinks the panel away over 0.1 s.
            m_hudViewModel.InvItemsPickedUp = 0;
            m_hudViewModel.InvItemPickedUpItem.SetFromItem( null );

            iTween.ScaleTo( m_ItemGainedPanel, new Vector3( 0.01f, 0.01f, 0.01f ), 0.1f );

            {
                IEnumerator wait = WaitForTime( 0.1f );
                while ( wait.MoveNext() )
                    yield return wait.Current;
            }
        }

		// Only one of the three branches runs, chosen by the flags AttemptGainItem set at the
		// start.
		if (m_newItemGained)
        {
            // Waits for the RollForItem callback to supply the item.
            while ( m_itemGainedTemp == null )
            {
                yield return 1;
            }

            m_hudViewModel.GainedItem.SetFromItem( m_itemGainedTemp );
            yield return new WaitForSeconds( 0.7f );

            yield return StartCoroutine( ItemGainedPanelSequence() );

            IEnumerator wt = WaitForTime( m_areaCompleteSequencePauseTime );
            while ( wt.MoveNext() && !bSkip )
            {
                if ( Input.GetKeyDown( FrontEndBase.BACK_ARROW ) )
                {
                    bSkip = true;
                    continue;
                }
                else
                    yield return wt.Current;
            }
        }
        else if ( m_survivorCurrencyGained )
        {
            yield return new WaitForSeconds( 0.7f );

            yield return StartCoroutine( CurrencyGainedPanelSequence() );

            IEnumerator wt = WaitForTime( m_areaCompleteSequencePauseTime );
            while ( wt.MoveNext() && !bSkip )
            {
                if ( Input.GetKeyDown( FrontEndBase.BACK_ARROW ) )
                {
                    bSkip = true;
                    continue;
                }
                else
                    yield return wt.Current;
            }
            
            // Only cash is added to the on-screen total; a coin reward is not counted into this
            // label.
            if (m_hudViewModel.survivorGivenCurrency != "Coins")
            {
                iTween.ScaleTo(m_currencyGainedLabel, iTween.Hash("time", 0.7f, "scale", new Vector3(1.2f, 1.2f, 1.0f), "easetype", iTween.EaseType.easeInOutCubic, "delay", 0.1f));

                // Continues from newCoins; for example, newCoins 150, 60 cash and a multiplier of
                // 1.2 count up to 150 + 72 = 222.
                it = MainMenuViewModel.CountUpNum(m_hudViewModel.CoinsGainedProperty, cashBeforeDay + newCoins, cashBeforeDay + newCoins + Mathf.RoundToInt(m_hudViewModel.survivorGivenAmount * PlayerTier.CoinsMultiplier), 1.0f);

                bSkip = false;
                while (it.MoveNext())
                {
                    if (Input.GetKeyDown(FrontEndBase.BACK_ARROW))
                    {
                        m_hudViewModel.CoinsGainedProperty.SetValue(cashBeforeDay + newCoins + Mathf.RoundToInt(m_hudViewModel.survivorGivenAmount * PlayerTier.CoinsMultiplier));
                        bSkip = true;
                        break;
                    }
                    else
                        yield return it.Current;
                }

                iTween.ScaleTo(m_currencyGainedLabel, iTween.Hash("time", 0.2f, "scale", new Vector3(1f, 1f, 1f), "easetype", iTween.EaseType.easeOutQuad));
            }
        }
        else
        {
        	// Reached when no civilian was saved, so neither flag was set.
        	m_noSurvivorRescuedGroup.SetActive(true);
            NGUITools.SetActive(m_ItemGainedPanel, false);
            NGUITools.SetActive(m_currencyReward, false);
        }
		
		int oldScore = 0;
		int newScore = oldScore + Mathf.RoundToInt( (float)PickupCollector.m_staticscore );
		
        bSkip = false;

        yield return 1;
        yield return 1;
        m_hudViewModel.InvNewItems = PlayerStats.Instance.m_inventory.NumNewItems;
		// The flags are cleared here so the next sequence's AttemptGainItem can roll again.
		m_newItemGained = false;
        m_survivorCurrencyGained = false;

        // The button starts almost zero-sized, and its TweenScale, played after 1.1 s, grows it
        // in.
        m_collectButton.transform.localScale = new Vector3( 0.01f, 0.01f, 0.0f );
        m_collectButton.SetActive( true );
        // The particle effect is parented to the coin label so it follows the label's slide to x =
        // 150.
        GameObject collectParticles = Instantiate( m_collectParticleFX ) as GameObject;
        collectParticles.transform.parent = m_currencyGainedLabel.transform;
        collectParticles.transform.localPosition = new Vector3( 0.0f, 0.0f, -78.0f );
        iTween.MoveTo( m_currencyGainedLabel, iTween.Hash( "position", 
            new Vector3( 150.0f, m_currencyGainedLabel.transform.localPosition.y, m_currencyGainedLabel.transform.localPosition.z ), 
            "time", 1.0f, "islocal", true, "easetype", iTween.EaseType.easeInOutCirc ) );
        
        yield return new WaitForSeconds(1.1f);
        m_collectButton.GetComponent<TweenScale>().Play(true);
        
        MonoSingleton<LevelSetup>.Instance.StopDayEndSound();
    }

    /// <summary>
    /// Hooked to the collect button; relies on m_hudViewModel already being set by ResetToStart.
    /// </summary>
    public void CollectButtonPressed()
    {
        StartCoroutine( CollectButtonSequence() );
    }

    /// <summary>
    /// Moves CoinsGained into PlayerCoins: PlayerCoins counts up from its current value while
    /// CoinsGained counts down to zero, both over one second. For example, 500 held and 222 gained
    /// end at 722 and 0.
    /// </summary>
    IEnumerator CollectButtonSequence()
    {
        bool bSkipCoins = false;

        int oldCoins = m_hudViewModel.PlayerCoins;
        int newCoins = m_hudViewModel.CoinsGained + oldCoins;

        IEnumerator it1 = MainMenuViewModel.CountUpNum( m_hudViewModel.PlayerCoinsProperty, oldCoins, newCoins, 1.0f );
        IEnumerator it2 = MainMenuViewModel.CountUpNum(m_hudViewModel.CoinsGainedProperty, m_hudViewModel.CoinsGained, 0, 1.0f);

        // Both counters step in the same frame; because of the &&, the loop stops as soon as the
        // first one finishes.
        while ( it1.MoveNext() && it2.MoveNext() )
        {
            // Back arrow sets both final values at once.
            if ( Input.GetKeyDown( FrontEndBase.BACK_ARROW ) )
            {
                m_hudViewModel.PlayerCoinsProperty.SetValue( newCoins );
                m_hudViewModel.CoinsGainedProperty.SetValue( 0 );
                bSkipCoins = true;
                break;
            }
            else
                yield return it1.Current;
        }

        m_currencyGainedLabel.SetActive( false );
        // Plays the button's scale tween in reverse, then deactivates the button once it has had
        // 0.5 s to shrink.
        m_collectButton.GetComponent<TweenScale>().Play( false );

        yield return new WaitForSeconds( 0.5f );

        m_collectButton.SetActive( false );

        yield return null;

        // The day-end buttons appear only after the coins are collected; ResetToStart hides them
        // again.
        foreach ( GameObject endDayButton in m_dayEndButtons )
        {
            endDayButton.SetActive( true );
        }
    }

    /// <summary>
    /// Shows the item panel for m_hudViewModel.GainedItem, which must already be set, growing it
    /// from 0.01 to full scale in 0.1 s. It then reveals the rarity highlight, emits its particles
    /// for one second and shrinks it away.
    /// </summary>
    IEnumerator ItemGainedPanelSequence()
    {
        yield return null;

        NGUITools.SetActive(m_ItemGainedPanel, true);
        NGUITools.SetActive(m_currencyReward, false);        

        m_ItemGainedPanel.transform.localScale = new Vector3( 0.01f, 0.01f, 0.01f );
        iTween.ScaleTo( m_ItemGainedPanel, Vector3.one, 0.1f );
        
        m_itemGained.SetActive(true);
        
        foreach(EOG_FBFriendFace face in m_FBFriendFaces)
            face.UpdateFriend();

        Vector3 og = m_ItemGainedPanel.transform.localPosition;

        yield return 0.3f;
		
		GameObject hilite = null;
		// Walks from the item's rarity Id down to 0, turning on every in-range non-null highlight.
		// Later hits overwrite hilite, so it ends as the lowest such index. For example, Id 2 with
		// all three slots filled activates 2, 1 and 0 and animates slot 0.
		for (int i = m_hudViewModel.GainedItem.ItemData.PrimaryRarity.Id; i >= 0; --i)
		{
			if (i < m_itemHighlights.Length && m_itemHighlights[i] != null)
			{
				m_itemHighlights[i].SetActive(true);
				hilite = m_itemHighlights[i];
			}
			else if (i < m_itemHighlights.Length && m_itemHighlights[i] != null)
				m_itemHighlights[i].SetActive(false);
		}

        if ( hilite != null )
        {
            // The chosen highlight is shrunk to 0.01 and grown back to full size after a 0.3 s
            // delay.
            hilite.transform.localScale = Vector3.one * 0.01f;
            hilite.SetActive(true);

            iTween.ScaleTo( hilite, iTween.Hash("scale", Vector3.one, "time", 0.3f, "delay", 0.3f, "easetype", iTween.EaseType.easeOutCubic));

            ParticleSystem[] parts = hilite.GetComponentsInChildren<ParticleSystem>();
            foreach ( ParticleSystem p in parts )
            {
                p.enableEmission = true;
            }
        }
		
		yield return new WaitForSeconds(1f);
		
		if ( hilite != null )
		{
            ParticleSystem[] parts = hilite.GetComponentsInChildren<ParticleSystem>();
            foreach ( ParticleSystem p in parts )
            {
                p.enableEmission = false;
            }
			
			// The shrink tween calls SetActive(false) on hilite when it finishes, so the highlight
			// is hidden only after reaching 0.01 scale.
			iTween.ScaleTo(hilite, iTween.Hash("scale", Vector3.one * 0.01f, "time", 0.2f, "easetype", iTween.EaseType.easeOutCubic, "oncomplete", "SetActive", "oncompleteparams", false, "oncompletetarget", hilite));
			hilite = null;
		
			yield return new WaitForSeconds(0.2f);
		}
    }

    /// <summary>
    /// Counterpart of ItemGainedPanelSequence for a currency reward: it shows the currency panel in
    /// place of the item panel, refreshes the friend faces and waits 0.5 s.
    /// </summary>
    IEnumerator CurrencyGainedPanelSequence()
    {
        yield return null;

        NGUITools.SetActive(m_ItemGainedPanel, false);
        NGUITools.SetActive(m_currencyReward, true);

        m_itemGained.SetActive(false);

        foreach ( EOG_FBFriendFace face in m_FBFriendFaces )
            face.UpdateFriend();

        Vector3 og = m_ItemGainedPanel.transform.localPosition;

        yield return new WaitForSeconds( 0.5f );
    }

    /// <summary>
    /// Runs alongside TransitionSequence. For each in-game mission slot it reads the same index of
    /// m_currentMissions, so both lists are expected to line up. A completed mission not yet shown
    /// is marked shown and copied into completion slot 0; with several, the last one overwrites the
    /// earlier ones.
    /// </summary>
    IEnumerator MissionCompleteNotificationCheck()
    {
        MonoSingleton<InGameHUDControl>.Instance.RefreshMissionItems();

        for ( int i = 0; i < m_hudViewModel.UIMissionsInGame.Count; ++i )
        {
            LANBEVO_AchievementsAndMissions.MissionDef thisMission = PlayerStats.Instance.m_currentMissions[ i ];

            if ( thisMission != null )
            {
                // m_newItemGained is already set here because AttemptGainItem ran before this
                // coroutine started. An ItemLevel below 0 means the rolled item is not yet in
                // GainedItem.
                if ( thisMission.Stat == PlayerStats.TotalStat.ITEMS_COLLECTED && m_newItemGained )
                {
                    while ( m_hudViewModel.GainedItem.ItemLevel < 0 )
                    {
                        yield return 0;
                    }
                    
                    LANBEVO_AchievementsAndMissions.CheckMissions( SingletonResource<ProgressionManager>.Instance, PlayerStats.Instance.m_currentMissions );
                }

                float currentPercentage = LANBEVO_AchievementsAndMissions.GetMissionPercentage( SingletonResource<ProgressionManager>.Instance, thisMission );

                if ( thisMission.IsCompleted && !m_hudViewModel.UIMissionsInGame.GetItem( i ).ShownToPlayer )
                {
                    m_hudViewModel.UIMissionsInGame.GetItem( i ).ShownToPlayer = true;
                    UIMissionItem m = m_hudViewModel.UIMissionsInGameComplete.GetItem( 0 );
                    m.MissionDesc = thisMission.Objective;
                    m.MissionProgressBarEnabled = false;
                    m.MissionComplete = true;
                    m.MissionExpShow = false;
                    m.MissionExpReward = thisMission.XP_Reward;
                    m.MissionProgressPercentage = currentPercentage;
                    m.MissionProgressNumTotalNeeded = thisMission.Target;
                }
            }
        }
    }

    /// <summary>
    /// Plays the notification animation forward and waits its clip length. It then plays it again
    /// at speed -1 for the same time, so it runs backwards.
    /// </summary>
    IEnumerator MissionCompleteNotificationAnim()
    {
        Animation anim = m_missionCompleteNotification.GetComponentInChildren<Animation>();
        if ( anim != null )
        {
            float time = anim.GetClip( "MissionCompleteNotificationAnim" ).length;

            foreach ( AnimationState state in anim )
            {
                state.speed = 1.0f;
            }
            anim.Play();

            yield return new WaitForSeconds( time );

            foreach ( AnimationState state in anim )
            {
                state.speed = -1.0f;
            }
            anim.Play();

            yield return new WaitForSeconds( time );
        }
    }

    /// <summary>
    /// Does nothing when already logged in. The reauth handler is attached before login starts; if
    /// login cannot start, an alert with the no-internet message is shown.
    /// </summary>
    public void OnSignIn()
    {
        if ( AutoCreatedSingleton<JALVANEXFacebook>.Instance.IsLoggedIn() )
            return;

        AutoCreatedSingleton<JALVANEXFacebook>.Instance.m_reauthFinishedEvent += FBReauthComplete;
        if ( !AutoCreatedSingleton<JALVANEXFacebook>.Instance.LoginWithRequestedPermissions( ( bool bSuccess, string token ) =>
            {
                // Hides the login button as soon as login succeeds.
                if ( bSuccess )
                    m_fbLoginButton.SetActive( false );
            }, LANBEVO_GameInfo.kFBPermissions ) )
        {
            AutoCreatedSingleton<JALVANEXEtcetera>.Instance.ShowAlertWithTitleMessageOneButton(LANBEVO_GameInfo.ms_NoInet, string.Empty, LANBEVO_GameInfo.ms_OK );
        }
    }

    private void FBReauthComplete( bool bSuccess )
    {
        // Detaches itself so each subscription handles a single reauth result; on failure the
        // button stays visible.
        AutoCreatedSingleton<JALVANEXFacebook>.Instance.m_reauthFinishedEvent -= FBReauthComplete;
        
        m_fbLoginButton.SetActive( !bSuccess );
    }

    public void NewItemOkButtonPressed()
    {
        m_itemGainedOkPressed = true;
    }

    /// <summary>
    /// Counts down by Time.deltaTime each frame until the delay is used up; for example, 0.1 s at
    /// 60 fps takes about six frames. Callers step it with MoveNext so they can test for skips
    /// between frames.
    /// </summary>
    IEnumerator WaitForTime(float delay)
    {
        float time = delay;
        while(time > 0)
        {
            time -= Time.deltaTime;
            yield return 0;
        }
    }

    // Text animation Control
    public void TextAnimateReset( GameObject go )
    {
        // Passing true includes inactive children, so hidden labels are zeroed too.
        UILabel[] labels = go.GetComponentsInChildren<UILabel>( true );
        foreach ( UILabel l in labels )
        {
            l.alpha = 0f;
        }

        UISprite[] sprites = go.GetComponentsInChildren<UISprite>( true );
        foreach ( UISprite sp in sprites )
        {
            sp.alpha = 0f;
        }    
    }

    /// <summary>
    /// Fades labels and sprites to full alpha over 0.6 s and slides go in from 600 units to its
    /// right over 0.4 s. With bSkip they are made opaque at once and no slide is played.
    /// </summary>
    public void TextAnimateInEffect( GameObject go, bool bSkip )
    {
        // Unlike the sprite lookup below, this lookup skips inactive labels.
        UILabel[] labels = go.GetComponentsInChildren<UILabel>();
        foreach ( UILabel l in labels )
        {
            if ( bSkip )
                l.alpha = 1f;
            else
                TweenAlpha.Begin( l.gameObject, 0.6f, 1.0f );
        }

        UISprite[] sprites = go.GetComponentsInChildren<UISprite>( true );
        foreach ( UISprite sp in sprites )
        {
            if ( bSkip )
                sp.alpha = 1f;
            else
                TweenAlpha.Begin( sp.gameObject, 0.6f, 1.0f );        
        }

        
            Vector3 fromPos = new Vector3(go.transform.localPosition.x + 600f, go.transform.localPosition.y, go.transform.localPosition.z);

            if ( !bSkip )
            {
                iTween.MoveFrom(go, iTween.Hash("time", 0.4f, "position", fromPos, "easetype", iTween.EaseType.easeOutCubic, "islocal", true));
            }
    }

    /// <summary>
    /// Waits the given number of seconds, then fades go to full alpha over 0.35 s.
    /// </summary>
    IEnumerator TweenAlphaTextDelay(GameObject go, float delay)
    {
        yield return new WaitForSeconds(delay);

        TweenAlpha.Begin(go, 0.35f, 1.0f);
    }
}
