/*
 * Animates a sprite-sheet flipbook on many renderers by rewriting each one's mesh UVs to show one
 * cell of a rows-by-columns grid. AddRenderer fills parallel arrays indexed 0 to m_numRenderers-1.
 * Awake allocates them, so it must run before any registration, and GrowArray enlarges them in
 * steps of m_initialRendererCount. Update advances each visible renderer by one frame every
 * 1/m_frameRate seconds; hidden ones keep their frame.
 */
using UnityEngine;
using System.Collections.Generic;

public class MultiRendererFlipbook : MonoBehaviour
{
	public int m_numBlankFrames = 0;
	public int m_numRows = 4;
	public int m_numColumns = 4;
	public float m_frameRate = 30.0f;
    public bool m_bRandomizeStart = true;
	public bool m_bPlaying = true;
    public int m_initialRendererCount = 100;
	
	Renderer[] m_renderers;
	Mesh[] m_meshes;
	Vector2[] m_tiling;
	int[] m_frameIdxs;
	int m_numRenderers;
	
	float m_timer;
	
	/// <summary>
	/// The renderers added since the last ClearRenderers, so none is added twice.
	/// </summary>
	Dictionary<Renderer,bool> m_registeredRenderers = new Dictionary<Renderer,bool>();
	
	void Awake()
	{
        m_renderers = new Renderer[m_initialRendererCount];
        m_meshes = new Mesh[m_initialRendererCount];
        m_frameIdxs = new int[m_initialRendererCount];
        m_tiling = new Vector2[m_initialRendererCount];
    }
	
	public void ClearRenderers()
	{
		// Only the count and the duplicate set are reset; stale array entries stay until later
		// registrations overwrite them.
		m_numRenderers = 0;
		m_registeredRenderers.Clear();
	}
	
	public void AddRenderer(Renderer r)
	{
        if(m_registeredRenderers.ContainsKey(r))
            return; // don't add duplicates
        
		m_registeredRenderers[r] = true;
		
        if(m_numRenderers >= m_renderers.Length)
            GrowArray();
		
		m_renderers[m_numRenderers] = r;
		
		m_tiling[m_numRenderers] = r.sharedMaterial.mainTextureScale;
		
		MeshFilter mf = r.GetComponent<MeshFilter>();
		if(mf != null)
		{
			m_meshes[m_numRenderers] = mf.mesh;
		}
		
        if(m_bRandomizeStart)
        {
		    // Blank frames are cut from the end of the sheet: 4 rows, 4 columns and 2 blank frames
		    // give 14 frames, and the int Random.Range returns 0 to 13.
		    int numFrames = m_numRows * m_numColumns - m_numBlankFrames;
		    m_frameIdxs[m_numRenderers] = Random.Range(0, numFrames);
        }
        else
        {
            m_frameIdxs[m_numRenderers] = 0;
        }
		
		m_numRenderers += 1;
	}
	
    public void GrowArray()
    {
        // Example: with the default 100, a full array of 100 grows to 200 and keeps existing
        // entries at the same indices.
        int newLength = m_renderers.Length + m_initialRendererCount;
        
        int[] frameIdxs = new int[newLength];
        Renderer[] renderers = new Renderer[newLength];
        Mesh[] meshes = new Mesh[newLength];
        Vector2[] tilings = new Vector2[newLength];
        
        m_frameIdxs.CopyTo(frameIdxs, 0);
        m_renderers.CopyTo(renderers, 0);
        m_meshes.CopyTo(meshes, 0);
        m_tiling.CopyTo(tilings, 0);
        
        m_frameIdxs = frameIdxs;
        m_renderers = renderers;
        m_meshes = meshes;
        m_tiling = tilings;
    }
    
	void Start()
	{
		m_timer = 1.0f/m_frameRate;
	}
	
	void Update()
	{
		if(m_bPlaying)
		{
			m_timer -= Time.deltaTime;
			
			// At most one frame step happens per Update however far the timer fell below zero, and
			// the timer is reset rather than carried over.
			if(m_timer <= 0.0f)
			{
				int numFrames = m_numRows * m_numColumns - m_numBlankFrames;
				
				float stepX = 1.0f / (float)m_numColumns;
				float stepY = 1.0f / (float)m_numRows;
				
				for(int i = 0; i < m_numRenderers; i += 1)
				{
					if(m_renderers[i].isVisible)
					{
						// Example in a 4x4 sheet with tiling 1: frame 5 is column 1, row 1, so x =
						// y = 0.25 and the corners span 0.25 to 0.5. Dividing by the texture scale
						// read at registration offsets the material's tiling. The mesh is expected
						// to have four vertices in this corner order.
						int newFrame = (m_frameIdxs[i] + 1) % numFrames;
						
						float x = (float)(newFrame % m_numColumns) / (float)m_numColumns / m_tiling[i].x;
						float y = (float)(newFrame / m_numColumns) / (float)m_numRows / m_tiling[i].y;
						
						Vector2[] uv = new Vector2[4];
	
						uv[0].x = x;
						uv[0].y = y;
						
						uv[1].x = x + stepX/m_tiling[i].x;
						uv[1].y = y + stepY/m_tiling[i].y;
						
						uv[2].x = uv[1].x;
						uv[2].y = y;
						
						uv[3].x = x;
						uv[3].y = uv[1].y;

						m_meshes[i].uv = uv;
						
						m_frameIdxs[i] = newFrame;
					}
				}
				
				m_timer = 1.0f/m_frameRate;
			}
		}
	}
}
