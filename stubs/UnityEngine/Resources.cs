// Stand-in for the Unity engine (UnityEngine): Resources (reads the game's Resources folder on disk),
// TextAsset, ResourceRequest/AsyncOperation. Text files become TextAssets; an XML file whose root
// element names a loaded ScriptableObject type becomes that asset (XmlSerializer); a prefab that no
// file holds is a blank placeholder GameObject named after the path's last segment.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;
        string m_Text;

        internal TextAsset(byte[] bytes, string name) { m_Bytes = bytes; m_Name = name; }

        public string text
        {
            get
            {
                if (m_Text == null)
                {
                    int skip = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
                    m_Text = Encoding.UTF8.GetString(m_Bytes, skip, m_Bytes.Length - skip);
                }
                return m_Text;
            }
        }
        public byte[] bytes => m_Bytes;
    }

    public class AsyncOperation
    {
        internal bool m_Done;
        public bool isDone => m_Done;
    }

    public class ResourceRequest : AsyncOperation
    {
        internal Object m_Asset;
        public Object asset => m_Asset;
    }

    public static class Resources
    {
        static string dir;
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
        /// <summary>
        /// Only these extensions are looked for, so an image, audio or prefab file is never read;
        /// Unity loads any imported asset kind at its path without the extension.
        /// </summary>
        static readonly string[] textExtensions = { ".txt", ".xml", ".json", ".bytes", ".csv", ".tsv", ".ini", ".htm", ".html", ".yaml", ".fnt", "" };

        // The Resources folder on disk: UNITY_RESOURCES_DIR, or ./Resources. A host may set it.
        internal static string Directory
        {
            get
            {
                if (dir == null)
                {
                    string env = Environment.GetEnvironmentVariable("UNITY_RESOURCES_DIR");
                    dir = Path.GetFullPath(string.IsNullOrEmpty(env) ? "Resources" : env);
                }
                return dir;
            }
            set { dir = value == null ? null : Path.GetFullPath(value); loaded.Clear(); }
        }

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null) return null;
            path = path.Replace('\\', '/').Trim('/');
            // One asset a path, as in Unity; a load of another type of the same path may give another.
            if (loaded.TryGetValue(path, out Object cached) && cached != null && systemTypeInstance.IsInstanceOfType(cached)) return cached;
            string key = systemTypeInstance.FullName + ":" + path;
            if (loaded.TryGetValue(key, out cached) && cached != null) return cached;
            Object asset = LoadUncached(path, systemTypeInstance);
            if (asset != null)
            {
                if (!loaded.ContainsKey(path)) loaded[path] = asset;
                loaded[key] = asset;
            }
            return asset;
        }

        static Object LoadUncached(string path, Type type)
        {
            string name = path.Substring(path.LastIndexOf('/') + 1);
            string file = FindFile(path);
            if (file != null)
            {
                byte[] bytes = File.ReadAllBytes(file);
                if (type != typeof(TextAsset))
                {
                    ScriptableObject so = TryScriptable(bytes, type, name, file);
                    if (so != null) return so;
                }
                if (type.IsAssignableFrom(typeof(TextAsset))) return new TextAsset(bytes, name);
            }
            // Prefabs and art are not written: a blank stand-in.
            if (type == typeof(Object) || type == typeof(GameObject)) return Placeholders.MakeAsset(name);
            // Sprite, Texture2D, AudioClip and Material give a blank object named after the path
            // even when no file exists, as Object and GameObject give a placeholder just above;
            // Unity returns null for a path that holds no asset.
            if (IsBlankArt(type))
            {
                var art = (Object)Activator.CreateInstance(type, true);
                art.m_Name = name;
                return art;
            }
            return null;
        }

        static bool IsBlankArt(Type t) =>
            t == typeof(Sprite) || t == typeof(Texture2D) || t == typeof(AudioClip) || t == typeof(Material);

        static string FindFile(string path)
        {
            string basePath = Path.Combine(Directory, path);
            foreach (string ext in textExtensions)
                if (File.Exists(basePath + ext)) return basePath + ext;
            return null;
        }

        // An XML document whose root element names a ScriptableObject type (assignable to the one asked for).
        static ScriptableObject TryScriptable(byte[] bytes, Type wanted, string name, string file)
        {
            string root;
            try
            {
                using var reader = XmlReader.Create(new MemoryStream(bytes), new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore });
                if (reader.MoveToContent() != XmlNodeType.Element) return null;
                root = reader.LocalName;
            }
            catch (XmlException) { return null; }
            Type type = FindScriptableType(root);
            if (type == null || !wanted.IsAssignableFrom(type)) return null;
            try
            {
                var so = (ScriptableObject)new XmlSerializer(type).Deserialize(new MemoryStream(bytes));
                so.m_Name = name;
                Lifecycle.CallScriptableMessages(so);
                return so;
            }
            catch (Exception e)
            {
                Debug.LogError("Resources: cannot read " + file + " as " + type.FullName + ": " + (e.InnerException ?? e).Message);
                return null;
            }
        }

        static readonly Dictionary<string, Type> scriptableTypes = new Dictionary<string, Type>();
        static Type FindScriptableType(string rootName)
        {
            if (scriptableTypes.TryGetValue(rootName, out Type found)) return found;
            foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = asm.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                foreach (Type t in types)
                {
                    if (!typeof(ScriptableObject).IsAssignableFrom(t) || t.IsAbstract || t.ContainsGenericParameters) continue;
                    var xr = t.GetCustomAttribute<XmlRootAttribute>();
                    string n = xr != null && !string.IsNullOrEmpty(xr.ElementName) ? xr.ElementName : t.Name;
                    if (n == rootName) return scriptableTypes[rootName] = t;
                }
            }
            return scriptableTypes[rootName] = null;
        }

        // Every asset in the folder.
        public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).OfType<T>().ToArray();
        static Object[] LoadAll(string path, Type type)
        {
            var result = new List<Object>();
            string folder = Path.Combine(Directory, path.Trim('/'));
            if (System.IO.Directory.Exists(folder))
            {
                foreach (string f in System.IO.Directory.GetFiles(folder).OrderBy(f => f, StringComparer.Ordinal))
                {
                    string rel = path.Trim('/') + "/" + Path.GetFileNameWithoutExtension(f);
                    Object o = Load(rel, type);
                    if (o != null && !result.Contains(o)) result.Add(o);
                }
            }
            return result.ToArray();
        }

        // Completes at the next frame.
        public static ResourceRequest LoadAsync(string path)
        {
            // The asset is read at once, inside this call, and only the done flag waits for the
            // next frame; Unity loads the asset in the background.
            var req = new ResourceRequest { m_Asset = Load(path) };
            EngineLoop.Post(() => req.m_Done = true);
            return req;
        }

        public static void UnloadAsset(Object assetToUnload)
        {
            foreach (var kv in loaded.Where(kv => ReferenceEquals(kv.Value, assetToUnload)).ToList()) loaded.Remove(kv.Key);
        }
        /// <summary>
        /// Frees nothing and is done at once; Unity's call unloads assets no longer referenced over
        /// later frames.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { m_Done = true };
    }
}
