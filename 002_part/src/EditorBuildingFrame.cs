/*
 * A component whose Start and Update bodies are empty, so it adds no behaviour.
 */
using UnityEngine;

public class EditorBuildingFrame : MonoBehaviour
{
	

	void Start ()
	{
		
	}
	
	void Update ()
	{
		
	}
}
