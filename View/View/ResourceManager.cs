/*
 * Loads Unity assets by name string and caches them. Synchronous loads go through MergePathAndName
 * to the generic Load. LoadAsync checks for a bundle file under persistentDataPath and schedules
 * either the AssetBundle coroutine or the Resources coroutine on TaskManager, which passes the
 * result to a callback. mLoadedAssets holds assets keyed by path plus name, and BundleAssets holds
 * opened bundles: the manifest bundle, dependencies and requested bundles. Unload and the
 * UnloadAll overloads drop cache entries and let Unity free what is no longer referenced. The
 * remaining methods read and write config text from a persistent file, the Config/ resources or
 * PlayerPrefs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Linq;

using UnityEngine;
using CyroZa;
using JALNEDOR;

namespace View
{
    public partial class ResourceManager : Singleton<ResourceManager>
    {
        /// <summary>
        /// Pairs a cached object with a use counter that starts at 0; a cache hit in
        /// LoadFromResourceAsync raises it by one.
        /// </summary>
        private class ObjectRef<T> where T : class
        {
            public int refcount;
            public T obj;
            public ObjectRef(T t)
            {
                obj = t;
                refcount = 0;
            }
        };

        /// <summary>
        /// Keyed by the string UtilTools.StringBuilder(path, name) gives, which is the same key
        /// LoadFromResourceAsync stores under and Unload(name, path) removes.
        /// </summary>
        private Dictionary<string, ObjectRef<UnityEngine.Object>> mLoadedAssets = new Dictionary<string, ObjectRef<UnityEngine.Object>>();
        /// <summary>
        /// The key depends on the kind of bundle. The manifest bundle is stored under
        /// Platform/Platform, dependencies under their manifest name with FileHelper.AssetSuffix
        /// removed, and the requested bundle under its lowercased, __-joined name.
        /// </summary>
        private Dictionary<string, ObjectRef<AssetBundle>> BundleAssets = new Dictionary<string, ObjectRef<AssetBundle>>();

        //-------------------------------------------------------------
        //-------------------------------------------------------------
        public string MakeDebugStatistic()
        {
            // The first count is cached assets, the second is opened bundles.
            return string.Format("RA {0}, BA {1}.", mLoadedAssets.Count, BundleAssets.Count);
        }

        //-------------------------------------------------------------
        // 查询资源管理器代表的资源数
        public int GetResourceAssetsCount()
        {
            return mLoadedAssets.Count;
        }

        //-------------------------------------------------------------
        // 加载Prefab */ 
        public GameObject LoadPrefab(string name, string path)
        {
            // The as cast yields null both when nothing was loaded and when the asset is of
            // another type.
            return Load(name, path) as GameObject;
        }

        //-------------------------------------------------------------
        // 加载Text */ 
        public TextAsset LoadText(string name, string path)
        {
            return Load(name, path) as TextAsset;
        }

        //-------------------------------------------------------------
        // 加载Texture */ 
        public Texture LoadTexture(string name, string path)
        {
            return Load(name, path) as Texture;
        }

        //-------------------------------------------------------------
        public static string MergePathAndName(string name, string path)
        {
            // A null or empty name returns null, and the path is ignored.
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }

            if (name.Length > 0)
            {
                // Only one leading slash is dropped.
                if (name[0] == '/')
                {
                    name = name.Remove(0, 1);
                }
            }

            if (name.Length > 0)
            {
                int pos = name.IndexOf('.');
                // Cuts at the first dot, and pos > 0 leaves a name that starts with a dot
                // untouched. For example, /ui/Panel.prefab becomes ui/Panel, a.b.c becomes a, and
                // .cfg stays .cfg.
                if (pos > 0)
                {
                    name = name.Substring(0, pos);
                }
            }

            // The path is passed first and the name second; the roots ResourceUtil passes (Text/,
            // Config/, Scenes/, Prefab/) already end in a slash.
            return UtilTools.StringBuilder(path, name);
        }

        //-------------------------------------------------------------
        // 加载资源对象 */ 
        public UnityEngine.Object Load(string name, string rootPath)
        {
            // Unlike LoadAsync, this route trims a leading slash and the extension through
            // MergePathAndName.
            string fullName = MergePathAndName(name, rootPath);
            return Load(fullName);
        }
        public UnityEngine.Object Load(string fullName)
        {
            return Load<UnityEngine.Object>(fullName);
        }

        //-------------------------------------------------------------
        // 异步加载资源对象 */ 
        public void LoadAsync(string name, string path, Action<UnityEngine.Object> cb)
        {
            // The name does not go through MergePathAndName here, so an extension stays part of
            // the bundle name.
            var fullName = UtilTools.StringBuilder(path, name);
            // Bundle files sit flat in one folder: slashes become double underscores and
            // everything is lowercased, so Prefab/UI/Main becomes prefab__ui__main.
            fullName = fullName.Replace("/", "__").ToLower();

            Debug.Log(string.Format("Load async : '{0}',  '{1}'.   a  a  a  a  a", path, name));

            // The existence check picks the source: a bundle file in the platform folder under
            // persistentDataPath wins, otherwise Resources is used.
            var absolutePath = UtilTools.StringBuilder(FileHelper.GetRuntimePlatform(), "/", fullName);
            if (File.Exists(Path.Combine(Application.persistentDataPath, absolutePath)))
            {
                // Both routes run as auto-started TaskManager tasks whose loop waits a frame
                // before its first step, so cb is never called before LoadAsync returns.
                Singleton<TaskManager>.Instance.CreateTask(this.LoadFromAssetBundleAsync(name, path, cb), true);
            }
            else
            {
                Singleton<TaskManager>.Instance.CreateTask(this.LoadFromResourceAsync(name, path, cb), true);
            }
        }

        //-------------------------------------------------------------
        // Resources加载
        public UnityEngine.Object ResourcesLoad(string path)
        {
            // Resources.Load gives null for a missing path, unlike the generic overload below, and
            // the result is not cached.
            return Resources.Load(path);
        }

        //-------------------------------------------------------------
        // Resources加载泛型
        public T ResourcesLoad<T>(string path) where T : UnityEngine.Object
        {
            T obj = Resources.Load<T>(path);
            if (null == obj)
            {
                // A missing asset counts as an error here; the message carries the type name and
                // the Resources path.
                throw new System.Exception("Exp8907003 没有[" + typeof(T).Name + ":Resources/" + path + "]资源");
            }

            return obj;
        }

        //-------------------------------------------------------------
        // 释放资源 */ 
        public void Unload(string name, string path)
        {
            // Builds the same key LoadFromResourceAsync caches under; no slash or extension
            // trimming is done.
            var fullName = UtilTools.StringBuilder(path, name);
            Unload(fullName);
        }
        public void Unload(string fullName, bool debug = false)
        {
            // A name that is not cached is ignored.
            if (mLoadedAssets.ContainsKey(fullName))
            {
                var obj = mLoadedAssets[fullName].obj;
                var type = obj.GetType();

                // The entry is removed before the object is destroyed, so the key is gone even if
                // destruction throws.
                mLoadedAssets.Remove(fullName);
                // Resources.UnloadAsset does not accept GameObjects, so prefabs are destroyed
                // directly; the true argument permits destroying an asset.
                if (type.Equals(typeof(GameObject)))
                {
                    UnityEngine.Object.DestroyImmediate(obj, true);
                }
                else
                {
                    Resources.UnloadAsset(obj);
                }

                // Unity frees whatever this removal left unreferenced; this call runs on every
                // successful Unload.
                Resources.UnloadUnusedAssets();
            }
        }

        //-------------------------------------------------------------
        public void UnloadAll()
        {
            // Drops every cached asset reference but leaves BundleAssets and their bundles open;
            // Unity then frees the assets that nothing else references.
            mLoadedAssets.Clear();
            Resources.UnloadUnusedAssets();
        }

        //-------------------------------------------------------------
        public void UnloadAll(List<string> unload_list)
        {
            // Despite the name, the listed names are the ones kept: the cache is rebuilt from the
            // entries of unload_list that exist, and all others are dropped. A name listed twice
            // makes Dictionary.Add throw.
            var objs = new Dictionary<string, ObjectRef<UnityEngine.Object>>();

            unload_list.ForEach(a =>
            {
                if (mLoadedAssets.ContainsKey(a))
                {
                    objs.Add(a, mLoadedAssets[a]);
                }
            });

            // The kept ObjectRef objects carry over unchanged, counts included.
            mLoadedAssets = objs;

            Resources.UnloadUnusedAssets();
        }

        //-------------------------------------------------------------
        //-------------------------------------------------------------
        //-------------------------------------------------------------
        // 加载资源对象 */ 
        private T LoadFromABF<T>(string full_path) where T : UnityEngine.Object
        {
            // Any exception from ResourceManagerABF is swallowed and returned as null, so a
            // failure looks the same as a missing asset.
            try
            {
                var object2 = ResourceManagerABF.GetInstance().LoadAsset<T>(full_path);
                return object2;
            }
            catch (Exception)
            {
                return null;
            }
        }

        //-------------------------------------------------------------
        private IEnumerator LoadFromAssetBundleAsync(string name, string path, Action<UnityEngine.Object> cb)
        {
            #region
            // Recomputes the same lowercased __ name as LoadAsync, so the file check and the cache
            // keys match.
            var FullName = UtilTools.StringBuilder(path, name);
            FullName = FullName.Replace("/", "__").ToLower();

            string Platform = FileHelper.GetRuntimePlatform();
            string RelativePath = UtilTools.StringBuilder(Platform, "/", FullName);

            string AssetBundlePath;
            AssetBundlePath = FileHelper.Format(Path.Combine(Application.persistentDataPath, RelativePath));
            // If the file is missing, the coroutine just ends and cb is not called.
            if (!File.Exists(AssetBundlePath))
            {
                yield break;
            }

            // The manifest bundle sits in the platform folder and is named after the platform
            // itself.
            string ManifestPath = UtilTools.StringBuilder(Platform, "/", Platform);
            if (!BundleAssets.ContainsKey(ManifestPath))
            {
                var req = AssetBundle.LoadFromFileAsync(FileHelper.Format(Path.Combine(Application.persistentDataPath, ManifestPath)));
                yield return req;

                var ManiestBundle = req.assetBundle;
                if (null == ManiestBundle)
                {
                    LogHelper.Error("Can not load the ManiestBundle:" + ManifestPath);
                    yield break;
                }

                // Checked again because another load may have cached the same bundle while this
                // one was waiting on its request, and Dictionary.Add throws on a duplicate key.
                if (!BundleAssets.ContainsKey(ManifestPath))
                {
                    BundleAssets.Add(ManifestPath, new ObjectRef<AssetBundle>(ManiestBundle));
                }

            }

            // The manifest asset is read from the cached manifest bundle on every call.
            var Manifest = BundleAssets[ManifestPath].obj.LoadAsset<AssetBundleManifest>("AssetBundleManifest");
            if (null == Manifest)
            {
                LogHelper.Error("Can not load the Manifest");
                yield break;
            }

            // GetAllDependencies lists direct and indirect dependencies, so nested bundles are
            // opened too.
            var dependences = Manifest.GetAllDependencies(FullName);
            if (dependences.Length > 0)
            {
                for (var i = 0; i < dependences.Length; ++i)
                {
                    // The cache key drops FileHelper.AssetSuffix, while the file opened below
                    // keeps the full dependency name.
                    string NoSuffixDependenceName = dependences[i].Replace(FileHelper.AssetSuffix, string.Empty);
                    if (!BundleAssets.ContainsKey(NoSuffixDependenceName))
                    {
                        string dependenceAssetName = UtilTools.StringBuilder(Platform, "/", dependences[i]);

                        var req = AssetBundle.LoadFromFileAsync(FileHelper.Format(Path.Combine(Application.persistentDataPath, dependenceAssetName)));
                        yield return req;

                        var dependenceAsset = req.assetBundle;
                        // A dependency that fails to open is logged and skipped, and the loop
                        // moves on to the next one.
                        if (null == dependenceAsset)
                        {
                            LogHelper.Error("Load depend asset failed:" + dependenceAssetName);
                            continue;
                        }

                        // Same re-check after the wait as for the manifest.
                        if (!BundleAssets.ContainsKey(NoSuffixDependenceName))
                        {
                            BundleAssets.Add(NoSuffixDependenceName, new ObjectRef<AssetBundle>(dependenceAsset));
                        }
                    }
                }
            }

            // An opened bundle is reused; Unity will not load the same bundle file twice while it
            // is open, which is why every bundle goes through BundleAssets.
            if (!BundleAssets.ContainsKey(FullName))
            {
                var req = AssetBundle.LoadFromFileAsync(FileHelper.Format(Path.Combine(Application.persistentDataPath, RelativePath)));
                yield return req;

                var MainBundle = req.assetBundle;
                if (null == MainBundle)
                {
                    LogHelper.Error("Can not load the MainBundle:" + ManifestPath + "/" + FullName);
                    yield break;
                }

                if (!BundleAssets.ContainsKey(FullName))
                {
                    BundleAssets.Add(FullName, new ObjectRef<AssetBundle>(MainBundle));
                }

            }

            if (cb != null)
            {
                // The asset name is the last __ segment, so prefab__ui__main loads the asset main.
                // This route adds nothing to mLoadedAssets and changes no count.
                cb(BundleAssets[FullName].obj.LoadAsset(FullName.Split(new string[] { "__" }, StringSplitOptions.None).LastOrDefault()));
            }
#endregion

        }

        //-------------------------------------------------------------
        private IEnumerator LoadFromResourceAsync(string name, string path, Action<UnityEngine.Object> cb)
        {
            var fullName = UtilTools.StringBuilder(path, name);
            // A cache hit counts one more user and calls cb without another Resources request.
            if (mLoadedAssets.ContainsKey(fullName))
            {
                var objRef = mLoadedAssets[fullName];
                ++objRef.refcount;

                if (cb != null) cb(objRef.obj);
                yield break;
            }

            var req = Resources.LoadAsync(fullName);
            // The yielded ResourceRequest is handed up through TaskManager's loop to Unity, which
            // resumes this coroutine when the load completes.
            yield return req;

            if (req.asset != null)
            {
                // Re-checked because a parallel request for the same name may have finished first;
                // the first result stays cached.
                if (!mLoadedAssets.ContainsKey(fullName))
                {
                   Debug.Log(string.Format("Add loaded asset B : '{0}'. obj-t '{1}'.  LL  LL  LL", fullName, req.asset.GetType()));
                    mLoadedAssets.Add(fullName, new ObjectRef<UnityEngine.Object>(req.asset));
                }
            }

            // cb runs even when nothing was found and then receives null. A failed load leaves no
            // cache entry, so the next request tries again.
            if (cb != null) { cb(req.asset); }
        }
        //-------------------------------------------------------------
        //-------------------------------------------------------------
        // 读取配置文件 */ 
        public string LoadConfigText(string name)
        {
            // A copy in persistentDataPath overrides the one built into Resources.
            string cfg = Path.Combine(Application.persistentDataPath, name);
            if (File.Exists(cfg))
            {
                var sb = new StringBuilder();
                var ls = File.ReadAllLines(cfg);
                if (ls.Length > 0)
                {
                    // Rejoining with AppendLine turns every line ending into Environment.NewLine
                    // and ends the text with one; an empty file gives an empty string.
                    ls.ToList().ForEach(a => { sb.AppendLine(a); });
                }

                return sb.ToString();
            }

            var filename = string.Empty;
            // Only the last extension is removed, so DefaultProfile.txt becomes DefaultProfile,
            // while a name whose only dot is its first character stays whole.
            var pos = name.LastIndexOf('.');
            if (pos > 0)
            {
                filename = name.Substring(0, pos);
            }
            else
            {
                filename = name;
            }

            // ResourceUtil.LoadConfig looks under the Config/ root through this same manager.
            var asset = ResourceUtil.LoadConfig(filename);
            if (asset == null)
            {
                // Unlike the two variants below, a miss here is logged.
                LogHelper.Error("Fail to load config text:" + name);
                return string.Empty;
            }

            return asset.text;
        }

        //-------------------------------------------------------------
        public string LoadConfigTextFromPersistent(string name)
        {
            // Persistent-only variant: the path is passed through FileHelper.Format, and a missing
            // file gives an empty string with no fallback.
            string cfg = FileHelper.Format(Path.Combine(Application.persistentDataPath, name));
            if (File.Exists(cfg))
            {
                var sb = new StringBuilder();
                var ls = File.ReadAllLines(cfg);
                if (ls.Length > 0)
                {
                    ls.ToList().ForEach(a => { sb.AppendLine(a); });
                }

                return sb.ToString();
            }

            return string.Empty;
        }

        //-------------------------------------------------------------
        public string LoadConfigTextFromResource(string name)
        {
            // Resources-only variant of LoadConfigText: the extension is trimmed the same way, and
            // a miss returns an empty string without logging.
            var filename = string.Empty;
            var pos = name.LastIndexOf('.');
            if (pos > 0)
            {
                filename = name.Substring(0, pos);
            }
            else
            {
                filename = name;
            }

            var asset = ResourceUtil.LoadConfig(filename);
            if (asset == null)
            {
                return string.Empty;
            }

            return asset.text;
        }

        //-------------------------------------------------------------
        // 存储配置文件 */ 
        public void SaveConfigText(string name, string content)
        {
            var filepath = Path.Combine(Application.persistentDataPath, name);
            // Deleting first matters because FileMode.OpenOrCreate does not truncate, so shorter
            // content written over an old file would leave its tail behind.
            FileHelper.DeleteFile(filepath);

            var file = new FileStream(filepath, FileMode.OpenOrCreate);
            var stream = new StreamWriter(file);
            stream.Write(content);

            stream.Flush();
            // Closing the writer also closes the FileStream, so the later file.Close has nothing
            // left to do.
            stream.Close();

            file.Close();
        }

        //-------------------------------------------------------------
        public IEnumerator LoadAsync(string path, Action<UnityEngine.Object> callback)
        {
            // A bare coroutine: the caller must run it, nothing is cached, and the asset is null
            // for a missing path.
            ResourceRequest request = Resources.LoadAsync(path);

            // Polls once per frame instead of yielding the request itself.
            while (!request.isDone)
            {
                yield return null;
            }
            // callback is invoked without a null check, so it must be supplied.
            callback(request.asset);
        }

        //-------------------------------------------------------------
        // 读取默认配置的客户端设置 */
        public string LoadDefaultConfig()
        {
            // 先判断是否存在设置文件。
            if (PlayerPrefs.HasKey("DefaultProfile"))
            {
                // 经过客户端设置过并存储过的数据。 
                return PlayerPrefs.GetString("DefaultProfile");
            }
            else
            {
            	// Without a saved profile, this falls back to DefaultProfile.txt through
            	// LoadConfigText, which tries a persistent file first and then the Config/
            	// resource.
            	return Singleton<ResourceManager>.Instance.LoadConfigText("DefaultProfile.txt");
            }
        }

        //-------------------------------------------------------------
        // 存储配置文件 */ 
        public void SaveDefaultConfig(string cfg)
        {
            // Null or empty input is ignored, so this method never stores an empty profile.
            if (string.IsNullOrEmpty(cfg))
            {
                return;
            }

            // Once set, this value shadows the file-based default in LoadDefaultConfig.
            PlayerPrefs.SetString("DefaultProfile", cfg);
        }
    }

}
