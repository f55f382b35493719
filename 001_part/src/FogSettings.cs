/*
 * Pushes one set of fog parameters to Unity's built-in RenderSettings fog and to global shader
 * values named _JALVANEX_FOG_*, which custom fog shaders read. ApplySettings does both. It runs
 * from Awake, which also runs in edit mode because of the attribute, and can be called again after
 * the fields change. During play, when searching is on, it also swaps scene materials using the
 * Diffuse, Specular or MultiTexBlend shaders to fog shaders found by name. OnDestroy overwrites
 * the global start and end distances.
 */
using UnityEngine;

[ExecuteInEditMode]
public class FogSettings : MonoBehaviour
{
	public bool m_bHWFog = false;
	public Color m_color = Color.white;
	public float m_density = 0.5f;
	public float m_startDistance = 500.0f;
	public float m_endDistance  = 800.0f;
	public FogMode m_mode = FogMode.Linear;
	
	public bool m_bCustomFog = true;
	public bool m_bSearchForDiffuse = true;
	
	/// <summary>
	/// Each lookup is cached statically after the first non-null Shader.Find, so all instances
	/// share it; a null result is searched for again on the next access.
	/// </summary>
	static Shader _customFogLin = null;
    static Shader _customFogExp = null;
    static Shader _customFogExp2 = null;
	static Shader _customFogSpecLin = null;
	static Shader _customFogMultiTex = null;

    static Shader customFogLin
    {
        get 
        {
            if(_customFogLin == null)
                _customFogLin = Shader.Find("DiffuseFogLinear");
            
            return _customFogLin;
        }
    }
	
    static Shader customFogExp
    {
        get 
        {
            if(_customFogExp == null)
                _customFogExp = Shader.Find("DiffuseFogExp");
            
            return _customFogExp;
        }
    }
	
    static Shader customFogExp2
    {
        get 
        {
            if(_customFogExp2 == null)
                _customFogExp2 = Shader.Find("DiffuseFogExp2");
            
            return _customFogExp2;
        }
    }
	
    static Shader customFogSpecLin
    {
        get 
        {
            if(_customFogSpecLin == null)
                _customFogSpecLin = Shader.Find("SpecFogLinear");
            
            return _customFogSpecLin;
        }
    }
	
    static Shader customFogMultiTex
    {
        get 
        {
            if(_customFogMultiTex == null)
                _customFogMultiTex = Shader.Find("MultiTexBlendFog");
            
            return _customFogMultiTex;
        }
    }
	
	void Awake()
	{
		ApplySettings();
	}
	
	void OnDestroy()
	{
		if(m_bCustomFog)
		{
			Shader.SetGlobalFloat("_JALVANEX_FOG_START", 99999.0f);
			Shader.SetGlobalFloat("_JALVANEX_FOG_END", 0.0f);
		}
	}
	
	void ReplaceDiffuse()
	{
		Shader s = null;
		// The mode picks the shader for Diffuse materials only; Specular and MultiTexBlend
		// materials get one fixed shader whatever the mode.
		switch(m_mode)
		{
		case FogMode.Linear :
			s = customFogLin;
			break;
		case FogMode.Exponential :
			s = customFogExp;
			break;
		case FogMode.ExponentialSquared :
			s = customFogExp2;
			break;
		}
		
		// Scans the scene's active MeshRenderers once per call, so renderers created later are
		// untouched unless ApplySettings runs again.
		MeshRenderer[] renderers = FindObjectsOfType(typeof(MeshRenderer)) as MeshRenderer[];
		foreach(MeshRenderer r in renderers)
		{
			for(int i = 0; i < r.sharedMaterials.Length; i += 1)
			{
				if(r.sharedMaterials[i].shader.name == "Diffuse")
                {
					r.materials[i].shader = s;
                }
				else if(r.sharedMaterials[i].shader.name == "Specular")
                {
					r.materials[i].shader = customFogSpecLin;
                }
				else if(r.sharedMaterials[i].shader.name == "MultiTexBlend")
                {
					r.materials[i].shader = customFogMultiTex;
                }
			}
		}
	}
	
	public void ApplySettings()
	{		
		// Hardware fog is forced on in the editor outside play mode whatever m_bHWFog holds; in
		// play mode it follows the flag and is switched off otherwise.
		if(m_bHWFog || (Application.isEditor && !Application.isPlaying))
		{
			RenderSettings.fog = true;
			RenderSettings.fogColor = m_color;
			RenderSettings.fogDensity = m_density;
			RenderSettings.fogEndDistance = m_endDistance;
			RenderSettings.fogMode = m_mode;
			RenderSettings.fogStartDistance = m_startDistance;
		}
		else
		{
			RenderSettings.fog = false;
		}
		
		if(m_bCustomFog)
		{
			Shader.SetGlobalColor("_JALVANEX_FOG_COLOR", m_color);
			Shader.SetGlobalFloat("_JALVANEX_FOG_START", m_startDistance);
			Shader.SetGlobalFloat("_JALVANEX_FOG_END", m_endDistance);
			Shader.SetGlobalFloat("_JALVANEX_FOG_DENSITY", m_density);
			
			// Shader swapping is limited to play mode, so editing a scene leaves its materials
			// unchanged.
			if(m_bSearchForDiffuse && Application.isPlaying)
				ReplaceDiffuse();
		}
	}
}
