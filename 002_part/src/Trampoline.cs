using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A trampoline in the level. A VIP allowed to flip that runs into its trigger flips over to the
/// landing spot. When the player flips, its snake of civilians is sent here to flip after it
/// (HumanVIPPlayer.StartFlip); those already on the trampoline go at once.
/// </summary>
public class Trampoline : MonoBehaviour
{
	public Transform m_landing;
	public float m_flipHeight = 3f;

	private List<HumanVIP> m_inside = new List<HumanVIP>();

	void OnTriggerEnter(Collider other)
	{
		HumanVIP vip = other.GetComponent<HumanVIP>();
		if (vip != null)
		{
			m_inside.Add(vip);
			if (vip.AllowedToFlip(this))
				Jump(vip);
		}
	}

	void OnTriggerExit(Collider other)
	{
		HumanVIP vip = other.GetComponent<HumanVIP>();
		if (vip != null)
			m_inside.Remove(vip);
	}

	/// <summary>
	/// Flips the civilians on the trampoline that were sent to it.
	/// </summary>
	public void JumpGuysInside()
	{
		m_inside.RemoveNulls();
		foreach (HumanVIP vip in m_inside)
		{
			if (!vip.IsHumanPlayer && vip.AllowedToFlip(this))
				Jump(vip);
		}
	}

	private void Jump(HumanVIP vip)
	{
		// No flip starts (0) for a VIP already flipping or down.
		float flipTime = vip.StartFlip(this);
		if (flipTime > 0f)
			StartCoroutine(Flip(vip, flipTime));
	}

	/// <summary>
	/// Carries the VIP along an arc to the landing spot over the flip time, then hands it back its
	/// control.
	/// </summary>
	private IEnumerator Flip(HumanVIP vip, float flipTime)
	{
		Vector3 from = vip.transform.position;
		Vector3 to = m_landing.position;
		for (float t = 0f; t < flipTime; t += Time.deltaTime)
		{
			float f = t / flipTime;
			vip.transform.position = Vector3.Lerp(from, to, f) + Vector3.up * (4f * m_flipHeight * f * (1f - f));
			yield return null;
			if (vip == null)
				yield break;
		}
		vip.transform.position = to;
		vip.EndFlip();
	}
}
