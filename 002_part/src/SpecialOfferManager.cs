/*
 * Runs one timed special offer at a time. An offer is either a tutorial noob offer, a randomly
 * rolled inventory item paired with a store item, or a store item that grants premium currency.
 * CheckForOffer loads the saved offer from player extra data and lets ConsiderCreateNewOffer
 * replace it when it is missing or expired. It then shows the matching popup and starts
 * UpdateOffer, which pushes the remaining time to the view models every half second until
 * CloseOffer clears the offer. The offer is saved under "specOffer" and offer spacing under
 * "lastOfferUTC"; A/B data registered in Awake can override most tuning fields.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Globalization;

public class SpecialOfferManager : MonoSingleton<SpecialOfferManager>
{
	/// <summary>
	/// Store items for rolled offers, picked by how far the rolled rarity lies below m_maxRarity.
	/// Indexes past the end are clamped to the last entry.
	/// </summary>
	public JALVANEXStoreItem[] m_specialOffers;
	
	public JALVANEXStoreItem m_noobItem;
	/// <summary>
	/// Premium currency paid by GiveStoreItemOfferReward and shown in the store-item offer popup.
	/// </summary>
	public int m_storeItemOfferAmount = 5;
	
	//needs ab test
	protected string m_noobItemData = "Sneakers|23089472|Bohemian";
	public float m_chanceOfStoreOffer = 0.1f;	
	/// <summary>
	/// Pipe-separated store item names. One is picked at random when the store-offer chance hits.
	/// </summary>
	public string m_storeItemOffers = "Tier_Bronze|Tier_Silver|Tier_Gold";
	
	/// <summary>
	/// Hours that must pass after the last offer's end before a new offer is made. CloseOffer also
	/// uses it as the delay of the new-offer notification.
	/// </summary>
	public int m_hoursBetweenOffers = 20;
	/// <summary>
	/// Durations in seconds: 172800 is 48 hours for the noob offer, and 5400 is 90 minutes for a
	/// rolled-item offer.
	/// </summary>
	public int m_noobOfferDuration = 172800;
	public int m_offerDuration = 5400;
	
	// roll mechanics
	public int m_minRarity = 3;
	/// <summary>
	/// Random.Range(int, int) excludes its upper bound, so the defaults roll rarity 3, 4 or 5.
	/// </summary>
	public int m_maxRarity = 6;
	
	public LocalizedString m_expireText = new LocalizedString("Special Item Offer expiring soon!");
	public LocalizedString m_newText = new LocalizedString("New Special Item is available!");
	public LocalizedString m_acceptText = new LocalizedString("Don't miss out");
	
	/// <summary>
	/// Seconds before expiry at which the warning notification fires. Zero or less schedules no
	/// warning.
	/// </summary>
	public int m_expireWarnSeconds = 600;
	
	public StoreButton m_specialOfferStoreButton;
	public StoreButton m_noobOfferStoreButton;
	public StoreButton m_storeItemOfferButton;
	public UILabel m_offerBonusAmount;
	
	/// <summary>
	/// End-of-game throttle for EOGCheckForOffer. A negative value disables it, zero checks on
	/// every call, and N skips N calls between checks.
	/// </summary>
	public int m_skipEOGNum = 0;
	
	private JALVANEXStoreItem m_activeStoreItem;
	/// <summary>
	/// The offer in its saved dictionary form. Null means no offer is known this session, which is
	/// what HasActiveOffer reports.
	/// </summary>
	private Dictionary<string,KapiNode> m_activeOffer = null;
	private InventoryItem m_activeInvItem = null;
	private System.DateTime m_activeOfferStart;
	private System.DateTime m_activeOfferEnd;
	
	private InventoryItem m_noobInventoryItem;
	
	public bool HasActiveOffer
	{
		get { return m_activeOffer != null; }
	}

	protected override void Awake()
	{
		base.Awake();
		// ApplyABTestData may overwrite the tuning fields, including m_noobItemData, which Start
		// reads only once to build the noob item.
		AutoCreatedSingleton<RRGABTestManager>.Instance.RegisterForABData(ApplyABTestData);
	}

	void Start()
	{
		if(m_noobItemData != null && m_noobItemData != string.Empty) {
			string[] itemTokens = m_noobItemData.Split('|');
			// With fewer than three tokens there is no noob inventory item, so CheckForOffer never
			// takes its noob popup branch.
			if(itemTokens.Length >= 3) {
				// The item is built from three tokens split on '|'. The second token only serves
				// as a seed through its stable hash.
				m_noobInventoryItem = InventoryItem.GenerateSpecific(itemTokens[0],JALVANEXCrypt.StableHash(itemTokens[1]),itemTokens[2]);
			}else{
				m_noobInventoryItem = null;	
			}
		}
			
	}
	
	/// <summary>
	/// Decides whether a new offer starts and saves it. The noob offer comes first until its
	/// tutorial flag is set. After that, a new offer needs m_hoursBetweenOffers since the stored
	/// lastOfferUTC, and is then either a store-item offer at m_chanceOfStoreOffer or a rolled
	/// item. The early return saves nothing.
	/// </summary>
	private void ConsiderCreateNewOffer()
	{
		// Cleared first, so a failed attempt leaves no offer. CheckForOffer then deletes the saved
		// key.
		m_activeOffer = null;
		
		JALVANEXStoreItem storeItem = null;
		// Store-item offers from the chance branch keep this 60-second duration; the noob and
		// rolled-item branches replace it.
		int duration = 60;
		
		if(TutorialManager.CurrentState == TutorialManager.eState.NoobOfferWaitDay2 || TutorialManager.CurrentState == TutorialManager.eState.Complete) {
			if(!TutorialManager.GetGeneralTutorialStatus(TutorialManager.eGeneralTutorial.NoobOffer)) {
				duration = m_noobOfferDuration;
				storeItem = m_noobItem;
				m_activeInvItem = m_noobInventoryItem;
			}else{
				string AOTUTCStr = AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerExtra["lastOfferUTC"].AsString();
				DateTime lastOfferUTC;
				// If the stored value is missing or fails to parse, TryParse leaves
				// DateTime.MinValue. The elapsed-hours test then passes and an offer can be made.
				DateTime.TryParse(AOTUTCStr,CultureInfo.InvariantCulture,DateTimeStyles.AdjustToUniversal,out lastOfferUTC);
				// lastOfferUTC holds the previous offer's end time, so the wait counts from that
				// offer's expiry rather than its start.
				if((DateTime.UtcNow-lastOfferUTC).TotalHours >= m_hoursBetweenOffers) {
					if(UnityEngine.Random.Range(0.0f,1.0f) < m_chanceOfStoreOffer ) {
					
						string[] itemOfferStream = m_storeItemOffers.Split('|');
						if(itemOfferStream.Length>0) {
							storeItem = SingletonResource<JALVANEXStoreRegistry>.Instance.GetItem(itemOfferStream[UnityEngine.Random.Range(0,itemOfferStream.Length)]);
						}
					
						m_activeInvItem = null;
					}else{
	
						// Rarity is drawn from [min, max). With 3 and 6, a roll of 4 gives token
						// index 6 - 4 = 2, so higher rarities map to lower entries of
						// m_specialOffers.
						int itemRarity = UnityEngine.Random.Range(m_minRarity,m_maxRarity);
					
						duration = m_offerDuration;
					
						// Normal InvItem roll
						InventoryItem.LocalRollForItem((InventoryItem i) => 
						{ 
							m_activeInvItem = i; 
						},Rarity.GetRarity(itemRarity));	
					
						int tokenindex = m_maxRarity - itemRarity;
					
						// Normal store item token
						storeItem = m_specialOffers[Mathf.Min(m_specialOffers.Length-1,tokenindex)];

					}
				}
			}
		}
		
		// Also catches the case where no branch chose an item: the tutorial is not far enough, it
		// is too soon, or the registry found nothing. Nothing is saved and m_activeOffer stays
		// null.
		if(storeItem == null || storeItem.IsFullyOwned())
		{
			// already have it! abort
			m_activeInvItem = null;
			storeItem = null;
			return;
		}
		
		// Item offers save the serialized item so CheckForOffer can rebuild it, while store-only
		// offers start from an empty dictionary. Both then get the start, duration and store item
		// name keys.
		if(m_activeInvItem != null) {
			m_activeOffer = m_activeInvItem.Serialize();
		}else if(storeItem!=null) {
			m_activeOffer = new Dictionary<string,KapiNode>();
		}
		
		if( m_activeOffer != null ) {
			m_activeOfferStart = DateTime.UtcNow;
			m_activeOfferEnd = DateTime.UtcNow.AddSeconds(duration);
			// The start time is written as invariant-culture text, so CheckForOffer parses it back
			// with the same culture.
			m_activeOffer["startTime"] = new KapiNode(Convert.ToString(m_activeOfferStart,CultureInfo.InvariantCulture));
			m_activeOffer["duration"] = new KapiNode(duration);
			m_activeOffer["storeItemName"] = new KapiNode(storeItem.name);
			
			// Recording the end time here sets when the next offer may appear.
			AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerExtra["lastOfferUTC"].SetValue(Convert.ToString(m_activeOfferEnd,CultureInfo.InvariantCulture));
			
			if(m_expireWarnSeconds > 0) {
				// The warning fires m_expireWarnSeconds before the end. With the defaults, 5400 -
				// 600 = 4800 seconds after the offer starts.
				AutoCreatedSingleton<JALVANEXEtcetera>.Instance.ScheduleNotification(duration-m_expireWarnSeconds,m_expireText,m_acceptText,m_expireText,string.Empty);
			}
		}
		
		AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerExtra["specOffer"].SetValue(m_activeOffer);
		
		// Marks player data for saving once both PlayerExtra writes are done.
		AutoCreatedSingleton<JALVANEXPlayer>.Instance.SetDirty();
	}
	
	private JALVANEXStoreItem FindStoreItem(string itemName)
	{
		if(m_noobItem.name == itemName) {
			return m_noobItem;
		}else{
			return SingletonResource<JALVANEXStoreRegistry>.Instance.GetItem(itemName);
		}
		
	}
	
	public void OnOfferButtonPressed()
	{
		JALVANEXAnalytics.LogEvent("SpecOfferButton_MM",false,false);
		CheckForOffer();
	}
	
	public void EOGCheckForOffer() 
	{
		// Does nothing while an offer is already known this session, or when the throttle is
		// negative.
		if(m_skipEOGNum < 0 || m_activeOffer != null)
			return;
	
		// With m_skipEOGNum = 2, the saved counter goes from 0 to 1 and from 1 to 2 without a
		// check, then resets to 0 and checks. So one call in three reaches CheckForOffer.
		if(m_skipEOGNum > 0) {
			int skipNum = AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerExtra["eogOfferCount"].AsInt();
			
			if(skipNum < m_skipEOGNum) {
				AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerExtra["eogOfferCount"].SetValue(skipNum+1);
				return;
			}else{
				AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerExtra["eogOfferCount"].SetValue(0);
			}
		}
	
		CheckForOffer();
	}

	public void CheckForOffer()
	{
		// don't grab from player if we've just created one this session
		if(m_activeOffer == null) {
			// The saved offer is loaded only while none is held in memory. After that the
			// in-memory copy is used, including an offer just created.
			m_activeOffer = AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerExtra["specOffer"].AsDictionary();
		}
		
		if(m_activeOffer != null && m_activeOffer.Count > 0) {
			DateTime.TryParse(m_activeOffer["startTime"].AsString(),CultureInfo.InvariantCulture,DateTimeStyles.AdjustToUniversal,out m_activeOfferStart);
			int duration = m_activeOffer["duration"].AsInt();
			// An expired saved offer goes straight to ConsiderCreateNewOffer. Otherwise the end
			// time is rebuilt as start plus duration for UpdateOffer.
			if((DateTime.UtcNow - m_activeOfferStart).TotalSeconds > duration) {
				ConsiderCreateNewOffer();
			}else{
				m_activeOfferEnd = m_activeOfferStart.AddSeconds(duration);
			}
		}else{
			ConsiderCreateNewOffer();	
		}
		
		if(m_activeOffer != null && m_activeOffer.Count > 0) {
			m_activeStoreItem = FindStoreItem(m_activeOffer["storeItemName"].AsString());
		}
		
		if(m_activeStoreItem != null) {
			

			// The noob offer shows the item built in Start rather than rebuilding one from the
			// saved dictionary.
			if(m_activeStoreItem == m_noobItem && m_noobInventoryItem != null) {
				MonoSingleton<PopupViewModel>.Instance.SetOfferItem(m_noobInventoryItem);
				m_activeInvItem = m_noobInventoryItem;
				m_noobOfferStoreButton.UpdateButton();
				MonoSingleton<PopupManager>.Instance.ShowNoobOffer();
				MonoSingleton<PopupViewModel>.Instance.Context.SpecialOfferIsNoobOffer = true;
				JALVANEXAnalytics.LogEvent("NoobOfferShown",false,false);
			}else{
				// Wraps the saved dictionary so InventoryItem can rebuild the item. A null result
				// is shown as a store-item offer with a premium currency bonus.
				KapiNode deserializeNode = new KapiNode();
				deserializeNode.SetValue(m_activeOffer);
				m_activeInvItem = InventoryItem.Deserialize(deserializeNode);
				if(m_activeInvItem != null) {
					MonoSingleton<PopupViewModel>.Instance.SetOfferItem(m_activeInvItem);
					m_specialOfferStoreButton.m_storeItem = m_activeStoreItem;
					m_specialOfferStoreButton.UpdateButton();
					MonoSingleton<PopupManager>.Instance.ShowSpecialOffer();
					JALVANEXAnalytics.LogEvent("SpecialOfferShown",false,false);
				}else{
					m_offerBonusAmount.text = m_storeItemOfferAmount.ToString();
					m_storeItemOfferButton.m_storeItem = m_activeStoreItem;
					m_storeItemOfferButton.UpdateButton();
				
					MonoSingleton<PopupManager>.Instance.ShowStoreItemOffer();
					// Analytics separate store-item offers shown before the noob tutorial flag is
					// set from those shown after it.
					if(!TutorialManager.GetGeneralTutorialStatus(TutorialManager.eGeneralTutorial.NoobOffer)) {
						JALVANEXAnalytics.LogEvent("ShowNoobStoreItemOffer",false,false);
					}else{
						JALVANEXAnalytics.LogEvent("ShowStoreItemOffer",false,false);
					}
				}
			}
			// UpdateOffer runs until HasActiveOffer turns false or the end time passes.
			StartCoroutine(UpdateOffer());
		}else{
			// With no matching store item, both the in-memory offer and the saved offer are
			// dropped.
			m_activeOffer = null;
			m_activeStoreItem = null;
			AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerExtra.DeleteKey("specOffer");
			AutoCreatedSingleton<JALVANEXPlayer>.Instance.SetDirty();
		}
	}
	
	private void CloseOffer()
	{
		// Setting the noob tutorial flag makes ConsiderCreateNewOffer skip the noob branch after
		// this offer closes, whether by purchase or by UpdateOffer's expiry.
		if(m_activeStoreItem == m_noobItem) {
			TutorialManager.SetGeneralTutorialStatus(TutorialManager.eGeneralTutorial.NoobOffer,true);
		}
	
		AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerExtra.DeleteKey("specOffer");
		AutoCreatedSingleton<JALVANEXPlayer>.Instance.SetDirty();	
		
		// Clearing m_activeOffer makes HasActiveOffer false, which ends UpdateOffer's loop.
		m_activeOffer = null;
		m_activeInvItem = null;
		m_activeStoreItem = null;
		
		MonoSingleton<PopupManager>.Instance.DismissSpecialOffer();
		
		MonoSingleton<PopupViewModel>.Instance.Context.SpecialOfferTimeLeft = string.Empty;
		MonoSingleton<MainMenuViewModel>.Instance.Context.SpecialOfferTimeLeft = string.Empty;
		if(MonoSingleton<HUDViewModel>.Exists()) {
			MonoSingleton<HUDViewModel>.Instance.Context.SpecialOfferTimeLeft = string.Empty;
		}
		
		MonoSingleton<PopupViewModel>.Instance.Context.SpecialOfferIsNoobOffer = false;
		
		// Unless the A/B value is "0", notifications are cleared and one new-offer notification is
		// scheduled m_hoursBetweenOffers hours ahead: 72000 seconds with the default 20.
		if(AutoCreatedSingleton<RRGABTestManager>.Instance.GetTestValue("OfferNotification") != "0") {
			AutoCreatedSingleton<JALVANEXEtcetera>.Instance.ClearNotifications();
			AutoCreatedSingleton<JALVANEXEtcetera>.Instance.ScheduleNotification(m_hoursBetweenOffers*60*60,m_newText,m_acceptText,m_newText,string.Empty);		
		}
	}
	
	private IEnumerator UpdateOffer()
	{
		while(HasActiveOffer) {
			TimeSpan timeLeft = m_activeOfferEnd - DateTime.UtcNow;
			if(timeLeft.TotalSeconds <= 0) {
				CloseOffer();
				yield break;
			}
			
			string timeString = string.Empty;
			// Over an hour, days fold into the hour count, so 1 day 2 hours 5 minutes 9 seconds
			// shows "26 : 05 : 09". Under an hour only minutes and seconds show, as "05 : 09".
			if(timeLeft.Days > 0 || timeLeft.Hours > 0) {
				timeString = JALVANEXMiscTools.StringFormat("{0} : {1:00} : {2:00}",timeLeft.Hours + timeLeft.Days * 24,timeLeft.Minutes,timeLeft.Seconds);
			}else{
				timeString = JALVANEXMiscTools.StringFormat("{0:00} : {1:00}",timeLeft.Minutes,timeLeft.Seconds);	
			}
			MonoSingleton<PopupViewModel>.Instance.Context.SpecialOfferTimeLeft = timeString;
			MonoSingleton<MainMenuViewModel>.Instance.Context.SpecialOfferTimeLeft = timeString;			
			if(MonoSingleton<HUDViewModel>.Exists()) {
				MonoSingleton<HUDViewModel>.Instance.Context.SpecialOfferTimeLeft = timeString;
			}
			
			// Waits half a second of real time, unaffected by Time.timeScale, yielding once per
			// frame.
			float nextUpdate = Time.realtimeSinceStartup + .5f;
			while(nextUpdate > Time.realtimeSinceStartup) {
				yield return 1;	
			}
		}
		
	}
	
	private static Action<InventoryItem> fb;


	public void GiveOfferItem()
	{
		// Gives the item attached to the offer. If there is none, a random item is rolled and
		// delivered through the callback instead.
		if(m_activeInvItem != null) {
			AutoCreatedSingleton<PlayerStats>.Instance.m_inventory.AddToInventory(m_activeInvItem);
			MonoSingleton<PopupManager>.Instance.m_newItemsGained.Add(m_activeInvItem);
		}else{
			
			Debug.LogError("REALLY BAD!  player bought special offer and none to give?!  giving random item");
			
			InventoryItem.RollForItem((InventoryItem i) => 
			{ 
				AutoCreatedSingleton<PlayerStats>.Instance.m_inventory.AddToInventory(i);
				MonoSingleton<PopupManager>.Instance.m_newItemsGained.Add(i); 
			});	
			
		}

		// Starts the item-gained presentation, then CloseOffer clears the offer on either branch.
		MonoSingleton<PopupManager>.Instance.ItemGainedSequenceStart("RareItem");
		
		CloseOffer();
	}

	public void GiveStoreItemOfferReward()
	{
		// Store-item offers pay out m_storeItemOfferAmount of premium currency, then close.
		Singleton<JALVANEXCurrency>.Instance.AddCurrency(StoreItem.Currency.PREMIUM,m_storeItemOfferAmount);
		CloseOffer();
	}
	
	public void ApplyABTestData()
	{
		Dictionary<string,string> soData = AutoCreatedSingleton<RRGABTestManager>.Instance.GetTestData("SpecialOffers");
		// Without a SpecialOffers test entry, all inspector values stay as they are.
		if(soData == null) {
			return;
		}
		
		// A noob store item name replaces m_noobItem only if the registry finds that item.
		string strValue = soData.SafeGetString("NoobSI");
		if(strValue != string.Empty) {
			JALVANEXStoreItem nsi = SingletonResource<JALVANEXStoreRegistry>.Instance.GetItem(strValue);
			if(nsi != null) {
				m_noobItem = nsi;
			}
		}
		
		if(soData.ContainsKey("NoobItem")) {
			// Takes effect only if applied before Start parses it into the noob inventory item.
			m_noobItemData = soData.SafeGetString("NoobItem");
		}
		
		int offerRarStat;

		// A failed parse yields 0, and only positive values override the rarity bounds.
		int.TryParse(soData.SafeGetString("minRarity"),out offerRarStat);
		if(offerRarStat > 0) {
			m_minRarity = offerRarStat;
		}
		
		int.TryParse(soData.SafeGetString("maxRarity"),out offerRarStat);
		if(offerRarStat > 0) {
			m_maxRarity = offerRarStat;
		}
	
		float chanceStat;
		// Parsed with the invariant culture, so a decimal point is read the same way on every
		// device locale.
		if(float.TryParse(soData.SafeGetString("SIChance"), NumberStyles.Float,CultureInfo.InvariantCulture,out chanceStat)) {
			m_chanceOfStoreOffer = chanceStat;
		}
		
		if(soData.ContainsKey("SIOptions")) {
			m_storeItemOffers = soData.SafeGetString("SIOptions");
		}
		
		// Fields are passed by ref so the test data can overwrite them in place. The text
		// overrides go into the LocalizedString objects used for notifications.
		RRGABTestManager.TryGetIntValue(soData,"waitHrs",ref m_hoursBetweenOffers);
		RRGABTestManager.TryGetIntValue(soData,"noobOfferTime",ref m_noobOfferDuration);
		RRGABTestManager.TryGetIntValue(soData,"offerTime",ref m_offerDuration);
		RRGABTestManager.TryGetStringValue(soData,"newOfferTxt",ref m_newText.m_string);
		RRGABTestManager.TryGetStringValue(soData,"expireTxt",ref m_expireText.m_string);
		RRGABTestManager.TryGetStringValue(soData,"acceptTxt",ref m_acceptText.m_string);
		RRGABTestManager.TryGetIntValue(soData,"expireWarn",ref m_expireWarnSeconds);
		RRGABTestManager.TryGetIntValue(soData,"skipEOGNum",ref m_skipEOGNum);
				
	}
}
