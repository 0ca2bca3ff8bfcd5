// Stand-in for UnityEngine.Texture, Texture2D and RenderTexture: textures hold real pixels (Color, row 0 at the
// bottom as in Unity); LoadImage decodes PNG/JPG with StbImageSharp, EncodeToPNG encodes with StbImageWriteSharp.
// RenderTexture is only a sized target: nothing is ever rendered into it.
using System.IO;

namespace UnityEngine
{
	public enum TextureFormat
	{
		Alpha8 = 1,
		ARGB4444 = 2,
		RGB24 = 3,
		RGBA32 = 4,
		ARGB32 = 5,
		RGB565 = 7,
		DXT1 = 10,
		DXT5 = 12,
		BGRA32 = 14
	}

	public enum TextureWrapMode
	{
		Repeat = 0,
		Clamp = 1
	}

	public class Texture : Object
	{
		public TextureWrapMode wrapMode = TextureWrapMode.Repeat;

		public virtual int width { get { return 0; } }
		public virtual int height { get { return 0; } }
	}

	public class Texture2D : Texture
	{
		private int w;
		private int h;
		private Color[] pixels;
		private TextureFormat fmt;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true)
		{
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			w = width;
			h = height;
			fmt = format;
			pixels = new Color[w * h];
		}

		public override int width { get { return w; } }
		public override int height { get { return h; } }
		public TextureFormat format { get { return fmt; } }

		private int Wrap(int v, int size)
		{
			if (wrapMode == TextureWrapMode.Clamp)
			{
				return Mathf.Clamp(v, 0, size - 1);
			}
			v %= size;
			return v < 0 ? v + size : v;
		}

		public Color GetPixel(int x, int y)
		{
			return pixels[Wrap(y, h) * w + Wrap(x, w)];
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (x >= 0 && y >= 0 && x < w && y < h)
			{
				pixels[y * w + x] = color;
			}
		}

		/// <summary>Bilinear sample at normalized coordinates (0..1 spans the texture, texel centres at half steps).</summary>
		public Color GetPixelBilinear(float u, float v)
		{
			float fx = u * w - 0.5f;
			float fy = v * h - 0.5f;
			int x0 = Mathf.FloorToInt(fx);
			int y0 = Mathf.FloorToInt(fy);
			float tx = fx - x0;
			float ty = fy - y0;
			Color bottom = Color.Lerp(GetPixel(x0, y0), GetPixel(x0 + 1, y0), tx);
			Color top = Color.Lerp(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), tx);
			return Color.Lerp(bottom, top, ty);
		}

		public Color[] GetPixels()
		{
			return (Color[])pixels.Clone();
		}

		public void SetPixels(Color[] colors)
		{
			SetPixels(colors, 0);
		}

		public void SetPixels(Color[] colors, int miplevel)
		{
			System.Array.Copy(colors, pixels, System.Math.Min(colors.Length, pixels.Length));
		}

		/// <summary>Uploads to the GPU in Unity; the pixels here are always current, so nothing to do.</summary>
		public void Apply()
		{
		}

		/// <summary>Replaces size and contents with a decoded PNG or JPG; false (and unchanged) for bad data.</summary>
		public bool LoadImage(byte[] data)
		{
			StbImageSharp.ImageResult image;
			try
			{
				image = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
			}
			catch (System.Exception)
			{
				return false;
			}
			if (image == null)
			{
				return false;
			}
			w = image.Width;
			h = image.Height;
			fmt = TextureFormat.ARGB32;
			pixels = new Color[w * h];
			byte[] d = image.Data;
			for (int y = 0; y < h; y++)
			{
				// the file's first row is the top of the picture; Unity's row 0 is the bottom
				int src = (h - 1 - y) * w * 4;
				for (int x = 0; x < w; x++, src += 4)
				{
					pixels[y * w + x] = new Color32(d[src], d[src + 1], d[src + 2], d[src + 3]);
				}
			}
			return true;
		}

		public byte[] EncodeToPNG()
		{
			byte[] d = new byte[w * h * 4];
			for (int y = 0; y < h; y++)
			{
				int dst = (h - 1 - y) * w * 4;
				for (int x = 0; x < w; x++, dst += 4)
				{
					Color32 c = pixels[y * w + x];
					d[dst] = c.r;
					d[dst + 1] = c.g;
					d[dst + 2] = c.b;
					d[dst + 3] = c.a;
				}
			}
			using (MemoryStream stream = new MemoryStream())
			{
				new StbImageWriteSharp.ImageWriter().WritePng(d, w, h, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
				return stream.ToArray();
			}
		}
	}

	public class RenderTexture : Texture
	{
		private int w;
		private int h;
		public int depth;

		/// <summary>The render target that reads go to; only stored here.</summary>
		public static RenderTexture active;

		public RenderTexture(int width, int height, int depth)
		{
			w = width;
			h = height;
			this.depth = depth;
		}

		public override int width { get { return w; } }
		public override int height { get { return h; } }

		/// <summary>Allocates the target on the GPU in Unity; nothing to allocate here.</summary>
		public bool Create()
		{
			return true;
		}
	}
}
