// Stand-in for NGUI's widgets (UIWidget, UILabel, UISprite, UITexture) and UIPanel: each keeps
// the state the game sets on it; there is no atlas, font or drawing behind them.
using UnityEngine;

/// <summary>Base of the drawn widgets: a tint whose alpha can be set on its own.</summary>
public abstract class UIWidget : MonoBehaviour
{
	public Color color = Color.white;

	public float alpha { get { return color.a; } set { color.a = value; } }

	/// <summary>Rounds the position and the size (the scale, in NGUI 2) to whole pixels.</summary>
	public virtual void MakePixelPerfect()
	{
		Vector3 pos = transform.localPosition;
		transform.localPosition = new Vector3(Mathf.Round(pos.x), Mathf.Round(pos.y), Mathf.Round(pos.z));
		Vector3 ls = transform.localScale;
		transform.localScale = new Vector3(Mathf.Round(ls.x), Mathf.Round(ls.y), 1f);
	}
}

public class UILabel : UIWidget
{
	public string text = "";
}

public class UISprite : UIWidget
{
	public string spriteName = "";
}

public class UITexture : UIWidget
{
	public Material material;
	public Rect uvRect = new Rect(0f, 0f, 1f, 1f);
}

/// <summary>Groups widgets; its alpha fades all of them.</summary>
public class UIPanel : MonoBehaviour
{
	public float alpha = 1f;
	public bool generateNormals;
}
