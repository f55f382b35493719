// Stand-in for the FingerGestures input library: the swipe event the game listens to. Nothing
// raises it by itself; a test calls RaiseSwipe.
using UnityEngine;

public static class FingerGestures
{
	public enum SwipeDirection { Right, Left, Up, Down }

	public delegate void SwipeEventHandler(int fingerIndex, Vector2 startPos, SwipeDirection direction, float velocity);

	public static event SwipeEventHandler OnFingerSwipe;

	static FingerGestures() { Engine.OnReset += () => OnFingerSwipe = null; }

	/// <summary>Stand-in only: a swipe, as the library reports it to its listeners.</summary>
	public static void RaiseSwipe(int fingerIndex, Vector2 startPos, SwipeDirection direction, float velocity)
	{
		if (OnFingerSwipe != null) OnFingerSwipe(fingerIndex, startPos, direction, velocity);
	}
}
