// Stand-in for UnityEngine.Material and Shader (Unity 4 API): a material keeps its shader and its
// named colours, textures and texture offsets/scales; nothing is drawn. Shader.Find gives one shader
// object per name.
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace UnityEngine
{
	public class Material : Object
	{
		[System.NonSerialized] internal Renderer m_owner;
		Shader m_shader;
		Dictionary<string, Color> m_colors = new Dictionary<string, Color>();
		Dictionary<string, Texture> m_textures = new Dictionary<string, Texture>();
		Dictionary<string, Vector2> m_offsets = new Dictionary<string, Vector2>();
		Dictionary<string, Vector2> m_scales = new Dictionary<string, Vector2>();
		int m_renderQueue = -1;

		public Material(Shader shader) { m_shader = shader; name = shader != null ? shader.name : string.Empty; }
		public Material(Material source)
		{
			m_shader = source.m_shader;
			name = source.name;
			m_colors = new Dictionary<string, Color>(source.m_colors);
			m_textures = new Dictionary<string, Texture>(source.m_textures);
			m_offsets = new Dictionary<string, Vector2>(source.m_offsets);
			m_scales = new Dictionary<string, Vector2>(source.m_scales);
			m_renderQueue = source.m_renderQueue;
		}
		/// <summary>A material from shader source text: the shader takes the quoted name after "Shader".</summary>
		public Material(string contents)
		{
			Match m = Regex.Match(contents ?? string.Empty, "Shader\\s*\"([^\"]*)\"");
			m_shader = Shader.Find(m.Success ? m.Groups[1].Value : string.Empty);
			name = m_shader.name;
		}

		public Shader shader { get { return m_shader; } set { m_shader = value; } }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }
		public int renderQueue { get { return m_renderQueue >= 0 ? m_renderQueue : 2000; } set { m_renderQueue = value; } }

		/// <summary>Stand-in: the properties set on the material, _MainTex, and the tint colour of the
		/// shader (_TintColor for the "Particles/" shaders, _Color for the others).</summary>
		public bool HasProperty(string propertyName)
		{
			if (m_colors.ContainsKey(propertyName) || m_textures.ContainsKey(propertyName)) return true;
			return propertyName == "_MainTex" || propertyName == TintName();
		}
		string TintName() { return m_shader != null && m_shader.name.StartsWith("Particles/") ? "_TintColor" : "_Color"; }

		public Color GetColor(string propertyName)
		{
			Color c;
			if (m_colors.TryGetValue(propertyName, out c)) return c;
			if (propertyName == TintName()) return propertyName == "_TintColor" ? new Color(0.5f, 0.5f, 0.5f, 0.5f) : Color.white;
			return Color.clear;
		}
		public void SetColor(string propertyName, Color color) { m_colors[propertyName] = color; }
		public Texture GetTexture(string propertyName) { Texture t; return m_textures.TryGetValue(propertyName, out t) ? t : null; }
		public void SetTexture(string propertyName, Texture texture) { m_textures[propertyName] = texture; }
		public Vector2 GetTextureOffset(string propertyName) { Vector2 v; return m_offsets.TryGetValue(propertyName, out v) ? v : Vector2.zero; }
		public void SetTextureOffset(string propertyName, Vector2 offset) { m_offsets[propertyName] = offset; }
		public Vector2 GetTextureScale(string propertyName) { Vector2 v; return m_scales.TryGetValue(propertyName, out v) ? v : Vector2.one; }
		public void SetTextureScale(string propertyName, Vector2 scale) { m_scales[propertyName] = scale; }
		public bool SetPass(int pass) { return true; }
	}

	public sealed class Shader : Object
	{
		static readonly Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();

		Shader() { }

		/// <summary>Stand-in: every shader the game names is in the build; one object per name.</summary>
		public static Shader Find(string name)
		{
			Shader s;
			if (!s_shaders.TryGetValue(name, out s)) s_shaders[name] = s = new Shader { name = name };
			return s;
		}
		public static void SetGlobalColor(string propertyName, Color color) { }
		public static void SetGlobalFloat(string propertyName, float value) { }
	}
}
