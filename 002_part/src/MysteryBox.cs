/*
 * A pickup that runs a slot-machine coroutine when collected. The coroutine cycles powerup names
 * through PowerupBase.s_powerupName, then spawns one weighted-random powerup on the collector.
 * Start builds the candidate list once: only the guaranteed powerup for the next level if one is
 * named, otherwise powerups that are available or debug-unlocked. In kill-target levels those are
 * limited to ones that can kill. The static s_powerupSlotActive allows one slot at a time, so a
 * box collected during a spin plays a fail sound and is destroyed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MysteryBox : PickupBase
{
    public List<PowerupBase> m_allowedPowerups;
    public float m_slotTime;
    public int m_debugOnlySpawn = -1;

    private float m_currTime;
    private Renderer[] m_myRenderers;
    private Transform m_myTrans;

    private float m_colorChangeSpeed = 7f;
    private float m_rotationSpeed = 3f;

    public static bool s_powerupSlotActive = false;

    private List<PowerupBase> m_availablePowerups;

    public void Start()
    {
        m_currTime = 0f;
        m_myRenderers = GetComponentsInChildren<Renderer>();
        m_myTrans = transform;

        //Went with cached data over nullable operators and ternaries because this runs a few times while we load the level
        m_availablePowerups = new List<PowerupBase>();
        
        // The level index is LEVELS + 1, meaning the level about to be played in this area.
        string specificPowerup = PlayerStats.Instance.GetSpecialPowerup(ProgressionManager.Instance.GetStatThisArea(PlayerStats.TotalStat.LEVELS) + 1);
        // A positive kill target means only powerups whose CanKill returns true are kept.
        bool endlessKillMode = PlayerStats.Instance.GetKillTarget(ProgressionManager.Instance.GetCurrentLevel()) > 0;
        for (int i = 0; i < m_allowedPowerups.Count; i++)
        {
            PowerupBase powerup = m_allowedPowerups[i];
            // When a guaranteed powerup is named, a match is added whatever its IsAvailable says.
            if (!string.IsNullOrEmpty(specificPowerup)) //guaranteed powerup
            {
                if (powerup.name == specificPowerup)
                {
                    m_availablePowerups.Add( powerup);
                }
            }
            else if (powerup.IsAvailable || (LANBEVODebug.Exists() && LANBEVODebug.Instance.bAllPowerups))
            {
                if (!endlessKillMode || powerup.CanKill())
                {
                    m_availablePowerups.Add(powerup);
                }
            }
        }
    }

    IEnumerator PowerupSlotMachine(PickupCollector collector)
    {
        // The running powerup ends before the roll; a Bomb is not expired, but its reference is
        // still cleared.
        if (PowerupBase.s_currentPowerup != null)
        {
            //unless we touch too many Bombs the increase might be too small, so we're making bombs dissapear completely so you feel your doing something.
            if (!(PowerupBase.s_currentPowerup is Bomb))
            {
                PowerupBase.s_currentPowerup.Expire(true);
            }
            PowerupBase.s_currentPowerup = null;
        }

        s_powerupSlotActive = true;
        m_currTime = -1f;

        // Weights are index-aligned with m_availablePowerups and start at each m_chance.
        List<float> powerupChance = new List<float>(m_availablePowerups.Count);
        for( int i = 0; i < m_availablePowerups.Count; ++i)
        {
            powerupChance.Add(m_availablePowerups[i].m_chance);
        }

        // Some powerups are "good" in certain situations, make them more common when best
        HumanVIP human = collector.GetComponent<HumanVIP>();
        // Worked case: at health 0.3, 0.3/0.75 = 0.4, so the bonus is 60% of
        // m_additionalGoodWhenLerpMax; just under 0.5 it falls to about a third.
        if (human != null && human.NormalizedHealth < 0.5f)
        {
            for (int i = 0; i < m_availablePowerups.Count; ++i)
            {
                if (m_availablePowerups[i].m_goodWhen == PowerupBase.GoodWhen.HEALTH_LOW)
                {
                    powerupChance[i] += Mathf.Lerp(m_availablePowerups[i].m_additionalGoodWhenLerpMax, 0f, Mathf.Clamp01(human.NormalizedHealth/0.75f));
                }
            }
        }
        if (LANBEVOZombieManager.Exists())
        {
            LANBEVOZombieManager zombieManager = LANBEVOZombieManager.Instance;
            int numZombies = zombieManager.NumZombies;
            // The bonus grows linearly above 20 zombies and reaches the full max at 70; with 45
            // zombies, 25/50 gives half.
            if (numZombies > 20)
            {
                for (int i = 0; i < m_availablePowerups.Count; ++i)
                {
                    if (m_availablePowerups[i].m_goodWhen == PowerupBase.GoodWhen.LOTS_OF_ZOMBIES)
                    {
                        powerupChance[i] += Mathf.Lerp(0f, m_availablePowerups[i].m_additionalGoodWhenLerpMax, Mathf.Clamp01((numZombies-20)/50f));
                    }
                }
            }
        }

        float total = 0f;
        for (int i = 0; i < powerupChance.Count; ++i)
        {
            total += powerupChance[i];
        }

        // Roulette pick: the first index whose running sum reaches r wins, and the last index
        // catches float rounding. With weights 1 and 3, r = 2.5 gives index 1.
        float r = Random.Range(0f, total);
        total = 0f;
        int toSpawn = 0;

        // The debug index overrides the roll, but the weights are still computed.
        if (m_debugOnlySpawn >= 0)
        {
            toSpawn = m_debugOnlySpawn;
        }
        else
        {
            for (int i = 0; i < powerupChance.Count; ++i)
            {
                total += powerupChance[i];
                if (r <= total || i == powerupChance.Count - 1)
                {
                    toSpawn = i;
                    break;
                }
            }
        }

        // With n = 3 × count, sum ends as 1.2 + 1.2² + … + 1.2ⁿ. Waits grow by 1.2 each tick and
        // add up to m_slotTime over about n ticks, so the spin slows down and passes every
        // candidate about three times.
        if (m_availablePowerups.Count > 1)
        {
            float sum = 1;
            float mult = 1.2f;
            for (int i = 0; i < 3 * m_availablePowerups.Count; ++i)
            {
                sum = mult * sum + 1;
            }
            sum -= 1;

            float waitTime = m_slotTime / sum;

            int picture = Random.Range(0, m_availablePowerups.Count);
            while (m_slotTime > 0)
            {
                PowerupBase.s_powerupName = m_availablePowerups[picture].m_powerupName;

                waitTime *= mult;
                m_slotTime -= waitTime;

                yield return new WaitForSeconds(waitTime);
                // The spin stops early if the public static flag is cleared during a wait.
                if (!s_powerupSlotActive)
                    break;
                picture = (picture + 1) % m_availablePowerups.Count;
            }
        }
        // The chosen name blinks three times at 0.15 s on and off, about 0.9 s, then stays shown.
        PowerupBase.s_powerupName = m_availablePowerups[toSpawn].m_powerupName;
        yield return new WaitForSeconds(0.15f);
        PowerupBase.s_powerupName = string.Empty;
        yield return new WaitForSeconds(0.15f);
        PowerupBase.s_powerupName = m_availablePowerups[toSpawn].m_powerupName;
        yield return new WaitForSeconds(0.15f);
        PowerupBase.s_powerupName = string.Empty;
        yield return new WaitForSeconds(0.15f);
        PowerupBase.s_powerupName = m_availablePowerups[toSpawn].m_powerupName;
        yield return new WaitForSeconds(0.15f);
        PowerupBase.s_powerupName = string.Empty;
        yield return new WaitForSeconds(0.15f);
        PowerupBase.s_powerupName = m_availablePowerups[toSpawn].m_powerupName;
        // The flag clears before the powerup is created, so new boxes can start a slot again.
        s_powerupSlotActive = false;

        // The prefab is cloned and attached to the collector; it is stored as s_currentPowerup so
        // the next box can expire it.
        PowerupBase powerUp = Instantiate(m_availablePowerups[toSpawn]) as PowerupBase;
        powerUp.Create(collector.gameObject);
        PowerupBase.s_currentPowerup = powerUp;

        Destroy(gameObject);
    }

    public override void OnCollect(PickupCollector collector)
    {
        base.OnCollect(collector);

        // The renderers are hidden instead of destroying the object, because destroying the
        // GameObject would stop the coroutine that still runs on it.
        if (!s_powerupSlotActive)
        {
            for (int i = 0; i < m_myRenderers.Length; i++)
            {
                m_myRenderers[i].enabled = false;
            }

            StartCoroutine(PowerupSlotMachine(collector));
            GetComponent<RandomizeCategorySound>().Play("CollectSuccess", false);
        }
        else
        {
            // The fail sound is spawned globally at the box position, because the box is destroyed
            // at once.
            if( OptionsHandler.IsSFXOn)
            {
                //rarely get triggered since this box gets destroyed almost immediatly, but some edge cases we still see it happen (blink tester)
                AudioClip clip = GetComponent<RandomizeCategorySound>().GetRandomClip("CollectFail");

                JALVANEXGlobalVFXContainer.SpawnGlobalSFX(clip,1f, false, transform.position);
            }   
            Destroy(gameObject);
        }
    }
}
