/*
 * On Start, sets the render queue of this renderer's material, or of the material of each renderer
 * on this object and its children.
 */
using UnityEngine;

public class SetRenderQueue : MonoBehaviour
{
	public int m_renderQueue = 2000;
	public bool m_bAllChildren = false;
	
	// Use this for initialization
	void Start ()
	{
		if(m_bAllChildren)
		{
			Renderer[] rs = GetComponentsInChildren<Renderer>();
			
			foreach(Renderer r in rs)
			{
				r.material.renderQueue = m_renderQueue;
			}
		}
		else
		{
			renderer.material.renderQueue = m_renderQueue;
		}
	}
}
