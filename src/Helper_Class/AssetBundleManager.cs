/*
 * Loads Unity AssetBundles from StreamingAssets, loads each bundle's dependencies first using a
 * manifest, counts references per bundle and unloads them. Awake builds the base path and starts
 * LoadManifest, and every load waits until the manifest is present. A load puts an unloaded
 * placeholder into `bundles` before downloading, so other requests for the same name wait on it
 * rather than start a second download; a failed download removes the placeholder. Three flags keep
 * loads and unloads in order: m_IsLoadingName lets one top-level load resolve its dependencies at
 * a time, m_IsUnloadName allows one unload at a time, and m_IsUnloadAll makes loads still waiting
 * at the gate give up.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System;
using System.Collections.Generic;


	/// <summary>
	/// Asset bundle manager.
	/// </summary>
	public class AssetBundleManager : Singleton<AssetBundleManager>
	{
		#region Class and structures

		/// <summary>
		/// Loaded asset bundle.
		/// </summary>
		class LoadedAssetBundle
		{
			public AssetBundle 	m_AssetBundle;
			public int 	m_ReferencedCount;
			public bool m_IsLoaded;
			
			/// <summary>
			/// The count starts at 1 because creating the entry counts as the first request;
			/// m_AssetBundle stays null and m_IsLoaded false while the entry is only a placeholder
			/// for a running download.
			/// </summary>
			public LoadedAssetBundle( AssetBundle assetBundle )
			{
				m_AssetBundle = assetBundle;
				m_ReferencedCount = 1;
				this.m_IsLoaded = false;
			}
		}
		
		/// <summary>
		/// Only Scene changes what LoadBundleCoroutine does: it loads the bundle's first scene
		/// after the bundle is available.
		/// </summary>
		private enum KindAsset
		{
			None,
			Asset,
			Scene
		}
		#endregion

		#region Delegate

		/// <summary>
		/// Both download delegates receive the WWW request, before and after it is yielded, so a
		/// listener can follow its progress.
		/// </summary>
		public delegate void OnDownloadStart (WWW i_Download);
		public OnDownloadStart m_OnDownloadStart;
		
		public delegate void OnDownloadEnd (WWW i_Download);
		public OnDownloadStart m_OnDownloadEnd;

		/// <summary>
		/// Callers receive the bundle name, the bundle (null on failure), a success flag and an
		/// error message (empty on success).
		/// </summary>
		public delegate void LoadingBundleCallBack(string i_BundleName,AssetBundle i_AssetBundle,bool i_IsLoaded,string i_ErrorMessage);


		#endregion

		#region Fields

		/// <summary>
		/// Variant suffixes in order of preference; RemapVariantName returns the first one that
		/// exists for a name.
		/// </summary>
		public string[] bundleVariants;

		/// <summary>
		/// An entry exists from the moment a load starts; m_IsLoaded tells a finished download from
		/// a placeholder.
		/// </summary>
		private Dictionary< string, LoadedAssetBundle > bundles = new Dictionary< string, LoadedAssetBundle >();

		private bool m_IsLoadingName = false;
		private bool m_IsUnloadName = false;
		private bool m_IsUnloadAll = false;

		// The base path of all AssetBundles
		private string pathToBundles;
		
		// Dependency manifest containing information on exact dependencies for each AssetBundle
		private AssetBundleManifest manifest;
		
		// Target platform for these AssetBundles
		private string platform;
		#endregion

		#region Public method

		public bool isReady
		{
			get{ return this.manifest != null;}
		}

		/// <summary>
		/// Example: with streamingAssetsPath "S", pathToBundles becomes "S/android/" and the
		/// manifest bundle is read from "S/android/android".
		/// </summary>
		public override void Awake()
		{
			m_DontDestroyOnLoad = true;
			base.Awake();
			platform = "android";
			
			pathToBundles = Application.streamingAssetsPath+"/";
			
			pathToBundles = pathToBundles + platform+"/";

			StartCoroutine("LoadManifest");
		}

		IEnumerator LoadManifest ()
		{
			using (WWW www = new WWW (pathToBundles + platform))
			{
				yield return www;
				// On error the coroutine stops and manifest stays null, so isReady stays false and
				// WaitLoadBundleCoroutine keeps waiting.
				if ( !String.IsNullOrEmpty( www.error ) )
				{
					yield break;
				}
				
				manifest = (AssetBundleManifest)www.assetBundle.LoadAsset ("AssetBundleManifest", typeof(AssetBundleManifest));
				yield return null;
				
				// Unload(false) releases the manifest bundle but keeps the AssetBundleManifest
				// object already loaded from it.
				www.assetBundle.Unload(false);
			}
		}
		
		/// <summary>
		/// Loads nothing and leaves the reference count unchanged: it waits for a running load of
		/// the name, then reports the bundle, or "&lt;name&gt; not exist" if there is no entry or
		/// the download failed and removed it.
		/// </summary>
		IEnumerator GetMyAssetBundle (string bundleName, LoadingBundleCallBack i_MyCallBack = null)
		{
			if (bundles.ContainsKey(bundleName) == true )
			{
				while(bundles.ContainsKey(bundleName) && !bundles[bundleName].m_IsLoaded)
				{
					yield return null;
				}
			}
			if (bundles.ContainsKey(bundleName) == true )
			{
				if(i_MyCallBack!=null)
				{
					i_MyCallBack(bundleName,bundles[bundleName].m_AssetBundle,true,string.Empty);
				}
				yield break;
			}
			if(i_MyCallBack!=null)
			{
				i_MyCallBack(bundleName,null,false,bundleName+" not exist");
			}
		}
			
		/// <summary>
		/// Gets the loaded asset bundle, otherwise returns null.
		/// </summary>
		/// <returns>The asset bundle.</returns>
		/// <param name="bundleName">Bundle name.</param>
		public AssetBundle GetAssetBundle( string bundleName )
		{
			if (bundles.ContainsKey(bundleName) == true && bundles[bundleName].m_IsLoaded == true)
			{
				return bundles[bundleName].m_AssetBundle;
			}
			return null;
		}
		
		public void GetAssetBundle(string bundleName, LoadingBundleCallBack myCallBack = null)
		{
			StartCoroutine(GetMyAssetBundle(bundleName, myCallBack));
		}
		
		public void UnLoadAssetBundle(string bundleName)
		{
			StartCoroutine(UnLoadAssetBundleCoroutine(bundleName));
		}

		public void UnLoadAllAssetBundle(string bundleName)
		{
			StartCoroutine(UnLoadAllAssetBundleCoroutine());
		}

		public void LoadAssetBundleScene(string bundleName,bool isAdditive = false,	LoadingBundleCallBack myCallBack = null)
		{
			StartCoroutine( WaitLoadBundleCoroutine(bundleName,null,0,KindAsset.Scene,isAdditive,myCallBack));
		}
		
		public void LoadAssetBundle(string bundleName,LoadingBundleCallBack myCallBack = null)
		{
			StartCoroutine(WaitLoadBundleCoroutine(bundleName,null,0,KindAsset.None,false,myCallBack));
		}

		#endregion

		#region Private Method

		private IEnumerator WaitLoadBundleCoroutine(string bundleName,string assetName, int i_Count,KindAsset i_KindAsset,bool isAdditive,LoadingBundleCallBack i_MyCallBack = null)
		{
			while (this.manifest == null || this.m_IsLoadingName || this.m_IsUnloadName)
			{
				yield return null;
			}

			if (this.m_IsUnloadAll)
			{
				yield break;
			}

			this.m_IsLoadingName = true;
			StartCoroutine(LoadBundleCoroutine(bundleName, assetName, i_Count, i_KindAsset, isAdditive, i_MyCallBack));
		}

		/// <summary>
		/// i_Count is the recursion depth; only the top-level request (0) clears m_IsLoadingName.
		/// If an entry already exists, this waits until it finishes or is removed; a surviving
		/// entry gets its count raised instead of a new download.
		/// </summary>
		private IEnumerator LoadBundleCoroutine (string bundleName, string assetName, int i_Count, KindAsset i_KindAsset, bool isAdditive, LoadingBundleCallBack i_MyCallBack = null)
		{
			if (bundles.ContainsKey(bundleName) == true)
			{
				while(bundles.ContainsKey(bundleName) && !bundles[bundleName].m_IsLoaded)
				{
					yield return null;
				}
			}
			//Loaded by another load (if its download failed, this one downloads it below)
			if (bundles.ContainsKey(bundleName) == true)
			{
				bundles[bundleName].m_ReferencedCount++;
				if(i_MyCallBack!=null)
				{
					i_MyCallBack(bundleName,bundles[bundleName].m_AssetBundle,true,string.Empty);
				}
				if(i_Count == 0)
				{
					this.m_IsLoadingName = false;
				}
				switch(i_KindAsset)
				{
				case KindAsset.Scene:
					string[] paths = bundles[bundleName].m_AssetBundle.GetAllScenePaths();
					// Takes the file name up to its first dot, e.g. "Assets/Levels/Level1.unity"
					// gives "Level1".
					string[] levelName = Path.GetFileName(paths[0]).Split(new char[]{'.'});
					if(isAdditive)
					{
						LoadingWindow.m_AsyncOperation = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(levelName[0],UnityEngine.SceneManagement.LoadSceneMode.Additive);
						yield return LoadingWindow.m_AsyncOperation;
					}
					else
					{
						LoadingWindow.m_AsyncOperation = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(levelName[0]);
						yield return LoadingWindow.m_AsyncOperation;
					}
					break;
				}
				yield break;
			}

			//Add loading flag
			this.bundles.Add(bundleName, new LoadedAssetBundle(null));
			
			// Get dependecies from the AssetBundleManifest object..
			string[] dependencies = manifest.GetAllDependencies (bundleName);
			
			// Each dependency loads in turn with a deeper i_Count; a dependency already present
			// only has its count raised.
			for ( int i = 0; i < dependencies.Length; i++ )
			{
				yield return StartCoroutine(LoadBundleCoroutine(dependencies[i],null,i_Count+1,KindAsset.None,false,null));
			}
			
			//Check variant name
			string variantName = RemapVariantName (bundleName);
			
			//Get full path of asset bundle
			string url = pathToBundles + variantName;
			
			// The flag is released before the download, so the next top-level load may resolve its
			// dependencies while this one downloads.
			if(i_Count == 0)
			{
				this.m_IsLoadingName = false;
			}
			
			// The manifest hash lets Unity reuse a cached copy whose hash matches instead of
			// downloading again.
			using ( WWW www = WWW.LoadFromCacheOrDownload( url, manifest.GetAssetBundleHash(variantName) ) )
			{
				if(this.m_OnDownloadStart != null)
				{
					this.m_OnDownloadStart(www);
				}
				yield return www;
				if(this.m_OnDownloadEnd!=null)
				{
					this.m_OnDownloadEnd(www);
				}


				if ( !string.IsNullOrEmpty( www.error ))
				{
					if(i_MyCallBack!=null)
					{
						i_MyCallBack(bundleName,null,false,www.error);
					}
					// Removing the entry makes waiters see absence; dependencies loaded above keep
					// the counts this load gave them.
					bundles.Remove(bundleName);
					yield break;
				}
				
				//Done loading
				bundles[bundleName].m_AssetBundle = www.assetBundle;
				// Waiters polling m_IsLoaded continue on their next frame.
				bundles[bundleName].m_IsLoaded = true;
				
				if(i_MyCallBack!=null)
				{
					i_MyCallBack(bundleName, www.assetBundle, true,string.Empty);
				}
				if(i_KindAsset == KindAsset.Scene)
				{
					string[] levelName = Path.GetFileName(www.assetBundle.GetAllScenePaths()[0]).Split(new char[]{'.'});
					LoadingWindow.m_AsyncOperation = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(levelName[0],isAdditive ? UnityEngine.SceneManagement.LoadSceneMode.Additive : UnityEngine.SceneManagement.LoadSceneMode.Single);
					yield return LoadingWindow.m_AsyncOperation;
				}
			}
		}
			
		/// <summary>
		/// Nothing happens if the name has no entry. Holding m_IsUnloadName also stops new loads at
		/// the gate. When the count reaches 0 the bundle is unloaded and removed, and one unload is
		/// queued per dependency; those coroutines wait until this one releases the flag. Example:
		/// A depends on B, each with count 1; unloading A drops A to 0, then B to 0.
		/// </summary>
		private IEnumerator UnLoadAssetBundleCoroutine (string bundleName)
		{
			while( this.m_IsUnloadName || this.m_IsLoadingName)
			{
				yield return null;
			}
			if (bundles.ContainsKey(bundleName) == true)
			{
				this.m_IsUnloadName = true;

				//Wait for bundle loading finish
				while(this.m_IsLoadingName || (bundles.ContainsKey(bundleName) && !bundles[bundleName].m_IsLoaded))
				{
					yield return null;
				}

				LoadedAssetBundle item;
				// TryGetValue covers an entry removed meanwhile by a failed download.
				if(bundles.TryGetValue(bundleName, out item) && --item.m_ReferencedCount == 0)
				{
					bundles[bundleName].m_AssetBundle.Unload(false);
					bundles.Remove(bundleName);
					foreach(string dependency in manifest.GetAllDependencies(bundleName))
					{
						UnLoadAssetBundle(dependency);
					}
				}

				//Done. Unlock unload progress
				this.m_IsUnloadName = false;
			}
		}

		/// <summary>
		/// Setting m_IsUnloadAll first stops loads still waiting at the gate; loads already past it
		/// finish. The list is a snapshot because `bundles` changes across the yields.
		/// </summary>
		private IEnumerator UnLoadAllAssetBundleCoroutine ()
		{
			this.m_IsUnloadAll = true;
			//Wait for the load in progress to add its bundles
			while(this.m_IsLoadingName)
			{
				yield return null;
			}
			foreach(var entry in new List<KeyValuePair<string, LoadedAssetBundle>>(this.bundles))
			{
				//Wait for bundle loading finish
				while(this.m_IsLoadingName || (bundles.ContainsKey(entry.Key) && !bundles[entry.Key].m_IsLoaded))
				{
					yield return null;
				}
				
				//Unload, unless its download failed or it was unloaded meanwhile
				if(bundles.ContainsKey(entry.Key))
				{
					entry.Value.m_AssetBundle.Unload(false);
				}

			}

			//Clear list unused asset bundle
			bundles.Clear();
			this.m_IsUnloadAll = false;
		}


		/// <summary>
		/// Raises the disable event
		/// </summary>
		private void OnDisable ()
		{
			// Runs without yielding, so placeholders for running downloads, whose bundle is still
			// null, are skipped.
			foreach(var entry in this.bundles)
			{
				//Unload, unless it is still downloading
				if(entry.Value.m_AssetBundle != null)
				{
					entry.Value.m_AssetBundle.Unload(false);
				}
				
			}
			
			//Clear list unused asset bundle
			bundles.Clear();
		}
		
		// Remaps the asset bundle name to the best fitting asset bundle variant.
		string RemapVariantName (string assetBundleName)
		{
			// Example: bundleVariants {"hd","sd"} and name "ui.sd" listed with a variant: the
			// candidates start with "ui", "ui.hd" is tried first and returned if present, else
			// "ui.sd"; with no match the name comes back unchanged.
			string[] bundlesWithVariant = manifest.GetAllAssetBundlesWithVariant();
			
			// If the asset bundle doesn't have variant, simply return.
			if (Array.IndexOf(bundlesWithVariant, assetBundleName) < 0)
				return assetBundleName;
			
			string[] splitBundleName = assetBundleName.Split('.');
			
			string[] candidateBundles = Array.FindAll(bundlesWithVariant, element => element.StartsWith(splitBundleName[0]));
			
			int bestFit = -1;
			// Loop all the assetBundles with variant to find the best fit variant assetBundle.
			for (int i = 0; i < bundleVariants.Length; i++)
			{
				bestFit = Array.IndexOf(candidateBundles, splitBundleName[0] + "." + bundleVariants[i]);
				
				if (bestFit != -1)
				{
					return candidateBundles[bestFit];
				}
			}
			
			return assetBundleName;
		}
		#endregion
	}
