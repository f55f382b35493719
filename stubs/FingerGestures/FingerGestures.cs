// Stand-in for the FingerGestures input library: the swipe event the game listens to. Nothing
// raises it: the stand-in sees no gestures.
using UnityEngine;

public static class FingerGestures
{
	public enum SwipeDirection { Right, Left, Up, Down }

	public delegate void SwipeEventHandler(int fingerIndex, Vector2 startPos, SwipeDirection direction, float velocity);

	public static event SwipeEventHandler OnFingerSwipe;

	static FingerGestures() { Engine.OnReset += () => OnFingerSwipe = null; }
}
