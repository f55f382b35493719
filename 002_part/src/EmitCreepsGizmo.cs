/*
 * Gives each spawn-point marker a colour that differs from the other markers in the scene and
 * tints a child sprite with it. Awake chooses the colour index. Update applies the colour to a
 * "spawnColor" child the first time a PackedSprite child is found, and then stops trying.
 */
using System.Collections.Generic;
using UnityEngine;

public class EmitCreepsGizmo : HumanBase 
{
	/// <summary>
	/// The index order doubles as fallback order: when this marker's id is taken, the lowest free
	/// index is used.
	/// </summary>
	static public Color[] Colors = new Color[]
	{
		Color.red,
		Color.green,
		Color.blue,
		Color.yellow,
		Color.magenta,
		Color.cyan
		
	};
	
	public int m_colorId;
	public Color m_color;
	private bool m_colorSet;
	
	public override void OnDestroy()
	{
		base.OnDestroy();
	}

	public override void Awake()
	{
		base.Awake();
		
		List<int> colorOptions = new List<int>();
		for(int i=0; i<Colors.Length; i++)
		{
			colorOptions.Add(i);
		}
		// The found list includes this object with its serialized id. It is skipped, and its own
		// id is kept when no other marker uses it.
		EmitCreepsGizmo[] emitters = FindObjectsOfType(typeof(EmitCreepsGizmo)) as EmitCreepsGizmo[];
		foreach( EmitCreepsGizmo emitter in emitters )
		{
			if( emitter == this ) continue;
			colorOptions.Remove( emitter.m_colorId );
		}
		// Example: other markers hold 0 and 2 and this one is serialized with 0; the options left
		// are 1, 3, 4 and 5, so the id becomes 1.
		m_colorId = colorOptions.Contains( m_colorId ) ? m_colorId : colorOptions[0];
		m_color = Colors[m_colorId];
	}
	
	public override void Update()
	{
		if(!m_colorSet)
		{
			PackedSprite fingerSprite = gameObject.GetComponentInChildren(typeof(PackedSprite)) as PackedSprite;
			if(fingerSprite != null)
			{
				Transform colorTransform = fingerSprite.transform.Find("spawnColor");
				// The flag is set before the child is tinted, so the lookup runs only once, on the
				// first frame a sprite is found.
				m_colorSet = true;
				colorTransform.GetComponent<PackedSprite>().Color = m_color;
			}
		}
	}
}
