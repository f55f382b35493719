/*
 * Camera-pan step that waits for any "MysteryBox" object within m_distToNotice of the player, then
 * starts the base pan toward it. After the pan, it hides the stencil, records the Powerup_Tut
 * tutorial status, clears the sky camera target and runs WaitClosePanel with zero waits.
 */
using UnityEngine;
using System.Collections;

public class TutorialPowerup : TutorialCameraPan 
{
	public GameObject m_screenStencil;
	public float m_distToNotice = 50f;
	
	/// <summary>
	/// The base OnEnable runs only from WaitPowerup, once a box is close enough.
	/// </summary>
	public override void OnEnable()
	{
		//trim the names of "(Clone)"
		if(name.EndsWith("(Clone)")){
			name = name.Substring(0, name.Length - "(Clone)".Length);
		}
		
		StartCoroutine( WaitPowerup() );
		
		if(m_screenStencil != null)
		{
			// Shrinks the stencil from a very large scale to its own scale over one second,
			// ignoring time scale.
			iTween.ScaleFrom( m_screenStencil, iTween.Hash("time",1f, "scale", new Vector3(2500f,2500f,1f), "ignoretimescale",true) );
			m_screenStencil.SetActive(true);
		}
	}

	protected IEnumerator WaitPowerup()
	{
		// Squared radius; for example, 50 becomes 2500.
		float targetSqrDist = m_distToNotice*m_distToNotice;
		
		while( m_target == null )
		{
			// Frames are skipped while another pan holds the camera or game time is slowed.
			if( !ms_bCameraPanOccupied && Time.timeScale >= 1f )
			{
				GameObject[] boxes = GameObject.FindGameObjectsWithTag("MysteryBox");
				int count = boxes.Length;
				
				if( count > 0 )
				{
					Vector3 playerPos = LevelSetup.Instance.GetPlayer().transform.position;
					
					for(int i=0; i<count; i++)
					{
						GameObject box = boxes[i];
						// Unlike the pickup step, there is no collider check here; any box that
						// still exists qualifies.
						if( box != null )
						{
							Transform t = box.transform;
							
							float sqrDist = ( t.position - playerPos ).sqrMagnitude;
							if( sqrDist <= targetSqrDist )
							{
								// Takes the first box found within range, not the nearest; setting
								// m_target ends the loop.
								m_target = t;
								base.OnEnable();
								break;
							}
						}
					}
				}
			}
			
			yield return 0;
		}
	}
	
	protected override IEnumerator OnPanned ()
	{
		if(m_screenStencil != null)
		{
			m_screenStencil.SetActive(false);
		}
		TutorialManager.SetGeneralTutorialStatus( TutorialManager.eGeneralTutorial.Powerup_Tut, true );
		yield return StartCoroutine( SkyCam.Instance.ClearTarget(false,false) );
		yield return StartCoroutine( WaitClosePanel(0f,0f) );
	}
}
