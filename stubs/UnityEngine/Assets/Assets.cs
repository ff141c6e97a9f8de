// Stand-in for Unity's asset types (not Unity's code): ScriptableObject, TextAsset, Texture,
// Texture2D, Sprite, Material, Shader, Mesh, AudioClip, RenderTexture and their kin. They hold
// their data (a texture its bytes and size); nothing is drawn.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance(Type type)
		{
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			so.name = "";
			HostLoop.InvokeMessage(so, "Awake", null);
			HostLoop.InvokeMessage(so, "OnEnable", null);
			return so;
		}
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
		public static ScriptableObject CreateInstance(string className)
		{
			foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
				foreach (var t in asm.GetTypes())
					if (t.Name == className && typeof(ScriptableObject).IsAssignableFrom(t)) return CreateInstance(t);
			return null;
		}
	}

	public class TextAsset : Object
	{
		byte[] m_Bytes;
		public TextAsset() : this("") { }
		public TextAsset(string text) { m_Bytes = Encoding.UTF8.GetBytes(text ?? ""); }
		internal TextAsset(byte[] bytes) { m_Bytes = bytes ?? new byte[0]; }
		public string text
		{
			get
			{
				int start = (m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF) ? 3 : 0;
				return Encoding.UTF8.GetString(m_Bytes, start, m_Bytes.Length - start);
			}
		}
		public byte[] bytes { get { return m_Bytes; } }
		public override string ToString() { return text; }
	}

	public enum TextureFormat
	{
		RGBA32 = 4, ARGB32 = 5, RGBA4444 = 13, ATC_RGBA8 = 36
	}
	public enum TextureWrapMode { Repeat = 0, Clamp = 1, Mirror = 2 }
	public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, Default = 7 }
	public enum RenderTextureReadWrite { Default = 0, Linear = 1 }

	public class Texture : Object
	{
		protected int m_Width = 2, m_Height = 2;
		public virtual int width { get { return m_Width; } set { m_Width = value; } }
		public virtual int height { get { return m_Height; } set { m_Height = value; } }
		public TextureWrapMode wrapMode { get; set; }
	}

	public sealed class Texture2D : Texture
	{
		Color32[] m_Pixels;
		byte[] m_Encoded;
		public TextureFormat format { get; private set; }

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) { Reset(width, height); this.format = format; }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear) : this(width, height, format, mipmap) { }

		void Reset(int w, int h)
		{
			m_Width = Math.Max(1, w); m_Height = Math.Max(1, h);
			m_Pixels = new Color32[m_Width * m_Height];
		}
		void Fill(Color32 c) { for (int i = 0; i < m_Pixels.Length; i++) m_Pixels[i] = c; }
		/// <summary>
		/// Apply does nothing in this stub, and neither do the other overloads, whereas Unity's
		/// Apply uploads the pixel changes to the GPU.
		/// </summary>
		public void Apply() { }
		public void Apply(bool updateMipmaps) { }
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }

		// Reads the size from a PNG or JPEG header; the pixels stay blank (nothing is drawn).
		public bool LoadImage(byte[] data) { return LoadImage(data, false); }
		public bool LoadImage(byte[] data, bool markNonReadable)
		{
			int w, h;
			if (!ImageSize.TryRead(data, out w, out h)) return false;
			Reset(w, h);
			m_Encoded = data;
			return true;
		}
	}

	static class ImageSize
	{
		public static bool TryRead(byte[] d, out int w, out int h)
		{
			w = h = 0;
			if (d == null || d.Length < 24) return false;
			if (d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
			{
				w = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
				h = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
				return w > 0 && h > 0;
			}
			if (d[0] == 0xFF && d[1] == 0xD8)
			{
				int i = 2;
				while (i + 9 < d.Length)
				{
					if (d[i] != 0xFF) { i++; continue; }
					byte m = d[i + 1];
					int len = (d[i + 2] << 8) | d[i + 3];
					if (m >= 0xC0 && m <= 0xC3)
					{
						h = (d[i + 5] << 8) | d[i + 6];
						w = (d[i + 7] << 8) | d[i + 8];
						return w > 0 && h > 0;
					}
					i += 2 + len;
				}
			}
			return false;
		}
	}

	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth) { m_Width = width; m_Height = height; this.depth = depth; }
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : this(width, height, depth) { this.format = format; }
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite) : this(width, height, depth) { this.format = format; }
		public int depth { get; set; }
		public RenderTextureFormat format { get; set; }
		public int antiAliasing { get; set; } = 1;
		public static RenderTexture active { get; set; }
		public bool Create() { return true; }
		public void Release() { }
	}

	public enum SpriteMeshType { }

	public sealed class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Vector2 pivot { get; private set; }
		public float pixelsPerUnit { get; private set; } = 100f;
		public Vector4 border { get; private set; }
		/// <summary>
		/// These bounds are always centred at the origin whatever the pivot, unlike Unity, where
		/// the pivot shifts a sprite's bounds.
		/// </summary>
		public Bounds bounds { get { return new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f)); } }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f); }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			return new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit, name = texture != null ? texture.name : "" };
		}
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType, Vector4 border)
		{
			var s = Create(texture, rect, pivot, pixelsPerUnit); s.border = border; return s;
		}
	}

	public sealed class Shader : Object
	{
		static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();
		/// <summary>
		/// Find never returns null here: any name, even one no shader has, gives a new Shader.
		/// Unity returns null for a name it cannot find.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
		/// <summary>
		/// This queue is fixed at 2000 for every shader, whereas Unity reads it from the shader
		/// itself.
		/// </summary>
		public int renderQueue { get { return 2000; } }
	}

	// Keeps the values set on it, by property name.
	public class Material : Object
	{
		readonly Dictionary<string, object> m_Props = new Dictionary<string, object>();
		readonly HashSet<string> m_Keywords = new HashSet<string>();
		public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
		public Material(Material source)
		{
			shader = source.shader; name = source.name; renderQueue = source.renderQueue;
			foreach (var p in source.m_Props) m_Props[p.Key] = p.Value;
			foreach (var k in source.m_Keywords) m_Keywords.Add(k);
		}
		public Material(string contents) { name = ""; }

		public Shader shader { get; set; }
		public int renderQueue { get; set; } = 2000;
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }

		T Get<T>(string n, T def) { object v; return m_Props.TryGetValue(n, out v) && v is T ? (T)v : def; }
		/// <summary>
		/// Integer IDs are stored under their own "#" keys, apart from names, so a value set by
		/// name is not found by ID. In Unity an ID from Shader.PropertyToID and its name reach the
		/// same property.
		/// </summary>
		static string N(int id) { return "#" + id; }
		public void SetColor(string name, Color value) { m_Props[name] = value; }
		public void SetColor(int nameID, Color value) { m_Props[N(nameID)] = value; }
		public Color GetColor(string name) { return Get(name, Color.white); }
		public Color GetColor(int nameID) { return Get(N(nameID), Color.white); }
		public void SetFloat(string name, float value) { m_Props[name] = value; }
		public void SetFloat(int nameID, float value) { m_Props[N(nameID)] = value; }
		public float GetFloat(string name) { return Get(name, 0f); }
		public float GetFloat(int nameID) { return Get(N(nameID), 0f); }
		public void SetInt(string name, int value) { m_Props[name] = (float)value; }
		public void SetInt(int nameID, int value) { m_Props[N(nameID)] = (float)value; }
		public int GetInt(string name) { return (int)Get(name, 0f); }
		public void SetVector(string name, Vector4 value) { m_Props[name] = value; }
		public void SetVector(int nameID, Vector4 value) { m_Props[N(nameID)] = value; }
		public void SetTexture(string name, Texture value) { m_Props[name] = value; }
		public void SetTexture(int nameID, Texture value) { m_Props[N(nameID)] = value; }
		public Texture GetTexture(string name) { return Get<Texture>(name, null); }
		public Texture GetTexture(int nameID) { return Get<Texture>(N(nameID), null); }
		public void SetTextureOffset(string name, Vector2 value) { m_Props[name + "#offset"] = value; }
		public Vector2 GetTextureOffset(string name) { return Get(name + "#offset", Vector2.zero); }
	}

	public sealed class Mesh : Object
	{
		public Mesh() { vertices = new Vector3[0]; triangles = new int[0]; uv = new Vector2[0]; colors = new Color[0]; normals = new Vector3[0]; colors32 = new Color32[0]; uv2 = new Vector2[0]; }
		public Vector3[] vertices { get; set; }
		public Vector3[] normals { get; set; }
		public Vector2[] uv { get; set; }
		public Vector2[] uv2 { get; set; }
		public Color[] colors { get; set; }
		public Color32[] colors32 { get; set; }
		public int[] triangles { get; set; }
		public Bounds bounds { get; set; }
		public void Clear() { Clear(true); }
		/// <summary>
		/// This ignores keepVertexLayout and leaves normals and uv2 as they were, whereas Unity's
		/// Clear empties all vertex data and indices.
		/// </summary>
		public void Clear(bool keepVertexLayout) { vertices = new Vector3[0]; triangles = new int[0]; uv = new Vector2[0]; colors = new Color[0]; colors32 = new Color32[0]; }
	}

	public sealed class AudioClip : Object
	{
		public float length { get; set; }
		public int samples { get; set; }
		public int channels { get; set; } = 2;
		public int frequency { get; set; } = 44100;
		public AudioDataLoadState loadState { get { return AudioDataLoadState.Loaded; } }
		/// <summary>
		/// Nothing is loaded or freed here, and loadState always reads Loaded, whereas Unity really
		/// loads and unloads the sample data.
		/// </summary>
		public bool LoadAudioData() { return true; }
		public bool UnloadAudioData() { return true; }
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) { return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, length = (float)lengthSamples / frequency }; }
	}
	public enum AudioDataLoadState { Unloaded = 0, Loading = 1, Loaded = 2, Failed = 3 }

	public sealed class RuntimeAnimatorController : Object
	{
	}

	public sealed class PhysicMaterial : Object { }
}
