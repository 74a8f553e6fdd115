// Stand-in for the Unity engine (UnityEngine): the components and assets that only render or play
// (Camera, Renderer, SpriteRenderer, LineRenderer, Animator, AudioSource, ParticleSystem, Canvas,
// CanvasGroup, TextMesh, Material, Shader, Sprite, Texture, AudioClip, AnimationCurve). They keep
// what is set and draw nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        [SerializeField] float m_OrthographicSize = 5f;
        [SerializeField] Rect m_Rect = new Rect(0, 0, 1, 1);

        // The enabled camera tagged "MainCamera"; a scene always has one, so one is made if none is there
        // (a blank placeholder, as scene objects no file holds are: the components asked of it are there).
        public static Camera main
        {
            get
            {
                // Unity returns null when no enabled camera is tagged "MainCamera"; this stub
                // instead builds a placeholder camera at (0, 0, -10), which later calls then find.
                foreach (Camera c in FindObjectsOfType<Camera>())
                    if (c.enabled && c.gameObject.m_Tag == "MainCamera") return c;
                var go = new GameObject("Main Camera") { m_Tag = "MainCamera", m_IsPlaceholder = true };
                go.transform.position = new Vector3(0, 0, -10);
                return go.AddComponent<Camera>();
            }
        }

        public float orthographicSize { get => m_OrthographicSize; set => m_OrthographicSize = value; }
        public Rect rect { get => m_Rect; set => m_Rect = value; }
        public float aspect => Screen.height == 0 ? 1f : (float)Screen.width / Screen.height;

        // An orthographic projection looking down +z.
        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            // Unlike Unity, the camera's rotation, its viewport rect and any perspective
            // projection are ignored: with size 5 on a 16:9 screen, viewport x = 1 maps to about
            // 8.89 units right of the camera.
            Vector3 p = transform.position;
            return new Vector3(p.x + (v.x - 0.5f) * 2f * m_OrthographicSize * aspect, p.y + (v.y - 0.5f) * 2f * m_OrthographicSize, p.z + v.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            Vector3 p = transform.position;
            float vx = (w.x - p.x) / (2f * m_OrthographicSize * aspect) + 0.5f, vy = (w.y - p.y) / (2f * m_OrthographicSize) + 0.5f;
            return new Vector3(vx * Screen.width, vy * Screen.height, w.z - p.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 s) => ViewportToWorldPoint(new Vector3(s.x / Screen.width, s.y / Screen.height, s.z));
    }

    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material m_Material;
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        /// <summary>
        /// Unity's material getter returns a copy of the shared material; this stub makes a new
        /// material with no shader only when none is set, and otherwise returns the stored one
        /// itself.
        /// </summary>
        public Material material { get => m_Material ??= new Material((Shader)null); set => m_Material = value; }
    }

    public sealed class SpriteRenderer : Renderer
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] Color m_Color = Color.white;
        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public Color color { get => m_Color; set => m_Color = value; }
    }

    public sealed class LineRenderer : Renderer
    {
        [SerializeField] Vector3[] m_Positions = new Vector3[0];
        [SerializeField] float m_WidthMultiplier = 1f;
        [SerializeField] Color m_StartColor = Color.white, m_EndColor = Color.white;
        public int positionCount { get => m_Positions.Length; set => Array.Resize(ref m_Positions, Math.Max(0, value)); }
        public void SetPosition(int index, Vector3 position) => m_Positions[index] = position;
        public float widthMultiplier { get => m_WidthMultiplier; set => m_WidthMultiplier = value; }
        public Color startColor { get => m_StartColor; set => m_StartColor = value; }
        public Color endColor { get => m_EndColor; set => m_EndColor = value; }
    }

    public struct AnimatorStateInfo
    {
        internal float m_NormalizedTime;
        public float normalizedTime => m_NormalizedTime;
    }

    // Keeps its parameters; the current state "plays" for one second after the last change.
    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        float stateStart;

        public void SetBool(string name, bool value)
        {
            if (!bools.TryGetValue(name, out bool old) || old != value) stateStart = Time.time;
            bools[name] = value;
        }
        public void SetTrigger(string name) { stateStart = Time.time; }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) =>
            new AnimatorStateInfo { m_NormalizedTime = Time.time - stateStart };
    }

    public enum AudioRolloffMode { Logarithmic = 0, Linear = 1 }

    public sealed class AudioClip : Object { }

    public sealed class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_Clip;
        [SerializeField] bool m_Loop;
        [SerializeField] float m_Volume = 1f, m_MinDistance = 1f, m_MaxDistance = 500f, m_SpatialBlend;
        [SerializeField] AudioRolloffMode m_RolloffMode;
        public AudioClip clip { get => m_Clip; set => m_Clip = value; }
        public bool loop { get => m_Loop; set => m_Loop = value; }
        public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp01(value); }
        public float minDistance { get => m_MinDistance; set => m_MinDistance = value; }
        public float maxDistance { get => m_MaxDistance; set => m_MaxDistance = value; }
        public float spatialBlend { get => m_SpatialBlend; set => m_SpatialBlend = value; }
        public AudioRolloffMode rolloffMode { get => m_RolloffMode; set => m_RolloffMode = value; }
        public float time { get; set; }
        public void Play() { }
        public void Pause() { }
        public void Stop() { time = 0f; }
    }

    public sealed class ParticleSystem : Component
    {
        [SerializeField] float m_Duration = 5f;
        [SerializeField] bool m_Loop = true;
        [SerializeField] MinMaxGradient m_StartColor = new MinMaxGradient(Color.white, Color.white);

        public struct MinMaxGradient
        {
            public Color colorMin, colorMax;
            // A random colour between the two.
            public MinMaxGradient(Color min, Color max) { colorMin = min; colorMax = max; }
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
        public void Play() { }
        public void Play(bool withChildren) { }
        public void Stop() { }
    }

    public sealed class Canvas : Behaviour
    {
        [SerializeField] int m_SortingOrder;
        [SerializeField] bool m_OverrideSorting;
        public int sortingOrder { get => m_SortingOrder; set => m_SortingOrder = value; }
        public bool overrideSorting { get => m_OverrideSorting; set => m_OverrideSorting = value; }
    }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] float m_Alpha = 1f;
        public float alpha { get => m_Alpha; set => m_Alpha = Mathf.Clamp01(value); }
    }

    public sealed class TextMesh : Component
    {
        [SerializeField] string m_Text = "";
        public string text { get => m_Text; set => m_Text = value; }
    }

    public sealed class Shader : Object
    {
        /// <summary>
        /// Unity returns null for an unknown shader name; this stub makes a new shader for any
        /// name.
        /// </summary>
        public static Shader Find(string name) => new Shader { m_Name = name ?? "" };
        public bool isSupported => true;
    }

    public class Material : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        public Material(Shader shader) { this.shader = shader; }
        internal Material() { }
        public Shader shader { get; set; }
        public void SetFloat(string name, float value) => floats[name] = value;
    }

    public class Texture : Object
    {
        internal int m_Width = 2, m_Height = 2;
        public int width => m_Width;
        public int height => m_Height;
    }

    public sealed class Texture2D : Texture
    {
        internal Texture2D() { }
        // Reads the size from a PNG header; the pixels are not decoded.
        internal void LoadImage(byte[] data)
        {
            // Only the first two bytes of the PNG signature are checked; other formats such as
            // JPEG, which Unity also decodes, leave the size at 2 by 2, and nothing is returned
            // where Unity returns whether loading succeeded.
            if (data != null && data.Length >= 24 && data[0] == 0x89 && data[1] == (byte)'P')
            {
                m_Width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
                m_Height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            }
        }
    }

    public sealed class RenderTexture : Texture { }

    public sealed class Sprite : Object
    {
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) =>
            new Sprite { m_Name = texture != null ? texture.name : "" };
    }

    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
    }

    // Authored in the editor, so none has keys here: it evaluates to 0, as an empty curve does.
    [Serializable]
    public class AnimationCurve
    {
        public float Evaluate(float time) => 0f;
    }
}
