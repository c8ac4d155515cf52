// Stand-in of Unity (UnityEngine.WWW, AssetBundle, AssetBundleManifest, Hash128): WWW makes real HTTP requests through HttpClient
// for http(s) URLs and reads local files for file paths, in the background. The network of the stand-in is fast: each frame
// first waits (10 s at most) for the requests made before it, so a request made in one frame is done in the next, never sooner;
// requests reach the server one at a time, in the order they were made.
// Asset bundles are made of the same JSON assets as Resources (see Resources.cs). A bundle is a folder, whose .json files (in
// subfolders too) are its assets, each named by its path in the folder without ".json"; or one JSON file (what an http URL or a
// file path that is a file gives): {"main": "<asset name>" (optional), "assets": {"<asset name>": <asset>, ...}}. LoadAsset takes
// the name or its last part, in any case; the main asset is the declared one, else the first by name. An asset "Scenes/<name>" is
// a scene (GetAllScenePaths gives "Assets/Scenes/<name>.unity"), a prefab: while its bundle is loaded, SceneManager loading the
// scene <name> puts a copy of it, under its own name, in that scene (Unity's part for a bundle's scene).
// The manifest bundle holds the asset "AssetBundleManifest": {"type": "UnityEngine.AssetBundleManifest", "fields": {"m_Bundles":
// [{"m_Name": "<bundle>", "m_Hash": "<hash>", "m_Dependencies": ["<bundle>", ...]}, ...]}}; a bundle named "<name>.<variant>" has a
// variant. A request's assetBundle is opened once and is loaded until Unload (then it is null and gives no assets).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient ms_Client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		readonly Task m_Task;
		bool m_Done;
		byte[] m_Bytes;
		string m_Error;
		string m_Folder;
		AssetBundle m_Bundle;
		bool m_BundleOpened;
		Dictionary<string, string> m_ResponseHeaders = new Dictionary<string, string>();
		public string url { get; private set; }

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			lock (ms_Pending)
			{
				m_Task = ms_Last.ContinueWith(_ => Fetch(url, postData, headers)).Unwrap();
				ms_Last = m_Task;
				ms_Pending.Add(this);
			}
		}

		static readonly List<WWW> ms_Pending = new List<WWW>();
		static Task ms_Last = Task.CompletedTask;
		internal static void WaitPending()
		{
			WWW[] pending;
			lock (ms_Pending) { pending = ms_Pending.ToArray(); ms_Pending.Clear(); }
			if (pending.Length > 0) try { Task.WaitAll(Array.ConvertAll(pending, w => w.m_Task), TimeSpan.FromSeconds(10)); } catch (AggregateException) { }
			foreach (WWW w in pending) if (w.m_Task.IsCompleted) w.m_Done = true; else lock (ms_Pending) ms_Pending.Add(w);
		}

		async Task Fetch(string i_Url, byte[] i_Post, Dictionary<string, string> i_Headers)
		{
			try
			{
				if (!i_Url.StartsWith("http://") && !i_Url.StartsWith("https://"))
				{
					string path = i_Url.StartsWith("file://") ? new Uri(i_Url).LocalPath : i_Url;
					if (File.Exists(path)) m_Bytes = File.ReadAllBytes(path);
					else if (Directory.Exists(path)) m_Folder = path;
					else m_Error = "Couldn't open file " + path;
					return;
				}
				HttpRequestMessage req = new HttpRequestMessage(i_Post != null ? HttpMethod.Post : HttpMethod.Get, i_Url);
				if (i_Post != null) req.Content = new ByteArrayContent(i_Post);
				if (i_Headers != null)
					foreach (KeyValuePair<string, string> h in i_Headers)
						if (!req.Headers.TryAddWithoutValidation(h.Key, h.Value) && req.Content != null) { req.Content.Headers.Remove(h.Key); req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value); }
				HttpResponseMessage res = await ms_Client.SendAsync(req).ConfigureAwait(false);
				m_Bytes = await res.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
				Dictionary<string, string> headers = new Dictionary<string, string> { { "STATUS", "HTTP/1.1 " + (int)res.StatusCode + " " + res.ReasonPhrase } };
				foreach (KeyValuePair<string, IEnumerable<string>> h in res.Headers) headers[h.Key.ToUpperInvariant()] = string.Join(",", h.Value);
				foreach (KeyValuePair<string, IEnumerable<string>> h in res.Content.Headers) headers[h.Key.ToUpperInvariant()] = string.Join(",", h.Value);
				m_ResponseHeaders = headers;
				if (!res.IsSuccessStatusCode) m_Error = (int)res.StatusCode + " " + res.ReasonPhrase;
			}
			catch (Exception e) { m_Error = e.GetBaseException().Message; }
		}

		public bool isDone { get { return m_Done; } }
		public override bool keepWaiting { get { return !isDone; } }
		public string error { get { return isDone ? m_Error : null; } }
		public byte[] bytes { get { return isDone ? m_Bytes ?? new byte[0] : new byte[0]; } }
		public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }
		public Dictionary<string, string> responseHeaders { get { return m_ResponseHeaders; } }
		public Texture2D texture { get { Texture2D t = new Texture2D(2, 2) { name = Path.GetFileName(url) }; t.LoadImage(bytes); return t; } }
		public AssetBundle assetBundle
		{
			get
			{
				if (!isDone || m_Error != null) return null;
				if (!m_BundleOpened) { m_BundleOpened = true; m_Bundle = AssetBundle.Open(Path.GetFileName(url.TrimEnd('/')), m_Folder, bytes); }
				return m_Bundle;
			}
		}
		public void Dispose() { }

		public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }
		public static WWW LoadFromCacheOrDownload(string url, Hash128 hash) { return new WWW(url); }
	}

	public struct Hash128
	{
		public string m_Value;
		public static Hash128 Parse(string hashString) { return new Hash128 { m_Value = hashString }; }
		public override string ToString() { return m_Value ?? ""; }
	}

	public class AssetBundle : Object
	{
		static readonly List<AssetBundle> ms_Loaded = new List<AssetBundle>();
		static AssetBundle() { Engine.ResetHooks += () => ms_Loaded.Clear(); }
		readonly SortedDictionary<string, JObject> m_Assets = new SortedDictionary<string, JObject>(StringComparer.Ordinal);
		readonly Dictionary<string, Object> m_Made = new Dictionary<string, Object>();
		string m_Main;

		/// <summary>The bundle in that folder, or in those bytes (one JSON file); null if there is none.</summary>
		internal static AssetBundle Open(string i_Name, string i_Folder, byte[] i_Bytes)
		{
			AssetBundle bundle = new AssetBundle { name = i_Name };
			if (i_Folder != null)
				foreach (string f in Directory.GetFiles(i_Folder, "*.json", SearchOption.AllDirectories))
				{
					string rel = Path.GetRelativePath(i_Folder, f).Replace('\\', '/');
					bundle.m_Assets[rel.Substring(0, rel.Length - 5)] = JObject.Parse(File.ReadAllText(f));
				}
			else
			{
				JObject json;
				try { json = JObject.Parse(System.Text.Encoding.UTF8.GetString(i_Bytes)); }
				catch (JsonException) { return null; }
				if (!(json["assets"] is JObject assets)) return null;
				foreach (JProperty p in assets.Properties()) bundle.m_Assets[p.Name] = (JObject)p.Value;
				bundle.m_Main = json.Value<string>("main");
			}
			if (bundle.m_Assets.Count == 0) return null;
			ms_Loaded.Add(bundle);
			return bundle;
		}

		/// <summary>Puts a copy of the scene asset of that name, if a loaded bundle has one, in the scene.</summary>
		internal static void FillScene(SceneManagement.Scene i_Scene)
		{
			foreach (AssetBundle b in ms_Loaded)
				if (b.m_Assets.TryGetValue("Scenes/" + i_Scene.name, out JObject json))
				{
					GameObject prefab = (GameObject)Resources.FromJson(json, i_Scene.name, null);
					GameObject root = Object.Instantiate(prefab);
					root.name = prefab.name;
					foreach (Transform t in root.GetComponentsInChildren<Transform>(true)) t.gameObject.m_Scene = i_Scene;
					return;
				}
		}

		static bool IsScene(string i_Name) { return i_Name.StartsWith("Scenes/"); }

		/// <summary>The asset of that name or file name (any case), not a scene.</summary>
		string Find(string i_Name)
		{
			foreach (string n in m_Assets.Keys)
				if (!IsScene(n) && (string.Equals(n, i_Name, StringComparison.OrdinalIgnoreCase) || string.Equals(Path.GetFileName(n), i_Name, StringComparison.OrdinalIgnoreCase))) return n;
			return null;
		}

		public Object mainAsset { get { string[] names = GetAllAssetNames(); return LoadAsset(m_Main ?? (names.Length > 0 ? names[0] : "")); } }
		public Object LoadAsset(string name) { return LoadAsset(name, typeof(Object)); }
		public T LoadAsset<T>(string name) where T : Object { return (T)LoadAsset(name, typeof(T)); }
		public Object LoadAsset(string name, Type type)
		{
			string key = m_Destroyed ? null : Find(name);
			if (key == null) return null;
			if (!m_Made.TryGetValue(key, out Object o)) m_Made[key] = o = Resources.FromJson(m_Assets[key], key, null);
			if (o is GameObject go && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
			return type.IsInstanceOfType(o) ? o : null;
		}
		public string[] GetAllScenePaths()
		{
			List<string> l = new List<string>();
			foreach (string n in m_Assets.Keys) if (IsScene(n)) l.Add("Assets/" + n + ".unity");
			return l.ToArray();
		}
		public string[] GetAllAssetNames()
		{
			List<string> l = new List<string>();
			foreach (string n in m_Assets.Keys) if (!IsScene(n)) l.Add(n);
			return l.ToArray();
		}
		/// <summary>The bundle goes (a request may open it again); with true, the assets taken from it go too.</summary>
		public void Unload(bool unloadAllLoadedObjects)
		{
			ms_Loaded.Remove(this);
			if (unloadAllLoadedObjects) foreach (Object o in m_Made.Values) o.m_Destroyed = true;
			m_Made.Clear();
			m_Destroyed = true;
		}
	}

	public class AssetBundleManifest : Object
	{
		class Entry { public string m_Name; public string m_Hash; public string[] m_Dependencies = new string[0]; }
		List<Entry> m_Bundles = new List<Entry>();

		Entry Find(string i_Name) { return m_Bundles.Find(e => e.m_Name == i_Name); }
		/// <summary>The bundles it needs, and those they need.</summary>
		public string[] GetAllDependencies(string assetBundleName)
		{
			List<string> all = new List<string>();
			void Add(string i_Name)
			{
				Entry e = Find(i_Name);
				if (e != null) foreach (string d in e.m_Dependencies) if (d != assetBundleName && !all.Contains(d)) { all.Add(d); Add(d); }
			}
			Add(assetBundleName);
			return all.ToArray();
		}
		public Hash128 GetAssetBundleHash(string assetBundleName) { Entry e = Find(assetBundleName); return e != null ? Hash128.Parse(e.m_Hash) : default(Hash128); }
		public string[] GetAllAssetBundlesWithVariant() { return m_Bundles.FindAll(e => e.m_Name.Contains(".")).ConvertAll(e => e.m_Name).ToArray(); }
	}
}
