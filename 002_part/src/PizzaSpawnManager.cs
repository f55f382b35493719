/*
 * Sets up and tracks a level's collection goals: each goal is a pickup type drawn from
 * m_goalItemTypes, and its toppings are laid along ToppingBunch paths. When the level has a kill
 * target, a kill counter replaces the goals. OnReset sorts the registered bunches by availability,
 * returns chosen types to the pool and calls SpawnBunches, which fills m_items and the HUD
 * ItemsToCollect rows in goal-index order. Each pickup reports through NotifyCollected, keyed by
 * the clone's name. Reaching a goal's needed count opens a delivery location or delivers at once,
 * and once every goal is delivered LevelSetup chooses the exit. ThrowPizza plays the delivery
 * animation, which may also drop an item crate.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Globalization;
using UnityEngine;

[RequireComponent(typeof(JALVANEXResetable))]
public class PizzaSpawnManager : MonoSingleton<PizzaSpawnManager>, JALVANEXNotifyReset
{
    public List<int> m_toppingNumbers;
    /// <summary>
    /// World-unit spacing between toppings, passed to ToppingBunch.SpawnBunch; ToppingBunch.Awake
    /// also divides its path length by it to get each bunch's capacity.
    /// </summary>
    public float m_spaceBetween = 15;

    private LocalizedString m_killsString = new LocalizedString("Kills");

    /// <summary>
    /// Every bunch registered through AddBunch, whether or not it is available in the current area.
    /// </summary>
    List<ToppingBunch> m_toppingBunches = new List<ToppingBunch>();

    /// <summary>
    /// Kills still needed; a positive value set by SpawnBunches switches the level to kill mode,
    /// and NotifyZombieKilledByPlayer counts it down to zero.
    /// </summary>
    int m_killTarget = 0;

    /// <summary>
    /// Per-goal state stored in m_items; index is both the position in m_chosenItems and the HUD
    /// ItemsToCollect row.
    /// </summary>
    class ItemInfo
    {
        /// <summary>
        /// Pickups collected so far; in endless mode Deliver subtracts needed from it so the
        /// surplus carries over.
        /// </summary>
        public int count;
        public int needed;
        public int index;
        /// <summary>
        /// Toppings placed for this goal, compared with 1.5 times needed when leftover bunches are
        /// handed out.
        /// </summary>
        public int spawned;
        public bool delivered = false;
    };

    /// <summary>
    /// Raised by NotifyCollected with the goal index, whether the goal is met, the goal's item
    /// type, the pickup position and the new count.
    /// </summary>
    public delegate void ItemCollectEvent(int index, bool isComplete, LevelGoalItem item, Vector3 pos, int num);
    public static event ItemCollectEvent s_onPickupGoalItemEvent;

    public static event Action s_onLevelExitUnlockedEvent;
    public static event Action<int> s_onDeliveredEvent;

    /// <summary>
    /// Chance compared with Random.value for a crate after a delivery; 0.1 unless the A/B test
    /// value PizzaItemChance is set, which is parsed with invariant culture, and an unparsable
    /// value leaves float.TryParse's 0.
    /// </summary>
    private float ChanceOfItemPopout
    {
        get
        {
            float chance = 0.1f; // default
            string valueString = AutoCreatedSingleton<RRGABTestManager>.Instance.GetTestValue("PizzaItemChance");
            if (!string.IsNullOrEmpty(valueString))
            {
                float.TryParse(valueString, NumberStyles.Float, CultureInfo.InvariantCulture, out chance);
            }
            return chance;
        }
    }

    /// <summary>
    /// Lowest current level at which a crate may appear; 2 unless PizzaItemFirstLvl is set, and an
    /// unparsable value gives 0.
    /// </summary>
    private int FirstItemPopoutLevel
    {
        get
        {
            int level = 2; // default
            string valueString = AutoCreatedSingleton<RRGABTestManager>.Instance.GetTestValue("PizzaItemFirstLvl");
            if (!string.IsNullOrEmpty(valueString))
            {
                int.TryParse(valueString, out level);
            }
            return level;
        }
    }

    /// <summary>
    /// Goal type per goal index, filled by SpawnBunches and moved back to m_goalItemTypes by
    /// OnReset.
    /// </summary>
    List<PickupBase> m_chosenItems = new List<PickupBase>();

    /// <summary>
    /// Keyed by the goal prefab's name plus "(Clone)", the name Unity gives instantiated copies, so
    /// a picked-up topping's own name finds its goal.
    /// </summary>
    Dictionary<string, ItemInfo> m_items = new Dictionary<string, ItemInfo>();

    /// <summary>
    /// Bunches not yet spawned in the current round; SpawnBunches removes each one it uses.
    /// </summary>
    List<ToppingBunch> m_remainingBunches;

	//We use this to remove the bunch and remember which bunches were removed in
    //cases we run out
	List<ToppingBunch> m_removedBunches;
    /// <summary>
    /// Sum of NumSupportedToppings over every bunch passed to AddBunch.
    /// </summary>
    int m_totalNumSupportedToppings = 0;

	//All of the points on the map the player can deliver a topping
	List<DeliveryLocation> m_locations;
	/// <summary>
	/// Locations not yet handed out; built by OnReset from m_locations and shrunk by
	/// SpawnDeliveryLocation.
	/// </summary>
	List<DeliveryLocation> m_remainingLocations;

	//How long the flight animation plays
	public float m_pizzaFlightTime;

	//The rotational speed of the thrown pizza during the animation
	public float m_pizzaRotationSpeed;

	//The pizza box that is thrown during the animation
	public GameObject m_pizzaBoxPrefab;

	//The particle effect that plays when the pizza delivers
	public GameObject m_pizzaDeliveryFX;

    /// <summary>
    /// Pool that SpawnBunches draws goal types from at random; it shrinks as goals are chosen and
    /// grows again in OnReset.
    /// </summary>
    public List<PickupBase> m_goalItemTypes;

    /// <summary>
    /// Lets ToppingBunch.OnDrawGizmos draw topping spots while this manager exists.
    /// </summary>
    public bool m_showToppings;

    /// <summary>
    /// Spawned by AnimateThrownPizza at the delivery spot when an item crate pops out.
    /// </summary>
    public GameObject m_itemCratePrefab;

    /// <summary>
    /// Locations start disabled and join m_remainingLocations only if OnReset has already built
    /// that list; otherwise the next OnReset copies them in. m_locations is created in Awake, so
    /// this must run after it.
    /// </summary>
    public void AddDeliveryLocation(DeliveryLocation location)
	{
		m_locations.Add(location);
		location.enabled = false;
		if (m_remainingLocations != null)
		{
			m_remainingLocations.Add(location);
		}
	}

    /// <summary>
    /// Counts one of the first three chosen goal types as collected at VIP 0's position;
    /// m_chosenItems needs at least three entries, since Random.Range(0, 3) yields 0 to 2.
    /// </summary>
    public void PickupRandomItem()
    {
        NotifyCollected(m_chosenItems[UnityEngine.Random.Range(0, 3)].name + "(Clone)", LevelSetup.Instance.GetVIP(0).transform.position);
    }

	/// <summary>
	/// Called from ToppingBunch.Awake, so capacities accumulate as bunches wake.
	/// </summary>
	public void AddBunch(ToppingBunch c)
	{
		m_toppingBunches.Add(c);
		m_totalNumSupportedToppings += c.NumSupportedToppings;
	}

	/// <summary>
	/// Retries every 0.1 s through Invoke until the HUD view model and its Context exist, because
	/// SpawnBunches writes to its ItemsToCollect.
	/// </summary>
	public void OnReset()
	{
		if (!HUDViewModel.Exists() || HUDViewModel.Instance.Context == null)
		{
			Invoke("OnReset", 0.1f);
			return;
		}
		
		// The area's LEVELS stat acts as the day number: a bunch with m_earliestDayAvailable of 3
		// is kept only once this reaches 3, and one at 0 or below is always kept.
		int numDeliveriesThisArea = ProgressionManager.Instance.GetStatThisArea(PlayerStats.TotalStat.LEVELS);
		m_remainingBunches = new List<ToppingBunch>(m_toppingBunches.Count);
		m_removedBunches = new List<ToppingBunch>();
		// Returns last round's chosen types to the pool before forgetting them, so the pool is
		// whole again at the start of every round.
		m_goalItemTypes.AddRange(m_chosenItems);
		m_chosenItems.Clear();
		m_items.Clear();
		foreach (ToppingBunch c in m_toppingBunches)
		{
			// Null entries are skipped and left out of both lists.
			if (c != null)
			{
				// Destroying old toppings first makes SpawnBunch's returned total count only this
				// round's toppings.
				c.ClearToppings();
				if (c.m_earliestDayAvailable <= 0 || numDeliveriesThisArea >= c.m_earliestDayAvailable)
				{
					m_remainingBunches.Add(c);
				}
				else
				{
					m_removedBunches.Add(c);
				}
			}
		}

		// Every location becomes available again, disabled until a goal is completed.
		m_remainingLocations = new List<DeliveryLocation>(m_locations);
		for(int i = 0; i < m_remainingLocations.Count; ++i)
		{
			m_remainingLocations[i].enabled = false;
		}

        // The goals' entries were cleared above with the types chosen for them, so SpawnBunches
        // makes them again with counts of 0.
        if (!ProgressionManager.Instance.IsTutorialLevel && !ProgressionManager.Instance.ResetIsGoingToNewLevel)
            SpawnBunches();
	}
	
	protected override void Awake()
	{
		base.Awake();
		m_locations = new List<DeliveryLocation>();
		m_totalNumSupportedToppings = 0;		
	}
	
	public void Start()
	{
		GetComponent<JALVANEXResetable>().m_bAlwaysExists = true;
	}

	/// <summary>
	/// Builds the round's goals for the current level. In kill mode only the kill row is shown;
	/// otherwise each entry of the level's topping counts becomes a goal with one HUD row, toppings
	/// come from random remaining bunches until the count is met, and leftover bunches go to goals
	/// still under 1.5 times their need.
	/// </summary>
	public void SpawnBunches()
	{
		int totalTries = m_totalNumSupportedToppings;
		int currLevel = ProgressionManager.Instance.GetCurrentLevel();

        var toppingCountsForLevel = AutoCreatedSingleton<PlayerStats>.Instance.GetPizzaToppings(currLevel);
        // Clearing first lines HUD row indices up with goal indices and puts the kill row at index
        // 0, where NotifyZombieKilledByPlayer reads it.
        MonoSingleton<HUDViewModel>.Instance.Context.ItemsToCollect.Clear();

        m_killTarget = AutoCreatedSingleton<PlayerStats>.Instance.GetKillTarget(currLevel);
        if (m_killTarget > 0)
        {
            MonoSingleton<PopupManager>.Instance.ShowPowerupInfoPanel();

            //zombiefy all o' them civilians
            GameObject[] humans = GameObject.FindGameObjectsWithTag("Human");
            // Keeps only humans whose HumanBase is a HumanVIP; a Human-tagged object with no
            // HumanBase also gives null and is destroyed.
            for (int i = 0; i < humans.Length; ++i)
            {
                HumanVIP vip = humans[i].GetComponent<HumanBase>() as HumanVIP;
                if(vip == null)
                {
                    Destroy(humans[i]);
                }
            }

            //show special kills counter
            MonoSingleton<HUDViewModel>.Instance.Context.ItemsToCollect.Add(new UICollectItem
            {
                ItemName = (string)m_killsString,
                NumNeeded = m_killTarget,
                NumCollected = "0",
                ItemNumColor = Color.white,
                ItemSprite = "killIcon",
                IsComplete = false
            });

            //set unique items
            MonoSingleton<PopupViewModel>.Instance.Context.KillAmount = m_killTarget;
            // A named special powerup shows its sprite and a lock flag from the store item "Upg"
            // plus that name; otherwise the mystery box sprite is shown.
            string uniqueItem = AutoCreatedSingleton<PlayerStats>.Instance.GetSpecialPowerup(currLevel);
            if(!string.IsNullOrEmpty(uniqueItem))
            {
                MonoSingleton<PopupViewModel>.Instance.Context.SpecialPowerupSprite = uniqueItem;
                JALVANEXStoreItem potentialPurchaseableItem = SingletonResource<JALVANEXStoreRegistry>.Instance.GetItem("Upg" + uniqueItem);
                MonoSingleton<PopupViewModel>.Instance.Context.SpecialPowerupIsLocked = !potentialPurchaseableItem.IsUnlocked();
            }
            else if(m_killTarget > 0)
            {
                MonoSingleton<PopupViewModel>.Instance.Context.SpecialPowerupSprite = "mysterybox";
            }
        }
        else
        {
            // One goal per entry of the level's topping counts; an empty list leaves the level
            // with no goals.
            for (int goalIndex = 0; goalIndex < toppingCountsForLevel.Count; ++goalIndex)
            {
                int numNeeded = toppingCountsForLevel[goalIndex];

                GameObject goalItem = null;
                // Keeps the type already chosen for this index, so a repeat call without OnReset
                // reuses the same goals.
                if (m_chosenItems != null && m_chosenItems.Count > goalIndex)
                {
                    goalItem = m_chosenItems[goalIndex].gameObject;
                }
                else
                {
                    int goalItemIndex = UnityEngine.Random.Range(0, m_goalItemTypes.Count);
                    m_chosenItems.Add(m_goalItemTypes[goalItemIndex]);
                    goalItem = m_goalItemTypes[goalItemIndex].gameObject;
                    // Removing the chosen type from the pool keeps goal items distinct; OnReset
                    // puts the chosen types back.
                    m_goalItemTypes.RemoveAt(goalItemIndex);
                }

                ItemInfo goal = null;
                // An existing entry keeps its collected count; only needed, index, delivered and
                // spawned are reset below.
                if (!m_items.TryGetValue(goalItem.name + "(Clone)", out goal))
                {
                    goal = new ItemInfo();
                }

                goal.needed = numNeeded;
                goal.index = goalIndex;
                goal.delivered = false;
                goal.spawned = 0;
                // Rewrites the row at this index if the HUD list already has one, else appends it.
                if (MonoSingleton<HUDViewModel>.Instance.Context.ItemsToCollect.Count > goalIndex)
                {
                    MonoSingleton<HUDViewModel>.Instance.Context.ItemsToCollect.GetItem(goalIndex).ItemName = (string)(m_chosenItems[goalIndex] as LevelGoalItem).m_ItemName;
                    MonoSingleton<HUDViewModel>.Instance.Context.ItemsToCollect.GetItem(goalIndex).NumNeeded = goal.needed;
                    MonoSingleton<HUDViewModel>.Instance.Context.ItemsToCollect.GetItem(goalIndex).NumCollected = goal.count.ToString();
                    MonoSingleton<HUDViewModel>.Instance.Context.ItemsToCollect.GetItem(goalIndex).Delivered = false;
                    MonoSingleton<HUDViewModel>.Instance.Context.ItemsToCollect.GetItem(goalIndex).ItemNumColor = Color.white;
                    MonoSingleton<HUDViewModel>.Instance.Context.ItemsToCollect.GetItem(goalIndex).ItemSprite = (string)(m_chosenItems[goalIndex] as LevelGoalItem).m_ItemName;
                    MonoSingleton<HUDViewModel>.Instance.Context.ItemsToCollect.GetItem(goalIndex).IsComplete = false;
                }
                else
                    MonoSingleton<HUDViewModel>.Instance.Context.ItemsToCollect.Add(new UICollectItem { 
                        ItemName = (string)(m_chosenItems[goalIndex] as LevelGoalItem).m_ItemName,
                        NumNeeded = goal.needed,
                        NumCollected = goal.count.ToString(),
                        ItemNumColor = Color.white,
                        ItemSprite = (string)(m_chosenItems[goalIndex] as LevelGoalItem).m_ItemName,
                        IsComplete = false
                    });

                // Once the available bunches are used up, bunches held back by
                // m_earliestDayAvailable are let in rather than leaving the goal short.
                if (m_remainingBunches.Count == 0 && numNeeded > 0 && m_removedBunches.Count > 0)
                {
                    Debug.LogWarning("Not enough bunches, falling back on removed bunches (1)", "game");
                    m_remainingBunches.AddRange(m_removedBunches);
                }
                // Takes random bunches until the need is met; a bunch spawns all its toppings, so
                // the goal can overshoot: needing 10, bunches of 6 and 5 leave numNeeded at -1 and
                // spawned at 11.
                while (numNeeded > 0 && m_remainingBunches.Count > 0)
                {
                    int bunchIndex = UnityEngine.Random.Range(0, m_remainingBunches.Count);
                    var bunch = m_remainingBunches[bunchIndex];
                    int bunchTopping = bunch.SpawnBunch(m_spaceBetween, goalItem);
                    numNeeded -= bunchTopping;

                    totalTries -= bunchTopping;
                    goal.spawned += bunchTopping;

                    // A bunch is used once per round.
                    m_remainingBunches.RemoveAt(bunchIndex);
                    if (m_remainingBunches.Count == 0 && numNeeded > 0 && m_removedBunches.Count > 0)
                    {
                        Debug.LogWarning("Not enough bunches, falling back on removed bunches (2)", "game");
                        m_remainingBunches.AddRange(m_removedBunches);
                    }
                }

                //We're out of toppings
                if (m_remainingBunches.Count == 0 && numNeeded > 0)
                {
                    // Lowers the goal to what was placed: needing 10 with only 7 spawned leaves
                    // numNeeded 3, so needed becomes 7 and the HUD row is updated to match.
                    Debug.LogError("Not Enough Topping Bunches");
                    goal.needed -= numNeeded;
                    MonoSingleton<HUDViewModel>.Instance.Context.ItemsToCollect.GetItem(goalIndex).NumNeeded = goal.needed;
                }

                // Stored under the clone name so pickups resolve to this goal.
                m_items[m_chosenItems[goalIndex].name + "(Clone)"] = goal;
            }

            //extra spawns for dynamic spawning
            for (int remainingBunch = 0; remainingBunch < m_remainingBunches.Count; remainingBunch++)
            {
                // Each leftover bunch goes to the first goal, starting at index remainingBunch
                // modulo the goal count, whose spawned is below 1.5 times needed: a goal needing
                // 10 with 11 placed still qualifies, one with 15 does not.
                bool didSpawn = false;
                for (int tries = 0; tries < m_chosenItems.Count; tries++)
                {
                    GameObject goalItem = m_chosenItems[(remainingBunch + tries) % m_chosenItems.Count].gameObject;
                    ItemInfo goal = m_items[goalItem.name + "(Clone)"];
                    if (goal.spawned < 1.5f * goal.needed)
                    {
                        ToppingBunch extraBunch = m_remainingBunches[remainingBunch];
                        int topping = extraBunch.SpawnBunch(m_spaceBetween, goalItem);
                        goal.spawned += topping;
                        didSpawn = true;
                        // Removing the bunch and stepping the index back leaves the next bunch at
                        // the same index, so the starting goal does not advance and the same goal
                        // keeps receiving bunches until it reaches its limit.
                        m_remainingBunches.RemoveAt(remainingBunch);
                        remainingBunch--;
                        break;
                    }
                }
                // Stops at the first bunch no goal accepts, or at once when there are no goals.
                if (!didSpawn)
                    break;
            }
        }
	}

    /// <summary>
    /// Zeroes a goal's collected count and delivery flag and rewrites its HUD row; the goal is
    /// found by the prefab's name plus "(Clone)", and an unknown prefab gets a fresh entry with
    /// index 0 that is not stored.
    /// </summary>
    public void ResetCollected(GameObject prefab)
    {
        ItemInfo goal = null;
        if (!m_items.TryGetValue(prefab.name + "(Clone)", out goal))
        {
            goal = new ItemInfo();
        }
        goal.count = 0;
        goal.delivered = false;

        int goalIndex = goal.index;
        if (MonoSingleton<HUDViewModel>.Instance.Context.ItemsToCollect.Count > goalIndex)
        {
            MonoSingleton<HUDViewModel>.Instance.Context.ItemsToCollect.GetItem(goalIndex).ItemName = (string)(m_chosenItems[goalIndex] as LevelGoalItem).m_ItemName;
            MonoSingleton<HUDViewModel>.Instance.Context.ItemsToCollect.GetItem(goalIndex).NumNeeded = goal.needed;
            MonoSingleton<HUDViewModel>.Instance.Context.ItemsToCollect.GetItem(goalIndex).NumCollected = goal.count.ToString();
            MonoSingleton<HUDViewModel>.Instance.Context.ItemsToCollect.GetItem(goalIndex).ItemNumColor = Color.white;
            MonoSingleton<HUDViewModel>.Instance.Context.ItemsToCollect.GetItem(goalIndex).ItemSprite = (string)(m_chosenItems[goalIndex] as LevelGoalItem).m_ItemName;
            MonoSingleton<HUDViewModel>.Instance.Context.ItemsToCollect.GetItem(goalIndex).IsComplete = false;
        }
        else
            MonoSingleton<HUDViewModel>.Instance.Context.ItemsToCollect.Add(new UICollectItem
            {
                ItemName = (string)(m_chosenItems[goalIndex] as LevelGoalItem).m_ItemName,
                NumNeeded = goal.needed,
                NumCollected = goal.count.ToString(),
                ItemNumColor = Color.white,
                ItemSprite = (string)(m_chosenItems[goalIndex] as LevelGoalItem).m_ItemName,
                IsComplete = false
            });
    }

	/// <summary>
	/// Uses the clone name as key; the Dictionary indexer throws KeyNotFoundException for a name
	/// with no goal.
	/// </summary>
	public bool CollectedEnough(string name)
	{
        ItemInfo info = m_items[name];
		return info.count >= info.needed;
	}

	public int NumNeeded(string name)
	{
        ItemInfo info = m_items[name];
        return info.needed;
	}

	/// <summary>
	/// Calls NotifyCollected with the origin as position until each goal reaches the needed value
	/// read before its loop, so completion events and delivery steps run as in play.
	/// </summary>
	public void DebugCollectAllNow()
	{
        foreach (var info in m_items)
        {
            int needed = info.Value.needed;
            while (info.Value.count < needed)
            {
                NotifyCollected(info.Key, Vector3.zero);
            }
        }

	}

    /// <summary>
    /// The name of an instantiated pickup already ends in "(Clone)", matching the m_items keys.
    /// </summary>
    public void NotifyCollected(PickupBase p, Vector3 pos)
    {
        NotifyCollected(p.name, pos);
    }

    /// <summary>
    /// Marks a goal delivered, raises s_onDeliveredEvent with its index and, once every goal is
    /// delivered, has LevelSetup choose the exit; the unlock event is raised only outside endless
    /// mode.
    /// </summary>
    public void Deliver(string name)
    {
        ItemInfo info = m_items[name];
        if (s_onDeliveredEvent != null)
        {
            s_onDeliveredEvent(info.index);
        }
        if (ProgressionManager.Instance.IsEndlessMode)
        {
            // Keeps the surplus in endless mode: 12 collected against 10 needed leaves 2.
            info.count -= info.needed;
        }

        info.delivered = true;
        bool allWereDelivered = true;
        foreach (var i in m_items)
        {
            if (!i.Value.delivered)
            {
                allWereDelivered = false;
            }
        }

        if (allWereDelivered)
        {
            LevelSetup.Instance.ChooseExit();
            if (!ProgressionManager.Instance.IsEndlessMode && s_onLevelExitUnlockedEvent != null)
            {
                s_onLevelExitUnlockedEvent();
            }
        }
    }

    /// <summary>
    /// Counts one pickup for the named goal. Below the target it raises the progress event; at or
    /// above it raises the completion event on every pickup. Only the pickup that reaches the
    /// target opens a location or delivers and tells every bunch the item is done: with needed 5,
    /// going from 4 to 5 does all this, while 5 to 6 only raises the event.
    /// </summary>
    public void NotifyCollected(string name, Vector3 pos)
	{
        ItemInfo info = m_items[name];
        int lastCount = info.count;
        info.count++;
		
		LevelGoalItem goalItem = m_chosenItems[info.index] as LevelGoalItem;

		string itemName = (string)goalItem.m_ItemName;
        if (info.count < info.needed && s_onPickupGoalItemEvent != null)
        {
            s_onPickupGoalItemEvent(info.index, false, goalItem, pos, info.count);
        }
        
        if (info.count >= info.needed)
		{
            if (s_onPickupGoalItemEvent != null)
            {
                s_onPickupGoalItemEvent(info.index, true, goalItem, pos, info.count);
            }

			if (lastCount < info.needed)
			{
                // With no locations left the goal is delivered at once; in a tutorial level no
                // location is opened here.
                if (m_remainingLocations.Count > 0)
                {
                    if (!ProgressionManager.Instance.IsTutorialLevel)
                        SpawnDeliveryLocation(info, name, pos);
                }
                else
                    Deliver(name);
                // Each bunch compares the item name with the one it last spawned and demotes its
                // toppings on a match.
                for (int i = 0; i < m_toppingBunches.Count; ++i)
                {
                    ToppingBunch t = m_toppingBunches[i];
                    t.NotifyGoalComplete(itemName);
                }
            }
		}
	}

    /// <summary>
    /// Opens one location per goal at once, whatever its count; this needs at least one remaining
    /// location per goal.
    /// </summary>
    public void SpawnTutorialDeliveryLocation()
    {
        foreach (var item in m_items)
        {
            SpawnDeliveryLocation(item.Value, item.Key, Vector3.zero);
        }
    }

    /// <summary>
    /// Orders remaining locations by squared distance from pos and picks one at random from the
    /// farther half: with 5 locations Random.Range(2, 5) gives index 2, 3 or 4. The chosen one is
    /// removed so no other goal reuses it, then enabled with the goal's needed count and key.
    /// </summary>
    private void SpawnDeliveryLocation(ItemInfo item, string name, Vector3 pos)
    {
        m_remainingLocations.Sort(delegate(DeliveryLocation x, DeliveryLocation y)
		{
            Vector3 xdist = x.transform.position - pos;
			float xdistsqr = xdist.sqrMagnitude;
            return xdistsqr.CompareTo((y.transform.position - pos).sqrMagnitude);
		});

		int randomSpot = UnityEngine.Random.Range(m_remainingLocations.Count / 2, m_remainingLocations.Count);
		DeliveryLocation randomDeliverySpot = m_remainingLocations[randomSpot];
		
		m_remainingLocations.RemoveAt(randomSpot);
        randomDeliverySpot.enabled = true;
        randomDeliverySpot.num = item.needed;
        randomDeliverySpot.topping = name;
    }

	//Throw the pizza from A to B
	public void ThrowPizza(Vector3 from, Vector3 to)
	{
		// Runs the animation as a coroutine on this manager.
		StartCoroutine(AnimateThrownPizza(from, to));
	}
	
	//Animation the pizza impact happening
	public IEnumerator AnimateThrownPizza(Vector3 from, Vector3 to)
	{
        // Original height of the start point, later used for the crate's landing height.
        float startingY = from.y;

		Vector3 pizzaDeliverySpot = to;

		// Flies at the target's height plus 3, starting level with it, and ends 3 units past the
		// target along the flight direction.
		to += Vector3.up * 3;
		from = new Vector3(from.x, to.y, from.z);
		to += (to - from).normalized * 3.0f;
		GameObject thrownPizza = Instantiate(m_pizzaBoxPrefab, from, Quaternion.Euler(0, UnityEngine.Random.Range(0, 360), 0)) as GameObject;
		Transform trans = thrownPizza.transform;
		float timer = 0.0f;
		// Moves linearly by timer / m_pizzaFlightTime and spins about Y by m_pizzaRotationSpeed
		// degrees per second.
		while (timer < m_pizzaFlightTime)
		{
			yield return 0;
			timer += Time.deltaTime;
			trans.position = Vector3.Lerp(from, to, timer / m_pizzaFlightTime);
			trans.rotation *= Quaternion.Euler(0, m_pizzaRotationSpeed * Time.deltaTime, 0);
		}
		yield return 0;
        // The effect plays at the unraised target, not at the end of the flight.
        Instantiate(m_pizzaDeliveryFX, pizzaDeliverySpot, Quaternion.identity);
		Destroy(thrownPizza);

        if (!ProgressionManager.Instance.IsEndlessMode)
        {
            // A crate can appear only outside endless mode, when no inventory item has been picked
            // up yet, from the configured level onward, and from the NoobOfferWaitDay2 tutorial
            // state on.
            if (MonoSingleton<InGameHUDControl>.Instance.m_HUDViewModel.Context.InvItemsPickedUp == 0 &&
                ProgressionManager.Instance.GetCurrentLevel() >= FirstItemPopoutLevel && TutorialManager.CurrentState >= TutorialManager.eState.NoobOfferWaitDay2)
            {
                // The first eligible delivery always gives a crate, as GotFirstItem is still below
                // 1; after that each eligible delivery rolls against ChanceOfItemPopout.
                bool bFirst = AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerExtra["GotFirstItem"].AsInt() < 1;
                if (bFirst || UnityEngine.Random.value < ChanceOfItemPopout)
                {
                    AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerExtra["GotFirstItem"].SetValue(1);

                    var spawned = Instantiate(m_itemCratePrefab, pizzaDeliverySpot, Quaternion.Euler(0, UnityEngine.Random.Range(0, 360), 0)) as GameObject;

                    //jump "landing" on nav mesh
                    Vector3 randomTargetDest = from + new Vector3(UnityEngine.Random.Range(-5f, 5f), 0, UnityEngine.Random.Range(-5f, 5f));
                    // The landing point lies within 5 units of the flight start in X and Z, is
                    // snapped to the nav mesh, then set 4 units above the start's original height.
                    randomTargetDest = NavMesh.Instance.ClosestOnMesh(randomTargetDest);
                    randomTargetDest.y = startingY + 4;

                    // Three-point arc: delivery spot, a midpoint raised 20 above it, and the
                    // landing point; the crate tumbles for 0.9 s, moves for 1 s, then OnLanded is
                    // sent to the crate.
                    Vector3[] path = new Vector3[3];
                    path[0] = pizzaDeliverySpot;
                    path[1] = Vector3.Lerp(pizzaDeliverySpot, randomTargetDest, 0.5f);
                    path[1].y = path[0].y + 20.0f;
                    path[2] = randomTargetDest;

                    iTween.RotateBy(spawned, iTween.Hash("amount", UnityEngine.Random.onUnitSphere, "time", 0.9f, "easeType", iTween.EaseType.linear));
                    iTween.MoveTo(spawned, iTween.Hash("time", 1f, "path", path, "position", randomTargetDest, "easeType", iTween.EaseType.linear, "oncomplete", "OnLanded", "oncompletetarget", spawned));
                }
            }
        }
	}

    /// <summary>
    /// Counts a kill only while the target is positive, so kills after it reaches 0 do nothing. Row
    /// 0 is the kill row added by SpawnBunches; with 5 needed and 3 left it shows 2. Each counted
    /// kill adds coins to VIP 0 if it has a PickupCollector, and the last one marks the row done
    /// and has LevelSetup choose the exit.
    /// </summary>
    public void NotifyZombieKilledByPlayer()
    {
        if (m_killTarget > 0)
        {
            m_killTarget--;

            var hudUi = MonoSingleton<HUDViewModel>.Instance.Context;
            UICollectItem item = hudUi.ItemsToCollect.GetItem(0);
            item.NumCollected = (item.NumNeeded - m_killTarget).ToString();

            var playerPickup = LevelSetup.Instance.GetVIP(0).GetComponent<PickupCollector>() as PickupCollector;
            if (playerPickup != null)
            {
                playerPickup.AddCoins(LANBEVO_GameInfo.SC_per_KillTarget, true);
            }

            if (m_killTarget == 0)
            {
                item.ItemNumColor = Color.green;
                item.ItemSprite = "CheckMark";
                LevelSetup.Instance.ChooseExit();
            }
        }
    }
}
