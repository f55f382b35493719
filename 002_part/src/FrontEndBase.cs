using UnityEngine;

/// <summary>
/// What the front-end screens share: the key that backs out of a screen or skips its count-ups.
/// On Android the device's back button arrives as Escape.
/// </summary>
public class FrontEndBase
{
	public const KeyCode BACK_ARROW = KeyCode.Escape;
}
