// Plain stand-in for the Unity engine: cameras with perspective projection, and renderers, lights,
// particle emitters, materials, textures and audio that hold their values and draw or play nothing.
// Camera.Render fills a target texture with the background colour; EncodeToPNG writes a real PNG.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	/// <summary>
	/// Cameras only do the projection maths, using field of view, aspect and their transform. A
	/// render target holds a single colour, and ReadPixels copies that colour into every pixel of
	/// the area it reads.
	/// </summary>
	public class Camera : Behaviour
	{
		public float fieldOfView = 60f, depth, nearClipPlane = 0.3f;
		public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
		public RenderTexture targetTexture;
		public float fov { get { return fieldOfView; } set { fieldOfView = value; } }

		public static Camera main
		{
			get
			{
				foreach (var c in Engine.cameras)
					if (c.isActiveAndEnabled && c.gameObject.tag == "MainCamera") return c;
				return null;
			}
		}

		float pixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
		float pixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }
		public float aspect { get { return pixelWidth / pixelHeight; } }
		float tanHalf { get { return Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); } }

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float d = Mathf.Abs(p.z) < 1e-6f ? 1e-6f : p.z;
			return new Vector3(0.5f + p.x / (d * tanHalf * aspect) * 0.5f, 0.5f + p.y / (d * tanHalf) * 0.5f, p.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			var local = new Vector3((v.x * 2f - 1f) * tanHalf * aspect * v.z, (v.y * 2f - 1f) * tanHalf * v.z, v.z);
			return transform.position + transform.rotation * local;
		}
		public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }
		public Vector3 ViewportToScreenPoint(Vector3 v) { return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z); }
		public Vector3 ScreenToWorldPoint(Vector3 s) { return ViewportToWorldPoint(new Vector3(s.x / pixelWidth, s.y / pixelHeight, s.z)); }
		public Ray ScreenPointToRay(Vector3 s)
		{
			Vector3 near = ScreenToWorldPoint(new Vector3(s.x, s.y, nearClipPlane));
			return new Ray(near, near - transform.position);
		}
		public void Render()
		{
			// Unity draws the scene into the target texture. Here only the background colour is
			// stored, so no object ever shows up in a capture.
			if (targetTexture != null) targetTexture.fill = backgroundColor;
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		[SerializeField] Material mat;
		[NonSerialized] bool ownMaterial;
		/// Like Unity, the first read makes this renderer its own copy of a shared material.
		public Material material
		{
			get
			{
				if (mat != null && !ownMaterial) { mat = new Material(mat); ownMaterial = true; }
				return mat;
			}
			set { mat = value; ownMaterial = false; }
		}
	}

	public class LineRenderer : Renderer
	{
		public bool useWorldSpace = true;
		/// <summary>
		/// These three methods are empty, so vertex counts, positions and widths are thrown away.
		/// Unity's LineRenderer keeps and draws them.
		/// </summary>
		public void SetVertexCount(int count) { }
		public void SetPosition(int index, Vector3 position) { }
		public void SetWidth(float start, float end) { }
	}

	public class Material : Object
	{
		Dictionary<string, Color> colors = new Dictionary<string, Color>();
		Dictionary<string, float> floats = new Dictionary<string, float>();
		public Vector2 mainTextureScale = new Vector2(1, 1), mainTextureOffset;

		public Material(string name) { this.name = name; }
		public Material(Material source)
		{
			name = source.name + " (Instance)";
			colors = new Dictionary<string, Color>(source.colors);
			floats = new Dictionary<string, float>(source.floats);
			mainTextureScale = source.mainTextureScale;
			mainTextureOffset = source.mainTextureOffset;
		}
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Color GetColor(string propertyName) { return colors.TryGetValue(propertyName, out var c) ? c : Color.clear; }
		public void SetColor(string propertyName, Color color) { colors[propertyName] = color; }
		public void SetFloat(string propertyName, float value) { floats[propertyName] = value; }
	}

	public class Light : Behaviour
	{
		public float intensity = 1f;
		public Color color = Color.white;
	}

	public class ParticleEmitter : Component
	{
		[SerializeField] float minEmit = 10, maxEmit = 10, minSz = 0.1f, maxSz = 0.1f, minEn = 3, maxEn = 3, angular, rndAngular;
		public float minEmission { get { return minEmit; } set { minEmit = value; } }
		public float maxEmission { get { return maxEmit; } set { maxEmit = value; } }
		public float minSize { get { return minSz; } set { minSz = value; } }
		public float maxSize { get { return maxSz; } set { maxSz = value; } }
		public float minEnergy { get { return minEn; } set { minEn = value; } }
		public float maxEnergy { get { return maxEn; } set { maxEn = value; } }
		public float angularVelocity { get { return angular; } set { angular = value; } }
		public float rndAngularVelocity { get { return rndAngular; } set { rndAngular = value; } }
		public int particleCount { get; private set; }
		/// <summary>
		/// Emit only adds to particleCount, and no particles are created or moved. Unity's legacy
		/// emitter spawns actual particles.
		/// </summary>
		public void Emit() { particleCount += Mathf.RoundToInt(Random.Range(minEmit, maxEmit)); }
		public void ClearParticles() { particleCount = 0; }
	}

	public class ParticleAnimator : Component
	{
		public float sizeGrow;
	}

	public static class RenderSettings
	{
		public static Color fogColor = Color.gray;
		public static Material skybox = new Material("Default-Skybox");
	}

	public static class Gizmos
	{
		public static Color color { get; set; }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawCube(Vector3 center, Vector3 size) { }
		public static void DrawIcon(Vector3 center, string name) { }
	}

	public enum TextureFormat { RGB24, RGBA32 }

	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active;
		internal Color fill = Color.black;
		public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
	}

	public class Texture2D : Texture
	{
		byte[] rgba;
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.width = width;
			this.height = height;
			rgba = new byte[width * height * 4];
		}

		/// Copies from the active render texture, which holds the colour its camera rendered.
		public void ReadPixels(Rect source, int destX, int destY)
		{
			Color c = RenderTexture.active != null ? RenderTexture.active.fill : Color.black;
			for (int y = 0; y < (int)source.height && destY + y < height; y++)
				for (int x = 0; x < (int)source.width && destX + x < width; x++)
				{
					int i = ((destY + y) * width + destX + x) * 4;
					rgba[i] = (byte)(Mathf.Clamp01(c.r) * 255); rgba[i + 1] = (byte)(Mathf.Clamp01(c.g) * 255);
					rgba[i + 2] = (byte)(Mathf.Clamp01(c.b) * 255); rgba[i + 3] = (byte)(Mathf.Clamp01(c.a) * 255);
				}
		}

		public byte[] EncodeToPNG()
		{
			var raw = new MemoryStream();
			for (int y = height - 1; y >= 0; y--)
			{
				raw.WriteByte(0);
				raw.Write(rgba, y * width * 4, width * 4);
			}
			var packed = new MemoryStream();
			using (var z = new ZLibStream(packed, CompressionLevel.Fastest, true)) raw.WriteTo(z);
			var png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			var header = new byte[13];
			BigEndian(header, 0, (uint)width);
			BigEndian(header, 4, (uint)height);
			header[8] = 8; header[9] = 6;
			Chunk(png, "IHDR", header);
			Chunk(png, "IDAT", packed.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void BigEndian(byte[] b, int at, uint v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }

		static void Chunk(Stream s, string type, byte[] data)
		{
			var head = new byte[8];
			BigEndian(head, 0, (uint)data.Length);
			for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
			s.Write(head, 0, 8);
			s.Write(data, 0, data.Length);
			uint crc = 0xFFFFFFFF;
			for (int i = 4; i < 8 + data.Length; i++)
			{
				crc ^= i < 8 ? head[i] : data[i - 8];
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			var tail = new byte[4];
			BigEndian(tail, 0, ~crc);
			s.Write(tail, 0, 4);
		}
	}

	public class AudioClip : Object
	{
		public float length { get; private set; }
		public AudioClip(string name, float length) { this.name = name; this.length = length; }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f, pitch = 1f, minDistance = 1f, maxDistance = 500f;
		public bool loop;
		/// <summary>
		/// Play is empty, so nothing is heard and no playing state is set. Unity starts playing the
		/// clip.
		/// </summary>
		public void Play() { }
	}

	public class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
	}
}
