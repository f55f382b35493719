// Stand-in for UnityEngine.Camera (Unity 4 API): the camera settings, and the world/viewport/screen
// conversions computed for real from the camera's transform, its perspective or orthographic
// projection and Screen.width/height. Nothing is rendered.
using System.Linq;

namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public bool orthographic;
		public float orthographicSize = 5f;
		public int cullingMask = -1;
		public Rect rect = new Rect(0f, 0f, 1f, 1f);
		float m_aspect = -1f;

		/// <summary>The first enabled camera tagged "MainCamera" on an active object.</summary>
		public static Camera main { get { return allCameras.FirstOrDefault(c => c.CompareTag("MainCamera")); } }
		public static Camera[] allCameras { get { return ((Camera[])FindObjectsOfType(typeof(Camera))).Where(c => c.enabled).ToArray(); } }

		public float fov { get { return fieldOfView; } set { fieldOfView = value; } }
		/// <summary>Width over height of the pixel rectangle unless set.</summary>
		public float aspect
		{
			get { return m_aspect > 0f ? m_aspect : pixelHeight > 0f ? pixelWidth / pixelHeight : 1f; }
			set { m_aspect = value; }
		}

		public Rect pixelRect
		{
			get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); }
			set { rect = new Rect(value.x / Screen.width, value.y / Screen.height, value.width / Screen.width, value.height / Screen.height); }
		}
		public float pixelWidth { get { return pixelRect.width; } }
		public float pixelHeight { get { return pixelRect.height; } }

		// Half the view's height and width at distance 1 (perspective) or in world units (orthographic).
		float HalfHeight { get { return orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); } }
		float HalfWidth { get { return HalfHeight * aspect; } }

		/// <summary>x, y from 0 to 1 across the view; z is the distance in front of the camera.</summary>
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float scale = orthographic ? 1f : p.z;
			return new Vector3(0.5f + 0.5f * p.x / (HalfWidth * scale), 0.5f + 0.5f * p.y / (HalfHeight * scale), p.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float scale = orthographic ? 1f : position.z;
			Vector3 p = new Vector3((position.x * 2f - 1f) * HalfWidth * scale, (position.y * 2f - 1f) * HalfHeight * scale, position.z);
			return transform.position + transform.rotation * p;
		}
		public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }
		public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }
		public Vector3 ViewportToScreenPoint(Vector3 position)
		{
			Rect r = pixelRect;
			return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
		}
		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			Rect r = pixelRect;
			return new Vector3((position.x - r.x) / r.width, (position.y - r.y) / r.height, position.z);
		}
	}
}
