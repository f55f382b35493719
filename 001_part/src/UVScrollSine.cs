/*
 * Oscillates the _MainTex offset of every material on the renderer, with each axis following a
 * sine of amplitude m_xScrollAmount or m_yScrollAmount.
 */
using UnityEngine;

public class UVScrollSine : MonoBehaviour
{
	public float m_xScrollRate;
	public float m_yScrollRate;
	public float m_xScrollAmount;
	public float m_yScrollAmount;
	
	private Material m_mat;
	private float m_xScrollAccum;
	private float m_yScrollAccum;
	
	string m_texChannel = "_MainTex";
	
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
		foreach(Material mat in renderer.materials)
		{
			Vector2 offset = mat.GetTextureOffset(m_texChannel);
		
			// The accumulators are shared and advance inside the loop, so with two materials each
			// frame adds two steps and the materials get successive phases.
			m_xScrollAccum += m_xScrollRate * Time.deltaTime;
			m_yScrollAccum += m_yScrollRate * Time.deltaTime;
			
			offset.x = Mathf.Sin(m_xScrollAccum) * m_xScrollAmount;
			offset.y = Mathf.Sin(m_yScrollAccum) * m_yScrollAmount;
			
			mat.SetTextureOffset(m_texChannel, offset);
		}
	}
}
