// Stand-in for the Unity engine (UnityEngine): the components and assets that only render or play
// (Camera, Renderer, SpriteRenderer, LineRenderer, Animator, AudioSource, ParticleSystem, Canvas,
// TextMesh, Material, Shader, Sprite, Texture, AudioClip...). They keep what is set and draw nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        [SerializeField] float m_OrthographicSize = 5f;
        [SerializeField] bool m_Orthographic = true;
        [SerializeField] Rect m_Rect = new Rect(0, 0, 1, 1);
        [SerializeField] float m_FieldOfView = 60f;
        [SerializeField] int m_CullingMask = -1;
        [SerializeField] float m_Depth;
        [SerializeField] Color m_BackgroundColor = Color.black;

        // The enabled camera tagged "MainCamera"; a scene always has one, so one is made if none is there.
        public static Camera main
        {
            get
            {
                foreach (Camera c in Object.FindObjectsOfType<Camera>())
                    if (c.enabled && c.CompareTag("MainCamera")) return c;
                var go = new GameObject("Main Camera") { tag = "MainCamera" };
                go.transform.position = new Vector3(0, 0, -10);
                return go.AddComponent<Camera>();
            }
        }

        public float orthographicSize { get => m_OrthographicSize; set => m_OrthographicSize = value; }
        public bool orthographic { get => m_Orthographic; set => m_Orthographic = value; }
        public Rect rect { get => m_Rect; set => m_Rect = value; }
        public float fieldOfView { get => m_FieldOfView; set => m_FieldOfView = value; }
        public int cullingMask { get => m_CullingMask; set => m_CullingMask = value; }
        public float depth { get => m_Depth; set => m_Depth = value; }
        public Color backgroundColor { get => m_BackgroundColor; set => m_BackgroundColor = value; }
        public float aspect => Screen.height == 0 ? 1f : (float)Screen.width / Screen.height;
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;

        // Orthographic projection looking down +z.
        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            Vector3 p = transform.position;
            return new Vector3(p.x + (v.x - 0.5f) * 2f * m_OrthographicSize * aspect, p.y + (v.y - 0.5f) * 2f * m_OrthographicSize, p.z + v.z);
        }
        public Vector3 WorldToViewportPoint(Vector3 w)
        {
            Vector3 p = transform.position;
            return new Vector3((w.x - p.x) / (2f * m_OrthographicSize * aspect) + 0.5f, (w.y - p.y) / (2f * m_OrthographicSize) + 0.5f, w.z - p.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            Vector3 v = WorldToViewportPoint(w);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 s) => ViewportToWorldPoint(new Vector3(s.x / Screen.width, s.y / Screen.height, s.z));
        public Vector3 ScreenToViewportPoint(Vector3 s) => new Vector3(s.x / Screen.width, s.y / Screen.height, s.z);
    }

    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material m_Material;
        [SerializeField] int m_SortingOrder;
        [SerializeField] string m_SortingLayerName = "Default";
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public Material material { get => m_Material ??= new Material((Shader)null); set => m_Material = value; }
        public Material sharedMaterial { get => m_Material; set => m_Material = value; }
        public int sortingOrder { get => m_SortingOrder; set => m_SortingOrder = value; }
        public string sortingLayerName { get => m_SortingLayerName; set => m_SortingLayerName = value; }
        public bool isVisible => m_Enabled && gameObject.activeInHierarchy;
    }

    public class MeshRenderer : Renderer { }
    public class MeshFilter : Component { }

    public sealed class SpriteRenderer : Renderer
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] bool m_FlipX, m_FlipY;
        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public Color color { get => m_Color; set => m_Color = value; }
        public bool flipX { get => m_FlipX; set => m_FlipX = value; }
        public bool flipY { get => m_FlipY; set => m_FlipY = value; }
    }

    public sealed class LineRenderer : Renderer
    {
        [SerializeField] Vector3[] m_Positions = new Vector3[0];
        [SerializeField] float m_WidthMultiplier = 1f, m_StartWidth = 1f, m_EndWidth = 1f;
        [SerializeField] Color m_StartColor = Color.white, m_EndColor = Color.white;
        [SerializeField] bool m_UseWorldSpace = true;
        public int positionCount { get => m_Positions.Length; set => Array.Resize(ref m_Positions, Math.Max(0, value)); }
        public void SetPosition(int index, Vector3 position) => m_Positions[index] = position;
        public Vector3 GetPosition(int index) => m_Positions[index];
        public float widthMultiplier { get => m_WidthMultiplier; set => m_WidthMultiplier = value; }
        public float startWidth { get => m_StartWidth; set => m_StartWidth = value; }
        public float endWidth { get => m_EndWidth; set => m_EndWidth = value; }
        public Color startColor { get => m_StartColor; set => m_StartColor = value; }
        public Color endColor { get => m_EndColor; set => m_EndColor = value; }
        public bool useWorldSpace { get => m_UseWorldSpace; set => m_UseWorldSpace = value; }
    }

    public struct AnimatorStateInfo
    {
        internal float m_NormalizedTime;
        internal int m_Hash;
        public float normalizedTime => m_NormalizedTime;
        public bool IsName(string name) => m_Hash == Animator.StringToHash(name);
    }

    public class RuntimeAnimatorController : Object { }

    // Keeps parameters; the current state "plays" for one second after the last change.
    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        float stateStart;
        int stateHash;
        [SerializeField] float m_Speed = 1f;
        [SerializeField] RuntimeAnimatorController m_Controller;

        public float speed { get => m_Speed; set => m_Speed = value; }
        public RuntimeAnimatorController runtimeAnimatorController { get => m_Controller; set => m_Controller = value; }
        public static int StringToHash(string name) => name == null ? 0 : name.GetHashCode();

        void Changed(string state) { stateStart = Time.time; stateHash = StringToHash(state); }
        public void SetBool(string name, bool value) { if (!(parameters.TryGetValue(name, out object o) && o is bool b && b == value)) Changed(name); parameters[name] = value; }
        public bool GetBool(string name) => parameters.TryGetValue(name, out object o) && o is bool b && b;
        public void SetTrigger(string name) { parameters[name] = true; Changed(name); }
        public void ResetTrigger(string name) { parameters.Remove(name); }
        public void SetInteger(string name, int value) { parameters[name] = value; Changed(name); }
        public int GetInteger(string name) => parameters.TryGetValue(name, out object o) && o is int i ? i : 0;
        public void SetFloat(string name, float value) { parameters[name] = value; }
        public float GetFloat(string name) => parameters.TryGetValue(name, out object o) && o is float f ? f : 0f;
        public void Play(string stateName) => Changed(stateName);
        public void Play(string stateName, int layer) => Changed(stateName);
        public void Play(string stateName, int layer, float normalizedTime) { Changed(stateName); stateStart -= normalizedTime; }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) =>
            new AnimatorStateInfo { m_NormalizedTime = (Time.time - stateStart) * m_Speed, m_Hash = stateHash };
    }

    public enum AudioRolloffMode { Logarithmic = 0, Linear = 1, Custom = 2 }

    public sealed class AudioClip : Object
    {
        public float length => 0f;
    }

    public sealed class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_Clip;
        [SerializeField] bool m_Loop, m_Mute, m_PlayOnAwake = true;
        [SerializeField] float m_Volume = 1f, m_Pitch = 1f, m_MinDistance = 1f, m_MaxDistance = 500f, m_SpatialBlend;
        [SerializeField] AudioRolloffMode m_RolloffMode;
        bool playing;
        public AudioClip clip { get => m_Clip; set => m_Clip = value; }
        public bool loop { get => m_Loop; set => m_Loop = value; }
        public bool mute { get => m_Mute; set => m_Mute = value; }
        public bool playOnAwake { get => m_PlayOnAwake; set => m_PlayOnAwake = value; }
        public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp01(value); }
        public float pitch { get => m_Pitch; set => m_Pitch = value; }
        public float minDistance { get => m_MinDistance; set => m_MinDistance = value; }
        public float maxDistance { get => m_MaxDistance; set => m_MaxDistance = value; }
        public float spatialBlend { get => m_SpatialBlend; set => m_SpatialBlend = value; }
        public AudioRolloffMode rolloffMode { get => m_RolloffMode; set => m_RolloffMode = value; }
        public float time { get; set; }
        public bool isPlaying => playing;
        public void Play() { playing = true; }
        public void Pause() { playing = false; }
        public void UnPause() { playing = true; }
        public void Stop() { playing = false; time = 0f; }
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
    }

    public sealed class ParticleSystem : Component
    {
        [SerializeField] float m_Duration = 5f;
        [SerializeField] bool m_Loop = true;
        [SerializeField] MinMaxGradient m_StartColor = new MinMaxGradient(Color.white);
        bool playing;

        public struct MinMaxGradient
        {
            public Color color, colorMin, colorMax;
            public MinMaxGradient(Color color) { this.color = color; colorMin = color; colorMax = color; }
            // A random colour between the two.
            public MinMaxGradient(Color min, Color max) { color = max; colorMin = min; colorMax = max; }
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }

        // Writes through to its ParticleSystem, as Unity's module does.
        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public float duration { get => ps.m_Duration; set => ps.m_Duration = value; }
            public bool loop { get => ps.m_Loop; set => ps.m_Loop = value; }
            public MinMaxGradient startColor { get => ps.m_StartColor; set => ps.m_StartColor = value; }
        }

        public MainModule main => new MainModule(this);
        public bool isPlaying => playing;
        public void Play() { playing = true; }
        public void Play(bool withChildren) { playing = true; }
        public void Stop() { playing = false; }
        public void Stop(bool withChildren) { playing = false; }
        public void Pause() { playing = false; }
        public void Clear() { }
    }

    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    public sealed class Canvas : Behaviour
    {
        [SerializeField] int m_SortingOrder;
        [SerializeField] bool m_OverrideSorting;
        [SerializeField] RenderMode m_RenderMode;
        [SerializeField] Camera m_Camera;
        public int sortingOrder { get => m_SortingOrder; set => m_SortingOrder = value; }
        public bool overrideSorting { get => m_OverrideSorting; set => m_OverrideSorting = value; }
        public RenderMode renderMode { get => m_RenderMode; set => m_RenderMode = value; }
        public Camera worldCamera { get => m_Camera; set => m_Camera = value; }
        public float scaleFactor { get; set; } = 1f;
    }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] float m_Alpha = 1f;
        [SerializeField] bool m_Interactable = true, m_BlocksRaycasts = true;
        public float alpha { get => m_Alpha; set => m_Alpha = Mathf.Clamp01(value); }
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        public bool blocksRaycasts { get => m_BlocksRaycasts; set => m_BlocksRaycasts = value; }
    }

    public sealed class TextMesh : Component
    {
        [SerializeField] string m_Text = "";
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] int m_FontSize;
        public string text { get => m_Text; set => m_Text = value; }
        public Color color { get => m_Color; set => m_Color = value; }
        public int fontSize { get => m_FontSize; set => m_FontSize = value; }
    }

    public sealed class Shader : Object
    {
        public static Shader Find(string name) => new Shader { m_Name = name ?? "" };
        public bool isSupported => true;
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> props = new Dictionary<string, object>();
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { if (source != null) { shader = source.shader; foreach (var kv in source.props) props[kv.Key] = kv.Value; } }
        internal Material() { }
        public Shader shader { get; set; }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get; set; }
        public void SetFloat(string name, float value) => props[name] = value;
        public float GetFloat(string name) => props.TryGetValue(name, out object o) && o is float f ? f : 0f;
        public void SetInt(string name, int value) => props[name] = value;
        public int GetInt(string name) => props.TryGetValue(name, out object o) && o is int i ? i : 0;
        public void SetColor(string name, Color value) => props[name] = value;
        public Color GetColor(string name) => props.TryGetValue(name, out object o) && o is Color c ? c : Color.white;
        public bool HasProperty(string name) => props.ContainsKey(name);
    }

    public class Texture : Object
    {
        internal int m_Width, m_Height;
        public int width { get => m_Width; set => m_Width = value; }
        public int height { get => m_Height; set => m_Height = value; }
    }

    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public sealed class Texture2D : Texture
    {
        internal byte[] m_Data;
        internal Texture2D() { m_Width = 2; m_Height = 2; }
        public Texture2D(int width, int height) { m_Width = width; m_Height = height; }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }
        // Reads the size from a PNG header; the pixels are only kept.
        public bool LoadImage(byte[] data)
        {
            m_Data = data;
            if (data != null && data.Length >= 24 && data[0] == 0x89 && data[1] == (byte)'P')
            {
                m_Width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
                m_Height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            }
            return data != null && data.Length > 0;
        }
        public byte[] EncodeToPNG() => m_Data ?? new byte[0];
        public void Apply() { }
    }

    public sealed class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { m_Width = width; m_Height = height; }
    }

    public sealed class Sprite : Object
    {
        internal Texture2D m_Texture;
        internal Rect m_Rect;
        internal Vector2 m_Pivot;
        internal Sprite() { }
        public Texture2D texture => m_Texture;
        public Rect rect => m_Rect;
        public Vector2 pivot => m_Pivot;
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) =>
            new Sprite { m_Texture = texture, m_Rect = rect, m_Pivot = pivot, m_Name = texture != null ? texture.name : "" };
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) => Create(texture, rect, pivot);
    }

    public sealed class Font : Object { }

    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
    }

    public struct Keyframe
    {
        public float time, value;
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    // Linear between its keys.
    [Serializable]
    public class AnimationCurve
    {
        [SerializeField] Keyframe[] m_Keys;
        public AnimationCurve() { m_Keys = new Keyframe[0]; }
        public AnimationCurve(params Keyframe[] keys) { m_Keys = keys ?? new Keyframe[0]; }
        public Keyframe[] keys { get => (Keyframe[])m_Keys.Clone(); set => m_Keys = value ?? new Keyframe[0]; }
        public int length => m_Keys.Length;
        public float Evaluate(float time)
        {
            if (m_Keys.Length == 0) return 0f;
            if (time <= m_Keys[0].time) return m_Keys[0].value;
            for (int i = 1; i < m_Keys.Length; i++)
            {
                if (time <= m_Keys[i].time)
                {
                    Keyframe a = m_Keys[i - 1], b = m_Keys[i];
                    float span = b.time - a.time;
                    return span <= 0f ? b.value : Mathf.LerpUnclamped(a.value, b.value, (time - a.time) / span);
                }
            }
            return m_Keys[m_Keys.Length - 1].value;
        }
        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd) =>
            new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd) =>
            Linear(timeStart, valueStart, timeEnd, valueEnd);
    }
}
