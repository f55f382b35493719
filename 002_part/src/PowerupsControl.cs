/*
 * Runs the powerup screen of the main menu. It takes the shared menu context from MainMenuControl,
 * follows the selection in PowerupScreenSlots and moves the selected powerup into the first
 * unequipped entry of Powerups. SelectionHandler enables or disables the equip buttons after every
 * selection change, purchase and menu press. Purchases spend PlayerCoins or open the
 * not-enough-coins popup. The first menu or slot press starts FirstSetup. The handlers rely on
 * Start having set m_menuUI.
 */
using System.Collections;
using UnityEngine;

public class PowerupsControl : MonoBehaviour
{
    public GameObject m_powerupList;
    public MainMenuControl m_menuControl;

    private MainMenuUi m_menuUI;

    public GameObject m_equipButton;
    private bool m_firstSetupDone;

    private int m_selectedPowerupSlot;

    //==========================================================================
    // MONOBEHAVIOUR
    void Start()
    {
        // Subscribing here makes every selection change update the equip button state.
        m_menuUI = m_menuControl.m_menuViewModel.Context;
        m_menuUI.PowerupScreenSlots.OnSelectionChange += SelectionHandler;

        m_firstSetupDone = false;
    }

    void Update()
    {
    }

    void OnEnable()
    {
    }

    //==========================================================================
    // PUBLIC METHODS
    public IEnumerator FirstSetup()
    {
        // The flag is set before yielding, so a second press during the wait does not start
        // another FirstSetup.
        m_firstSetupDone = true;

        // Waits one frame before looking for the checkboxes.
        yield return null;

        // this will make sure that if one box is checked, that all other boxes are unchecked
        UICheckbox[] list = m_powerupList.GetComponentsInChildren<UICheckbox>();
        for (int x = 0; x < list.Length; x++)
        {
            // Only the checkbox named "0" is checked, and slot 0 of PowerupScreenSlots is selected
            // to match it.
            if (list[x].gameObject.name == "0")
            {
                list[x].isChecked = true;
                m_menuUI.PowerupScreenSlots.SelectItem(0);

            }
        }
    }

    public void PowerupMenuButtonPressed()
    {
        SelectionHandler();

        if (!m_firstSetupDone)
        {
            StartCoroutine(FirstSetup());
        }
    }

    public void EquipButtonPressed()
    {
        // Returns with nothing selected or when none of the selected powerup is owned.
        if (!m_menuUI.PowerupScreenSlots.HasSelection || m_menuUI.PowerupScreenSlots.SelectedItem.PowerupOwnedNum == 0) {
            return;
        }

        // search for any criteria that can't be done
        bool openSlot = false; // search for open slot
        int slot = 0;
        // Takes the first unequipped entry. For example, if entries 0 and 1 are equipped and entry
        // 2 is not, slot becomes 2.
        for(int x = 0; x < m_menuUI.Powerups.Count; x++){
            if(!m_menuUI.Powerups.GetItem(x).PowerupEquipped){
                openSlot = true;
                slot = x;
                break;
            }
        }

        if (!openSlot) // no slots are open, no more room for more powerups!
        {
            return;
        }

        //------------------------
        // set purchased item into selected inventory slot

        m_menuUI.PowerupScreenSlots.SelectedItem.PowerupEquipped = true;
        // The target slot gets a copy of the selected powerup's name, owned count and sprite, and
        // both sides are marked equipped.
        m_menuUI.Powerups.GetItem(slot).PowerupEquipped = true;
        m_menuUI.Powerups.GetItem(slot).PowerupName = m_menuUI.PowerupScreenSlots.SelectedItem.PowerupName;
        m_menuUI.Powerups.GetItem(slot).PowerupOwnedNum = m_menuUI.PowerupScreenSlots.SelectedItem.PowerupOwnedNum;
        m_menuUI.Powerups.GetItem(slot).PowerupSprite = m_menuUI.PowerupScreenSlots.SelectedItem.PowerupSprite;

        // After equipping, control returns to the main menu.
        m_menuControl.MainMenuButtonPressed();
    }

    public void SelectionHandler()
    {
        // Runs the same open-slot search as EquipButtonPressed, but only to decide the button
        // state.
        if (m_menuUI.PowerupScreenSlots.SelectedItem == null)
            return;

        // search for any criteria that can't be done
        bool openSlot = false; // search for open slot
        for (int x = 0; x < m_menuUI.Powerups.Count; x++)
        {
            if (!m_menuUI.Powerups.GetItem(x).PowerupEquipped)
            {
                openSlot = true;
                break;
            }
        }

        foreach (UIButton tempUIButton in m_equipButton.GetComponents<UIButton>())
        {
            // A button is disabled when nothing is owned, the selection is already equipped or
            // every slot is taken, and enabled otherwise.
            if (m_menuUI.PowerupScreenSlots.SelectedItem.PowerupOwnedNum < 1 || m_menuUI.PowerupScreenSlots.SelectedItem.PowerupEquipped || !openSlot)
            {
                // kill equip button
                tempUIButton.isEnabled = false;
            }
            else
            {
                // enable equip button
                tempUIButton.isEnabled = true;
            }
        }
    }

    public void PurchaseButtonPressed() // purchase presssed from pop up panel
    {
        if (!m_menuUI.PowerupScreenSlots.HasSelection)
        {
            return;
        }

        // Uses >=, so exact change is enough. For example, 100 coins with a cost of 100 leaves 0.
        if (m_menuUI.PlayerCoins >= m_menuUI.PowerupScreenSlots.SelectedItem.PowerupCost)
        {
            m_menuUI.PlayerCoins -= m_menuUI.PowerupScreenSlots.SelectedItem.PowerupCost;
            // Adds the powerup's purchase quantity, then refreshes the equip button for the new
            // count.
            m_menuUI.PowerupScreenSlots.SelectedItem.PowerupOwnedNum += m_menuUI.PowerupScreenSlots.SelectedItem.PowerupNumOfPurchase;

            SelectionHandler();
        }
        else // go to purchase panel
        {
            m_menuControl.ShowNotEnoughCoinsPopupPanel();
        }
    }

    public void PowerupsButtonPressed(GameObject sender)
    {
        // Parses the part of the sender's name from index 13 on as the slot index. int.Parse
        // throws if that text is not an integer, and Substring throws if the name is shorter than
        // 13 characters.
        int powerupSlotNumber = int.Parse(sender.gameObject.name.Substring(13));

        if (m_menuUI.Powerups.GetItem(powerupSlotNumber).PowerupEquipped)
        {
            // remove powerup from list
            m_menuUI.Powerups.GetItem(powerupSlotNumber).PowerupEquipped = false;
            // Clears the equipped flag on every bottom-list entry whose name matches the removed
            // powerup.
            for (int x = 0; x < m_menuUI.PowerupScreenSlots.Count; x++) // need to mark bottom powerups back to not equipped
            {
                if (m_menuUI.Powerups.GetItem(powerupSlotNumber).PowerupName == m_menuUI.PowerupScreenSlots.GetItem(x).PowerupName)
                {
                    m_menuUI.PowerupScreenSlots.GetItem(x).PowerupEquipped = false;
                }
            }
        }
        else // fill out the equipped panel
        {
            SelectionHandler();

            m_selectedPowerupSlot = powerupSlotNumber;

            if (!m_firstSetupDone)
            {
                StartCoroutine(FirstSetup());
            }
        }
    }

}
