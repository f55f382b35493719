/*
 * On a reset notification, clears the assigned particle system and its children, then restarts
 * them.
 */
using UnityEngine;

[RequireComponent(typeof(JALVANEXResetable))]
public class ResetParticleSystem : MonoBehaviour, JALVANEXNotifyReset
{
	public ParticleSystem m_ps;
	
	#region JALVANEXNotifyReset implementation
	public void OnReset ()
	{
		m_ps.Clear(true);
		m_ps.Play(true);
	}
	#endregion
}
