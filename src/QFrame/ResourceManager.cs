using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace QFrame
{
    /// <summary>
    /// Loads assets from bundles; the bundle name is the bundle file's path. Each bundle is loaded once and kept.
    /// </summary>
    public class ResourceManager : MonoSingleton<ResourceManager>
    {
        private readonly Dictionary<string, AssetBundle> _bundleDic = new Dictionary<string, AssetBundle>();

        /// <summary>
        /// The asset, or null (logged) when the bundle or the asset is missing.
        /// </summary>
        public T LoadAsset<T>(string abName, string assetName) where T : UnityEngine.Object
        {
            AssetBundle bundle;
            if (!_bundleDic.TryGetValue(abName, out bundle))
            {
                bundle = AssetBundle.LoadFromFile(abName);
                if (bundle == null)
                {
                    Debug.LogErrorFormat("ResourceManager::LoadAsset bundle not found => {0}", abName);
                    return null;
                }

                _bundleDic.Add(abName, bundle);
            }

            T asset = bundle.LoadAsset<T>(assetName);
            if (asset == null)
            {
                Debug.LogErrorFormat("ResourceManager::LoadAsset asset not found => {0} | {1}", abName, assetName);
            }

            return asset;
        }

        /// <summary>
        /// As LoadAsset, the result handed to handleLoadFinish on a later frame.
        /// </summary>
        public void LoadAssetAsync<T>(string abName, string assetName, Action<T> handleLoadFinish) where T : UnityEngine.Object
        {
            StartCoroutine(LoadAssetCoroutine(abName, assetName, handleLoadFinish));
        }

        private IEnumerator LoadAssetCoroutine<T>(string abName, string assetName, Action<T> handleLoadFinish) where T : UnityEngine.Object
        {
            yield return null;

            T asset = LoadAsset<T>(abName, assetName);
            if (handleLoadFinish != null)
            {
                handleLoadFinish(asset);
            }
        }
    }
}
