// Stand-in for the Unity engine (UnityEngine): asset bundles (none can be read here), Hash128,
// the immediate-mode GUI (draws nothing, its buttons are never pressed), the Profiler, the Android
// bridge (reaches no device), and the SceneManagement and Networking namespaces that using lines name.
using System;

namespace UnityEngine
{
    // Asset bundles are built by the engine's editor; none can be read by the stand-in.
    public sealed class AssetBundle : Object
    {
        public static AssetBundleCreateRequest LoadFromFileAsync(string path) => new AssetBundleCreateRequest { m_Done = true };
        public Object LoadAsset(string name) => null;
        public T LoadAsset<T>(string name) where T : Object => null;
    }

    public sealed class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle => null;
    }

    public sealed class AssetBundleManifest : Object
    {
        public string[] GetAllDependencies(string assetBundleName) => new string[0];
    }

    // 128 bits written as 32 hex digits.
    public struct Hash128
    {
        readonly ulong a, b;
        Hash128(ulong a, ulong b) { this.a = a; this.b = b; }
        public static Hash128 Parse(string hashString)
        {
            string s = (hashString ?? "").Trim().PadRight(32, '0');
            try { return new Hash128(Convert.ToUInt64(s.Substring(0, 16), 16), Convert.ToUInt64(s.Substring(16, 16), 16)); }
            catch (FormatException) { return new Hash128(); }
        }
        public override string ToString() => a.ToString("x16") + b.ToString("x16");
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
    }

    public static class GUI
    {
        public static void Label(Rect position, string text, GUIStyle style) { }
    }

    public static class GUILayout
    {
        public static bool Button(string text) => false;
        public static void Label(string text, GUIStyle style) { }
        public static void Space(float pixels) { }
    }

    public class AndroidJavaObject
    {
        public AndroidJavaObject(string className) { }
        public void Call(string methodName, params object[] args) { }
        // An object answer is a stand-in object too, so calls on it reach nothing either.
        public T GetStatic<T>(string fieldName) =>
            typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject("java.lang.Object") : default(T);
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
        public static uint GetMonoHeapSize() => (uint)Math.Min(uint.MaxValue, GC.GetGCMemoryInfo().HeapSizeBytes);
        public static uint GetMonoUsedSize() => (uint)Math.Min(uint.MaxValue, GC.GetTotalMemory(false));
        public static uint GetTotalAllocatedMemory() => (uint)Math.Min(uint.MaxValue, GC.GetTotalAllocatedBytes());
    }
}

// Two files each name these namespaces in a using line and call nothing from them; a namespace
// needs a type to exist.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager { }
}

namespace UnityEngine.Networking
{
    public static class UnityWebRequest { }
}
