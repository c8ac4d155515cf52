// Stand-in of Unity (UnityEngine.WWW, AssetBundle, AssetBundleManifest, Hash128): WWW makes real HTTP requests through HttpClient
// for http(s) URLs and reads local files for file paths, in the background. The network of the stand-in is fast: each frame
// first waits (10 s at most) for the requests made before it, so a request made in one frame is done in the next, never sooner;
// requests reach the server one at a time, in the order they were made.
// Asset bundles cannot be built here: a downloaded bundle is loaded from Resources under its file name, if there.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient ms_Client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		readonly Task m_Task;
		bool m_Done;
		byte[] m_Bytes;
		string m_Error;
		Dictionary<string, string> m_ResponseHeaders = new Dictionary<string, string>();
		public string url { get; private set; }

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
		public WWW(string url, byte[] postData) : this(url, postData, null) { }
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
		public float progress { get { return isDone ? 1f : 0f; } }
		public string error { get { return isDone ? m_Error : null; } }
		public byte[] bytes { get { return isDone ? m_Bytes ?? new byte[0] : new byte[0]; } }
		public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }
		public Dictionary<string, string> responseHeaders { get { return m_ResponseHeaders; } }
		public Texture2D texture { get { Texture2D t = new Texture2D(2, 2) { name = Path.GetFileName(url) }; t.LoadImage(bytes); return t; } }
		public AssetBundle assetBundle { get { return isDone && m_Error == null ? new AssetBundle { name = Path.GetFileNameWithoutExtension(url) } : null; } }
		public void Dispose() { }
		/// <summary>Waits (blocking) until the request is done: for code outside the frame loop.</summary>
		public void Wait() { try { m_Task.Wait(); } catch (AggregateException) { } m_Done = true; }

		public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }
		public static WWW LoadFromCacheOrDownload(string url, Hash128 hash) { return new WWW(url); }
		public static string EscapeURL(string s) { return Uri.EscapeDataString(s); }
		public static string UnEscapeURL(string s) { return Uri.UnescapeDataString(s); }
	}

	public class WWWForm
	{
		readonly List<string> m_Fields = new List<string>();
		public Dictionary<string, string> headers { get; } = new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } };
		public void AddField(string fieldName, string value) { m_Fields.Add(Uri.EscapeDataString(fieldName) + "=" + Uri.EscapeDataString(value ?? "")); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
		public byte[] data { get { return System.Text.Encoding.UTF8.GetBytes(string.Join("&", m_Fields)); } }
	}

	public struct Hash128
	{
		public string m_Value;
		public static Hash128 Parse(string hashString) { return new Hash128 { m_Value = hashString }; }
		public override string ToString() { return m_Value ?? ""; }
	}

	public class AssetBundle : Object
	{
		public Object mainAsset { get { return Resources.Load(name); } }
		public Object LoadAsset(string name) { return LoadAsset(name, typeof(Object)); }
		public T LoadAsset<T>(string name) where T : Object { return (T)LoadAsset(name, typeof(T)); }
		public Object LoadAsset(string name, Type type)
		{
			if (type == typeof(AssetBundleManifest)) return new AssetBundleManifest { name = name };
			return Resources.Load(name, type);
		}
		public AssetBundleRequest LoadAssetAsync(string name, Type type) { AssetBundleRequest r = new AssetBundleRequest { m_Asset = LoadAsset(name, type) }; r.Complete(); return r; }
		public string[] GetAllScenePaths() { return new[] { "Assets/Scenes/" + name + ".unity" }; }
		public string[] GetAllAssetNames() { return new string[0]; }
		public void Unload(bool unloadAllLoadedObjects) { m_Destroyed = true; }
	}

	public class AssetBundleRequest : AsyncOperation
	{
		internal Object m_Asset;
		public Object asset { get { return m_Asset; } }
	}

	public class AssetBundleManifest : Object
	{
		public string[] GetAllDependencies(string assetBundleName) { return new string[0]; }
		public Hash128 GetAssetBundleHash(string assetBundleName) { return Hash128.Parse(assetBundleName); }
		public string[] GetAllAssetBundles() { return new string[0]; }
		public string[] GetAllAssetBundlesWithVariant() { return new string[0]; }
	}
}
