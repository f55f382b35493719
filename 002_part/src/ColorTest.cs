using UnityEngine;

public class ColorTest : MonoBehaviour {

	public Renderer[] m_tests;

	// Use this for initialization
	void Start () {

		// Random.value can return 1; % 1 wraps that to 0.
		float hue = Random.value % 1;

		foreach( var test in m_tests )
		{
			var rand = new System.Random();
			Debug.Log( "TEST: " + hue);
			test.material.color = RRGUITools.RandomHSVCompliment( rand, hue, 0.99f, 0.99f);
			// Golden-ratio step spreads hues evenly; e.g. 0.5 becomes 0.118 after wrapping.
			hue += 0.618034f;
			// Mod down to a zero-based range
			hue %= 1;
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
