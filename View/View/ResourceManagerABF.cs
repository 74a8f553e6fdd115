using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace View
{
    /// <summary>
    /// Assets out of the asset bundles that the update procedure downloads under persistentDataPath,
    /// named as ResourceManager.LoadAsync names them ("Prefab/Hero" is the bundle "prefab__hero" with
    /// the asset "hero"). With no such bundle LoadAsset answers null.
    /// </summary>
    public class ResourceManagerABF
    {
        private static ResourceManagerABF sInstance = new ResourceManagerABF();

        private Dictionary<string, AssetBundle> mBundles = new Dictionary<string, AssetBundle>();

        public static ResourceManagerABF GetInstance()
        {
            return sInstance;
        }

        public T LoadAsset<T>(string full_path) where T : UnityEngine.Object
        {
            string bundle_name = full_path.Replace("/", "__").ToLower();
            AssetBundle bundle;
            if (!mBundles.TryGetValue(bundle_name, out bundle))
            {
                string file = FileHelper.Format(Path.Combine(Application.persistentDataPath, UtilTools.StringBuilder(FileHelper.GetRuntimePlatform(), "/", bundle_name)));
                if (!File.Exists(file))
                {
                    return null;
                }
                bundle = AssetBundle.LoadFromFileAsync(file).assetBundle;
                if (null == bundle)
                {
                    return null;
                }
                mBundles.Add(bundle_name, bundle);
            }
            return bundle.LoadAsset<T>(bundle_name.Split(new string[] { "__" }, StringSplitOptions.None).Last());
        }
    }
}
