// Stand-in for UnityEngine.Texture and Texture2D (Unity 4 API): a blank texture; LoadImage checks for
// the size in a PNG or JPEG header (the picture itself is not decoded).
namespace UnityEngine
{
	public class Texture : Object { }

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { }

		/// <summary>True for PNG or JPEG data with a size in its header; other data gives false.</summary>
		public bool LoadImage(byte[] data)
		{
			int w, h;
			return ImageSize(data, out w, out h);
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
