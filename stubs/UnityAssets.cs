// Stand-in for the game engine's assets and loading (UnityEngine): textures (PNG, JPEG and BMP
// decoded with the StbImageSharp package), cubemaps, materials, shaders, and WWW reading file://
// and http(s) addresses. Only the members that the viewer calls.
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using StbImageSharp;

namespace UnityEngine
{
	public enum TextureFormat { RGBA32 }

	public enum CubemapFace { PositiveX, NegativeX, PositiveY, NegativeY, PositiveZ, NegativeZ }

	public class Texture : Object
	{
		protected int w, h;
		public int width { get { return w; } }
		public int height { get { return h; } }

		// The engine uploads the pixels set so far to the graphics card; here a draw reads them
		// where they are.
		public void Apply() { }
	}

	public class Texture2D : Texture
	{
		Color[] pixels;

		public Texture2D(int width, int height)
		{
			w = width;
			h = height;
			pixels = new Color[width * height];
		}

		public void SetPixel(int x, int y, Color color) { pixels[y * w + x] = color; }
		public Color[] GetPixels() { return (Color[])pixels.Clone(); }

		// Filtered colour at normalised coordinates, pixel centres at (i + 0.5) / size; repeats
		// beyond the edges, the engine's default wrap mode.
		public Color GetPixelBilinear(float u, float v)
		{
			float fx = u * w - 0.5f, fy = v * h - 0.5f;
			int x0 = (int)Math.Floor(fx), y0 = (int)Math.Floor(fy);
			float tx = fx - x0, ty = fy - y0;
			return Lerp(Lerp(Texel(x0, y0), Texel(x0 + 1, y0), tx), Lerp(Texel(x0, y0 + 1), Texel(x0 + 1, y0 + 1), tx), ty);
		}

		Color Texel(int x, int y) { return pixels[((y % h + h) % h) * w + (x % w + w) % w]; }

		static Color Lerp(Color a, Color b, float t)
		{
			return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
		}

		// Decodes PNG, JPEG or BMP bytes into this texture; false when they are no image.
		public bool LoadImage(byte[] data)
		{
			ImageResult img;
			try
			{
				img = ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha);
			}
			catch (Exception)
			{
				return false;
			}
			w = img.Width;
			h = img.Height;
			pixels = new Color[w * h];
			// Rows are stored bottom first, as the engine stores them.
			for (int y = 0; y < h; y++)
				for (int x = 0; x < w; x++)
				{
					int i = ((h - 1 - y) * w + x) * 4;
					pixels[y * w + x] = new Color32(img.Data[i], img.Data[i + 1], img.Data[i + 2], img.Data[i + 3]);
				}
			return true;
		}
	}

	public class Cubemap : Texture
	{
		readonly Color[][] faces = new Color[6][];

		public Cubemap(int size, TextureFormat format, bool mipmap)
		{
			w = h = size;
			for (int i = 0; i < 6; i++) faces[i] = new Color[size * size];
		}

		public void SetPixels(Color[] colors, CubemapFace face)
		{
			if (colors.Length != w * h) throw new ArgumentException("Size of data to be filled was larger than the size of data in the texture");
			faces[(int)face] = (Color[])colors.Clone();
		}

		public Color[] GetPixels(CubemapFace face) { return (Color[])faces[(int)face].Clone(); }
	}

	public class Shader : Object
	{
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		public Shader shader;
		public Color color = Color.white;
		readonly System.Collections.Generic.Dictionary<string, Texture> textures = new System.Collections.Generic.Dictionary<string, Texture>();

		public Material(Shader shader) { this.shader = shader; }

		public Material(Material source)
		{
			shader = source.shader;
			color = source.color;
			name = source.name;
			foreach (var t in source.textures) textures[t.Key] = t.Value;
		}

		public Texture mainTexture
		{
			get { return GetTexture("_MainTex"); }
			set { SetTexture("_MainTex", value); }
		}

		public void SetTexture(string propertyName, Texture texture) { textures[propertyName] = texture; }

		public Texture GetTexture(string propertyName)
		{
			Texture t;
			return textures.TryGetValue(propertyName, out t) ? t : null;
		}
	}

	// Reads the whole address when made, so it is done at once; `error` is set when it can't.
	public class WWW : IDisposable
	{
		public readonly string url;
		public byte[] bytes;
		public string error;

		public WWW(string url)
		{
			this.url = url;
			try
			{
				if (url.ToLower().StartsWith("http://") || url.ToLower().StartsWith("https://"))
				{
					using (HttpClient client = new HttpClient())
						bytes = client.GetByteArrayAsync(url).GetAwaiter().GetResult();
				}
				else
				{
					string path = url.StartsWith("file://") ? url.Substring(7) : url;
					bytes = File.ReadAllBytes(path);
				}
			}
			catch (Exception e)
			{
				error = e.Message;
				bytes = null;
			}
		}

		public float progress { get { return 1f; } }

		// A new texture from the bytes, named after the address's file.
		public Texture2D texture
		{
			get
			{
				Texture2D t = new Texture2D(2, 2);
				if (bytes == null || !t.LoadImage(bytes)) throw new InvalidOperationException("not an image: " + url);
				t.name = url.Split('/', '\\').Last();
				return t;
			}
		}

		public void Dispose() { }

		public static string UnEscapeURL(string s, Encoding e) { return System.Web.HttpUtility.UrlDecode(s, e); }
		public static string UnEscapeURL(string s) { return UnEscapeURL(s, Encoding.UTF8); }
	}
}
