using UnityEngine;

// General purpose stopwatch
public class Timer : MonoBehaviour
{
	public delegate void TimerCallbackType();
	
	private float m_timer;
	private TimerCallbackType m_delegate;
	
	// Create() - create timer object that will wait a specific time in seconds and then call the provided callback
	public static Timer CreateTimer(TimerCallbackType del, float timeInSeconds)
	{
		GameObject obj = new GameObject ();
		Timer script = obj.AddComponent<Timer> ();
		
		script.m_timer = timeInSeconds;
		script.m_delegate = del;
		
		return script;
	}

	
	// GetTimeLeft - retrieve Current Time left
	public float GetTimeLeft()
	{
		return m_timer;
	}
	
	// AddToTimer - increase the amount of time til timeout
	public void AddToTimer(float secondsToAdd)
	{
		// Adding time after the timer fired does nothing, since the object is already destroyed.
		m_timer += secondsToAdd;
	}
	
	// Update - on Update, check the timer, and nuke ourselves after that occurs
	void Update () 
	{
		// A start time of zero or less fires on the first update.
		m_timer -= Time.deltaTime;
		
		// timer hit, destroy, do our delegate
		if(m_timer <= 0)
		{
			m_delegate();
			
			Destroy(this.gameObject);	// actually nuke ourseves...
		}
	}
}
