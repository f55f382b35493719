/*
 * Animates a gate from trigger colliders. ExitGateSubTrigger forwards its trigger events to a
 * parent ExitGateTrigger, which counts HumanVIP objects inside and opens the gate on every entry.
 * It closes the gate when the count falls to zero, but only once a HumanVIPPlayer has entered
 * since EnableExitCollider cleared m_canClose.
 */
using UnityEngine;

public class ExitGateSubTrigger : MonoBehaviour
{
	public ExitGateTrigger m_parent;

	public void OnTriggerEnter( Collider other )
	{
		m_parent.OnTriggerEnter( other );
	}

	public void OnTriggerExit( Collider other )
	{
		m_parent.OnTriggerExit( other );
	}
}

public class ExitGateTrigger : MonoBehaviour {

	public GameObject	m_gateMesh;
	int					m_inside;
	bool				m_canClose;
	public Collider		m_entranceCollider;
	public Collider		m_exitCollider;

	public void Setup()
	{
		m_inside				= 0;
		m_entranceCollider.enabled = true;
		m_exitCollider.enabled = false;
	}

	public void EnableExitCollider()
	{
		if ( !m_exitCollider.enabled )
		{
			m_inside				= 0;
			m_exitCollider.enabled = true;
			m_canClose				= false;
		}
	}

	public void DisableEntranceCollider()
	{
		if ( m_entranceCollider.enabled )
		{
			m_entranceCollider.enabled = false;
			Close();
		}
	}


	new public void OnDisable()
	{
		m_gateMesh.animation.Rewind();
		m_gateMesh.animation["GateOpenAnim"].time = 0.0f;
	}

	public void Open()
	{
		// Open and Close play the same clip forward or backward from its current time, so a
		// half-open gate reverses smoothly; clamping keeps the start time within 0..length.
		m_gateMesh.animation["GateOpenAnim"].speed = 1.0f;
		m_gateMesh.animation["GateOpenAnim"].time = Mathf.Max(m_gateMesh.animation["GateOpenAnim"].time, 0.0f);
		m_gateMesh.animation.Play( "GateOpenAnim" );
	}

	public void Close()
	{
		m_gateMesh.animation["GateOpenAnim"].speed = -1.0f;
		m_gateMesh.animation["GateOpenAnim"].time = Mathf.Min(m_gateMesh.animation["GateOpenAnim"].time, m_gateMesh.animation["GateOpenAnim"].length);
		m_gateMesh.animation.Play( "GateOpenAnim" );
	}

	new public void OnTriggerEnter( Collider other )
	{
		if ( other.gameObject.GetComponent<HumanVIP>() != null )
		{
			if( other.gameObject.GetComponent<HumanVIPPlayer>() != null )
			{
				m_canClose = true;
			}
			++m_inside;
			Open();
		}
	}

	new public void OnTriggerExit( Collider other )
	{
		if ( other.gameObject.GetComponent<HumanVIP>() != null )
		{
			--m_inside;
			if ( m_inside == 0 && m_canClose)
			{
				Close();
			}
		}
	}
}
