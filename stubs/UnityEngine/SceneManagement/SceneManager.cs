// Stand-in of Unity (UnityEngine.SceneManagement): scenes have no files here. Loading a scene (at the end of the frame, or two
// frames later for an async load) destroys the root objects that are not kept (DontDestroyOnLoad), makes the new scene active
// and raises sceneLoaded; the host fills the scene's roots from that event, which is Unity's part. A scene that a loaded asset bundle
// holds is filled from the bundle before sceneLoaded (see WWW.cs).
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single = 0, Additive = 1 }

	public struct Scene : IEquatable<Scene>
	{
		internal int m_Handle;
		internal string m_Name;
		public string name { get { return m_Name; } }
		public int buildIndex { get { return SceneManager.BuildIndexOf(m_Name); } }
		public GameObject[] GetRootGameObjects()
		{
			List<GameObject> l = new List<GameObject>();
			foreach (GameObject go in Engine.LiveObjects())
				if (go.transform.parent == null && go.m_Scene.m_Handle == m_Handle) l.Add(go);
			return l.ToArray();
		}
		public bool Equals(Scene o) { return m_Handle == o.m_Handle; }
		public override bool Equals(object o) { return o is Scene s && Equals(s); }
		public override int GetHashCode() { return m_Handle; }
	}

	public static class SceneManager
	{
		static int ms_NextHandle = 2;
		static readonly List<Scene> ms_Loaded = new List<Scene>();
		static Scene ms_Active;
		internal static readonly Scene DontDestroyOnLoadScene = new Scene { m_Handle = 1, m_Name = "DontDestroyOnLoad" };
		/// <summary>The scenes of the build, in order (their index is buildIndex); the host sets it.</summary>
		public static readonly List<string> BuildScenes = new List<string>();

		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

		static SceneManager() { Reset(); }
		internal static void Reset()
		{
			ms_Loaded.Clear();
			ms_Active = new Scene { m_Handle = ms_NextHandle++, m_Name = "Boot" };
			ms_Loaded.Add(ms_Active);
		}
		internal static int BuildIndexOf(string i_Name) { return BuildScenes.IndexOf(i_Name); }
		public static Scene GetActiveScene() { return ms_Active; }

		static string NameOf(int i_BuildIndex) { return i_BuildIndex >= 0 && i_BuildIndex < BuildScenes.Count ? BuildScenes[i_BuildIndex] : "Scene" + i_BuildIndex; }
		public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
		public static void LoadScene(int sceneBuildIndex) { LoadScene(NameOf(sceneBuildIndex), LoadSceneMode.Single); }
		public static void LoadScene(string sceneName, LoadSceneMode mode) { Engine.AtEndOfFrame(() => Load(sceneName, mode)); }
		public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			// The scene reads over two frames (progress 0.45, then 0.9) and activates at the end of the next one.
			AsyncOperation op = new AsyncOperation();
			void TryFinish()
			{
				if (op.m_Progress < 0.9f) { op.m_Progress = Mathf.Min(0.9f, op.m_Progress + 0.45f); Engine.AtEndOfFrame(TryFinish); return; }
				Load(sceneName, mode);
				op.Complete();
			}
			Engine.AtEndOfFrame(TryFinish);
			return op;
		}

		static void Unload(Scene s)
		{
			foreach (GameObject go in s.GetRootGameObjects()) Engine.DestroyNow(go);
			ms_Loaded.Remove(s);
		}

		static void Load(string i_Name, LoadSceneMode i_Mode)
		{
			Scene scene = new Scene { m_Handle = ms_NextHandle++, m_Name = i_Name };
			if (i_Mode == LoadSceneMode.Single)
			{
				foreach (Scene s in ms_Loaded.ToArray()) Unload(s);
				Resources.UnloadUnusedAssets();
			}
			ms_Loaded.Add(scene);
			if (i_Mode == LoadSceneMode.Single)
			{
				ms_Active = scene;
				Time.LevelLoaded();
			}
			AssetBundle.FillScene(scene);
			sceneLoaded?.Invoke(scene, i_Mode);
		}
	}
}
