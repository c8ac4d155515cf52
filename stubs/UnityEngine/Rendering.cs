// Stand-in of Unity's rendering (UnityEngine.Camera, Renderer, Material, Shader, Texture, Sprite, ParticleSystem, LineRenderer,
// Gizmos, GUIStyle): state only, except that Camera maps screen and world points with a simple perspective model.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, Depth = 3, Nothing = 4 }
	[Flags] public enum DepthTextureMode { None = 0, Depth = 1 }
	public enum RenderTextureFormat { Depth = 1 }

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public bool orthographic;
		public float orthographicSize = 5f;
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
		public float aspect { get { return (float)pixelWidth / pixelHeight; } }
		/// <summary>
		/// Always the full screen size: this ignores rect and targetTexture, whereas Unity's
		/// pixelWidth and pixelHeight follow the viewport rect or the target texture.
		/// </summary>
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
	}

	public class Shader : Object
	{
		/// <summary>
		/// Always returns a new shader with the given name, even for a name that matches no shader;
		/// Unity returns null then.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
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
		public void SetTexture(string name, Texture value) { m_Props[name] = value; }
		public Texture GetTexture(string name) { return m_Props.TryGetValue(name, out object v) ? (Texture)v : null; }
	}

	public class Texture : Object
	{
		public int width = 64, height = 64;
	}

	public class RenderTexture : Texture
	{
		public int depth;
		public RenderTextureFormat format;
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format) { this.width = width; this.height = height; this.depth = depth; this.format = format; }
		internal RenderTexture() { }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		internal Texture2D() { }
		/// <summary>Keeps the bytes as they are: a stand-in decodes no image format.</summary>
		public bool LoadImage(byte[] data) { m_Bytes = data; return data != null && data.Length > 0; }
		byte[] m_Bytes;
	}

	public class Sprite : Object
	{
		public Rect rect;
	}

	public class Renderer : Component
	{
		public Material[] m_Materials = new Material[] { new Material() };
		/// <summary>
		/// Returns the stored material itself, so changes reach every holder of it; Unity instead
		/// instantiates a copy for this renderer on first access.
		/// </summary>
		public Material material { get { return m_Materials.Length > 0 ? m_Materials[0] : null; } set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; } }
		public Material[] materials { get { return m_Materials; } set { m_Materials = value ?? new Material[0]; } }
	}

	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }

	public class LineRenderer : Renderer
	{
		public Vector3[] m_Positions = new Vector3[0];
		public void SetPosition(int index, Vector3 position) { m_Positions[index] = position; }
	}

	public class ParticleSystem : Component
	{
		public float m_Duration = 1f;
		public float m_StartLifetime = 1f;
		public bool m_Loop;
		public bool m_PlayOnAwake = true;
		public float m_StartSpeed = 5f;
		public bool m_EmissionEnabled = true;
		bool m_Playing;
		float m_Time;

		public struct EmissionModule
		{
			internal ParticleSystem m_System;
			public bool enabled { get { return m_System.m_EmissionEnabled; } set { m_System.m_EmissionEnabled = value; } }
		}
		public struct MainModule
		{
			internal ParticleSystem m_System;
			public bool loop { get { return m_System.m_Loop; } set { m_System.m_Loop = value; } }
			public bool playOnAwake { get { return m_System.m_PlayOnAwake; } set { m_System.m_PlayOnAwake = value; } }
		}

		public EmissionModule emission { get { return new EmissionModule { m_System = this }; } }
		public MainModule main { get { return new MainModule { m_System = this }; } }
		public bool enableEmission { get { return m_EmissionEnabled; } set { m_EmissionEnabled = value; } }
		public float duration { get { return m_Duration; } }
		public float startSpeed { get { return m_StartSpeed; } set { m_StartSpeed = value; } }
		public bool loop { get { return m_Loop; } set { m_Loop = value; } }
		public float time { get { return m_Time; } set { m_Time = value; } }
		public bool isPlaying { get { return m_Playing; } }
		/// <summary>
		/// Same as isPlaying, so it turns false as soon as Stop is called; Unity's IsAlive stays
		/// true until the remaining particles die.
		/// </summary>
		public bool IsAlive() { return m_Playing; }

		public void Play() { Play(true); }
		public void Play(bool withChildren) { m_Playing = true; m_Time = 0f; if (withChildren) foreach (ParticleSystem p in Children()) p.Play(false); }
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren) { m_Playing = false; if (withChildren) foreach (ParticleSystem p in Children()) p.Stop(false); }
		public void Clear() { Clear(true); }
		/// <summary>
		/// withChildren is ignored and no particles exist: only the time goes back to 0, whereas
		/// Unity clears the particles of this system and, by default, of its children.
		/// </summary>
		public void Clear(bool withChildren) { m_Time = 0f; }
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
		/// <summary>
		/// Both draw nothing here; Unity draws them in the Scene view when they are called from a
		/// gizmo callback.
		/// </summary>
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawSphere(Vector3 center, float radius) { }
	}

	public class GUIStyle
	{
		public GUIStyle() { }
	}
}
