/*
 * Scrolls a texture each frame by adding rate times deltaTime to its offset. It acts on m_mat if
 * that is set, and otherwise on every material of the renderer.
 */
using UnityEngine;

public class UVScroll : MonoBehaviour
{
   public string m_texChannel = "_MainTex";
   public float m_xScrollRate = 0.0f;
   public float m_yScrollRate = 0.0f;
   public Material m_mat = null;
   
	void Start ()
   {
	}
	
	void Update ()
   {
      if (m_mat != null)
      {
         DoScroll(m_mat);
      }
      else
      {
         // scroll all materials
         foreach (Material mat in renderer.materials)
         {
            DoScroll(mat);
         }
      }
	}
   
   void DoScroll(Material mat)
   {
      Vector2 offset = mat.GetTextureOffset(m_texChannel);
      offset.x += m_xScrollRate * Time.deltaTime;
      offset.y += m_yScrollRate * Time.deltaTime;
		// Wraps each offset axis into range; for example, 0.98 plus a 0.05 step gives 1.03, which
		// becomes 0.03. A value of exactly 1.0 is left as it is.
		if(offset.x > 1.0f)
			offset.x -= 1.0f;
		else if(offset.x < 0.0f)
			offset.x += 1.0f;
      if(offset.y > 1.0f)
			offset.y -= 1.0f;
		else if(offset.y < 0.0f)
			offset.y += 1.0f;
      mat.SetTextureOffset(m_texChannel, offset);
   }
}
