// Stand-in for the Unity engine (UnityEngine): asset bundles (none can be read here), Hash128,
// the immediate-mode GUI (draws nothing, buttons are never pressed), the Profiler, the Android
// bridge (reaches no device) and SceneManagement (one scene).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AssetBundle : Object
    {
        // Asset bundles are built by the engine's editor; none can be read by the stand-in.
        public static AssetBundleCreateRequest LoadFromFileAsync(string path) => new AssetBundleCreateRequest { m_Done = true };
        public static AssetBundle LoadFromFile(string path) => null;
        public Object LoadAsset(string name) => null;
        public T LoadAsset<T>(string name) where T : Object => null;
        public Object LoadAsset(string name, Type type) => null;
        public AssetBundleRequest LoadAssetAsync(string name) => new AssetBundleRequest { m_Done = true };
        public string[] GetAllAssetNames() => new string[0];
        public void Unload(bool unloadAllLoadedObjects) { }
    }

    public sealed class AssetBundleCreateRequest : AsyncOperation
    {
        internal AssetBundle m_Bundle;
        public AssetBundle assetBundle => m_Bundle;
    }

    public sealed class AssetBundleRequest : AsyncOperation
    {
        public Object asset => null;
    }

    public sealed class AssetBundleManifest : Object
    {
        public string[] GetAllDependencies(string assetBundleName) => new string[0];
        public string[] GetAllAssetBundles() => new string[0];
        public Hash128 GetAssetBundleHash(string assetBundleName) => new Hash128();
    }

    public struct Hash128 : IEquatable<Hash128>
    {
        readonly ulong a, b;
        public Hash128(ulong a, ulong b) { this.a = a; this.b = b; }
        public bool isValid => a != 0 || b != 0;
        public static Hash128 Parse(string hashString)
        {
            string s = (hashString ?? "").Trim().PadRight(32, '0');
            try { return new Hash128(Convert.ToUInt64(s.Substring(0, 16), 16), Convert.ToUInt64(s.Substring(16, 16), 16)); }
            catch (FormatException) { return new Hash128(); }
        }
        public override string ToString() => a.ToString("x16") + b.ToString("x16");
        public bool Equals(Hash128 o) => a == o.a && b == o.b;
        public override bool Equals(object o) => o is Hash128 h && Equals(h);
        public override int GetHashCode() => HashCode.Combine(a, b);
        public static bool operator ==(Hash128 x, Hash128 y) => x.Equals(y);
        public static bool operator !=(Hash128 x, Hash128 y) => !x.Equals(y);
    }

    public class GUIStyleState
    {
        public Texture2D background { get; set; }
        public Color textColor { get; set; } = Color.black;
    }

    public class GUIStyle
    {
        public GUIStyleState normal { get; set; } = new GUIStyleState();
        public int fontSize { get; set; }
        public GUIStyle() { }
        public GUIStyle(GUIStyle other) { if (other != null) { normal = other.normal; fontSize = other.fontSize; } }
    }

    public class GUILayoutOption { }

    public static class GUI
    {
        public static void Label(Rect position, string text) { }
        public static void Label(Rect position, string text, GUIStyle style) { }
        public static bool Button(Rect position, string text) => false;
    }

    public static class GUILayout
    {
        public static bool Button(string text, params GUILayoutOption[] options) => false;
        public static void Label(string text, params GUILayoutOption[] options) { }
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { }
        public static void Space(float pixels) { }
    }

    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { }
        public void Call(string methodName, params object[] args) { }
        public T Call<T>(string methodName, params object[] args) => Default<T>();
        public void CallStatic(string methodName, params object[] args) { }
        public T CallStatic<T>(string methodName, params object[] args) => Default<T>();
        public T Get<T>(string fieldName) => Default<T>();
        public T GetStatic<T>(string fieldName) => Default<T>();
        public void Dispose() { }

        // An object answer is a stand-in object, so calls on it reach nothing either.
        static T Default<T>() => typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject("java.lang.Object") : default(T);
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}

namespace UnityEngine.Profiling
{
    public static class Profiler
    {
        public static long GetMonoHeapSizeLong() => GC.GetGCMemoryInfo().HeapSizeBytes;
        public static long GetMonoUsedSizeLong() => GC.GetTotalMemory(false);
        public static long GetTotalAllocatedMemoryLong() => GC.GetTotalAllocatedBytes();
        public static uint GetMonoHeapSize() => (uint)Math.Min(uint.MaxValue, GetMonoHeapSizeLong());
        public static uint GetMonoUsedSize() => (uint)Math.Min(uint.MaxValue, GetMonoUsedSizeLong());
        public static uint GetTotalAllocatedMemory() => (uint)Math.Min(uint.MaxValue, GetTotalAllocatedMemoryLong());
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name => "Main";
        public int buildIndex => 0;
        public bool isLoaded => true;
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene();
    }
}
