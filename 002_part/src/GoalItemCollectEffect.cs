/*
 * Shows a "+ N" popup for collected goal items: it scales in, counts a timer down, then shrinks
 * away and destroys itself. Awake copies the item names from InGameHUDControl and starts
 * MainEffect. Each AddCount raises the count, resets the timer, restarts MainEffect and cancels a
 * pending shrink. The static inProgress flag is shared by every instance: it is raised while a
 * popup counts down and cleared when the shrink starts or on reset.
 */
using UnityEngine;
using System.Collections;


[RequireComponent(typeof(JALVANEXResetable))]
public class GoalItemCollectEffect : MonoBehaviour
{
	
	private bool m_release = false;
	private float m_scaleUpTime = 0.6f;
	private UILabel m_label;
	private int m_countNum;
	public float m_effectTime;
	public static bool inProgress = false;
	private float m_time;
	private string m_pickupName;
	private string m_pickupNamePlural;
	
	private bool isCash;
	public GameObject m_cashSprite;

	// Use this for initialization
	void Awake ()
	{
		m_label = gameObject.GetComponentInChildren<UILabel>();
		iTween.ScaleTo(gameObject, iTween.Hash("time", m_scaleUpTime, "scale", Vector3.one));
		
		m_pickupName = InGameHUDControl.m_currentGoalEffectName;
		m_pickupNamePlural = InGameHUDControl.m_currentGoalEffectNamePlural;
		
		isCash = m_pickupName == "cash";
		
		m_cashSprite.SetActive(isCash);
		
		m_countNum = 1;
		
		m_time = m_effectTime;
		StartCoroutine(MainEffect());
	}
	
	public bool Hidden {
		get;
		set;
	}
	
	/// <summary>
	/// Only the children are deactivated; this object stays active, so its coroutines and Update
	/// keep running while it is hidden.
	/// </summary>
	public void Hide() {
		Hidden = true;
		foreach (Transform child in transform) {
			child.gameObject.SetActive(false);
		}
	}
	public void Show() {
		Hidden = false;
		foreach (Transform child in transform) {
			child.gameObject.SetActive(true);
		}
	}
	
	
	// Update is called once per frame
	void Update ()
	{
		// Cash reads like "+ 3" with the sprite in place of a name; otherwise a count of 1 uses
		// the singular name and any other count the plural.
		if (isCash)
		{
			m_label.text = "+ " + m_countNum;
		}
		else if (m_countNum != 1)
		{
			m_label.text = "+ " + m_countNum + " " + m_pickupNamePlural;
		}
		else
		{
			m_label.text = "+ " + m_countNum + " " + m_pickupName;
		}
		
		// Reasserted every frame so the flag stays up while this popup is counting down; ScaleDownText and
		// OnReset clear it.
		if (m_release == false && m_time > 0f)
			inProgress = true;
	}

	public IEnumerator MainEffect ()
	{
		if (m_release == false)
		{
			IEnumerator countdown = Countdown();
			while (countdown.MoveNext())
				yield return countdown.Current;
		}
		
		ScaleDownText();
	}

	public void OnReset ()
	{
		inProgress = false;
		Destroy(gameObject);
	}
	
	IEnumerator EffectEnded() {
		iTween.ScaleTo(gameObject, iTween.Hash("time", 0.2f, "scale", new Vector3(0.001f, 0.001f, 0.001f)));
		yield return new WaitForSeconds(0.25f);
		Destroy(gameObject);
	}

	public IEnumerator Countdown ()
	{
		while (m_time > 0f && m_release == false)
		{
			m_time -= Time.deltaTime;
			yield return 0;
		}
	}

	public void AddCount()
	{
		AddCount(1, true);
	}
	
	public void AddCount(int num, bool changeTime)
	{
		// ScaleDownText clears inProgress and starts the tween named scaleDownTween, so a cleared
		// flag means a shrink may be under way; stopping it here keeps the popup alive.
		if (inProgress == false)
			iTween.StopByName("scaleDownTween");
		
		inProgress = true;
		
		m_countNum += num;
		// The timer restarts a little short of the full time: with m_effectTime 2 and
		// m_scaleUpTime 0.6 it becomes 2 - 0.3 = 1.7 seconds.
		if (changeTime)
			m_time = m_effectTime - (m_scaleUpTime / 2f);
		
		// At full size the popup gets a quick punch to 1.2x and back; if it was partly shrunk, it
		// grows back to full size over m_scaleUpTime, starting one frame later.
		if (gameObject.transform.localScale == Vector3.one)
			StartCoroutine(PunchScaleCollect());
		else
			StartCoroutine(ScaleBackUp());
		
		StartCoroutine(MainEffect());
	}
	
	IEnumerator ScaleBackUp()
	{
		yield return null;
		iTween.ScaleTo(gameObject, iTween.Hash("time", m_scaleUpTime, "scale", Vector3.one));
	}
	
	IEnumerator PunchScaleCollect()
	{
		iTween.ScaleTo(gameObject, iTween.Hash("time", .2f, "scale", new Vector3(1.2f, 1.2f, 1.2f), "easetype", iTween.EaseType.easeOutQuad));
		
		yield return new WaitForSeconds(0.21f);
		
		iTween.ScaleTo(gameObject, iTween.Hash("time", .2f, "scale", Vector3.one, "easetype", iTween.EaseType.easeInQuad));
	}

	public void ScaleDownText()
	{
		inProgress = false;
		
		// When the 1.5 second shrink completes, iTween calls ReleaseEffect on this object, which
		// sets m_release so any countdown stops, and then destroys the popup.
		iTween.ScaleTo(gameObject, iTween.Hash("time", 1.5f, "name", "scaleDownTween", "scale",
			new Vector3(0.001f, 0.001f, 0.001f), "oncompletetarget", gameObject, "oncomplete", "ReleaseEffect"));
	}
	
	public void ReleaseEffect()
	{	
		m_release = true;
		StartCoroutine(EffectEnded());
	}
	
	public void SetNameColor(Color c)
	{
		m_label.color = c;
	}
}
