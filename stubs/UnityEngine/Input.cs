// Stand-in for UnityEngine.Input, Touch and TouchPhase (Unity 4 API): nothing is pressed or touched
// unless a test says so through the stand-in-only calls PressKey, SetKey and SetTouches, which
// act from the next frame (Time.frameCount + 1) on. As on a phone, the first touch also works the
// mouse: GetMouseButton(0) holds while the finger is down, and mousePosition is where it is.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum TouchPhase { Began = 0, Moved = 1, Ended = 3, Canceled = 4 }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
	}

	public sealed class Input
	{
		// Each key is held over the frames [from, to).
		static readonly Dictionary<KeyCode, KeyValuePair<int, int>> s_keys = new Dictionary<KeyCode, KeyValuePair<int, int>>();
		static Touch[] s_touches = new Touch[0];
		static int s_touchFrame = -1;

		static Input() { Engine.OnReset += () => { s_keys.Clear(); s_touches = new Touch[0]; s_touchFrame = -1; }; }

		static int Next { get { return Time.frameCount + 1; } }

		/// <summary>Stand-in only: the key (or mouse button, KeyCode.Mouse0...) goes down in the next
		/// frame and up in the one after.</summary>
		public static void PressKey(KeyCode key) { s_keys[key] = new KeyValuePair<int, int>(Next, Next + 1); }
		/// <summary>Stand-in only: holds the key down, or releases it, from the next frame on.</summary>
		public static void SetKey(KeyCode key, bool down)
		{
			KeyValuePair<int, int> k;
			bool held = s_keys.TryGetValue(key, out k) && k.Value > Next;
			if (down && !held) s_keys[key] = new KeyValuePair<int, int>(Next, int.MaxValue);
			else if (!down && held) s_keys[key] = new KeyValuePair<int, int>(k.Key, Next);
		}
		/// <summary>Stand-in only: the touches of the next frame (one frame only).</summary>
		public static void SetTouches(params Touch[] touches) { s_touches = (Touch[])touches.Clone(); s_touchFrame = Next; }

		public static bool GetKey(KeyCode key) { KeyValuePair<int, int> k; return s_keys.TryGetValue(key, out k) && k.Key <= Time.frameCount && Time.frameCount < k.Value; }
		public static bool GetKeyDown(KeyCode key) { KeyValuePair<int, int> k; return s_keys.TryGetValue(key, out k) && k.Key == Time.frameCount; }

		public static bool GetMouseButton(int button)
		{
			return GetKey(KeyCode.Mouse0 + button) || (button == 0 && touchCount > 0 && s_touches[0].phase != TouchPhase.Ended && s_touches[0].phase != TouchPhase.Canceled);
		}
		public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
		public static Vector3 mousePosition { get { return touchCount > 0 ? (Vector3)s_touches[0].position : Vector3.zero; } }

		public static bool anyKeyDown { get { return s_keys.Keys.Any(GetKeyDown); } }
		/// <summary>No virtual buttons or axes are set up in the stand-in.</summary>
		public static bool GetButtonDown(string buttonName) { return false; }

		public static Touch[] touches { get { return s_touchFrame == Time.frameCount ? (Touch[])s_touches.Clone() : new Touch[0]; } }
		public static int touchCount { get { return s_touchFrame == Time.frameCount ? s_touches.Length : 0; } }
		public static Touch GetTouch(int index) { return touches[index]; }
	}
}
