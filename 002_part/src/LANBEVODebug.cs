/*
 * Debug singleton that maps keys to cheats each frame: collecting pizzas, rolling an item, cycling
 * the control type, healing, god mode, levelling up, a lethal hit on VIP 0, adding T-shirts,
 * raising the max completed day, toggling bAllPowerups and holding F for triple speed.
 */
using UnityEngine;
using System;

public class LANBEVODebug : MonoSingleton<LANBEVODebug> {
    private float timeScale = -1f;

    public bool bAllPowerups = false;

	void Start() {
		Debug.EnableChannel("Dbg", true);
	}

    void Update() {
        if(Input.GetKeyDown(KeyCode.E)) {
            MonoSingleton<PizzaSpawnManager>.Instance.DebugCollectAllNow();
        }

        if(Input.GetKeyDown(KeyCode.I)) {
            InventoryItem.RollForItem((InventoryItem item) => {
                UnityEngine.Debug.Log(item.ToString());
            }, 0, false);
        }

        if(Input.GetKeyDown(KeyCode.C)) {
            // Steps to the next control type and wraps past the last: with three values, 2 becomes
            // (2 + 1) % 3 = 0; the result is cast back, so it names an enum value only if the
            // values run 0, 1, 2 and so on.
            MonoSingleton<PlayerControl>.Instance.m_controlType = (PlayerControl.eControlType) (((int)MonoSingleton<PlayerControl>.Instance.m_controlType+1) % Enum.GetValues(typeof(PlayerControl.eControlType)).Length);
        }

        //full heal
        if(Input.GetKeyDown(KeyCode.H)) {
            LevelSetup.Instance.GetVIP(0).Heal(100f);
        }

        if(Input.GetKeyDown(KeyCode.G)) {
            LevelSetup.Instance.GetVIP(0).IsInvicible = !LevelSetup.Instance.GetVIP(0).IsInvicible;
            Debug.Log("God mode: " + LevelSetup.Instance.GetVIP(0).IsInvicible, "Dbg");
        }

        if(Input.GetKeyDown(KeyCode.L)) {
            PlayerStats playerStats = AutoCreatedSingleton<PlayerStats>.Instance;
            playerStats.AddPlayerXP(playerStats.XPToNextLevel());
        }

        if(Input.GetKeyDown(KeyCode.K)) {
            LevelSetup.Instance.GetVIP(0).TakeDamage(1e10f, null);
        }

        if(Input.GetKeyDown(KeyCode.T)) {
            for(int i=0;i<20;++i) {
                Attribute att = Attribute.GetRandomAttribute(Rarity.Roll());
                AutoCreatedSingleton<PlayerStats>.Instance.m_inventory.AddToInventory(InventoryItem.GenerateSpecific("T-Shirt", (int) (UnityEngine.Random.value * 10941024f), att.Name.m_string), true);
            }
        }

        if(Input.GetKeyDown(KeyCode.U)) {
            PlayerStats.SetTotalStat(PlayerStats.TotalStat.MAX_DAY_COMPLETED, PlayerStats.GetTotalStat(PlayerStats.TotalStat.MAX_DAY_COMPLETED)+1);
        }

        if(Input.GetKeyDown(KeyCode.W)) {
            bAllPowerups = !bAllPowerups;
        }

        if(Input.GetKey(KeyCode.F)) {
            // timeScale holds the scale saved while F is down and -1 when nothing is saved; the
            // speedup starts only from a scale of exactly 1, and releasing F restores the saved
            // value once.
            if(timeScale < 0f && Time.timeScale == 1f) {
                timeScale = Time.timeScale;
                Time.timeScale = 3f;
            }
        }
        else if(timeScale >= 0f) {
            Time.timeScale = timeScale;
            timeScale = -1f;
        }
    }
}
