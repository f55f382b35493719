/*
 * Holds inspector references to powerup and player upgrade panels, their tiles and radio selection
 * buttons; its Start and Update are empty, so it does no work itself.
 */
using UnityEngine;

public class StoreUpgradeTilesControl : MonoBehaviour
{
	public MainMenuViewModel menuViewModel;
	private MainMenuUi menuUI;
	public GameObject m_powerupUpgradePanel;
    public GameObject m_playerUpgradePanel;
	public StoreTiles[] m_powerupUpgradeTileButtons;
    public StoreTiles[] m_playerUpgradeTileButtons;
	private GameObject m_storedSelected;
	public GameObject[] UpgradeRadioSelectionButtons;
	bool m_firstSetup = false;
	int m_currentTab = 0;

	// Use this for initialization
	void Start()
    {
    }
	// Update is called once per frame
	void Update()
	{
	}
}
