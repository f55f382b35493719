using UnityEngine;

/// <summary>
/// Screen and colour helpers: positions in centred normalised screen space (-1..1 from the left/
/// bottom edge to the right/top edge, 0 at the centre), and HSV colours (hue, saturation and value
/// all 0..1).
/// </summary>
public static class RRGUITools
{
	/// <summary>
	/// Where the main camera sees a world position; z keeps the distance in front of the camera.
	/// </summary>
	public static Vector3 WorldToScreenCenteredNormalized( Vector3 worldPos )
	{
		Vector3 screenPos = Camera.main.WorldToScreenPoint( worldPos );
		Vector3 normalized = ScreenToScreenNormalized( screenPos );
		normalized.z = screenPos.z;
		return normalized;
	}

	/// <summary>
	/// A pixel position (e.g. a touch) in centred normalised screen space.
	/// </summary>
	public static Vector3 ScreenToScreenNormalized( Vector2 screenPos )
	{
		return new Vector3( screenPos.x / Screen.width * 2.0f - 1.0f, screenPos.y / Screen.height * 2.0f - 1.0f, 0.0f );
	}

	public static Color hsv_to_rgb( float h, float s, float v )
	{
		h = Mathf.Repeat( h, 1.0f ) * 6.0f;
		int sector = Mathf.FloorToInt( h ) % 6;
		float f = h - Mathf.Floor( h );
		float p = v * ( 1.0f - s );
		float q = v * ( 1.0f - s * f );
		float t = v * ( 1.0f - s * ( 1.0f - f ) );

		switch ( sector )
		{
		case 0: return new Color( v, t, p );
		case 1: return new Color( q, v, p );
		case 2: return new Color( p, v, t );
		case 3: return new Color( p, q, v );
		case 4: return new Color( t, p, v );
		default: return new Color( v, p, q );
		}
	}

	/// <summary>
	/// A colour across the wheel from hue: the opposite hue, moved at random by up to a tenth of the
	/// wheel either way, with the same saturation and value.
	/// </summary>
	public static Color RandomHSVCompliment( System.Random rand, float hue, float s, float v )
	{
		float offset = ( (float)rand.NextDouble() - 0.5f ) * 0.2f;
		return hsv_to_rgb( hue + 0.5f + offset, s, v );
	}
}
