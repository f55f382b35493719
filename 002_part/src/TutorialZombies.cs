/*
 * Camera-pan step that spawns zombies at given points and saves its respawn step and point in
 * static fields. The static Reset coroutine disables every step after the respawn step, waits,
 * destroys all InfectedZombie objects, respawns VIP 0 at the saved point and turns the respawn
 * step back on. Closing the panel enables the exit collider.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TutorialZombies : TutorialCameraPan 
{
	public List<Transform> m_zombieSpawnLocations;
	public Transform m_respawnTransform;
	public TutorialBase m_respawnTutorial;
	public GameObject m_exit;
	
	static TutorialBase s_respawnTutorial;
	static Transform s_respawnTransform;
	
	public override void OnEnable()
	{
		base.OnEnable();
		
		// The last instance enabled overwrites these statics, and Reset needs them to be set
		// first.
		s_respawnTutorial = m_respawnTutorial;
		s_respawnTransform = m_respawnTransform;
		
		LANBEVOZombieManager.Instance.SpawnZombies( m_zombieSpawnLocations );
	}

	protected override IEnumerator OnPanned ()
	{
		yield return StartCoroutine( SkyCam.Instance.ClearTarget(false,false) );
		yield return StartCoroutine( WaitClosePanel(0f,0f) );
	}
	
	static public IEnumerator Reset( float delay )
	{
		TutorialBase tutIterator = s_respawnTutorial;
		// Starts one step past the respawn step, so the step that is reactivated afterwards is
		// left untouched by the loop.
		tutIterator = tutIterator.m_nextTutorial;
		while( tutIterator != null )
		{
			tutIterator.StopAllCoroutines();
			tutIterator.enabled = false;
			tutIterator.gameObject.SetActive(false);
			
			tutIterator = tutIterator.m_nextTutorial;
		}
		
		yield return new WaitForSeconds( delay );
		
		InfectedZombie[] units = FindObjectsOfType( typeof( InfectedZombie ) ) as InfectedZombie[];
		for(int i=0; i<units.Length; i++)
		{
			Destroy( units[i].gameObject );
		}
		
		// VIP 0 must be a HumanVIPPlayer, since the as-cast result is used directly.
		HumanVIPPlayer player = LevelSetup.Instance.GetVIP(0) as HumanVIPPlayer;
		player.Respawn( s_respawnTransform );
		
		s_respawnTutorial.gameObject.SetActive(true);
		s_respawnTutorial.enabled = true;
	}
	
	public override void OnPanelClosed()
	{
		// The exit is enabled before the base call, which starts resuming the game.
		if(m_exit != null)
		{
			m_exit.collider.enabled = true;
		}
		base.OnPanelClosed();
	}
}
