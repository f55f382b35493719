/*
 * Mirrors this component's enabled state onto a list of targets. When it is enabled or disabled,
 * each Behaviour target gets the same enabled value and each GameObject target the same active
 * state.
 */
using System;
using UnityEngine;


public class ObjectEnablePlexer : MonoBehaviour
{
	public UnityEngine.Object[] m_targetObjects;
	/// <summary>
	/// When true, GameObject targets are switched with SetActiveRecursively, which covers their
	/// children; when false, only the object itself changes.
	/// </summary>
	public bool m_bDisableChildObjects = false;

	void OnEnable()
	{
		foreach ( UnityEngine.Object target in m_targetObjects )
		{
			if ( target is Behaviour )
			{
				( target as Behaviour ).enabled = true;
			}
			else if ( target is GameObject )
			{
				GameObject o = target as GameObject;
				if (o != null)
				{
					if ( m_bDisableChildObjects )
						o.SetActiveRecursively(true);
					else
						o.active = true;	
				}
			}
			else
			{
				// Only OnEnable warns about other target types; OnDisable passes them by without a
				// message.
				Debug.LogWarning("ERR: a non gameobject, nonbehaviour component was specified in "  + name);	
			}
		}
	}
	
	void OnDisable()
	{
		foreach ( UnityEngine.Object target in m_targetObjects )
		{
			if ( target is Behaviour )
			{
				( target as Behaviour ).enabled = false;
			}
			else if ( target is GameObject )
			{
				GameObject o = target as GameObject;
				if (o != null)
				{
					if ( m_bDisableChildObjects )
						o.SetActiveRecursively(false);
					else
						o.active = false;	
				}
			}
		}
	}
}
