/*
 * Step that completes the first time any collider enters its trigger; the flag is never reset.
 */
using UnityEngine;

public class TutorialTrigger : TutorialBase 
{
	private bool triggered;
	
	public override bool IsCompleted()
	{
		return triggered;
	}
	
	public void OnTriggerEnter( Collider c )
	{
		if(c!=null)
		{
			triggered = true;
		}
	}
}
