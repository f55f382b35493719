/*
 * Keeps, for each ad location, a set of named ad units with weights, and picks one at random in
 * proportion to weight when an ad is shown there. SetLocations must run first: it builds the
 * per-location catalogue that AddUnit fills and that ShowAd, RecalcWeights and the A/B test
 * handler read. A unit only takes part in a pick once it is preloaded, and RecalcWeights requests
 * preloads for weighted units that are not ready yet. A per-location skip count, kept across
 * sessions in PlayerPrefs, lets only some show requests through. A/B test data can override both
 * skip counts and unit weights.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;

//! \file JALVANEXAdManager.cs

/// JALVANEXAdManager - add/location based ad manager
///
/// \ingroup types_managers
///
public class JALVANEXAdManager : AutoCreatedSingleton<JALVANEXAdManager>
{
	/// AdUnit - generic reusable class describing an ad unit
    ///
    /// \ingroup types_productivitytaskutils
    ///
    public class AdUnit
    {
        public string m_adName;
        /// <summary>
        /// Relative chance of being picked; a unit with weight 0 or less is never shown, and A/B
        /// test data may replace the value.
        /// </summary>
        public float m_weight;

		// these are set once
		public System.Action<AdUnit> m_preloadAction;
		// use these functions to perform the actual actions
        public System.Action<AdUnit> m_showAction;
        /// <summary>
        /// ShowAd invokes the show and hide actions without a null check, so every unit added to a
        /// location needs both.
        /// </summary>
        public System.Action<AdUnit> m_hideAction;

		// or just an arbitrary function that we can keep checking later
		public IsPreloadedFunc m_overrideIsPreloadedFunc;

		/// <summary>
		/// Starts at None. CallPreload moves it to Preloading, and only MarkPreloaded or MarkNone
		/// move it on, so the code behind the preload action must call one of them when it
		/// completes.
		/// </summary>
		private ePreloadState m_preloadState;

		public void MarkPreloaded() { m_preloadState = ePreloadState.Finished; }
		public void MarkNone() { m_preloadState = ePreloadState.None; }

		/// <summary>
		/// Requests at most one preload at a time: a call while Preloading or Finished does
		/// nothing, so a new preload needs MarkNone first.
		/// </summary>
		public void CallPreload()
		{
			// if we're not already in None state, skip request
			if(m_preloadState != ePreloadState.None)
				return;		

			// ignore if we don't have a preload function
			if(m_preloadAction == null)
				return;

			// The state is set before the action runs, so a preload action that completes
			// synchronously and calls MarkPreloaded ends in Finished instead of being overwritten.
			m_preloadState = ePreloadState.Preloading;

			m_preloadAction(this);
		}

		public bool IsPreloaded 
		{ 
			get 
			{ 
				// An override function replaces the state check entirely, so the unit's own
				// preload state is ignored while one is set.
				if(m_overrideIsPreloadedFunc != null)
                    return m_overrideIsPreloadedFunc();
				else
				{
					// if we don't have any preload function, consider this preloaded
					if(m_preloadAction == null)
						return true;

					return m_preloadState == ePreloadState.Finished;
				}
			}
		}

		public delegate bool IsPreloadedFunc();
    }


	enum ePreloadState
	{
		None,		// no preload has occured yet
		Preloading,	// we are actively preloading one
		Finished,	// the preload is finished and ready
	}
	
	// an arbitrary data structure for testing/cfg to help choose ads
    private class LocationData
    {
        /// <summary>
        /// Number of show requests to swallow before one is let through; 0 or less lets every
        /// request through.
        /// </summary>
        public int m_skipBefore;
		/// <summary>
		/// Set by a successful show and cleared at the end of a hide request.
		/// </summary>
		public bool m_bShowing;
    }

    /// <summary>
    /// Maps a location name to its units keyed by unit name, so a unit name is unique only within
    /// its location.
    /// </summary>
    private Dictionary<string, Dictionary<string, AdUnit>> m_adCatalogue;
    private Dictionary<string, LocationData> m_adCatalogueLocationData;

    /// <summary>
    /// Base of the A/B test config key; when m_cfgPostfix is set, the key becomes base.postfix.
    /// </summary>
    public string m_BaseCfgKey = "AdCfg";
    public string m_cfgPostfix;
	public string[] m_adLocations;
    public Dictionary<string, string> m_abTestData;

    public System.Action m_onApplicationResume;
    public System.Action m_onApplicationPause;

    void Start()
    {
        if (RRGABTestManager.Exists())
        {
            RRGABTestManager.Instance.RegisterForABData(ApplyABTestData);
        }
    }

    /// <summary>
    /// Replaces both catalogues, so any units added earlier are dropped. When skips is given, it is
    /// read at the same index as locations and must be at least as long.
    /// </summary>
    public void SetLocations(string[] locations, int[] skips)
    {
		m_adLocations = locations;

        m_adCatalogue = new Dictionary<string, Dictionary<string, AdUnit>>(locations.Length);
        m_adCatalogueLocationData = new Dictionary<string, LocationData>(locations.Length);

        for (int i = 0; i < locations.Length; ++i)
        {
            m_adCatalogue[locations[i]] = new Dictionary<string, AdUnit>();
            m_adCatalogueLocationData[locations[i]] = new LocationData();
            if (skips != null)
            {
                m_adCatalogueLocationData[locations[i]].m_skipBefore = skips[i];
            }
        }
    }

    /// <summary>
    /// Stores a random value from 1 to 998 in the player's PUser entry; AreAdsDisabled reads the
    /// same entry back as a bool.
    /// </summary>
    public void DisableAds()
    {
        AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerData["PUser"].SetValue(UnityEngine.Random.Range(1, 999));
    }

    public bool AreAdsDisabled
    {
        get { return AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerData["PUser"].AsBool(); }
    }

    /// <summary>
    /// Logs an error and returns null if adType is not a location given to SetLocations. Adding a
    /// name that already exists under the location replaces that unit.
    /// </summary>
    public AdUnit AddUnit(string adType, string adName, System.Action<AdUnit> preloadAction, System.Action<AdUnit> showAction, System.Action<AdUnit> hideAction, float weight)
    {
        if (!m_adCatalogue.ContainsKey(adType))
        {
            Debug.LogError("INVALID AD TYPE: " + adType);
            return null;
        }
				
		AdUnit newUnit = new AdUnit();
		newUnit.m_adName = adName;
		newUnit.m_preloadAction = preloadAction;
		newUnit.m_showAction = showAction;
		newUnit.m_hideAction = hideAction;
		newUnit.m_weight = weight;

		Dictionary<string, AdUnit> typedict = m_adCatalogue[adType];
		typedict[adName] = newUnit;

        // if we set a weight and need to preload, request a preload action
        if (weight > 0 && preloadAction != null)
			newUnit.CallPreload();

		return newUnit;
	}

	/// <summary>
	/// Sums the weights of all units except weighted ones that are not yet preloaded, and requests
	/// a preload for each of those. For example, A with weight 2 and preloaded plus B with weight 3
	/// and not preloaded give 2, and B's preload is requested.
	/// </summary>
	float RecalcWeights(string adType)
	{
		float totalWeight = 0.0f;
		Dictionary<string, AdUnit> units = m_adCatalogue[adType];
        if (units != null)
        {
            foreach (KeyValuePair<string, AdUnit> kp in units)
            {
                if (kp.Value != null && kp.Value.IsPreloaded == false && kp.Value.m_weight > 0)
                    kp.Value.CallPreload();
                else
                    totalWeight += kp.Value.m_weight;
            }
        }
		return totalWeight;
	}

	/// <summary>
	/// Unknown locations report false.
	/// </summary>
	public bool IsShowing(string adtype)
	{
		if(m_adCatalogueLocationData.ContainsKey(adtype))
			return m_adCatalogueLocationData[adtype].m_bShowing;

		return false;
	}

	/// Display ads at a specific location
	///
	/// adtype = location of the ad
    public void ShowAd(string adtype, bool bShow, bool bIgnoreAdsOff = false)
    {
        if (m_adCatalogue == null || !m_adCatalogue.ContainsKey(adtype))
        {
            Debug.LogError("INVALID AD TYPE: " + adtype);
            return;
        }

        float totalWeight = 0;
        if (bShow == true)
        {
            // While ads are turned off through the PUser entry, shows are suppressed unless the
            // caller passes bIgnoreAdsOff; hides always go ahead.
            if (AreAdsDisabled && !bIgnoreAdsOff)
                return;

            // With m_skipBefore at 2, the stored counter goes 0 to 1 (skip), 1 to 2 (skip), then
            // resets from 2 to 0 and the ad shows, so one request in three gets through. The
            // counter is kept in PlayerPrefs under "askip" plus the location and survives
            // restarts.
            int skipCount = m_adCatalogueLocationData[adtype].m_skipBefore;
            if (skipCount > 0)
            {
                int skips = PlayerPrefs.GetInt("askip" + adtype, 0);
                if (skips >= skipCount)
                {
                    PlayerPrefs.SetInt("askip" + adtype, 0);
                }
                else
                {
                    PlayerPrefs.SetInt("askip" + adtype, ++skips);
                    return;
                }
            }
		}

		// This also runs when hiding, so hiding a location can trigger preloads too.
		totalWeight = RecalcWeights(adtype);
        // Hiding goes on even when nothing has a weight, so hide actions still run and
        // m_bShowing is cleared.
        if (bShow && totalWeight == 0)
        {
            Debug.Log("AD: No weighted ads found for " + adtype, "AD");
            return;
        }
        
        // Weighted pick: with preloaded A at weight 1 and B at weight 3, the total is 4; a rand of
        // 2.5 passes A (accum 1) and stops at B (accum 4). The order follows the dictionary's
        // enumeration.
        float rand = UnityEngine.Random.Range(0.0f, totalWeight);
        float accum = 0.0f;
        Dictionary<string, AdUnit> units = m_adCatalogue[adtype];
        foreach (KeyValuePair<string, AdUnit> kp in units)
        {
			if(bShow == true)
			{
	            if (kp.Value.m_weight > 0 && kp.Value.IsPreloaded == true)
	            {
	                accum += kp.Value.m_weight;
	                if (accum >= rand)
	                {
	                    // then do show
						Debug.Log("AD: " + adtype + " : " + kp.Key, "AD");
						// The first unit whose running total reaches rand is shown, and the method
						// returns at once.
						kp.Value.m_showAction(kp.Value);
						m_adCatalogueLocationData[adtype].m_bShowing = true;

						return;
	                }
	            }
			}
			else
			{
				// Hiding calls every unit's hide action, not only the one that was shown.
				kp.Value.m_hideAction(kp.Value);
			}
        }
        // When showing, this is reached only if no preloaded, weighted unit brought the running
        // total up to rand.
        if (bShow)
            Debug.LogWarning("No ad found for: " + adtype, "AD");
		else
		{
			m_adCatalogueLocationData[adtype].m_bShowing = false;
		}
    }

    /// <summary>
    /// Looks up the prefix plus ".gp" first and falls back to the prefix alone. Each key is matched
    /// against every location: a key of the location name plus "_skip" sets that location's skip
    /// count, and a key equal to a unit name sets that unit's weight.
    /// </summary>
    void ApplyABTestData()
    {
        string cfgPrefix = m_BaseCfgKey;
        if (m_cfgPostfix != null)
            cfgPrefix = cfgPrefix + "." + m_cfgPostfix;

        m_abTestData = AutoCreatedSingleton<RRGABTestManager>.Instance.GetTestData(cfgPrefix + ".gp");
        if (m_abTestData == null)
            m_abTestData = AutoCreatedSingleton<RRGABTestManager>.Instance.GetTestData(cfgPrefix);

        if (m_abTestData != null)
        {
            foreach (KeyValuePair<string, string> kp in m_abTestData)
            {
                foreach (KeyValuePair<string, Dictionary<string, AdUnit>> kpdata in m_adCatalogue)
                {
                    if (kp.Key == kpdata.Key + "_skip")
                    {
                        // TryParse stores 0 on failure, so a skip value that does not parse lets
                        // every request through.
                        Int32.TryParse(kp.Value, out m_adCatalogueLocationData[kpdata.Key].m_skipBefore);
                    }
                    else if (kpdata.Value != null && kpdata.Value.ContainsKey(kp.Key))
                    {
                        float newValue = 1.0f;
                        // TryParse overwrites the 1.0 default and leaves 0 when the text does not
                        // parse, which takes the unit out of picks.
                        float.TryParse(kp.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out newValue);
                        kpdata.Value[kp.Key].m_weight = newValue;
                        // Stops at the first location that has a unit with that name, so
                        // same-named units in later locations keep their weights.
                        break;
                    }
                }
            }

			// go through and redo weights and request preload
            foreach (var kpdata in m_adCatalogue)
			{
				// Recomputing requests preloads for units that have just gained a weight.
				RecalcWeights(kpdata.Key);
			}
        }
    }

    /// <summary>
    /// Unity calls this on pause and resume; it forwards to whichever callback is set.
    /// </summary>
    void OnApplicationPause(bool bPause)
    {
		if(bPause)
		{
			if(m_onApplicationPause != null)
				m_onApplicationPause();
		}
        else
		{
			if(m_onApplicationResume != null)
				m_onApplicationResume();
		}
    }
}
