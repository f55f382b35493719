/*
 * Drives the inventory and item-combining screens of the main menu by mirroring
 * PlayerStats.Instance.m_inventory into view-model lists on m_menuUI: inventory rows, equip slots,
 * combine candidates and combine slots. Changes go to the inventory model first, then SetDirty
 * flags a rebuild that Update runs through RefreshAllInvItems, so several edits in one frame cause
 * only one refresh. The picked item is held in two places: m_itemSelected keeps the item data
 * across rebuilds, and the view-model's SelectedItem is pointed at the freshly built row. Items
 * can be equipped from the equip button, the paper doll slots or the replace coroutine. Combining
 * fills a candidate list, places items into combine slots, and CombineItemProcess animates the
 * level gain after the inventory applies it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class InventoryControlUI : MonoBehaviour
{
	public UIGrid m_itemGrid;
	public GameObject m_selectedItemPopup;
	public GameObject m_selectedCombineItemPopup;
	public MainMenuControl m_menuControl;
	/// <summary>
	/// Menu view-model context, read in Start and again in InitializeItems; every list this class
	/// edits lives on it, and OnDestroy needs it to unsubscribe.
	/// </summary>
	private MainMenuUi m_menuUI;
		
	// Combining
	public UIButton m_combineAddButton;
	public UIButton m_combineStartButton;
	public UILabel m_combineStartButtonLabel;

	/// <summary>
	/// Data of the picked item, kept across rebuilds so RefreshAllInvItems can select its new row
	/// again; IsItemSelected only tests it against null.
	/// </summary>
	private InventoryItem m_itemSelected;
	/// <summary>
	/// Paper doll slot being inspected while no item is picked; INVALID means none.
	/// </summary>
	private Inventory.Slot m_inventorySlotSelected = Inventory.Slot.INVALID;
	
	public GameObject m_equipButtonOverlay;
	public GameObject m_combineButtonOverlay;
	private Vector3 m_originGrid;
	private UIInvItem m_currentlySelectedItem;
	public UIButton m_cancelButton;
	/// <summary>
	/// Indexed in step with PlayerInventorySlots. The paper doll code also casts these indices to
	/// Inventory.Slot, so index i of this array, row i of the slot list and slot value i are
	/// treated as the same slot.
	/// </summary>
	public GameObject[] m_paperDollEquipSlots;

    /// <summary>
    /// Listeners receive (true, item) when the selected-item overlay opens, and (false, null) when
    /// it closes or after a rebuild.
    /// </summary>
    public delegate void RefreshStatsAction(bool isSelectingItem, UIInvItem selectedItem);
    public static RefreshStatsAction OnRefreshStats;
	
	/// <summary>
	/// True while CombineItemProcess runs; CombinePopupPanelPressed ignores taps until it is
	/// cleared.
	/// </summary>
	private bool m_combineItemInProcess;
	

	/// <summary>
	/// One object per item stat; its length sets how many level-up stat entries are created and how
	/// many stats the combine animation walks.
	/// </summary>
	public GameObject[] m_combineAddStats;	
	/// <summary>
	/// Duration passed to every CountUpNum bar animation during combining.
	/// </summary>
	float m_itemLevelupBarSpeed = 0.5f;

	bool IsItemSelected
	{
		get
		{
			return m_itemSelected != null;
		}
	}

	/// <summary>
	/// Set once InitializeItems has seen a non-null inventory; m_isDirty then requests a rebuild on
	/// the next Update.
	/// </summary>
	private bool m_isInitialized;
	private bool m_isDirty;
	/// <summary>
	/// Before initialization each call starts a new InitializeItems coroutine, which calls SetDirty
	/// again once ready. After initialization it only raises the flag.
	/// </summary>
	public void SetDirty()
	{
		if (m_isInitialized)
		{
			m_isDirty = true;
		}
		else 
		{
			StartCoroutine(InitializeItems());	
		}
	}

	// Use this for initialization
	private void Start ()
	{
		// Subscribes to both lists' selection events; OnDestroy removes the same handlers.
		m_menuUI = m_menuControl.m_menuViewModel.Context;
		m_menuUI.PlayerInventoryItems.OnSelectionChange += SelectionHandler;
		m_menuUI.PlayerInventoryCombineItems.OnSelectionChange += CombineSelectionHandler;

		m_combineItemInProcess = false;

		// Both popups start hidden.
		DismissInvFullPopup();
		DismissCombineItemSelectedOverlay();
		
	}

	private void OnDestroy()
	{
		m_menuUI.PlayerInventoryItems.OnSelectionChange -= SelectionHandler;
		m_menuUI.PlayerInventoryCombineItems.OnSelectionChange -= CombineSelectionHandler;
	}
		
	void OnEnable()
	{
		// Each time the panel is enabled, a rebuild is queued, or initialization begins if it has
		// not happened yet.
		SetDirty();
	}


	// Update is called once per frame
	void Update ()
	{
		// The flag is cleared even when RefreshAllInvItems returned early for a null inventory;
		// listeners are told nothing is being inspected.
		if (m_isDirty)
		{
			RefreshAllInvItems();
			m_isDirty = false;
            
            if (OnRefreshStats != null)
            {
                OnRefreshStats.Invoke(false, null);
            }
		}
	}
	private void RefreshAllInvItems()
	{
		// With no inventory the view is left as it was.
		Inventory i = PlayerStats.Instance.m_inventory;
		if (i == null)
		{
			return;
        }
		
		//Fill In Inventory
		m_menuUI.PlayerInventoryItems.Clear();
		
		//Fill in Equip Slot UI
		for (int index = 0; index < m_menuUI.PlayerInventorySlots.Count; index++)
		{
			
			// For each equip slot, the lock state and unlock rank are refreshed first. The slot is
			// then filled by any equipped item whose EquippedSlot matches it, or else marked empty
			// with a fully transparent color.
			bool tempItemSlotFilled = false;
			UIPlayerInventoryEquipSlots t = m_menuUI.PlayerInventorySlots.GetItem(index);
			bool isInvSlotLocked = i.SlotLocked(t.SlotType);
			t.SlotLocked = isInvSlotLocked;
			if (isInvSlotLocked)
			{
				t.RankToUnlockSlot = PlayerStats.Instance.EquipmentSlotLevelUnlock(t.SlotType).ToString();
			}

			// The whole equipped list is scanned; if several items match one slot, the last
			// EquipItemInSlot call is what the slot shows.
			for (int k = 0; k < i.m_equippedItems.Count; k++)
			{
				if (i.m_equippedItems[k] != null && i.m_equippedItems[k].EquippedSlot == t.SlotType)
				{
					EquipItemInSlot(i.m_equippedItems[k], index);
					tempItemSlotFilled = true;
				}
			}

			if (!tempItemSlotFilled)
			{
				t.isEmpty = true;
				t.ItemColor = new Color(0, 0, 0, 0);
			}
		}
		
		
		
		//Fill in Inv Items
        for (int j = 0; j < i.m_itemList.Count; j++)
		{
			// Null entries get no row. The row whose item is m_itemSelected by reference becomes
			// the view-model selection, which is how the selection survives a rebuild.
			InventoryItem item = i.m_itemList[j];
            if (item != null)
            {
					UIInvItem t = new UIInvItem();
					t.SetFromItem(item);
					m_menuUI.PlayerInventoryItems.Add(t);
					if (item == m_itemSelected)
					{
						m_menuUI.PlayerInventoryItems.SelectedItem = t;
					}
				
			}
		}
		
		// UpdateSelection refreshes the overlays for the restored selection.
		m_menuUI.InvNewItems = i.NumNewItems; 
		UpdateSelection();
		
		MonoSingleton<MainMenuControl>.Instance.RefreshItemSlotCount();
	}
	
	
	
	/// <summary>
	/// Waits at least one frame, then polls each frame until the inventory exists, re-reads the
	/// context and marks itself initialized. The closing SetDirty therefore only raises the flag.
	/// </summary>
	public IEnumerator InitializeItems()
	{
		yield return 0;
		
		while (PlayerStats.Instance.m_inventory == null)
		{
			yield return 0;
		}
		m_menuUI = m_menuControl.m_menuViewModel.Context;

		m_isInitialized = true;
		SetDirty();
	}
		
	/// <summary>
	/// An equipped item is not sold directly; a confirmation popup is shown instead. An unequipped
	/// item sells at once.
	/// </summary>
	public void SellButtonPressed()
	{
		if (IsItemSelected)
		{
			if (m_menuUI.PlayerInventoryItems.SelectedItem.isEquipped)
			{
				MonoSingleton<PopupManager>.Instance.ShowReallySellItemPopupPanel();
			}	
			else
			{
				SellSelectedItem();
            }	
        }
    }
	
	private void RefreshCharacterSkillsUI()
	{
	}
	
	/// <summary>
	/// Order: overlay closed, item sold through the inventory, coin display re-read from the
	/// currency singleton, both selection holders cleared, every paper doll highlight turned off,
	/// then a rebuild queued.
	/// </summary>
	public void SellSelectedItem()
	{
		DismissItemSelectedOverlay();
		PlayerStats.Instance.m_inventory.SellItem(m_menuUI.PlayerInventoryItems.SelectedItem.ItemData);;
		m_menuUI.PlayerCoins = Singleton<JALVANEXCurrency>.Instance.GetCurrencyAmount(JALVANEXCurrency.CurrencyType.Coins);
		m_menuUI.PlayerInventoryItems.HasSelection = false;
		m_itemSelected = null;
		for (int i = 0; i < m_paperDollEquipSlots.Length; i++)
		{
			DisablePaperDollSlot(i);
		}
		SetDirty();
	}
	
	/// <summary>
	/// Finds the equip slot row whose SlotType matches the selected item's EquippedSlot, unequips
	/// it, sells the item and closes the confirmation popup.
	/// </summary>
	public void SellEquippedButtonPressed()
	{
		int slotIndex = -1;
		for (int i = 0; i < m_menuUI.PlayerInventorySlots.Count; i++)
		{
			if (m_menuUI.PlayerInventoryItems.SelectedItem.ItemData.EquippedSlot ==
				m_menuUI.PlayerInventorySlots.GetItem(i).SlotType)
			{
				slotIndex = i;
			}
		}

		UnEquipItem(slotIndex);
		SellSelectedItem();
		MonoSingleton<PopupManager>.Instance.DismissReallySellItemPopupPanel();
	}
	
	/// <summary>
	/// Acts as a toggle: an item that is already equipped gets unequipped and the overlay closes.
	/// </summary>
	public void EquipButtonPressed()
	{
		UIInvItem selectedItem = m_menuUI.PlayerInventoryItems.SelectedItem;
		InventoryItem selectedItemData = selectedItem.ItemData;
		bool hasEquipped = false;
		
		if (selectedItemData.EquippedSlot != Inventory.Slot.INVALID)
		{
			//Owie, we are trying to Unequip this item
			selectedItem.isEquipped = false;
			// The slot row is looked up by the enum value of EquippedSlot, which relies on the
			// list order matching Inventory.Slot.
			m_menuUI.PlayerInventorySlots.GetItem((int)selectedItemData.EquippedSlot).isEmpty = true;
			PlayerStats.Instance.m_inventory.UnEquip( selectedItemData.EquippedSlot);
			RefreshCharacterSkillsUI();
			RefreshPaperdollSlots();
			SetDirty();
			CloseButtonPressed();
			return;
		}
		
		// Check for a proper empty slot
		for (int i = (int)Inventory.Slot.HEAD; i <= (int)Inventory.Slot.MISC3; i++)
		{
			var slot = (Inventory.Slot)i;
			UIPlayerInventoryEquipSlots t = m_menuUI.PlayerInventorySlots.GetItem(i);
			bool ableToEquip = PlayerStats.Instance.m_inventory.CanEquip(selectedItemData, slot);
			hasEquipped |= ableToEquip;
			if (ableToEquip &&
				selectedItemData.AllowedSlots.Contains(slot) &&
				!t.SlotLocked &&
				t.isEmpty)
			{
				TutorialMenuButton.PressedTutorialButton(TutorialMenuButton.Button.INVENTORY_EQUIP_SLOT);
				EquipSelectedItem(i);
				SetDirty();
				CloseButtonPressed();
				return;
			}
		}
		
		//Hmmm, No Empty Slot, better Replace an Equipped Item in an Unlocked Valid slot
		if (hasEquipped && selectedItemData.AllowedSlots.Count == 1)
		{
			for (int i = (int)Inventory.Slot.HEAD; i <= (int)Inventory.Slot.MISC3; i++)
			{
				var slot = (Inventory.Slot)i;
				UIPlayerInventoryEquipSlots t = m_menuUI.PlayerInventorySlots.GetItem(i);
				if (selectedItemData.AllowedSlots.Contains(slot) && !t.SlotLocked)
				{
					TutorialMenuButton.PressedTutorialButton(TutorialMenuButton.Button.INVENTORY_EQUIP_SLOT);
					UnEquipItem(i);
					EquipSelectedItem(i);
					SetDirty();
					CloseButtonPressed();
					return;
				}
			}	
		}
	}
	

	/// <summary>
	/// With an item picked, every slot CanEquip accepts is highlighted and true is returned if at
	/// least one was. With no item picked, only m_inventorySlotSelected is highlighted and false is
	/// returned. It returns false early when there are no slot rows or no view-model selection.
	/// </summary>
	public bool RefreshPaperdollSlots()
	{
		bool hasSelectedAnItem = false;
		if (m_menuUI.PlayerInventorySlots.Count <= 0)
			return false;

		if (IsItemSelected)
		{
			if (m_menuUI.PlayerInventoryItems.SelectedItem == null)
				return false;

			//highlight the paperdoll slot that the item will be equipped into...
			Inventory i = PlayerStats.Instance.m_inventory;
			for (int index = 0; index < m_paperDollEquipSlots.Length; index++)
			{
				var slot = (Inventory.Slot)index;
				if (i.CanEquip(m_menuUI.PlayerInventoryItems.SelectedItem.ItemData, slot))
				{
					EnablePaperDollSlot(index);
					hasSelectedAnItem = true;
				}
				else
				{
					DisablePaperDollSlot(index);
				}
			}
		}
		else
		{
			//highlight the paperdoll slot that is currently selected...
			for (int j = 0; j < m_paperDollEquipSlots.Length; j++)
			{
				if (m_menuUI.PlayerInventorySlots.GetItem(j).SlotType != m_inventorySlotSelected)
				{
					DisablePaperDollSlot(j);
				}
				else
				{
					EnablePaperDollSlot(j);
				}
			}
		}
		return hasSelectedAnItem;
	}
		
	/// <summary>
	/// Clears the slot row's IsSelected flag and plays every TweenColor under the paper doll object
	/// backward; EnablePaperDollSlot plays them forward.
	/// </summary>
	public void DisablePaperDollSlot(int i)
	{
		UIPlayerInventoryEquipSlots item = m_menuUI.PlayerInventorySlots.GetItem(i);
		item.IsSelected = false;

		GameObject slot = m_paperDollEquipSlots[i];
		TweenColor[] c = slot.GetComponentsInChildren<TweenColor>();
		
		foreach (var color in c)
		{
			color.Play(false);
		}
	}
	
	public void EnablePaperDollSlot(int i)
	{
		UIPlayerInventoryEquipSlots item = m_menuUI.PlayerInventorySlots.GetItem(i);
		item.IsSelected = true;

		GameObject slot = m_paperDollEquipSlots[i];
		TweenColor[] c = slot.GetComponentsInChildren<TweenColor>();
		
		foreach (var color in c)
		{
			color.Play(true);
		}
	}

	/// <summary>
	/// The pressed slot is found by reference comparison with sender; an unknown sender does
	/// nothing.
	/// </summary>
	public void PlayerDollSlotPressed(GameObject sender)
	{
		int indexPressed = -1;
		for (int i = 0; i < m_paperDollEquipSlots.Length; i++)
		{
			if (m_paperDollEquipSlots[i] == sender)
				indexPressed = i;
		}

		if (indexPressed != -1)
		{
			UIPlayerInventoryEquipSlots item = m_menuUI.PlayerInventorySlots.GetItem(indexPressed);
			
			//FYI... if we are trying to equip an item in a slot that is locked, we aint gonna do it...
			if (PlayerStats.Instance.m_inventory.SlotLocked(item.SlotType))
			{
				return;
			}
			
			// Cases, in order: the slot is rejected by CanEquip, so nothing happens; the slot
			// already holds the picked item, so it is unequipped; the picked item is equipped
			// elsewhere, so it is removed from there first. Finally the item is equipped into an
			// empty slot, or the slot's current item is swapped out.
			if (IsItemSelected && m_itemSelected.IsAllowedInSlot(item.SlotType))
			{
				//We have an item selected for equiping, may or may not be valid...
				
				if (!PlayerStats.Instance.m_inventory.CanEquip(m_itemSelected, item.SlotType))
				{
					return;
				}
				
				TutorialMenuButton.PressedTutorialButton(TutorialMenuButton.Button.INVENTORY_EQUIP_SLOT);
				
				
				if (m_itemSelected == item.ItemData)
				{
					//We have an item selected for Unequiping from this slot pressed.. let's do it...
					UnEquipItem(indexPressed);
					return;
				}
				
				// The item's EquippedSlot enum value is used directly as the slot row index.
				if (m_menuUI.PlayerInventoryItems.SelectedItem.isEquipped) 
				{
					//I Have a SELECTED item IN INV SLOTS, equipped in a different slot than this one...
					//Unequip it first, then proceed to equip the "Direct Selected Item"...
					UnEquipItem((int)m_menuUI.PlayerInventoryItems.SelectedItem.ItemData.EquippedSlot);
				}
				
				// Have an item selected for Equiping into this slot...		
				if (m_menuUI.PlayerInventorySlots.GetItem(indexPressed).isEmpty)
				{
					//This slot is empty, just equip it...
					EquipSelectedItem(indexPressed);
					return;
				}
				
				//Ok, this slot is Full, but we wanna equip the "SelectedItem"..., lets Unequip this one with the intent of equiping the other...
				UnEquipItem(indexPressed);
				
				// Equips only if the view-model still holds a selection after the unequip.
				if (m_menuUI.PlayerInventoryItems.HasSelection)
					EquipSelectedItem(indexPressed);

				return;
			}
			
			//No Item Selected, We are Inspecting A (Possibly Empty Slot)...
			
			if (m_inventorySlotSelected == item.SlotType)
			{
				//We are expecting to Unselect this slot 
				m_inventorySlotSelected = Inventory.Slot.INVALID;
				DisablePaperDollSlot(indexPressed);
				SetDirty();
				return;
			}
			
			//Since we are selecting a new paperDollSlot
			// disable all for a fresh slate
			for (int i = 0; i < m_paperDollEquipSlots.Length; i++)
			{
				if (i != indexPressed)
				{
					DisablePaperDollSlot(i);
				}
			}
			
			// Inspecting a slot makes its item the picked item. For an empty slot that is null, so
			// the overlay is closed.
			m_itemSelected = item.ItemData;
			if (m_itemSelected == null)
			{
				DismissItemSelectedOverlay();
			}
			m_inventorySlotSelected = item.SlotType;
			EnablePaperDollSlot(indexPressed);
			SetDirty();
		}
	}
	
	/// <summary>
	/// The slot index is the object's whole name, so the name must be a plain integer; otherwise
	/// int.Parse throws.
	/// </summary>
	public void InventoryEquipButtonPressed(GameObject sender)
	{
		//Unequip An equipped item in the inventory...
		int index = int.Parse(sender.gameObject.name);
		if (!m_menuUI.PlayerInventorySlots.GetItem(index).isEmpty)
		{
			UnEquipItem(index);
		}
		else
		{
			//Bring us to the inventory and go to that inventory...
			InventoryButtonPressed();
		}
	}
	
	
	//this is actually Replace now
	// No add
	public void SlotSelected(GameObject sender)
	{
		//Join The Selected Item with the slot that was pressed
		int slotIndex = int.Parse(sender.gameObject.name.Substring(21));
		StartCoroutine(ReplaceSelectedItem(slotIndex));
	}
	
	/// <summary>
	/// The cancel button stays disabled for the whole swap: 0.15 s between unequip and equip, then
	/// 0.5 s before it is re-enabled and the selection refreshed.
	/// </summary>
	public IEnumerator ReplaceSelectedItem(int slotIndex)
	{
		m_cancelButton.isEnabled = false;
		UnEquipItem(slotIndex);
		yield return new WaitForSeconds(.15f);
		EquipSelectedItem(slotIndex);
		
		yield return new WaitForSeconds(.5f);
		m_cancelButton.isEnabled = true;
		UpdateSelection();
		yield return null;
	}
	
	
	public void UnEquipItem(int slotNum)
	{
		//Remove the Item from the Equip Slot
		//Remove it from the Inventory calling UnEquip
		//Flag in list as UnEquipped...
		
		
		string slotName = Enum.GetName(typeof(Inventory.Slot), slotNum);
		Inventory.Slot slot = Inventory.ParseSlot(slotName);
		
		//Unequip from the Inventory
		int itemInInvSlot = -1;
		// The model and the slot view change only when an inventory row is found equipped in that
		// slot; the first such row is used.
		for (int i = 0; i < m_menuUI.PlayerInventoryItems.Count; i++)
		{
			if (m_menuUI.PlayerInventoryItems.GetItem(i).ItemData.EquippedSlot == slot)
			{
				itemInInvSlot = i;
				break;
			}
		}
		
		if (itemInInvSlot != -1)
		{
			PlayerStats.Instance.m_inventory.UnEquip(slot);
			
			//Turn Off Equip GUI
			m_menuUI.PlayerInventorySlots.GetItem(slotNum).isEmpty = true;
			
			// remove the textures
			m_menuUI.PlayerInventorySlots.GetItem(slotNum).ItemData = null;
			m_menuUI.PlayerInventorySlots.GetItem(slotNum).ItemColor = new Color(0f, 0f, 0f, 0f);
			
			//Inv UI Item is no longer equipped...
			m_menuUI.PlayerInventoryItems.GetItem(itemInInvSlot).isEquipped = false;
		}
		else
		{
			Debug.LogWarning("Unequip item failed, no valid item found equipped in selected slot. Something has gone terribly wrong");
		}
		
		RefreshCharacterSkillsUI();
		SetDirty();
	}
	
	/// <summary>
	/// Each non-empty slot row is unequipped in index order, and each call queues a rebuild.
	/// </summary>
	public void UnequipAllButtonPressed()
	{
		for (int i = 0; i < m_menuUI.PlayerInventorySlots.Count; i++)
		{
			if (!m_menuUI.PlayerInventorySlots.GetItem(i).isEmpty)
			{
				UnEquipItem(i);
			}
		}
	}
	
	/// <summary>
	/// Syncs the selection from the view-model before handing control to the menu.
	/// </summary>
	public void InventoryButtonPressed()
	{
		SelectionHandler();
		m_menuControl.InventoryButtonPressed();
	}
	
	/// <summary>
	/// Clears both selection holders, so RefreshPaperdollSlots then takes its no-item branch.
	/// </summary>
	public void CloseButtonPressed()
	{
		DismissItemSelectedOverlay();
		m_menuUI.PlayerInventoryItems.SelectedItem = null;
		m_itemSelected = null;
		RefreshPaperdollSlots();
	}
	
	public void ShowItemSelectedOverlay()
	{
		if (OnRefreshStats != null)
		{
		    OnRefreshStats.Invoke(true, m_menuUI.PlayerInventoryItems.SelectedItem );
		}

		m_selectedItemPopup.SetActive(true);
	}
	
	public void DismissItemSelectedOverlay()
	{
		if (OnRefreshStats != null)
		{
		    OnRefreshStats.Invoke(false, null);
		}

		m_selectedItemPopup.SetActive(false);
	}
	
	/// <summary>
	/// Needs a view-model selection, because FillCombinedItemUI reads its ItemData as the base
	/// item.
	/// </summary>
	public void CombineButtonPressed()
	{
		DismissItemSelectedOverlay();
		DismissCombineItemSelectedOverlay();
		m_menuControl.ToCombinePanel();
		FillCombinedItemUI();
	}
	
	
	//ITEM COMBINING
	public void CombineAddButtonPressed()
	{
		DismissCombineItemSelectedOverlay();
		CombineItemSelected();
	}
	
	public void ShowCombineItemSelectedOverlay()
	{
		m_selectedCombineItemPopup.SetActive(true);
	}
	
	public void DismissCombineItemSelectedOverlay()
	{
		m_selectedCombineItemPopup.SetActive(false);
	}
	
	public void CombineItemCloseButtonPressed()
	{
		DismissCombineItemSelectedOverlay();
	}
	
		public void FillCombinedItemUI()
	{

		// Level-up stat entries are created once, one per m_combineAddStats entry, and reused on
		// later calls.
		if (m_menuUI.CombineItemLevelUpStats.Count == 0)
		{
			for (int i = 0; i < m_combineAddStats.Length; i++)
			{
				m_menuUI.CombineItemLevelUpStats.Add(new ItemLevelUpStats());
			}
		}

		m_menuUI.CombineTotalSelectedExp = 0;
		m_menuUI.CombinationItemsSelectedNum = 0;
		m_menuUI.CombineCost = "0";

		m_menuUI.PlayerInventoryCombineItems.Clear();
		m_menuUI.CombineSelectedItem.Clear();

		// CombineSelectedItem holds a single row for the base item. Every other inventory row,
		// compared by reference, becomes a candidate, including equipped ones that
		// CombineItemSelected later refuses.
		UIInvItem t = new UIInvItem();
		t.SetFromItem(m_menuUI.PlayerInventoryItems.SelectedItem.ItemData);
		m_menuUI.CombineSelectedItem.Add(t);

		
		for (int j = 0; j < m_menuUI.PlayerInventoryItems.Count; j++)
		{
			if (m_menuUI.PlayerInventoryItems.GetItem(j) != m_menuUI.PlayerInventoryItems.SelectedItem)
			{
				t = new UIInvItem();
				t.SetFromItem(m_menuUI.PlayerInventoryItems.GetItem(j).ItemData);
				m_menuUI.PlayerInventoryCombineItems.Add(t);
			}
		}
		
		// Resets slots, totals, cost and selection flags so the screen starts empty.
		ClearCombineSelectedItems();
		
	}
	
	
	// Add Item from inventory to the combine list
	public void CombineItemSelected()
	{	
		// Does nothing with no selection, or when the selection is already added or equipped.
		if (m_menuUI.PlayerInventoryCombineItems.SelectedItem == null)
			return;
		
		if (m_menuUI.PlayerInventoryCombineItems.SelectedItem.SelectedForCombine || m_menuUI.PlayerInventoryCombineItems.SelectedItem.isEquipped)
			return;

		// The item goes into the first empty combine slot.
		int firstAvailableCombineSlot = -1;
		for (int i = 0; i < m_menuUI.CombineItemSlots.Count; i++)
		{
			if (m_menuUI.CombineItemSlots.GetItem(i).SlotEmpty)
			{
				firstAvailableCombineSlot = i;
				break;
			}
		}
		
		if (firstAvailableCombineSlot != -1)
		{
			UICombineItemSlot slot = m_menuUI.CombineItemSlots.GetItem(firstAvailableCombineSlot);

			slot.ItemEquipped = m_menuUI.PlayerInventoryCombineItems.SelectedItem;
			slot.SlotEmpty = false;
			slot.ItemMaterial = slot.ItemEquipped.ItemMaterial;
			
			m_menuUI.PlayerInventoryCombineItems.SelectedItem.SelectedForCombine = true;
		}
		
		// Cost is item count × base level × 100; for example, three items on a level-4 base cost
		// 1200. CombineConfirmPressed recomputes this figure.
		m_menuUI.CombinationItemsSelectedNum++;
		m_menuUI.CombineTotalSelectedExp += m_menuUI.PlayerInventoryCombineItems.SelectedItem.ItemData.CombineXPValue;
		m_menuUI.CombineCost = ((m_menuUI.CombinationItemsSelectedNum)  * m_menuUI.CombineSelectedItem.GetItem(0).ItemData.Level * 100).ToString();

		// Filling the last slot flags every candidate as SelectedForCombine so none can be added;
		// ClearCombineSelectedItems resets this for unequipped rows.
		if (firstAvailableCombineSlot == m_menuUI.CombineItemSlots.Count - 1)
		{
			//Then sorry combine Slots are all filled..
			for (int i = 0; i < m_menuUI.PlayerInventoryCombineItems.Count; i++)
			{
				//Might as well not allow any more selections..
				m_menuUI.PlayerInventoryCombineItems.GetItem(i).SelectedForCombine = true;
			}
		}
		
		// With no selection, UpdateCombineButtons only updates the start button.
		m_menuUI.PlayerInventoryCombineItems.SelectedItem = null;
		UpdateCombineButtons();		
		
	}

	public void CombineClearButtonPressed()
	{	
		ClearCombineSelectedItems();
	}
	
	private void ClearCombineSelectedItems()
	{
		//Reset the select bool on all items if there was an item that we don't want...
		for( int i = 0; i < m_menuUI.PlayerInventoryCombineItems.Count; i++)
		{
			// Equipped rows keep their flag so they stay unselectable.
			if (!m_menuUI.PlayerInventoryCombineItems.GetItem(i).isEquipped)
				m_menuUI.PlayerInventoryCombineItems.GetItem(i).SelectedForCombine = false;
		}	
		
		for (int i = 0; i < m_menuUI.CombineItemSlots.Count; i++)
		{
			m_menuUI.CombineItemSlots.GetItem(i).ItemEquipped = null;
			m_menuUI.CombineItemSlots.GetItem(i).SlotEmpty = true;
		}

		m_menuUI.CombineTotalSelectedExp = 0;
		m_menuUI.CombinationItemsSelectedNum = 0;
		m_menuUI.CombineCost = "0";
	
		m_menuUI.PlayerInventoryCombineItems.SelectedItem = null;
		UpdateCombineButtons();
	}
	
	/// <summary>
	/// The confirm dialog opens only if at least one combine slot is filled.
	/// </summary>
	public void StartCombinePressed()
	{
		bool itemAvailable = false;
		for (int i = 0; i < m_menuUI.CombineItemSlots.Count; i++)
		{
			if (!m_menuUI.CombineItemSlots.GetItem(i).SlotEmpty)
			{
				itemAvailable = true;
			}
		}
		
		if (itemAvailable)
		{
			m_menuControl.EnableCombineConfirm();
		}
	}
	
	/// <summary>
	/// Uses the same cost formula as the displayed figure.
	/// </summary>
	public void CombineConfirmPressed()
	{
	
	int cost = (m_menuUI.CombinationItemsSelectedNum) * m_menuUI.CombineSelectedItem.GetItem(0).ItemData.Level * 100;
	
	if (Singleton<JALVANEXCurrency>.Instance.GetCurrencyAmount(JALVANEXCurrency.CurrencyType.Coins) >= cost)
	{
		m_menuControl.ShowCombineProcessPanel();
		m_menuControl.DismissCombineConfirm();
		StartCoroutine(CombineItemProcess());
    }
    else
    {
        // When coins are short, the not-enough-coins popup is shown with a one-time callback that
        // retries this method when the popup closes.
        MonoSingleton<PopupManager>.Instance.ShowNotEnoughCoinsPopupPanel(true);
        MonoSingleton<PopupManager>.Instance.m_onCloseGetMoreCurrencyEventOnce = delegate { CombineConfirmPressed(); };
    }
    
	}
	
	/// <summary>
	/// The old level and XP-to-next are captured before CombineItems changes the item, so the
	/// animation can start from the pre-combine state.
	/// </summary>
	private IEnumerator CombineItemProcess()
	{
		m_combineItemInProcess = true;
		yield return new WaitForSeconds(1f);
		
		//Load in all the item data, num combines, and xp gained
		UIInvItem baseCombineItem = m_menuUI.CombineSelectedItem.GetItem(0);
		
		int totalExpGained = 0;
		int oldItemLevel = baseCombineItem.ItemLevel;
		var combinedItem = baseCombineItem.ItemData;
		int expToNextLevel = combinedItem.XPToNextLevel;
		
		
		List<InventoryItem> combineItems = new List<InventoryItem>();
		// Each filled slot is collected, emptied and followed by a 0.5 s pause, so slots clear one
		// by one on screen.
		for (int i = 0; i < m_menuUI.CombineItemSlots.Count; i++)
		{
			if (!m_menuUI.CombineItemSlots.GetItem(i).SlotEmpty)
			{
				combineItems.Add(m_menuUI.CombineItemSlots.GetItem(i).ItemEquipped.ItemData);
	
				totalExpGained += m_menuUI.CombineItemSlots.GetItem(i).ItemEquipped.ItemData.CombineXPValue;
				m_menuUI.CombineItemSlots.GetItem(i).ItemEquipped = null;
				m_menuUI.CombineItemSlots.GetItem(i).SlotEmpty = true;
				yield return new WaitForSeconds(.5f);
			}
		}

		// CombineItems runs only after the slots are emptied. Stat strings are then built at the
		// old level so the display starts from pre-combine values. Indices 0 to 2 feed the
		// primary, secondary and tertiary lines, so three stats are expected.
		var statCount = m_combineAddStats.Length; 
		//Appling the new item attributes
		PlayerStats.Instance.m_inventory.CombineItems(combinedItem, combineItems);

		string[] attrib = new string[statCount];
		Color[] attrColor = new Color[statCount];
		float[] increase = new float[statCount];

		for (var j = 0; j < statCount; j++)
		{
			if (combinedItem.IsStatBeneficial(j))
			{
				attrColor[j] = InventoryItem.kPositiveColor;
			}
			else
			{
				attrColor[j] = InventoryItem.kNegativeColor;
			}
			attrib[j] = combinedItem.GetStatDisplayString(j, oldItemLevel);
		}

		// clear level ups
		for (var j = 0; j < statCount; j++)
		{
			m_menuUI.CombineItemLevelUpStats.GetItem(j).Value = string.Empty;
		}

		baseCombineItem.PrimaryItemAttribute = attrib[0];
		baseCombineItem.PrimaryItemAttributeColor = attrColor[0];
		baseCombineItem.SecondaryItemAttribute = attrib[1];
		baseCombineItem.SecondaryItemAttributeColor = attrColor[1];
		baseCombineItem.TertiaryItemAttribute = attrib[2];
		baseCombineItem.TertiaryItemAttributeColor = attrColor[2];
		
		for (var j = 0; j < statCount; j++)
		{
			m_combineAddStats[j].SetActive(true);
		}
		
		yield return new WaitForSeconds(.5f);

		int newItemLevel = combinedItem.Level;
		// The loop runs levelsGained + 1 times: one full bar per level gained, plus a final
		// partial bar. For example, going from level 3 to 5 gives i = 0 and 1 stepping to 4 and 5,
		// and i = 2 filling the remaining progress.
		int levelsGained = newItemLevel - oldItemLevel;

		for (int i = 0; i <= levelsGained; i++)
		{
		    // After the first pass, the bar restarts from 0 before filling again.
		    if (i > 0 && oldItemLevel < combinedItem.LevelMax)
		    {	
		        baseCombineItem.ExpProgressToNextLevelPercentageProperty.SetValue(0f);
		    }

			// XP-to-next counts down to 0 while the percentage counts up to 1; only the percentage
			// animation is awaited, and both use the same duration.
			if (i < levelsGained)
			{	
			    // catch up the exp to remaining to the total required
			    StartCoroutine(MainMenuViewModel.CountUpNum(baseCombineItem.ExpToNextLevelProperty, expToNextLevel, 0, m_itemLevelupBarSpeed, false, false));

                yield return StartCoroutine(MainMenuViewModel.CountUpNum(baseCombineItem.ExpProgressToNextLevelPercentageProperty, baseCombineItem.ExpProgressToNextLevelPercentageProperty.GetValue(), 1f, m_itemLevelupBarSpeed, false, false));
			    
		        oldItemLevel++;
			    baseCombineItem.ItemLevel = oldItemLevel;

			    // At max level the XP figure is pinned to 0 and the bar stays full.
			    if (oldItemLevel == combinedItem.LevelMax)
			    {
			        baseCombineItem.ExpToNextLevel = 0;
                    baseCombineItem.ExpProgressToNextLevelPercentage = 1f;
			    }

			    for (int j = 0; j < statCount; j++)
				{
					var stat = combinedItem.GetItemStat(j);
					increase[j] = combinedItem.GetStatDisplayIncrease(stat, oldItemLevel);	
					attrib[j] = combinedItem.GetStatDisplayString(j, oldItemLevel);


					if (combinedItem.IsStatBeneficial(j))
					{
						attrColor[j] = InventoryItem.kPositiveColor;
					}
					else
					{
						attrColor[j] = InventoryItem.kNegativeColor;
					}
					
					// Changes smaller than 0.05 in magnitude show nothing. Others use "#.#" with
					// the invariant culture, which drops a leading zero: 0.5 shows "+.5", -2.4
					// shows "-2.4".
					if (increase[j] < .05 && increase[j] > -.05)
					{
						m_menuUI.CombineItemLevelUpStats.GetItem(j).Value = string.Empty;
					}
					else if (increase[j] > 0)
					{
						m_menuUI.CombineItemLevelUpStats.GetItem(j).Value = "+" + increase[j].ToString("#.#", CultureInfo.InvariantCulture);
					}
					else
					{
						m_menuUI.CombineItemLevelUpStats.GetItem(j).Value = increase[j].ToString("#.#", CultureInfo.InvariantCulture);
					}
				}

				// The increases show for 1 s, are cleared, and then the new stat lines appear for
				// another second.
				yield return new WaitForSeconds(1f);

				// clear level ups
				for (int j = 0; j < statCount; j++)
				{
					m_menuUI.CombineItemLevelUpStats.GetItem(j).Value = string.Empty;
				}
				
				baseCombineItem.PrimaryItemAttribute = attrib[0];
				baseCombineItem.PrimaryItemAttributeColor = attrColor[0];
				baseCombineItem.SecondaryItemAttribute = attrib[1];
				baseCombineItem.SecondaryItemAttributeColor = attrColor[1];
				baseCombineItem.TertiaryItemAttribute = attrib[2];
				baseCombineItem.TertiaryItemAttributeColor = attrColor[2];

				yield return new WaitForSeconds(1f);

                // The requirement for the next level feeds the next pass's countdown.
                expToNextLevel = baseCombineItem.ItemData.XPToLevel(oldItemLevel + 1);
		    }
			else
			{
			    // Final pass: below max level, the bars animate to the item's actual remaining XP
			    // and its percentage through the current level.
			    if (oldItemLevel < combinedItem.LevelMax)
			    {
			        // Similar to UIInvItem Experience Progress Bar needs a further breakdown
			        // so that any bonus exp already gets applied to the bar
			        float remainingExpPercent = baseCombineItem.ItemData.XPPercentageOfCurrentLevel;
			        int reminingExp = baseCombineItem.ItemData.XPToNextLevel;

			        // catch up the exp to remaining to the total required
                    StartCoroutine(MainMenuViewModel.CountUpNum(baseCombineItem.ExpToNextLevelProperty, expToNextLevel, reminingExp, m_itemLevelupBarSpeed, false, false));
                    yield return StartCoroutine(MainMenuViewModel.CountUpNum(baseCombineItem.ExpProgressToNextLevelPercentageProperty, baseCombineItem.ExpProgressToNextLevelPercentageProperty.GetValue(), remainingExpPercent, m_itemLevelupBarSpeed, false, false));
			    }
            
			}
		}
		
		
		// Hides the stat objects, queues a rebuild, then releases the tap-to-close lock and shows
		// its label.
		for (int j = 0; j < statCount; j++)
		{
			m_combineAddStats[j].SetActive(false);
		}
		// Reloading... seems weird to do, but in this case, I think it will be
		// best for performance -  why not it's probably only 20 items we are loading in
		SetDirty();

		m_combineItemInProcess = false;
		m_menuUI.TapAnywhereLabelShow = true;
    }
	
	/// <summary>
	/// Taps are ignored until CombineItemProcess has finished.
	/// </summary>
	public void CombinePopupPanelPressed()
	{
		if (m_combineItemInProcess)
		{
			return;
		}
		
		m_menuControl.DismissCombineProcessPanel();
		m_menuControl.BackHideBackButton();
		m_menuUI.TapAnywhereLabelShow = false;
	}

	/// <summary>
	/// The start button is enabled once at least one item is counted, with a grey label otherwise.
	/// The rest runs only with a candidate selected: it marks the item viewed, updates the new-item
	/// count, shows the overlay and enables Add only for an unequipped, not-yet-added item.
	/// </summary>
	public void UpdateCombineButtons()
	{		
		bool enableCombine = m_menuUI.CombinationItemsSelectedNum > 0;
		m_combineStartButton.isEnabled = enableCombine;
		m_combineStartButtonLabel.color = enableCombine ? Color.white : Color.grey;
		
		if (m_menuUI.PlayerInventoryCombineItems.SelectedItem == null)
			return;

		var selected = m_menuUI.PlayerInventoryCombineItems.SelectedItem.ItemData;
		Inventory i = PlayerStats.Instance.m_inventory;
		i.ViewItem(selected);
		m_menuUI.InvNewItems = i.NumNewItems;
		m_menuUI.PlayerInventoryCombineItems.SelectedItem.IsNewItem = selected.IsNew;
			
		bool canCombine = false;
		if (m_menuUI.PlayerInventoryCombineItems.HasSelection && !m_menuUI.PlayerInventoryCombineItems.SelectedItem.isEquipped &&
			    !m_menuUI.PlayerInventoryCombineItems.SelectedItem.SelectedForCombine)
		{
			canCombine = true;
		}

		ShowCombineItemSelectedOverlay();
		
		m_combineAddButton.isEnabled = canCombine;
	}
	
	public void CombineSelectionHandler()
	{
		UpdateCombineButtons();
	}

	
	/// <summary>
	/// Nothing happens once MaxItems has reached MAX_INVENTORY_SIZE.
	/// </summary>
	public void AddMoreSlotsButtonPressed()
	{
		if (PlayerStats.Instance.m_inventory.MaxItems >= Inventory.MAX_INVENTORY_SIZE)
			return;
				
		MonoSingleton<PopupManager>.Instance.ShowAddMoreSlotsPopupPanel();
		MonoSingleton<PopupManager>.Instance.DismissInvSlotsFullPopupPanel();
	}
	
	public void InvFullSellButtonPressed()
	{
		m_menuControl.InventoryButtonPressed();
		MonoSingleton<PopupManager>.Instance.DismissInvSlotsFullPopupPanel();
	}	
	
	public void DismissInvFullPopup()
	{
		MonoSingleton<PopupManager>.Instance.DismissInvSlotsFullPopupPanel();
	}
	
	public void DismissAddSlotsPopup()
	{
		MonoSingleton<PopupManager>.Instance.DismissAddMoreSlotsPopupPanel();
	}
	
	/// <summary>
	/// The model is updated first using the SlotType of row slotNum, then the row's equipped flag,
	/// then the slot view and highlights, and a rebuild is queued.
	/// </summary>
	public void EquipSelectedItem( int slotNum )
	{
		PlayerStats.Instance.m_inventory.Equip(m_menuUI.PlayerInventoryItems.SelectedItem.ItemData, m_menuUI.PlayerInventorySlots.GetItem(slotNum).SlotType );
		m_menuUI.PlayerInventoryItems.SelectedItem.isEquipped = true;
		
		//FYI: Item has been added to inventory and equipped in our gear list, now it is a matter of updating the UI...

		EquipItemInSlot(m_menuUI.PlayerInventoryItems.SelectedItem.ItemData, slotNum);
		RefreshCharacterSkillsUI();
		RefreshPaperdollSlots();
		SetDirty();
	}

	/// <summary>
	/// Sets the item's EquippedSlot directly and copies it into the slot row; rebuilds and explicit
	/// equips both use this.
	/// </summary>
	public void EquipItemInSlot(InventoryItem item, int slotNum)
	{
		item.EquippedSlot = m_menuUI.PlayerInventorySlots.GetItem(slotNum).SlotType;
		m_menuUI.PlayerInventorySlots.GetItem(slotNum).SetFromItem(item);
		m_menuUI.PlayerInventorySlots.GetItem(slotNum).isEmpty = false;
		DismissItemSelectedOverlay();
	}

	/// <summary>
	/// Needs both selection holders. The combine overlay is shown when the item is at max level,
	/// and the equip overlay when no slot from HEAD to MISC3 accepts it. The item is marked viewed
	/// so the new-item count drops.
	/// </summary>
	public void UpdateSelection()
	{	
		if (!IsItemSelected || m_menuUI.PlayerInventoryItems.SelectedItem == null)
			return;
			
		var i = PlayerStats.Instance.m_inventory;
		var selectedItemData = m_menuUI.PlayerInventoryItems.SelectedItem.ItemData;
		
		m_combineButtonOverlay.SetActive(selectedItemData.Level == selectedItemData.LevelMax);
		
		bool canEquip = false;
		for (int j = (int)Inventory.Slot.HEAD; j <= (int)Inventory.Slot.MISC3; j++)
		{
			var slot = (Inventory.Slot)j;
			if (i.CanEquip(m_itemSelected, slot))
			{
				canEquip = true;
				break;
			}
		}

		i.ViewItem(m_itemSelected);
		m_menuUI.InvNewItems = i.NumNewItems;
        m_menuUI.PlayerInventoryItems.SelectedItem.IsNewItem = m_menuUI.PlayerInventoryItems.SelectedItem.ItemData.IsNew;
		m_equipButtonOverlay.SetActive(!canEquip);
		ShowItemSelectedOverlay();
    }
	
	/// <summary>
	/// Copies the view-model selection into m_itemSelected; when that selection is null, the
	/// previous m_itemSelected is kept. The tutorial step advances only when the paper doll
	/// highlights at least one slot.
	/// </summary>
	public void SelectionHandler()
	{
		if (m_menuUI.PlayerInventoryItems.SelectedItem != null)
		{
			// During this tutorial step, picking an equipped item is ignored entirely, and no
			// overlay or highlight updates happen.
			if (m_menuUI.PlayerInventoryItems.SelectedItem.ItemData.EquippedSlot != Inventory.Slot.INVALID &&
				TutorialMenuButton.s_activeTutorial != null &&
				TutorialMenuButton.s_activeTutorial.m_whichButton == TutorialMenuButton.Button.INVENTORY_ITEM_SELECTED)
			{
				return; // Prevent selecting an equipped item in the tutorial...
			}
			
			m_itemSelected = m_menuUI.PlayerInventoryItems.SelectedItem.ItemData;
		}
		
		
		UpdateSelection();
        
		//This will shine the slot the selected item can go into...
		if (RefreshPaperdollSlots())
		{
			TutorialMenuButton.PressedTutorialButton(TutorialMenuButton.Button.INVENTORY_ITEM_SELECTED);
		}
	}
}
