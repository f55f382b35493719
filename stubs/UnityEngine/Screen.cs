// Stand-in for UnityEngine.Screen, ScreenOrientation and SleepTimeout (Unity 4 API): an 800x480
// landscape phone screen; turning the orientation between portrait and landscape swaps width and
// height, as a phone's screen does.
namespace UnityEngine
{
	public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, AutoRotation = 5 }

	public sealed class SleepTimeout
	{
		public const int SystemSetting = -2;
	}

	public sealed class Screen
	{
		static int s_width, s_height;
		static ScreenOrientation s_orientation;

		static Screen() { Restore(); Engine.OnReset += Restore; }
		static void Restore()
		{
			s_width = 800; s_height = 480; s_orientation = ScreenOrientation.LandscapeLeft;
			sleepTimeout = SleepTimeout.SystemSetting;
			autorotateToPortrait = autorotateToPortraitUpsideDown = autorotateToLandscapeLeft = autorotateToLandscapeRight = true;
		}

		public static int width { get { return s_width; } }
		public static int height { get { return s_height; } }
		public static int sleepTimeout { get; set; }
		public static bool autorotateToPortrait { get; set; }
		public static bool autorotateToPortraitUpsideDown { get; set; }
		public static bool autorotateToLandscapeLeft { get; set; }
		public static bool autorotateToLandscapeRight { get; set; }

		public static ScreenOrientation orientation
		{
			get { return s_orientation; }
			set
			{
				// These two are ignored here, while in Unity AutoRotation lets the screen turn
				// among the orientations its autorotateTo flags allow.
				if (value == ScreenOrientation.Unknown || value == ScreenOrientation.AutoRotation) return;
				bool portrait = value == ScreenOrientation.Portrait || value == ScreenOrientation.PortraitUpsideDown;
				if (portrait != (s_width < s_height)) { int w = s_width; s_width = s_height; s_height = w; }
				s_orientation = value;
			}
		}
	}
}
