/*
 * Holds the player's items in m_itemList, where an item's list position is its InventoryIndex and
 * the string key of its entry under ITEM_LIST in the saved "inventory" node; null entries are
 * empty places. m_equippedItems has one entry per Slot, and m_nextFreeIndex marks where
 * AddToInventory puts the next item. Most changes write straight into m_inventoryKapiNode, so
 * LoadInventory must run first. The constructor registers for A/B test data, which can replace the
 * shared default and maximum sizes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Inventory
{
	public const string SLOT_COUNT = "SLOT_COUNT";//STORED
	public const string EQUIPPED = "EQUIPPED";//STORED
	public const string ITEM_LIST = "ITEM_LIST";//STORED
	public const string LOCKED_SLOTS = "LOCKED_SLOTS";//STORED
	public static int DEFAULT_MAX_ITEMS = 10;//STORED
	public static int MAX_INVENTORY_SIZE = 100;
	
	public enum Slot
	{
		INVALID = -1,
		HEAD = 0,
		TORSO,
		FEET,
		MISC1,
		MISC2,
		MISC3,
		NUM_SLOTS
	};

	public static Slot ParseSlot(string str)
	{
		try
		{Slot s =(Slot) Enum.Parse(typeof(Slot), str, true);
			return s;
		}
		catch (ArgumentException)
		{
			Debug.LogError("Invalid Slot: " + str);
			return Slot.INVALID;
		}
	}
	public List<InventoryItem> m_equippedItems;
	public List<InventoryItem> m_itemList;
	public int MaxItems { get; private set; }
	public int NumItems { get; private set; }
	/// <summary>
	/// AddToInventory fills this index next. It is the first null found on load, moves past
	/// occupied entries after an add, drops on delete, and equals NumItems after compaction. When
	/// it equals m_itemList.Count, the next item is appended.
	/// </summary>
	private int m_nextFreeIndex;
	/// <summary>
	/// Items not yet viewed; its count backs NumNewItems, and ViewItem removes entries from it.
	/// </summary>
	private HashSet<InventoryItem> m_newItems;
	private HashSet<Slot> m_lockedSlots;


	private Dictionary<string, KapiNode> m_inventoryKapiNode;

	public Inventory() {
		m_itemList = new List<InventoryItem>();
		m_equippedItems = new List<InventoryItem>();
		m_newItems = new HashSet<InventoryItem>();
		m_lockedSlots = new HashSet<Slot>();
		for (int i = 0; i < (int)Slot.NUM_SLOTS; i++) {
			m_equippedItems.Add(null);
		}
		
		NumItems = 0;
		AutoCreatedSingleton<RRGABTestManager>.Instance.RegisterForABData(ApplyABTestData);
	}

	public int NumNewItems {
		get {
			if (m_newItems != null) {
				return m_newItems.Count;
			}
			return 0;
		}
	}
	public bool SlotLocked(Slot s)
	{
		return m_lockedSlots.Contains(s);
	}
	/// <summary>
	/// Does nothing when the player has no stored inventory, which leaves m_inventoryKapiNode
	/// unset. A stored slot count of 0 is replaced by DEFAULT_MAX_ITEMS and the player is marked
	/// dirty.
	/// </summary>
	public void LoadInventory() {
		KapiNode inv = AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerData["inventory"];
		if (inv.Value != null) {
			m_inventoryKapiNode = inv.AsDictionary();
			
			int maxitem = inv[SLOT_COUNT].AsInt();
			if (maxitem == 0) {
				m_inventoryKapiNode[SLOT_COUNT].SetValue(DEFAULT_MAX_ITEMS);
				AutoCreatedSingleton<JALVANEXPlayer>.Instance.SetDirty();
				maxitem = DEFAULT_MAX_ITEMS;
			}
			MaxItems = maxitem;
			
			KapiNode itemlist = m_inventoryKapiNode[ITEM_LIST];
			// Starts at the slot count so the list always covers every slot even when items are
			// stored at higher indices. Every index up to and including the highest key is loaded.
			int highestindex = maxitem;
			foreach (KeyValuePair<string, KapiNode> kvp in itemlist.AsDictionary()) {
				int id = int.Parse(kvp.Key);
				if (id >= highestindex) {
					highestindex = id + 1;
				}
			}
			// Example: slot count 10 with keys 0, 1 and 3 gives a list of 10 and m_nextFreeIndex
			// 2, the first empty index; a key of 12 would make the list 13 long.
			m_nextFreeIndex = highestindex;
			for (int i = 0; i < highestindex; i++) {
				InventoryItem ii = null;
				KapiNode n;
				if (itemlist.TryGetValue(i.ToString(), out n))
				{
					ii = InventoryItem.Deserialize(n);
				}
				m_itemList.Add(ii);
				if (ii != null) {
					ii.InventoryIndex = i;
					// An item that can't be equipped in its stored slot keeps its place in the
					// list but has its slot cleared in memory; the saved SLOT value is left
					// unchanged.
					if (ii.EquippedSlot != Slot.INVALID) {
						if (CanEquip(ii, ii.EquippedSlot))
						{
							m_equippedItems[(int)ii.EquippedSlot] = ii;
						}
						else
						{
							Debug.LogWarning("Cannot equip previously equipped item ","item");
							ii.EquippedSlot = Slot.INVALID;
						}
					}
					if (ii.IsNew) {
						m_newItems.Add(ii);
					}
					NumItems++;
				}
				else if (m_nextFreeIndex == highestindex)
				{
					m_nextFreeIndex = i;
				}
			}
			
			KapiNode lockedSlots = m_inventoryKapiNode[LOCKED_SLOTS];
			for (int i = 0; i < (int)Slot.NUM_SLOTS;i++)
			{
				Slot s = (Slot)i;
				
				if (lockedSlots.ContainsKey(s.ToString()))
				{
					m_lockedSlots.Add(s);
				}
			}
		}
	}
	
	/// <summary>
	/// Indices at or above MaxItems are not touched here; AddToInventory and CompactInventory write
	/// those entries directly. Locked slots are stored as keys with value 1, and unlocked ones are
	/// deleted.
	/// </summary>
	public void SaveInventory() {
		int maxitem = MaxItems;
		m_inventoryKapiNode[SLOT_COUNT].SetValue(maxitem);
		
		KapiNode itemlist = m_inventoryKapiNode[ITEM_LIST];
		for (int i = 0; i < maxitem; i++) {
			if (i < m_itemList.Count && m_itemList[i] != null) {
				itemlist[i.ToString()].SetValue(m_itemList[i].Serialize());
			}
			else {
				itemlist.DeleteKey(i.ToString());
			}
		}
		
		KapiNode lockedSlots = m_inventoryKapiNode[LOCKED_SLOTS];
		for (int i = 0; i < (int)Slot.NUM_SLOTS;i++)
		{
			Slot s = (Slot)i;
			
			if (m_lockedSlots.Contains(s))
			{
				lockedSlots[s.ToString()].SetValue(1);
			}
			else
			{
				lockedSlots.DeleteKey(s.ToString());
			}
		}
	}
	
	/// <summary>
	/// The count is clamped to MAX_INVENTORY_SIZE, so 95 slots plus 10 gives 100. A negative amount
	/// lowers the count.
	/// </summary>
	public void AddSlots(int amount) {
		KapiNode slotCount = m_inventoryKapiNode[SLOT_COUNT];
		slotCount.SetValue(slotCount.AsInt() + amount);
		if (slotCount.AsInt() > MAX_INVENTORY_SIZE)
		{
			slotCount.SetValue(MAX_INVENTORY_SIZE);
		}
		MaxItems = slotCount.AsInt();
		AutoCreatedSingleton<JALVANEXPlayer>.Instance.SetDirty();
	}

	public bool AboveMaxSize {
		get {
			return NumItems > MaxItems;
		}
	}
	
	/// <summary>
	/// With allowAboveMax true, the default, the item is placed even when no index below MaxItems
	/// is free, so NumItems can exceed MaxItems. Returns false only for a null item, or for a full
	/// inventory when allowAboveMax is false.
	/// </summary>
	public bool AddToInventory(InventoryItem item, bool allowAboveMax = true) {
		if (item == null)
			return false;

		Dictionary<string, string> analData = new Dictionary<string, string>();
		analData["rarity"] = item.PrimaryRarity.Id.ToString();
		analData["reqLvl"] = item.PlayerLevelReq.ToString();
		analData["lvl"] = item.Level.ToString();
		JALVANEXAnalytics.LogEventWithParameters("Inv_Add", analData);
		
		int maxitem = MaxItems;
		if (m_nextFreeIndex < maxitem || allowAboveMax) {
			item.InventoryIndex = m_nextFreeIndex;
			m_inventoryKapiNode[ITEM_LIST][m_nextFreeIndex.ToString()].SetValue(item.Serialize());
			// An item is placed in one of three ways: it reuses an existing null entry; it pads a
			// short list with nulls up to MaxItems and sits at m_nextFreeIndex; or it is appended
			// past MaxItems. For example, 10 entries with MaxItems 10 and m_nextFreeIndex 10
			// append at index 10.
			if (m_nextFreeIndex < m_itemList.Count) {
				m_itemList[m_nextFreeIndex] = item;
			}
			else if (m_itemList.Count < maxitem)
			{
				for (int i = m_itemList.Count; i < maxitem; i++)
				{
					if (i == m_nextFreeIndex)
					{
						m_itemList.Add(item);
					}
					else
					{
						m_itemList.Add(null);
					}
				}
			}
			else if (m_itemList.Count >= maxitem && allowAboveMax)
			{
				m_itemList.Add(item);
			}
			NumItems++;
			FindNextFreeIndexAdd();
			
			m_newItems.Add(item);
			
			// Collected items count toward the current area while a level is live; otherwise they
			// go straight into the player's saved totals.
			if (MonoSingleton<LevelSetup>.Exists() && MonoSingleton<LevelSetup>.Instance.IsLevelLive)
			{
				SingletonResource<ProgressionManager>.Instance.AddStatThisArea(PlayerStats.TotalStat.ITEMS_COLLECTED,1);
			}
			else
			{
				KapiNode irec = AutoCreatedSingleton<JALVANEXPlayer>.Instance.PlayerData["totals"][PlayerStats.TotalStat.ITEMS_COLLECTED.ToString()];
				irec.SetValue(irec.AsInt() + 1);
			}
			return true;
		}
		return false;
	}
	/// <summary>
	/// Steps past occupied entries; stopping at m_itemList.Count means the next add appends.
	/// </summary>
	private void FindNextFreeIndexAdd()
	{
		m_nextFreeIndex++;
		while (m_nextFreeIndex < m_itemList.Count && m_itemList[m_nextFreeIndex] != null) {
			m_nextFreeIndex++;
		}
	}
	private void FindNextFreeIndexRemove(int index)
	{
		if (index < m_nextFreeIndex)
		{
			m_nextFreeIndex = index;
		}
	}
	
	/// <summary>
	/// An InventoryIndex of -1 marks an item that isn't in the inventory. The item is unequipped
	/// first, and its list entry becomes null so that later items keep their indices.
	/// </summary>
	public bool DeleteItem(InventoryItem i) {
		if (i.InventoryIndex == -1) {
			return false;
		}
		if (i.EquippedSlot != Slot.INVALID) {
			UnEquip(i.EquippedSlot);
		}
		
		m_itemList[i.InventoryIndex] = null;
		FindNextFreeIndexRemove(i.InventoryIndex);
		m_inventoryKapiNode[ITEM_LIST].DeleteKey(i.InventoryIndex.ToString());
		i.InventoryIndex = -1;
		NumItems--;
		return true;
	}
	
	/// <summary>
	/// The item must be in the inventory, meet PlayerLevelReq and be allowed in the slot, and the
	/// slot must be unlocked.
	/// </summary>
	public bool CanEquip(InventoryItem i, Slot s) {
		int playerLevel = AutoCreatedSingleton<PlayerStats>.Instance.GetPlayerLevel();
		return ((!m_lockedSlots.Contains(s)) && i.IsAllowedInSlot(s) && (CanEquipAnySlot(i)));
	}
	
	public bool CanEquipAnySlot(InventoryItem i)
	{
		int playerLevel = AutoCreatedSingleton<PlayerStats>.Instance.GetPlayerLevel();
		return (i.InventoryIndex != -1) && !(playerLevel < i.PlayerLevelReq);
	}
	
	/// <summary>
	/// Removes the item from its old slot and clears whatever occupies s, then records the slot
	/// number under SLOT in the item's saved entry.
	/// </summary>
	public bool Equip(InventoryItem i, Slot s) {
		if (CanEquip(i,s))
		{
			if (i.EquippedSlot != Slot.INVALID) {
				UnEquip(i.EquippedSlot);
			}
			UnEquip(s);
			m_equippedItems[(int)s] = i;
			i.EquippedSlot = s;
			m_inventoryKapiNode[ITEM_LIST][i.InventoryIndex.ToString()]["SLOT"].SetValue((int)s);
			return true;
		}
		return false;
	}
	
	public bool UnEquip(Slot s) {
		InventoryItem eitem = m_equippedItems[(int)s];
		if (eitem != null) {
			eitem.EquippedSlot = Slot.INVALID;
			m_inventoryKapiNode[ITEM_LIST][eitem.InventoryIndex.ToString()]["SLOT"].SetValue(-1);
			m_equippedItems[(int)s] = null;
			return true;
		}
		return false;
	}


	public float GetStatBonus(AffectedStat.Stat s) {
		float bonus = 0f;
		for (int i = 0; i < (int)Slot.NUM_SLOTS; i++) {
			InventoryItem it = m_equippedItems[i];
			if (it != null) {
				bonus += it.GetStatBonus(s);
			}
		}
		return bonus;
	}
	
	public bool SellItem(InventoryItem i) {
		if (DeleteItem(i)) {
			JALVANEXAnalytics.LogGivenCurrency(JALVANEXCurrency.SOFT, i.TotalValue);
			Singleton<JALVANEXCurrency>.Instance.AddCurrency(JALVANEXCurrency.SOFT, i.TotalValue);
			
			Dictionary<string, string> analData = new Dictionary<string, string>();
			analData["rarity"] = i.PrimaryRarity.Id.ToString();
			analData["reqLvl"] = i.PlayerLevelReq.ToString();
			analData["lvl"] = i.Level.ToString();
			
			JALVANEXAnalytics.LogEventWithParameters("Inv_Sell", analData);
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Cost is the item count x target level x 100, so three items on a level 2 target cost 600.
	/// Returns false, with items and currency unchanged, on empty input, a null or max-level
	/// target, too little soft currency, or a target listed among the items. Otherwise each item
	/// that is deleted adds its CombineXPValue to the target.
	/// </summary>
	public bool CombineItems(InventoryItem target, List<InventoryItem> items) {
		if (items == null || items.Count == 0 || target == null) {
			return false;
		}
		int targetLevel = target.Level;
		int maxLevel = target.LevelMax;
		if (targetLevel == maxLevel) {
			//Already Max Level
			return false;
		}
		
		int cost = items.Count * targetLevel * 100;
		if (Singleton<JALVANEXCurrency>.Instance.GetCurrencyAmount(JALVANEXCurrency.SOFT) < cost) {
			Dictionary<string, string> analData = new Dictionary<string, string>();
			analData["item"] = "itm_Combine";
			analData["upgLevel"] = targetLevel.ToString();
			analData["cost"] = cost.ToString();
			analData["currencyType"] = "0";
			JALVANEXAnalytics.LogEventWithParameters("Buy_NotEnough", analData);
			return false;
		}
		for (int i = 0; i < items.Count; i++) {
			if (items[i] == target) {
				//can't combine w/ self
				return false;
			}
		}
		
		JALVANEXAnalytics.LogBuyItem("itm_Combine", null, targetLevel, cost, 0, false);
		
		for (int i = 0; i < items.Count; i++) {
			if (DeleteItem(items[i])) {
				target.AddXP(items[i].CombineXPValue);
			}
		}
		
		Singleton<JALVANEXCurrency>.Instance.AddCurrency(JALVANEXCurrency.SOFT, -cost);
		m_inventoryKapiNode[ITEM_LIST][target.InventoryIndex.ToString()]["XP"].SetValue(target.Experience);
		AutoCreatedSingleton<JALVANEXPlayer>.Instance.SetDirty();
		if (target.Level == maxLevel)
		{
			SingletonResource<ProgressionManager>.Instance.AddStatThisArea(PlayerStats.TotalStat.ITEMS_MAXED,1);
		}
		return true;
	}
	
	/// <summary>
	/// Shifts items toward index 0, keeping their order and renumbering them: [A, null, B, null]
	/// becomes [A, B, null, null] with B at 1. Items then fill indices 0 to NumItems-1, so NumItems
	/// is the next free index. Entries at or above MaxItems are rewritten here, and SaveInventory
	/// rewrites the rest.
	/// </summary>
	public void CompactInventory() {
		int currentSlot = 0;
		int nextItem = 0;
		while (currentSlot < m_itemList.Count) {
			while (nextItem < m_itemList.Count && m_itemList[nextItem] == null) {
				nextItem++;
			}
			if (nextItem >= m_itemList.Count) {
				m_itemList[currentSlot] = null;
			}
			else {
				m_itemList[currentSlot] = m_itemList[nextItem];
				m_itemList[currentSlot].InventoryIndex = currentSlot;
			}
			currentSlot++;
			nextItem++;
		}
		m_nextFreeIndex = NumItems;
		KapiNode itemlist = m_inventoryKapiNode[ITEM_LIST];
		for (int i = MaxItems; i < m_itemList.Count; i++) {
			if (m_itemList[i] != null) {
				itemlist[i.ToString()].SetValue(m_itemList[i].Serialize());
			}
			else {
				itemlist.DeleteKey(i.ToString());
			}
		}
		SaveInventory();
	}
	
	/// <summary>
	/// Clears the NEW flag both in the saved entry and in memory, and drops the item from the set
	/// of new items.
	/// </summary>
	public void ViewItem(InventoryItem item) {
		if (item == null || !item.IsNew) {
			return;
		}

		m_inventoryKapiNode[ITEM_LIST][item.InventoryIndex.ToString()].DeleteKey("NEW");
		item.IsNew = false;
		m_newItems.Remove(item);
	}
	public void UnlockSlot(Slot s)
	{
		if (m_lockedSlots.Contains(s))
		{
			m_lockedSlots.Remove(s);
			m_inventoryKapiNode[LOCKED_SLOTS].DeleteKey(s.ToString());
		}
	}

	/// <summary>
	/// Unequips every slot before replacing ITEM_LIST with an empty dictionary, then refills the
	/// list with MaxItems nulls; locked slots stay as they are.
	/// </summary>
	public void ClearInventory() {
		for (int i = 0; i < (int)Slot.NUM_SLOTS; i++) {
			Slot s = (Slot)i;
			UnEquip(s);
		}
		m_inventoryKapiNode[ITEM_LIST].SetValue(new Dictionary<string, KapiNode>());
		NumItems = 0;
		m_nextFreeIndex = 0;
		m_itemList.Clear();
		for (int i = 0;i < MaxItems;i++)
		{
			m_itemList.Add(null);
		}
		AutoCreatedSingleton<JALVANEXPlayer>.Instance.SetDirty();
	}

	public int CountEquipped()
	{
		int c = 0;
		for (int i = 0; i < m_equippedItems.Count; i++)
		{
			InventoryItem it = m_equippedItems[i];
			if (it != null)
			{
				c++;
			}
		}
		return c;
	}
	
	public void GetItemsForLevel()
	{
		
	}
	
	
	public void AnalyticsReportEquipped(Dictionary<string,string> analData)
	{
		
		Dictionary<string, int > equipCounts= new Dictionary<string, int>();
		for (int i = 0; i < m_equippedItems.Count; i++)
		{
			InventoryItem it = m_equippedItems[i];
			if (it != null)
			{
				string count = "equipped" + it.PrimaryRarity;
				equipCounts[count] = equipCounts.ContainsKey(count) ? equipCounts[count] + 1 : 1; 
			}
		}
		foreach (KeyValuePair<string, int > kvp in equipCounts) {
			analData[kvp.Key] = kvp.Value.ToString();
		}
	}
	
	/// <summary>
	/// Overrides the shared MAX_INVENTORY_SIZE and DEFAULT_MAX_ITEMS from the "Inventory" test
	/// data; int.TryParse writes 0 into a field whose value fails to parse.
	/// </summary>
	private void ApplyABTestData()
	{
		Dictionary<string, string> testData = AutoCreatedSingleton<RRGABTestManager>.Instance.GetTestData("Inventory");
		if (testData != null)
		{
			if (testData.ContainsKey("max_size"))
			{
				int.TryParse(testData["max_size"].ToString(),out MAX_INVENTORY_SIZE);
			}
			
			if (testData.ContainsKey("dflt_size"))
			{
				int.TryParse(testData["dflt_size"].ToString(), out DEFAULT_MAX_ITEMS);
			}
			
		}
	}
}
