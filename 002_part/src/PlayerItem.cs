/*
 * Component with empty Start and Update, so adding it changes no behaviour.
 */
using UnityEngine;

public class PlayerItem : MonoBehaviour 
{
	void Start () 
	{
	
	}
	
	void Update () 
	{
	
	}
}
