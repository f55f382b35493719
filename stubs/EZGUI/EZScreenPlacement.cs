// Stand-in for EZ GUI's EZScreenPlacement: puts an object at a place on the screen, measured from a
// screen edge or centre, through its camera.
using UnityEngine;

public class EZScreenPlacement : MonoBehaviour
{
	public enum HORIZONTAL_ALIGN { SCREEN_LEFT, SCREEN_RIGHT, SCREEN_CENTER }
	public enum VERTICAL_ALIGN { SCREEN_TOP, SCREEN_BOTTOM, SCREEN_CENTER }

	public Camera renderCamera;
	/// <summary>Pixels from the chosen edges; z is the distance in front of the camera.</summary>
	public Vector3 screenPos = Vector3.forward;
	public HORIZONTAL_ALIGN horizontal = HORIZONTAL_ALIGN.SCREEN_LEFT;
	public VERTICAL_ALIGN vertical = VERTICAL_ALIGN.SCREEN_BOTTOM;

	public void PositionOnScreen()
	{
		Camera cam = renderCamera != null ? renderCamera : Camera.main;
		if (cam == null) return;
		float x = screenPos.x + (horizontal == HORIZONTAL_ALIGN.SCREEN_RIGHT ? Screen.width : horizontal == HORIZONTAL_ALIGN.SCREEN_CENTER ? Screen.width * 0.5f : 0f);
		float y = screenPos.y + (vertical == VERTICAL_ALIGN.SCREEN_TOP ? Screen.height : vertical == VERTICAL_ALIGN.SCREEN_CENTER ? Screen.height * 0.5f : 0f);
		transform.position = cam.ScreenToWorldPoint(new Vector3(x, y, screenPos.z));
	}

	/// <summary>Places this object, then every placement below it.</summary>
	public void PositionOnScreenRecursively()
	{
		foreach (EZScreenPlacement p in GetComponentsInChildren<EZScreenPlacement>(true)) p.PositionOnScreen();
	}
}
