/*
 * Store button for upgradable items: shows a locked marker and grey or white widgets according to
 * the item's unlock state, lights one mark per purchased level, and hides itself once fully
 * upgraded. Clicks go to the base purchase flow only when the item is unlocked and a tutorial
 * check passes or the button is allowed to be pressed during another tutorial.
 */
using UnityEngine;

public class StoreButton_Upgrade : StoreButton
{
    public UISlider		m_upgradeSlider;
    public GameObject[]	m_powerupMarks;
    public bool			m_allowPressDuringAnotherTutorial;

    public GameObject	m_lockedObject;

    public UIWidget[]	m_thingsToDimOnLock;
    /// <summary>
    /// Remembers whether the widgets were last halved, so halving or doubling happens only when the
    /// lock state changes.
    /// </summary>
    bool				bDisplayingDark;

    public override void UpdateButton()
    {
        base.UpdateButton();
        bool bLocked = !m_storeItem.IsUnlocked();
        
        if (m_lockedObject != null)
        {
            m_lockedObject.SetActive(bLocked);
        }

        if (bLocked != bDisplayingDark)
        {
			// Halving the color when locking and doubling it when unlocking undoes the first with
			// the second.
			if (m_thingsToDimOnLock.Length > 0)
			{
				for (int i = 0; i < m_thingsToDimOnLock.Length; ++i)
				{
					if (bLocked)
						m_thingsToDimOnLock[i].color /= 2.0f;
					else
						m_thingsToDimOnLock[i].color *= 2.0f;
				}
			}
			
            bDisplayingDark = bLocked;
        }
        
        if (m_thingsToDimOnLock.Length > 0)
        {
            // Then sets the widgets' colors outright: grey when locked, white when unlocked.
            if (!m_storeItem.IsUnlocked())
            {
                foreach (UIWidget w in m_thingsToDimOnLock)
                {
                    w.color = Color.grey;
                }
            }
            else
            {
                foreach (UIWidget w in m_thingsToDimOnLock)
                {
                    w.color = Color.white;
                }
            }
        }

        JALVANEXStoreItemUpgradable asUpgradable = m_storeItem as JALVANEXStoreItemUpgradable;

        if (asUpgradable != null)
        {
            // When fully upgraded, the description becomes the item's fully upgraded text, the
            // second description and cost are cleared and the whole button is deactivated.
            if (asUpgradable.IsFullyOwned())
            {
                if (m_desc != null)
                {
                    m_desc.text = asUpgradable.m_fullyUpgradedText;
                }

                if (m_secondDesc != null)
                {
                    m_secondDesc.text = string.Empty;
                }

                if (m_cost != null)
                {
                    m_cost.text = string.Empty;
                }

                gameObject.SetActive(false);
            }

            m_itemSprite.MakePixelPerfect();

            if (m_powerupMarks != null)
            {
                int iPurchasedLevel = asUpgradable.PurchasedLevel();
                // Example: 5 upgrade levels, 3 purchased and 4 marks gives marks 0 to 2 on and
                // mark 3 off; a level beyond the last mark has no mark.
                for (int i = 0; i < asUpgradable.m_upgradeLevels.Length; ++i)
                {
                    if (i < m_powerupMarks.Length)
                    {
                        if (i < iPurchasedLevel)
                        {
                            m_powerupMarks[i].SetActive(true);
                        }
                        else
                        {
                            m_powerupMarks[i].SetActive(false);
                        }
                    }
                }
            }
        }
    }

    protected override void OnClick()
    {
        // Needs the item unlocked, plus either the tutorial check for this transform or
        // m_allowPressDuringAnotherTutorial.
        if (m_storeItem.IsUnlocked() && (TutorialMenuButton.CheckTutorialActive(transform) || m_allowPressDuringAnotherTutorial))
        {
            base.OnClick();
        }
    }
}
