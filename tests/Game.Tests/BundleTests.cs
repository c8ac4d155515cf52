/*
 * Exercises AssetBundleManager and BundleManager through their singletons, driving frames with
 * Engine.RunUntil and Run and waiting on flags that load callbacks set. Each AssetBundleManager
 * test loads bundles by name, then checks the download order of dependencies, the assets or scene
 * a bundle yields, and that unloading empties the manager so that later loads still succeed. The
 * error cases check that each request gets exactly one callback carrying the name, a false loaded
 * flag and the error text. The last test serves the shipped props file from a local HttpListener
 * and points BundleManager at it, covering both a found and a missing bundle.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using SoldaNor;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
	/// <summary>The bundles shipped in StreamingAssets/android: "props" (the BeachBall prefab) needs "materials"; "beach" (the Parasol
	/// prefab) needs "materials" and "props"; "island" holds the scene Island; "shells" has the variants "sd" and "hd" (the Shell
	/// prefab, a smaller one in "sd").</summary>
	public class BundleTests : GameTest
	{
		/// <summary>
		/// Read through Singleton on every access rather than cached in a field, so each test
		/// reaches whatever instance is current.
		/// </summary>
		static AssetBundleManager Manager { get { return Singleton<AssetBundleManager>.Instance; } }

		[Fact]
		public void AssetBundleManager_LoadsTheDependencyFirst_GivesTheBundlesAssets_AndUnloadsIt()
		{
			List<string> downloads = new List<string>();
			Manager.m_OnDownloadStart = i_Download => downloads.Add(Path.GetFileName(i_Download.url));
			AssetBundle props = null;
			// The callback receives the name, the bundle, a loaded flag and an error; only the
			// bundle is kept here. RunUntil returns false after 5 s if it is never set, which
			// fails the test.
			Manager.LoadAssetBundle("props", (i_Name, i_Bundle, i_IsLoaded, i_Error) => props = i_Bundle);
			Assert.True(Engine.RunUntil(() => props != null, 5f));

			Assert.Equal(new[] { "materials", "props" }, downloads);
			// The dependency loaded along the way stays registered in the manager under its own
			// name.
			Assert.NotNull(Manager.GetAssetBundle("materials"));
			GameObject ball = UnityEngine.Object.Instantiate(props.LoadAsset<GameObject>("BeachBall"));
			// The 0.3 radius identifies the BeachBall prefab from the props bundle.
			Assert.Equal(0.3f, ball.GetComponent<SphereCollider>().radius);

			Manager.UnLoadAssetBundle("props");
			// The unload is not complete at once, so the test polls for up to 2 s.
			Assert.True(Engine.RunUntil(() => Manager.GetAssetBundle("props") == null, 2f));

			// All of them unloaded at once; a bundle loads again after.
			bool loaded = false;
			Manager.LoadAssetBundle("island", (i_Name, i_Bundle, i_IsLoaded, i_Error) => loaded = i_IsLoaded);
			Assert.True(Engine.RunUntil(() => loaded, 5f));
			Manager.UnLoadAllAssetBundle("island");
			Assert.True(Engine.RunUntil(() => Manager.GetAssetBundle("island") == null, 2f));
			props = null;
			Manager.LoadAssetBundle("props", (i_Name, i_Bundle, i_IsLoaded, i_Error) => props = i_Bundle);
			Assert.True(Engine.RunUntil(() => props != null, 5f));
		}

		[Fact]
		public void AssetBundleManager_UnloadsAll_WhileABundleLoadsAndAnotherIsUnloaded()
		{
			bool loaded = false;
			Manager.LoadAssetBundle("island", (i_Name, i_Bundle, i_IsLoaded, i_Error) => loaded = i_IsLoaded);
			// The island bundle is fully loaded first, so the unloads below act on a loaded bundle
			// and on beach, which is still in flight.
			Assert.True(Engine.RunUntil(() => loaded, 5f));

			// No callback is given, and beach's load (with its dependencies props and materials)
			// is still running when both unload calls are made in the same frame.
			Manager.LoadAssetBundle("beach");
			Manager.UnLoadAssetBundle("island");
			Manager.UnLoadAllAssetBundle("island");
			// A full second of frames lets any pending load or unload finish before the registry
			// is checked.
			Run(1f);

			Assert.Null(Manager.GetAssetBundle("island"));
			Assert.Null(Manager.GetAssetBundle("beach"));
			Assert.Null(Manager.GetAssetBundle("props"));
			Assert.Null(Manager.GetAssetBundle("materials"));
			AssetBundle props = null;
			// After the unload-all during a load, the manager must still accept and finish a new
			// request.
			Manager.LoadAssetBundle("props", (i_Name, i_Bundle, i_IsLoaded, i_Error) => props = i_Bundle);
			Assert.True(Engine.RunUntil(() => props != null, 5f));
		}

		[Fact]
		public void AssetBundleManager_LoadsTheBestVariantOfABundle()
		{
			Manager.bundleVariants = new[] { "hd" };
			AssetBundle shells = null;
			Manager.LoadAssetBundle("shells.sd", (i_Name, i_Bundle, i_IsLoaded, i_Error) => shells = i_Bundle);
			Assert.True(Engine.RunUntil(() => shells != null, 5f));

			Assert.Equal(0.2f, shells.LoadAsset<GameObject>("Shell").GetComponent<SphereCollider>().radius);
			// The bundle stays registered under the name the caller asked for, whichever variant
			// was loaded.
			Assert.Same(shells, Manager.GetAssetBundle("shells.sd"));
			Manager.UnLoadAssetBundle("shells.sd");
			Assert.True(Engine.RunUntil(() => Manager.GetAssetBundle("shells.sd") == null, 2f));
		}

		[Fact]
		public void AssetBundleManager_LoadsTheSceneOfALoadedBundle()
		{
			LoadingWindow.m_AsyncOperation = null;
			bool loaded = false;
			Manager.LoadAssetBundle("island", (i_Name, i_Bundle, i_IsLoaded, i_Error) => loaded = i_IsLoaded);
			Assert.True(Engine.RunUntil(() => loaded, 5f));

			// Loads the scene of a bundle that is already loaded; the scene operation is expected
			// to appear in LoadingWindow.m_AsyncOperation.
			Manager.LoadAssetBundleScene("island");
			Assert.True(Engine.RunUntil(() => LoadingWindow.m_AsyncOperation != null && LoadingWindow.m_AsyncOperation.isDone, 5f));
			Scene scene = SceneManager.GetActiveScene();
			Assert.Equal("Island", scene.name);
			// Array.Find returns null when no root is named Island, and the next line then throws,
			// which fails the test.
			GameObject island = Array.Find(scene.GetRootGameObjects(), i_Root => i_Root.name == "Island");
			Assert.NotNull(island.transform.Find("PalmTree"));
			Assert.NotNull(island.transform.Find("Sand").GetComponent<BoxCollider>());
		}

		[Fact]
		public void AssetBundleManager_LoadsTheBundleOfAScene_ThenTheScene()
		{
			LoadingWindow.m_AsyncOperation = null;
			bool loaded = false;
			Manager.LoadAssetBundleScene("island", false, (i_Name, i_Bundle, i_IsLoaded, i_Error) => loaded = i_IsLoaded);
			Assert.True(Engine.RunUntil(() => LoadingWindow.m_AsyncOperation != null && LoadingWindow.m_AsyncOperation.isDone, 5f));

			Assert.True(loaded);
			Scene scene = SceneManager.GetActiveScene();
			Assert.Equal("Island", scene.name);
			Assert.Contains(scene.GetRootGameObjects(), i_Root => i_Root.name == "Island");
		}

		[Fact]
		public void AssetBundleManager_TellsTheErrorOfABundleThatIsNotThere_AndLoadsOthersAfter()
		{
			List<string> answers = new List<string>();
			// Name, flag and error are joined into one string, so a single assertion checks all
			// three; a bool prints as "False".
			Manager.LoadAssetBundle("boats", (i_Name, i_Bundle, i_IsLoaded, i_Error) => answers.Add(i_Name + " " + i_IsLoaded + " " + i_Error));
			Assert.True(Engine.RunUntil(() => answers.Count > 0, 5f));
			// The extra 0.2 s would catch a second, duplicate callback for the same request.
			Run(0.2f);

			Assert.Single(answers);
			Assert.StartsWith("boats False Couldn't open file", answers[0]);
			Assert.Null(Manager.GetAssetBundle("boats"));
			bool loaded = false;
			Manager.LoadAssetBundle("island", (i_Name, i_Bundle, i_IsLoaded, i_Error) => loaded = i_IsLoaded);
			Assert.True(Engine.RunUntil(() => loaded, 5f));

			// Asked for twice and unloaded while it is downloading: each load tells the error, then others load.
			Manager.LoadAssetBundle("boats", (i_Name, i_Bundle, i_IsLoaded, i_Error) => answers.Add(i_Name + " " + i_IsLoaded + " " + i_Error));
			// Two requests for the same missing bundle, then an unload while it downloads: each
			// request is still expected to get its own error callback, making three answers in
			// all.
			Manager.LoadAssetBundle("boats", (i_Name, i_Bundle, i_IsLoaded, i_Error) => answers.Add(i_Name + " " + i_IsLoaded + " " + i_Error));
			Manager.UnLoadAssetBundle("boats");
			Assert.True(Engine.RunUntil(() => answers.Count == 3, 5f));
			Run(0.2f);
			Assert.Equal(3, answers.Count);
			Assert.All(answers, i_Answer => Assert.StartsWith("boats False Couldn't open file", i_Answer));
			AssetBundle props = null;
			Manager.LoadAssetBundle("props", (i_Name, i_Bundle, i_IsLoaded, i_Error) => props = i_Bundle);
			Assert.True(Engine.RunUntil(() => props != null, 5f));
		}

		[Fact]
		public void BundleManager_InstantiatesTheMainAssetOfADownloadedBundle_OrAnswersNull()
		{
			// Port 0 lets the OS pick a free port; the probe is stopped right away so that
			// HttpListener can bind that port.
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			byte[] file = File.ReadAllBytes(Path.Combine(Application.streamingAssetsPath, "android", "props"));
			using (HttpListener server = new HttpListener())
			{
				// The bundle server: props.unity3d is the shipped bundle file, anything else is not there.
				server.Prefixes.Add("http://127.0.0.1:" + port + "/");
				server.Start();
				// Background request loop; GetContext blocks until a request arrives and throws
				// once the listener is disposed at the end of the using block, which ends the loop
				// through the empty catch.
				Task.Run(() =>
				{
					try
					{
						while (true)
						{
							HttpListenerContext context = server.GetContext();
							// Only /props.unity3d returns the bundle bytes, so the test expects
							// BundleManager to request the bundle name plus ".unity3d" under
							// m_ServerStagingName.
							if (context.Request.Url.AbsolutePath == "/props.unity3d") context.Response.OutputStream.Write(file, 0, file.Length);
							else context.Response.StatusCode = 404;
							context.Response.Close();
						}
					}
					catch (Exception) { } // the server stopped
				});
				BundleManager bundles = Singleton<BundleManager>.Instance;
				// The base URL has no trailing slash.
				bundles.m_ServerStagingName = "http://127.0.0.1:" + port;
				List<GameObject> answers = new List<GameObject>();

				bundles.LoadBundle("props", answers.Add);
				Assert.True(Engine.RunUntil(() => answers.Count == 1, 5f));
				// The "(Clone)" suffix shows that the callback receives an instantiated copy of
				// the main asset, not the asset itself.
				Assert.Equal("BeachBall(Clone)", answers[0].name);
				Assert.NotNull(answers[0].GetComponent<SphereCollider>());

				bundles.LoadBundle("boats", answers.Add);
				Assert.True(Engine.RunUntil(() => answers.Count == 2, 5f));
				// The 404 for a missing bundle still produces exactly one callback, and its value
				// is null.
				Assert.Null(answers[1]);
			}
		}
	}
}
