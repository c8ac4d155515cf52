/*
 * Downloads an asset bundle by name from the production or staging base address, using Unity's
 * version-keyed cache. It hands a new instance of the bundle's main GameObject to a callback.
 * LoadBundle runs the Load coroutine on this singleton, so the result arrives in a later frame.
 */
namespace SoldaNor {
    using System;
    using System.Collections;
    using UnityEngine;

    public class BundleManager : Singleton<BundleManager> {
        public bool m_UseProductionServer;
        public string m_ServerProductionName = string.Empty;
        public string m_ServerStagingName = string.Empty;
        public int m_Version = 1;

        public void LoadBundle(string i_BundleName, BundleManager.BundleLoaded i_Callback) {
            this.StartCoroutine(this.Load(i_BundleName, i_Callback));
        }

        private IEnumerator Load(string i_BundleName, BundleManager.BundleLoaded i_Callback) {
            using WWW www = WWW.LoadFromCacheOrDownload((this.m_UseProductionServer ? this.m_ServerProductionName : this.m_ServerStagingName) + "/" + i_BundleName + ".unity3d", this.m_Version);
            yield return www;
            // On a download error the callback receives null instead of an object.
            if (www.error != null) {
                if (i_Callback != null)
                    i_Callback(null);
            }
            else {
                GameObject asset = www.assetBundle.mainAsset as GameObject;
                try {
                    if (i_Callback != null)
                        i_Callback(UnityEngine.Object.Instantiate<GameObject>(asset));
                }
                finally {
                    // Unload(false) frees the bundle while keeping the created instance, and it
                    // runs even if the callback throws.
                    www.assetBundle.Unload(false);
                }
            }
        }

        public delegate void BundleLoaded(GameObject i_AssetBundle);
    }
}
