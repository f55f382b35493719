using UnityEngine;

/// <summary>
/// An editor label: draws a text in the scene view as one gizmo icon a character
/// (Gizmos/TextGizmo/NN.tif, NN the character's code), left to right from the position.
/// </summary>
public static class TextGizmo
{
	const float CHAR_WIDTH = 0.5f;

	public static void Draw(Vector3 position, string text)
	{
		for (int i = 0; i < text.Length; ++i)
		{
			if (!char.IsWhiteSpace(text[i]))
				Gizmos.DrawIcon(position + Vector3.right * (i * CHAR_WIDTH), "TextGizmo/" + (int)text[i] + ".tif");
		}
	}
}
