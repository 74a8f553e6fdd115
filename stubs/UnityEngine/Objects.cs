// Stand-in for the Unity engine (UnityEngine): Object, GameObject, Component, Behaviour,
// MonoBehaviour, ScriptableObject. A scene of GameObjects with components; the MonoBehaviour
// messages are called by reflection (see Lifecycle.cs), coroutines run in Coroutines.cs.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum HideFlags { None = 0, HideAndDontSave = 61 }

    /// <summary>
    /// Unity's enum also has Capsule, Cylinder, Cube, Plane and Quad; only Sphere exists here.
    /// </summary>
    public enum PrimitiveType { Sphere = 0 }

    public class Object
    {
        static int nextId;
        readonly int instanceId = System.Threading.Interlocked.Increment(ref nextId);
        internal string m_Name = "";
        internal bool m_Destroyed;

        public virtual string name { get => m_Name; set => m_Name = value ?? ""; }
        public HideFlags hideFlags { get; set; }
        public override string ToString() => name + " (" + GetType().FullName + ")";
        public override bool Equals(object other) => ReferenceEquals(this, other) || (other == null && m_Destroyed);
        public override int GetHashCode() => instanceId;

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.m_Destroyed;
        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object x, Object y)
        {
            bool xn = IsNull(x), yn = IsNull(y);
            if (xn || yn) return xn && yn;
            return ReferenceEquals(x, y);
        }
        public static bool operator !=(Object x, Object y) => !(x == y);
        public static implicit operator bool(Object o) => !IsNull(o);

        // Instantiate: copies the hierarchy and the components with their serialized field values.
        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Clone(original, parent, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Cloner.Clone(original, null, position, rotation);
        public static Object Instantiate(Object original) => Cloner.Clone(original, null, null, null);
        public static Object Instantiate(Object original, Transform parent) => Cloner.Clone(original, parent, null, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Cloner.Clone(original, null, position, rotation);

        // Destroy takes effect at the end of the current frame.
        public static void Destroy(Object obj) => Lifecycle.ScheduleDestroy(obj);
        public static void DestroyImmediate(Object obj) => Lifecycle.DestroyNow(obj);
        /// <summary>
        /// Unity refuses to destroy an asset unless allowDestroyingAssets is true; this stub
        /// ignores the flag and destroys the object either way.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) => Lifecycle.DestroyNow(obj);
        [Obsolete("use Object.Destroy")]
        public static void DestroyObject(Object obj) => Destroy(obj);

        // There is one scene and it is never unloaded, so every object stays anyway.
        public static void DontDestroyOnLoad(Object target) { }

        public static Object FindObjectOfType(Type type)
        {
            foreach (GameObject go in Scene.AllActiveObjects())
                foreach (Component c in go.m_Components.ToArray())
                    if (type.IsInstanceOfType(c) && !c.m_Destroyed) return c;
            return null;
        }
        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        internal static T[] FindObjectsOfType<T>() where T : Object
        {
            var list = new List<T>();
            foreach (GameObject go in Scene.AllActiveObjects())
                foreach (Component c in go.m_Components.ToArray())
                    if (c is T t && !c.m_Destroyed) list.Add(t);
            return list.ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        [SerializeField] internal bool m_IsActive = true;
        // Made from a prefab that no file holds (or a descendant or copy of such an object):
        // missing children, components and serialized fields are made when the code asks for them.
        internal bool m_IsPlaceholder;
        // An asset (a loaded prefab): not in the scene, gets no messages.
        internal bool m_IsAsset;
        // Being built by Instantiate: gets no messages yet.
        internal bool m_Building;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false, false, false) { }

        internal GameObject(string name, bool rectTransform, bool asset, bool building)
        {
            m_Name = name ?? "";
            m_IsAsset = asset;
            m_Building = building;
            Transform tr = rectTransform ? new RectTransform() : new Transform();
            tr.m_GameObject = this;
            m_Transform = tr;
            m_Components.Add(tr);
            if (!asset && !building) Scene.roots.Add(this);
        }

        public Transform transform => m_Transform;
        public GameObject gameObject => this;
        internal string m_Tag = "Untagged";

        public bool activeSelf => m_IsActive;
        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_Transform; t != null; t = t.m_Parent)
                    if (!t.m_GameObject.m_IsActive) return false;
                return !m_Destroyed;
            }
        }
        [Obsolete("use activeSelf / SetActive")]
        public bool active { get => activeInHierarchy; set => SetActive(value); }

        // Live: in the scene, active in the hierarchy, not being built: its components get messages.
        internal bool IsLive
        {
            get
            {
                if (m_Destroyed) return false;
                Transform t = m_Transform;
                while (true)
                {
                    GameObject g = t.m_GameObject;
                    if (!g.m_IsActive || g.m_Building) return false;
                    if (t.m_Parent == null) return !g.m_IsAsset;
                    t = t.m_Parent;
                }
            }
        }

        public void SetActive(bool value)
        {
            if (m_Destroyed || m_IsActive == value) return;
            bool wasLive = IsLive;
            m_IsActive = value;
            bool nowLive = IsLive;
            if (!wasLive && nowLive) Lifecycle.Activate(this);
            else if (wasLive && !nowLive) Lifecycle.Deactivate(this);
        }

        // ---- components ----
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            if (m_Destroyed || componentType == null) return null;
            if (componentType == typeof(Transform)) return m_Transform;
            if (componentType == typeof(RectTransform)) return RectTransform.MakeRect(this);
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(req.m_Type) == null) AddComponent(req.m_Type);
            Component c = Component.Create(componentType, this);
            m_Components.Add(c);
            if (c is MonoBehaviour mb) Lifecycle.Register(mb);
            if (m_IsPlaceholder) Placeholders.FillSerializedFields(c);
            if (IsLive && c is MonoBehaviour m && !c.m_Destroyed)
            {
                Lifecycle.Awake(m);
                if (m.m_Enabled && IsLive && !m.m_Destroyed) Lifecycle.Enable(m);
            }
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_Components)
                if (c is T t && !c.m_Destroyed) return t;
            // Unlike Unity, which returns null for a missing component, a placeholder object gains
            // the component here when Placeholders.CanAdd allows its type, and AddComponent may
            // run its awake and enable steps at once.
            if (m_IsPlaceholder && Placeholders.CanAdd(typeof(T))) return (T)(object)AddComponent(typeof(T));
            return default(T);
        }

        internal Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
                if (type.IsInstanceOfType(c) && !c.m_Destroyed) return c;
            return null;
        }

        // By the type's name; adds nothing, even on a placeholder.
        public Component GetComponent(string type)
        {
            foreach (Component c in m_Components)
            {
                if (c.m_Destroyed) continue;
                for (Type t = c.GetType(); t != null && t != typeof(Component); t = t.BaseType)
                    if (t.Name == type || t.FullName == type) return c;
            }
            return null;
        }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            foreach (GameObject go in Scene.Subtree(this, includeInactive))
                foreach (Component c in go.m_Components)
                    if (c is T t && !c.m_Destroyed) return t;
            // As in GetComponent, a placeholder adds the missing component to itself rather than
            // to a child, where Unity would return null.
            if (m_IsPlaceholder && Placeholders.CanAdd(typeof(T))) return (T)(object)AddComponent(typeof(T));
            return default(T);
        }

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            foreach (GameObject go in Scene.Subtree(this, includeInactive))
                foreach (Component c in go.m_Components)
                    if (c is T t && !c.m_Destroyed) list.Add(t);
            return list.ToArray();
        }

        // Finds an active object by name, or by "a/b/c" path (a leading "/" means from a root).
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            if (name.IndexOf('/') < 0)
            {
                foreach (GameObject go in Scene.AllActiveObjects())
                    if (go.m_Name == name) return go;
                return null;
            }
            bool fromRoot = name[0] == '/';
            string path = name.TrimStart('/');
            int slash = path.IndexOf('/');
            string first = slash < 0 ? path : path.Substring(0, slash);
            string rest = slash < 0 ? null : path.Substring(slash + 1);
            IEnumerable<GameObject> candidates = fromRoot ? Scene.roots.ToArray() : Scene.AllActiveObjects();
            foreach (GameObject go in candidates)
            {
                if (go.m_Name != first || !go.activeInHierarchy) continue;
                Transform t = rest == null ? go.m_Transform : go.m_Transform.FindExisting(rest);
                if (t != null && t.m_GameObject.activeInHierarchy) return t.m_GameObject;
            }
            return null;
        }

        // Draws nothing: an empty object named after the shape.
        public static GameObject CreatePrimitive(PrimitiveType type) => new GameObject(type.ToString());
    }

    public class Component : Object
    {
        [ThreadStatic] static GameObject pendingOwner;
        internal GameObject m_GameObject;

        public Component() { m_GameObject = pendingOwner; }

        internal static Component Create(Type type, GameObject owner)
        {
            GameObject saved = pendingOwner;
            pendingOwner = owner;
            try
            {
                var c = (Component)Activator.CreateInstance(type, true);
                c.m_GameObject = owner;
                return c;
            }
            finally { pendingOwner = saved; }
        }

        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject?.m_Transform;
        public override string name { get => m_GameObject != null ? m_GameObject.name : m_Name; set { if (m_GameObject != null) m_GameObject.name = value; else m_Name = value; } }
        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
        public Component GetComponent(string type) => m_GameObject.GetComponent(type);
        public T GetComponentInChildren<T>() => m_GameObject.GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => m_GameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => m_GameObject.GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => m_GameObject.GetComponentsInChildren<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        [SerializeField] internal bool m_Enabled = true;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (this is MonoBehaviour mb && m_GameObject != null && m_GameObject.IsLive && !m_Destroyed)
                {
                    if (value) { Lifecycle.Awake(mb); Lifecycle.Enable(mb); }
                    else Lifecycle.Disable(mb);
                }
            }
        }
        internal bool isActiveAndEnabled => m_Enabled && m_GameObject != null && m_GameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken, m_Started, m_EnabledCalled;
        internal readonly List<Coroutine> m_Coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) return null;
            if (m_GameObject == null || !m_GameObject.IsLive || m_Destroyed)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine);
            m_Coroutines.Add(co);
            Coroutines.Start(co);
            return co;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine.m_Owner == this) routine.Stop();
        }
        internal void StopAllCoroutines()
        {
            foreach (Coroutine co in m_Coroutines.ToArray()) co.Stop();
        }
    }

    public class ScriptableObject : Object
    {
        public ScriptableObject() { }
    }
}
