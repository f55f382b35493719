/*
 * Turns remote configuration and A/B test data into local notifications and a store product check.
 * Start subscribes ApplyGlobalSettings to config updates, tells the config object to use its
 * fallback, then adds SetDefaultLocalNotifications to a static delegate on JALVANEXEtcetera.
 * SetDefaultLocalNotifications takes delays and English text from the "ReturnNote" test data, then
 * schedules two notifications. ApplyGlobalSettings collects product ids from the "products" and
 * "otherIAP" entries and passes them together to the store kit.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using JSON;

public class LANBEVO_Config : SingletonResource<LANBEVO_Config>
{
	public JALVANEXConfigJSON m_jsonCfg;
	/// <summary>
	/// Delay in hours before the first notification; a "hours" value in the test data replaces it.
	/// </summary>
	public int m_hoursToNotification = 168; // one week
	public int m_hoursToNotification1 = 22;
	LocalizedString m_notifyTitle1 = new LocalizedString("People are hungry! Zombies are outside! Pizzas needed!  Help us!");
	LocalizedString m_notifyTitle = new LocalizedString("People are starting to get so hungry, they're thinking about eating the zombies");
	LocalizedString m_actionText = new LocalizedString("Deliver pizzas now!");
	public string m_serviceURL = "http://svc.pizzarun.example";

	void Awake() {
	}
	
	void Start()
	{
		m_jsonCfg.RegisterForUpdates(ApplyGlobalSettings);
		m_jsonCfg.UseFallbackCfg();

		JALVANEXEtcetera.m_RegisterDefaultNotifications += SetDefaultLocalNotifications;
		
	}

	public void SetDefaultLocalNotifications() {
		var nestedDict = AutoCreatedSingleton<RRGABTestManager>.Instance.GetTestData("ReturnNote");
		string descriptionString = m_notifyTitle;
		string actionTitle = m_actionText;
		// set the nested values
		if( nestedDict != null ) {
			// hours
			if( nestedDict.ContainsKey("hours") ) {
				// TryParse writes 0 when the text is not a number, so a bad "hours" value gives a
				// delay of zero, not the default.
				int.TryParse(nestedDict.SafeGetString("hours"), out m_hoursToNotification);
			}
			// hours
			if( nestedDict.ContainsKey("hours1") ) {
				int.TryParse(nestedDict.SafeGetString("hours1"), out m_hoursToNotification1);
			}
			
			// Text overrides apply only to English, because the test data carries one untranslated
			// string.
			if ( Language.CurrentLanguage() == LanguageCode.EN ) {
				// description
				var description = nestedDict.SafeGetString("description");
				// An empty value keeps the localized default text.
				if( description != string.Empty ) {
					descriptionString = description;
				}
				
				// action
				description = nestedDict.SafeGetString("action");
				if( description != string.Empty ) {
					actionTitle = description;
				}
			}
		}
		
		// Hours become seconds, for example 168 * 60 * 60 = 604800. The action title fills two
		// arguments.
		AutoCreatedSingleton<JALVANEXEtcetera>.Instance.ScheduleNotification(m_hoursToNotification*60*60, descriptionString, actionTitle, actionTitle, string.Empty );
		
		// do it again with a second message, for fun
		descriptionString = m_notifyTitle1;
		// The second notification checks the same "description" and "action" keys, so under
		// English overrides both notifications show the same text. actionTitle keeps whatever
		// value the first pass gave it.
		if( nestedDict != null && Language.CurrentLanguage() == LanguageCode.EN ) {
			// description
			var description = nestedDict.SafeGetString("description");
			if( description != string.Empty ) {
				descriptionString = description;
			}
			
			// action
			description = nestedDict.SafeGetString("action");
			if( description != string.Empty ) {
				actionTitle = description;
			}
		}
		AutoCreatedSingleton<JALVANEXEtcetera>.Instance.ScheduleNotification(m_hoursToNotification1*60*60, descriptionString, actionTitle, actionTitle, string.Empty );
	}
	
	private void ApplyGlobalSettings(JALVANEXConfig config)	{
    	var dict = config.GetData();
		
		if (dict != null) {
			var responseProducts =  new List<string>();
			{ // Lets have a nested block for scoping 
				List<object> responseProductsList = dict.SafeGet("products") as List<object>;
				if (responseProductsList != null) {
					// Only the first element is checked. If it is already a string dictionary, the
					// list is assumed converted and is passed through unchanged.
					if (responseProductsList.Count > 0 && 
							!(responseProductsList[0] is Dictionary<string, string>)) {
						// Create a new list
						var newProducts = new List<object>(responseProductsList.Count);
						// for each object in the list...
						foreach (object somethingElse in responseProductsList) {
							// cast it as a dictionary...
							var origDict = somethingElse as Dictionary<string, object>;
							
							// create a new dictionary with strings
							var strDict = new Dictionary<string, string>();
							
							// cast each object value to a string...
							// add it to the dictionary
							foreach (var kvp in origDict as Dictionary<string, object>) {
								// Every value is turned into text, so {"price": 1} becomes
								// {"price": "1"}, the form FillListProducts receives.
								strDict[kvp.Key] = kvp.Value.ToString();
							}
							
							newProducts.Add(strDict);
						}
						// set the list
						responseProductsList = newProducts;
					}
					
					var products = AutoCreatedSingleton<JALVANEXCurrencyIAPManager>.Instance.FillListProducts(responseProductsList);
					// A null result adds nothing, and the "otherIAP" ids are still collected.
					if (products != null) {
						responseProducts.AddRange(products);
					}
				}
			}
			{ // Lets have a nested block for scoping again
				var otherStoreItems = dict.SafeGet("otherIAP") as List<object>;
				if (otherStoreItems != null) {
					for (int i = 0; i < otherStoreItems.Count; i++) {
						// Entries that are not strings are skipped.
						var item = otherStoreItems[i] as String;
						if (item != null) {
							responseProducts.Add(item);
						}
					}
				}
			}
			
			// This runs whenever the config data exists, even if both lists are empty, in which
			// case an empty array is passed.
			AutoCreatedSingleton<JALVANEXStoreKit>.Instance.CheckProductList(responseProducts.ToArray());
		}
	}
}
