// Stand-in for Unity's engine (UnityEngine): plain replacement, not Unity's code.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	// Keeps its arrays; computes per-vertex normals and the bounding box.
	public class Mesh : Object
	{
		public Vector3[] vertices { get; set; }
		public int[] triangles { get; set; }
		public Vector2[] uv { get; set; }
		public Vector3[] normals { get; private set; }
		public Vector3 boundsMin { get; private set; }
		public Vector3 boundsMax { get; private set; }

		public void RecalculateNormals()
		{
			Vector3[] n = new Vector3[vertices.Length];
			for (int i = 0; i + 2 < triangles.Length; i += 3)
			{
				Vector3 a = vertices[triangles[i]], e1 = vertices[triangles[i + 1]] - a, e2 = vertices[triangles[i + 2]] - a;
				Vector3 f = new Vector3(e1.y * e2.z - e1.z * e2.y, e1.z * e2.x - e1.x * e2.z, e1.x * e2.y - e1.y * e2.x);
				for (int k = 0; k < 3; k++)
					n[triangles[i + k]] += f;
			}
			for (int i = 0; i < n.Length; i++)
				n[i].Normalize();
			normals = n;
		}

		public void RecalculateBounds()
		{
			Vector3 lo = vertices.Length > 0 ? vertices[0] : Vector3.zero, hi = lo;
			foreach (Vector3 v in vertices)
			{
				lo = new Vector3(Math.Min(lo.x, v.x), Math.Min(lo.y, v.y), Math.Min(lo.z, v.z));
				hi = new Vector3(Math.Max(hi.x, v.x), Math.Max(hi.y, v.y), Math.Max(hi.z, v.z));
			}
			boundsMin = lo;
			boundsMax = hi;
		}
	}

	public class MeshFilter : Component
	{
		public Mesh mesh { get; set; }
		public Mesh sharedMesh { get { return mesh; } set { mesh = value; } }
	}

	public class Renderer : Component
	{
		Material[] mats;

		// One default material, created on first use; the host may set several.
		public Material[] materials
		{
			get { return mats ??= new[] { new Material(Shader.Find("Diffuse")) }; }
			set { mats = value; }
		}

		/// <summary>
		/// Returns the stored material itself. Unity's getter instead clones the shared material on
		/// first read, so that changes touch only this renderer.
		/// </summary>
		public Material material
		{
			get { return materials[0]; }
			set { materials[0] = value; }
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	// Colours and textures by name ("_Color" is color, "_MainTex" is mainTexture); floats are not kept: nothing reads them.
	public class Material : Object
	{
		Dictionary<string, Color> colors = new Dictionary<string, Color> { ["_Color"] = Color.white };
		Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

		public Shader shader { get; set; }
		public Vector2 mainTextureOffset { get; set; }

		public Material(Shader shader)
		{
			this.shader = shader;
		}

		public Material(string source)
		{
			int a = source.IndexOf('"') + 1;
			shader = new Shader { name = source.Substring(a, source.IndexOf('"', a) - a) };
		}

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

		public void SetColor(string name, Color c) { colors[name] = c; }
		public Color GetColor(string name) { return colors.GetValueOrDefault(name); }
		public void SetFloat(string name, float f) { }
		public void SetTexture(string name, Texture t) { textures[name] = t; }
		public Texture GetTexture(string name) { return textures.GetValueOrDefault(name); }

		public bool SetPass(int pass)
		{
			// Always true, and no pass is set up. In Unity, SetPass activates the pass for GL
			// drawing and may return false.
			return true;
		}
	}

	public class Shader : Object
	{
		static Dictionary<string, Shader> found = new Dictionary<string, Shader>();

		public static Shader Find(string name)
		{
			// Any name yields a shader, created and cached on first request. Unity's Shader.Find
			// returns null for a shader it cannot find.
			return found.TryGetValue(name, out Shader s) ? s : found[name] = new Shader { name = name };
		}

		/// <summary>
		/// Stores nothing. In Unity the vector becomes visible to every shader.
		/// </summary>
		public static void SetGlobalVector(string name, Vector4 v) { }
	}

	public class Texture : Object
	{
		public virtual int width { get; protected set; }
		public virtual int height { get; protected set; }
	}

	public enum TextureFormat
	{
		RGBA32 = 4,
		ARGB32 = 5
	}

	// Keeps its pixels row by row from the bottom (index y * width + x); Apply has nothing to upload.
	public class Texture2D : Texture
	{
		Color[] pixels;

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
			pixels = new Color[width * height];
		}

		/// <summary>
		/// The format and mipmap arguments are ignored, and the pixels are kept as Color whatever
		/// format is asked.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height)
		{
		}

		public Color GetPixel(int x, int y)
		{
			// Out-of-range coordinates are clamped to the edge here. In Unity they follow the
			// texture's wrap mode.
			return pixels[Math.Clamp(y, 0, height - 1) * width + Math.Clamp(x, 0, width - 1)];
		}

		public void SetPixel(int x, int y, Color c)
		{
			pixels[y * width + x] = c;
		}

		public Color[] GetPixels()
		{
			return (Color[])pixels.Clone();
		}

		public Color[] GetPixels(int x, int y, int w, int h)
		{
			Color[] block = new Color[w * h];
			for (int j = 0; j < h; j++)
				Array.Copy(pixels, (y + j) * width + x, block, j * w, w);
			return block;
		}

		public void SetPixels(Color[] colors)
		{
			colors.CopyTo(pixels, 0);
		}

		public void Apply()
		{
		}
	}

	// Plays for its duration of Time.time; shows nothing.
	public class MovieTexture : Texture
	{
		public float duration { get; }
		public AudioClip audioClip { get; set; }
		public bool isReadyToPlay { get { return true; } }
		float playedBefore, startedAt;
		bool running;

		public MovieTexture(float duration)
		{
			this.duration = duration;
		}

		float elapsed { get { return playedBefore + (running ? Time.time - startedAt : 0); } }
		public bool isPlaying { get { return running && elapsed < duration; } }

		public void Play()
		{
			if (elapsed >= duration)
				Stop();
			if (!running)
			{
				startedAt = Time.time;
				running = true;
			}
		}

		public void Pause()
		{
			playedBefore = elapsed;
			running = false;
		}

		public void Stop()
		{
			playedBefore = 0;
			running = false;
		}
	}

	public class Font : Object
	{
	}

	public class GLPrimitive
	{
		public int mode;
		public Color color;
		public bool ortho;
		public List<Vector3> vertices = new List<Vector3>();
	}

	// Draws nothing: records each primitive (mode, colour, vertices, ortho) on End.
	public static class GL
	{
		public const int LINES = 1;
		public const int TRIANGLES = 4;
		public const int QUADS = 7;
		public static List<GLPrimitive> Drawn = new List<GLPrimitive>();
		static GLPrimitive current;
		static Color color = UnityEngine.Color.white;
		static bool ortho;
		static Stack<bool> matrices = new Stack<bool>();

		public static void Begin(int mode) { current = new GLPrimitive { mode = mode, color = color, ortho = ortho }; }
		/// <summary>
		/// A primitive keeps one colour, so a colour set after its first vertex only affects later
		/// primitives. In Unity, GL.Color applies to each vertex that follows it.
		/// </summary>
		public static void Color(Color c) { color = c; if (current != null && current.vertices.Count == 0) current.color = c; }
		public static void Vertex(Vector3 v) { current.vertices.Add(v); }
		public static void End() { Drawn.Add(current); current = null; }
		public static void LoadOrtho() { ortho = true; }
		public static void PushMatrix() { matrices.Push(ortho); }
		public static void PopMatrix() { ortho = matrices.Pop(); }

		internal static void Reset()
		{
			Drawn.Clear();
			current = null;
			color = UnityEngine.Color.white;
			ortho = false;
			matrices.Clear();
		}
	}

	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;
		public static void DrawCube(Vector3 center, Vector3 size) { }
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawSphere(Vector3 center, float radius) { }
	}

	public struct Keyframe
	{
		public float time, value;

		public Keyframe(float time, float value)
		{
			this.time = time;
			this.value = value;
		}
	}

	// Linear between keys (given in time order), flat outside them.
	public class AnimationCurve
	{
		public Keyframe[] keys { get; set; }

		public AnimationCurve(params Keyframe[] keys)
		{
			this.keys = keys;
		}

		public float Evaluate(float t)
		{
			if (keys.Length == 0)
				return 0;
			if (t <= keys[0].time)
				return keys[0].value;
			for (int i = 1; i < keys.Length; i++)
				if (t < keys[i].time)
				{
					Keyframe a = keys[i - 1], b = keys[i];
					return a.value + (b.value - a.value) * (t - a.time) / (b.time - a.time);
				}
			return keys[keys.Length - 1].value;
		}
	}

	public class NetworkView : Behaviour
	{
	}
}
