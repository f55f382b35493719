// Stand-in for UnityEngine.Texture and Texture2D (Unity 4 API): a texture has a size and blank
// pixels that Get/SetPixel(s) read and write; LoadImage takes the size from a PNG or JPEG header
// (the picture itself is not decoded).
namespace UnityEngine
{
	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12, RGBA4444 = 13 }
	public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
	public enum TextureWrapMode { Repeat = 0, Clamp = 1 }

	public class Texture : Object
	{
		internal int m_width, m_height;
		public virtual int width { get { return m_width; } set { m_width = value; } }
		public virtual int height { get { return m_height; } set { m_height = value; } }
		public FilterMode filterMode = FilterMode.Bilinear;
		public TextureWrapMode wrapMode = TextureWrapMode.Repeat;
	}

	public class Texture2D : Texture
	{
		Color[] m_pixels;
		TextureFormat m_format;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			m_width = width; m_height = height; m_format = format;
		}

		public TextureFormat format { get { return m_format; } }

		Color[] Pixels { get { if (m_pixels == null || m_pixels.Length != m_width * m_height) m_pixels = new Color[m_width * m_height]; return m_pixels; } }
		int Index(int x, int y)
		{
			if (wrapMode == TextureWrapMode.Clamp) { x = Mathf.Clamp(x, 0, m_width - 1); y = Mathf.Clamp(y, 0, m_height - 1); }
			else { x = ((x % m_width) + m_width) % m_width; y = ((y % m_height) + m_height) % m_height; }
			return y * m_width + x;
		}

		public Color GetPixel(int x, int y) { return m_width == 0 || m_height == 0 ? Color.clear : Pixels[Index(x, y)]; }
		public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < m_width && y < m_height) Pixels[y * m_width + x] = color; }
		public Color[] GetPixels() { return (Color[])Pixels.Clone(); }
		public void SetPixels(Color[] colors) { if (colors.Length == m_width * m_height) m_pixels = (Color[])colors.Clone(); }
		public void Apply() { }
		public void Apply(bool updateMipmaps) { }
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }

		/// <summary>Takes the size from PNG or JPEG data and clears the pixels; other data gives false
		/// and leaves Unity's 8x8 "no image" size.</summary>
		public bool LoadImage(byte[] data)
		{
			int w, h;
			bool ok = ImageSize(data, out w, out h);
			if (!ok) { w = 8; h = 8; }
			m_width = w; m_height = h; m_pixels = null;
			return ok;
		}

		static bool ImageSize(byte[] d, out int w, out int h)
		{
			w = h = 0;
			if (d == null) return false;
			if (d.Length >= 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
			{
				w = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
				h = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
				return w > 0 && h > 0;
			}
			if (d.Length < 4 || d[0] != 0xFF || d[1] != 0xD8) return false;
			for (int i = 2; i + 8 < d.Length;)
			{
				if (d[i] != 0xFF) return false;
				int marker = d[i + 1], len = (d[i + 2] << 8) | d[i + 3];
				if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
				{
					h = (d[i + 5] << 8) | d[i + 6];
					w = (d[i + 7] << 8) | d[i + 8];
					return w > 0 && h > 0;
				}
				i += 2 + len;
			}
			return false;
		}
	}
}
