// Stand-in of Unity's rendering (UnityEngine.Camera, Renderer, Material, Shader, Texture, Sprite, Mesh, ParticleSystem, LineRenderer,
// Gizmos, GUIStyle, Font): state only, except that Camera maps screen and world points with a simple perspective model.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }
	[Flags] public enum DepthTextureMode { None = 0, Depth = 1, DepthNormals = 2, MotionVectors = 4 }
	public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Default = 7 }

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public bool orthographic;
		public float orthographicSize = 5f;
		public float depth;
		public int cullingMask = -1;
		public Color backgroundColor = Color.black;
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public Rect rect = new Rect(0f, 0f, 1f, 1f);
		public DepthTextureMode depthTextureMode;
		public RenderTexture targetTexture;

		/// <summary>The first enabled camera tagged MainCamera.</summary>
		public static Camera main
		{
			get
			{
				foreach (Object o in Engine.FindObjects(typeof(Camera), false))
					if (((Camera)o).enabled && ((Camera)o).CompareTag("MainCamera")) return (Camera)o;
				return null;
			}
		}
		public static Camera current { get { return main; } }
		public float aspect { get { return (float)pixelWidth / pixelHeight; } }
		public int pixelWidth { get { return Screen.width; } }
		public int pixelHeight { get { return Screen.height; } }

		float HalfHeightAt(float i_Depth) { return orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * i_Depth; }

		/// <summary>Screen pixels (x, y) and depth z in front of the camera to a world point.</summary>
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float h = HalfHeightAt(position.z), w = h * aspect;
			float nx = position.x / pixelWidth * 2f - 1f, ny = position.y / pixelHeight * 2f - 1f;
			return transform.TransformPoint(new Vector3(nx * w, ny * h, position.z));
		}
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float h = HalfHeightAt(p.z), w = h * aspect;
			if (Mathf.Abs(h) < 1E-6f) return new Vector3(pixelWidth * 0.5f, pixelHeight * 0.5f, p.z);
			return new Vector3((p.x / w + 1f) * 0.5f * pixelWidth, (p.y / h + 1f) * 0.5f * pixelHeight, p.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 position) { return ScreenToWorldPoint(new Vector3(position.x * pixelWidth, position.y * pixelHeight, position.z)); }
		public Vector3 WorldToViewportPoint(Vector3 position) { Vector3 s = WorldToScreenPoint(position); return new Vector3(s.x / pixelWidth, s.y / pixelHeight, s.z); }
		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 far = ScreenToWorldPoint(new Vector3(position.x, position.y, 1f));
			Vector3 origin = orthographic ? ScreenToWorldPoint(new Vector3(position.x, position.y, 0f)) : transform.position;
			return new Ray(origin, far - origin);
		}
	}

	public class Shader : Object
	{
		public static Shader Find(string name) { return new Shader { name = name }; }
		public static int PropertyToID(string name) { return Animator.StringToHash(name); }
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> m_Props = new Dictionary<string, object>();
		public Shader shader;
		public int renderQueue = 2000;
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) { shader = source.shader; name = source.name; renderQueue = source.renderQueue; foreach (KeyValuePair<string, object> kv in source.m_Props) m_Props[kv.Key] = kv.Value; }
		internal Material() { }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public void SetColor(string name, Color value) { m_Props[name] = value; }
		public Color GetColor(string name) { return m_Props.TryGetValue(name, out object v) ? (Color)v : Color.white; }
		public void SetFloat(string name, float value) { m_Props[name] = value; }
		public void SetFloat(int id, float value) { m_Props[id.ToString()] = value; }
		public float GetFloat(string name) { return m_Props.TryGetValue(name, out object v) ? (float)v : 0f; }
		public void SetInt(string name, int value) { m_Props[name] = (float)value; }
		public void SetTexture(string name, Texture value) { m_Props[name] = value; }
		public Texture GetTexture(string name) { return m_Props.TryGetValue(name, out object v) ? (Texture)v : null; }
		public void SetVector(string name, Vector4 value) { m_Props[name] = value; }
		public void SetTextureOffset(string name, Vector2 value) { m_Props[name + "_ST_Offset"] = value; }
		public Vector2 GetTextureOffset(string name) { return m_Props.TryGetValue(name + "_ST_Offset", out object v) ? (Vector2)v : Vector2.zero; }
		public bool HasProperty(string name) { return true; }
		public void EnableKeyword(string keyword) { m_Props["#" + keyword] = true; }
		public void DisableKeyword(string keyword) { m_Props.Remove("#" + keyword); }
	}

	public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
	public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	public class Texture : Object
	{
		public int width = 64, height = 64;
		public FilterMode filterMode;
	}

	public class RenderTexture : Texture
	{
		public int depth;
		public RenderTextureFormat format;
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format) { this.width = width; this.height = height; this.depth = depth; this.format = format; }
		internal RenderTexture() { }
		public bool Create() { return true; }
		public void Release() { }
	}

	public class Texture2D : Texture
	{
		Color[] m_Pixels;
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }
		internal Texture2D() { }
		Color[] Pixels { get { return m_Pixels = m_Pixels ?? new Color[width * height]; } }
		public void SetPixel(int x, int y, Color color) { Pixels[y * width + x] = color; }
		public Color GetPixel(int x, int y) { return Pixels[y * width + x]; }
		public void SetPixels(Color[] colors) { m_Pixels = (Color[])colors.Clone(); }
		public Color[] GetPixels() { return (Color[])Pixels.Clone(); }
		public void Apply() { }
		/// <summary>Keeps the bytes as they are: a stand-in decodes no image format.</summary>
		public bool LoadImage(byte[] data) { m_Bytes = data; return data != null && data.Length > 0; }
		public byte[] EncodeToPNG() { return m_Bytes ?? new byte[0]; }
		byte[] m_Bytes;
	}

	public class Sprite : Object
	{
		public Texture2D texture;
		public Rect rect;
		public Vector2 pivot;
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture != null ? texture.name : "" }; }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) { return Create(texture, rect, pivot); }
		public Bounds bounds { get { return new Bounds(Vector3.zero, new Vector3(rect.width / 100f, rect.height / 100f, 0f)); } }
	}

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public int[] triangles = new int[0];
		public Bounds bounds;
	}

	public class Font : Object { }

	public class MeshFilter : Component
	{
		public Mesh mesh;
		public Mesh sharedMesh;
	}

	public class Renderer : Component
	{
		public Material[] m_Materials = new Material[] { new Material() };
		public bool m_Enabled = true;
		public int sortingOrder;
		public string sortingLayerName = "Default";
		public bool receiveShadows = true;
		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		public bool isVisible { get { return m_Enabled && gameObject.activeInHierarchy; } }
		public Material material { get { return m_Materials.Length > 0 ? m_Materials[0] : null; } set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; } }
		public Material sharedMaterial { get { return material; } set { material = value; } }
		public Material[] materials { get { return m_Materials; } set { m_Materials = value ?? new Material[0]; } }
		public Material[] sharedMaterials { get { return m_Materials; } set { materials = value; } }
		public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
	}

	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh;
		public Transform rootBone;
		public Transform[] bones = new Transform[0];
		readonly Dictionary<int, float> m_Weights = new Dictionary<int, float>();
		public void SetBlendShapeWeight(int index, float value) { m_Weights[index] = value; }
		public float GetBlendShapeWeight(int index) { return m_Weights.TryGetValue(index, out float w) ? w : 0f; }
	}
	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
		public bool flipX, flipY;
	}
	public class TrailRenderer : Renderer
	{
		public float time = 5f;
		public bool emitting = true;
		public void Clear() { }
	}

	public class LineRenderer : Renderer
	{
		public Vector3[] m_Positions = new Vector3[0];
		public float startWidth = 1f, endWidth = 1f;
		public Color startColor = Color.white, endColor = Color.white;
		public bool useWorldSpace = true;
		public int positionCount { get { return m_Positions.Length; } set { Array.Resize(ref m_Positions, value); } }
		public void SetPosition(int index, Vector3 position) { m_Positions[index] = position; }
		public Vector3 GetPosition(int index) { return m_Positions[index]; }
		public void SetPositions(Vector3[] positions) { m_Positions = (Vector3[])positions.Clone(); }
		public void SetVertexCount(int count) { positionCount = count; }
		public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
	}

	public class ParticleSystem : Component
	{
		public float m_Duration = 1f;
		public float m_StartLifetime = 1f;
		public bool m_Loop;
		public bool m_PlayOnAwake = true;
		public float m_StartSpeed = 5f;
		public float m_EmissionRate = 10f;
		public bool m_EmissionEnabled = true;
		public Color m_StartColor = Color.white;
		public float m_StartSize = 1f;
		bool m_Playing;
		float m_Time;

		public struct EmissionModule
		{
			internal ParticleSystem m_System;
			public bool enabled { get { return m_System.m_EmissionEnabled; } set { m_System.m_EmissionEnabled = value; } }
			public MinMaxCurve rateOverTime { get { return new MinMaxCurve(m_System.m_EmissionRate); } set { m_System.m_EmissionRate = value.constant; } }
		}
		public struct MainModule
		{
			internal ParticleSystem m_System;
			public float duration { get { return m_System.m_Duration; } set { m_System.m_Duration = value; } }
			public bool loop { get { return m_System.m_Loop; } set { m_System.m_Loop = value; } }
			public MinMaxCurve startLifetime { get { return new MinMaxCurve(m_System.m_StartLifetime); } set { m_System.m_StartLifetime = value.constant; } }
			public MinMaxCurve startSpeed { get { return new MinMaxCurve(m_System.m_StartSpeed); } set { m_System.m_StartSpeed = value.constant; } }
			public MinMaxCurve startSize { get { return new MinMaxCurve(m_System.m_StartSize); } set { m_System.m_StartSize = value.constant; } }
			public MinMaxGradient startColor { get { return new MinMaxGradient(m_System.m_StartColor); } set { m_System.m_StartColor = value.color; } }
			public bool playOnAwake { get { return m_System.m_PlayOnAwake; } set { m_System.m_PlayOnAwake = value; } }
		}
		public struct MinMaxCurve
		{
			public float constant;
			public MinMaxCurve(float constant) { this.constant = constant; }
			public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
		}
		public struct MinMaxGradient
		{
			public Color color;
			public MinMaxGradient(Color color) { this.color = color; }
			public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
		}

		public EmissionModule emission { get { return new EmissionModule { m_System = this }; } }
		public MainModule main { get { return new MainModule { m_System = this }; } }
		public bool enableEmission { get { return m_EmissionEnabled; } set { m_EmissionEnabled = value; } }
		public float duration { get { return m_Duration; } }
		public float startLifetime { get { return m_StartLifetime; } set { m_StartLifetime = value; } }
		public float startSpeed { get { return m_StartSpeed; } set { m_StartSpeed = value; } }
		public float startSize { get { return m_StartSize; } set { m_StartSize = value; } }
		public Color startColor { get { return m_StartColor; } set { m_StartColor = value; } }
		public bool loop { get { return m_Loop; } set { m_Loop = value; } }
		public float time { get { return m_Time; } set { m_Time = value; } }
		public bool isPlaying { get { return m_Playing; } }
		public bool isStopped { get { return !m_Playing; } }
		public bool IsAlive() { return m_Playing; }
		public bool IsAlive(bool withChildren) { return m_Playing; }
		public int particleCount { get { return m_Playing && m_EmissionEnabled ? Mathf.Max(1, Mathf.RoundToInt(m_EmissionRate * Mathf.Min(m_Time, m_StartLifetime))) : 0; } }

		public void Play() { Play(true); }
		public void Play(bool withChildren) { m_Playing = true; m_Time = 0f; if (withChildren) foreach (ParticleSystem p in Children()) p.Play(false); }
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren) { m_Playing = false; if (withChildren) foreach (ParticleSystem p in Children()) p.Stop(false); }
		public void Pause() { m_Playing = false; }
		public void Clear() { Clear(true); }
		public void Clear(bool withChildren) { m_Time = 0f; }
		public void Simulate(float t) { m_Time += t; }
		public void Emit(int count) { }
		IEnumerable<ParticleSystem> Children() { foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true)) if (p != this) yield return p; }

		internal override void EngineAwake() { if (m_PlayOnAwake) Play(false); }
		internal override void EngineTick(float i_DeltaTime, float i_Unscaled)
		{
			if (!m_Playing) return;
			m_Time += i_DeltaTime;
			if (!m_Loop && m_Time >= m_Duration + m_StartLifetime) m_Playing = false;
		}
	}

	public static class Gizmos
	{
		public static Color color { get; set; }
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
		public static void DrawCube(Vector3 center, Vector3 size) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
	}

	public class GUIStyle
	{
		public int fontSize;
		public Color m_TextColor;
		public GUIStyle() { }
		public GUIStyle(GUIStyle other) { fontSize = other.fontSize; }
	}
}
