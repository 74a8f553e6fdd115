// Stand-in for the Unity engine (UnityEngine): how the engine calls the MonoBehaviour messages
// (Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy, OnApplicationQuit), by
// reflection, private methods included; activation down the hierarchy; Destroy at the end of the
// frame. OnGUI is not called: nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    // The scene: the root objects, in creation order.
    internal static class Scene
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();

        internal static IEnumerable<GameObject> AllActiveObjects()
        {
            foreach (GameObject root in roots.ToArray())
                foreach (GameObject go in Subtree(root, false))
                    yield return go;
        }

        // The object and its descendants, depth first; inactive ones (and what is under them) skipped unless asked.
        internal static IEnumerable<GameObject> Subtree(GameObject top, bool includeInactive)
        {
            if (!includeInactive && !top.activeInHierarchy) yield break;
            var stack = new Stack<Transform>();
            stack.Push(top.m_Transform);
            while (stack.Count > 0)
            {
                Transform t = stack.Pop();
                if (t.m_Destroyed || (!includeInactive && !t.m_GameObject.m_IsActive)) continue;
                yield return t.m_GameObject;
                for (int i = t.m_Children.Count - 1; i >= 0; i--) stack.Push(t.m_Children[i]);
            }
        }
    }

    internal static class Lifecycle
    {
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly Dictionary<(Type, string), MethodInfo> methodCache = new Dictionary<(Type, string), MethodInfo>();
        static readonly List<Object> pendingDestroy = new List<Object>();

        internal static void Register(MonoBehaviour mb) => behaviours.Add(mb);

        // The message method: the most derived one without parameters, private ones included.
        static MethodInfo FindMethod(Type type, string name)
        {
            var key = (type, name);
            if (methodCache.TryGetValue(key, out MethodInfo found)) return found;
            MethodInfo m = null;
            for (Type t = type; t != null && m == null && t != typeof(object); t = t.BaseType)
            {
                foreach (MethodInfo cand in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (cand.Name == name && cand.GetParameters().Length == 0 && !cand.ContainsGenericParameters) { m = cand; break; }
            }
            methodCache[key] = m;
            return m;
        }

        // Calls a message; an exception is logged and the loop goes on, as in Unity.
        internal static object Send(Object target, string message)
        {
            MethodInfo m = FindMethod(target.GetType(), message);
            if (m == null) return null;
            try { return m.Invoke(target, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
            return null;
        }

        internal static void Awake(MonoBehaviour mb)
        {
            if (mb.m_Awoken) return;
            mb.m_Awoken = true;
            Send(mb, "Awake");
        }

        internal static void Enable(MonoBehaviour mb)
        {
            if (mb.m_EnabledCalled || mb.m_Destroyed) return;
            mb.m_EnabledCalled = true;
            Send(mb, "OnEnable");
        }

        internal static void Disable(MonoBehaviour mb)
        {
            if (!mb.m_EnabledCalled) return;
            mb.m_EnabledCalled = false;
            Send(mb, "OnDisable");
        }

        internal static void CallScriptableMessages(ScriptableObject so)
        {
            Send(so, "Awake");
            Send(so, "OnEnable");
        }

        // The object just became live: Awake and OnEnable down the hierarchy.
        internal static void Activate(GameObject top)
        {
            foreach (GameObject go in Scene.Subtree(top, false))
            {
                foreach (Component c in go.m_Components.ToArray())
                {
                    if (!(c is MonoBehaviour mb) || c.m_Destroyed || !go.IsLive) continue;
                    Awake(mb);
                    if (mb.m_Enabled && go.IsLive) Enable(mb);
                }
            }
        }

        // The object stopped being live: OnDisable down the hierarchy; its coroutines stop.
        internal static void Deactivate(GameObject top)
        {
            var stack = new Stack<Transform>();
            stack.Push(top.m_Transform);
            while (stack.Count > 0)
            {
                Transform t = stack.Pop();
                GameObject go = t.m_GameObject;
                if (go != top && !go.m_IsActive) continue;
                foreach (Component c in go.m_Components.ToArray())
                {
                    if (!(c is MonoBehaviour mb)) continue;
                    Disable(mb);
                    mb.StopAllCoroutines();
                }
                for (int i = t.m_Children.Count - 1; i >= 0; i--) stack.Push(t.m_Children[i]);
            }
        }

        internal static void ScheduleDestroy(Object obj)
        {
            if (!ReferenceEquals(obj, null) && !obj.m_Destroyed) pendingDestroy.Add(obj);
        }

        static void ProcessPendingDestroys()
        {
            Object[] due = pendingDestroy.ToArray();
            pendingDestroy.Clear();
            foreach (Object o in due) DestroyNow(o);
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.m_Destroyed) return;
            if (obj is GameObject go) DestroyGameObject(go);
            else if (obj is Transform) Debug.LogError("Destroying the transform component is not permitted.");
            else if (obj is Component c) DestroyComponent(c, true);
            else obj.m_Destroyed = true;
        }

        static void DestroyGameObject(GameObject go)
        {
            if (go.m_Destroyed) return;
            if (go.IsLive) Deactivate(go);
            DestroyTree(go);
            Transform t = go.m_Transform;
            if (t.m_Parent != null) t.m_Parent.m_Children.Remove(t);
            else Scene.roots.Remove(go);
            t.m_Parent = null;
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Transform child in go.m_Transform.m_Children.ToArray()) DestroyTree(child.m_GameObject);
            foreach (Component c in go.m_Components.ToArray())
                if (!(c is Transform)) DestroyComponent(c, false);
            go.m_Transform.m_Destroyed = true;
            go.m_Destroyed = true;
        }

        static void DestroyComponent(Component c, bool alone)
        {
            if (c.m_Destroyed) return;
            if (c is MonoBehaviour mb)
            {
                if (alone) Disable(mb);
                mb.StopAllCoroutines();
                if (mb.m_Awoken) Send(mb, "OnDestroy");
            }
            c.m_Destroyed = true;
            c.m_GameObject?.m_Components.Remove(c);
        }

        // ---- the frame ----
        internal static void RunFrame()
        {
            // Unlike Unity, a frame here has no FixedUpdate or physics step and sends no
            // OnApplicationPause or OnApplicationFocus. It runs Start, then Update, then one
            // coroutine pass, then LateUpdate, then the deferred destroys, in that order.
            behaviours.RemoveAll(b => b.m_Destroyed);
            MonoBehaviour[] snapshot = behaviours.ToArray();
            foreach (MonoBehaviour mb in snapshot) StartIfDue(mb);
            foreach (MonoBehaviour mb in snapshot)
            {
                if (!IsRunning(mb)) continue;
                StartIfDue(mb);
                if (IsRunning(mb)) Send(mb, "Update");
            }
            Coroutines.Run();
            foreach (MonoBehaviour mb in snapshot)
                if (IsRunning(mb) && mb.m_Started) Send(mb, "LateUpdate");
            ProcessPendingDestroys();
        }

        static bool IsRunning(MonoBehaviour mb) => !mb.m_Destroyed && mb.m_Enabled && mb.m_Awoken && mb.m_GameObject != null && mb.m_GameObject.IsLive;

        static void StartIfDue(MonoBehaviour mb)
        {
            if (mb.m_Started || !IsRunning(mb)) return;
            mb.m_Started = true;
            object r = Send(mb, "Start");
            if (r is IEnumerator e && IsRunning(mb)) mb.StartCoroutine(e);
        }

        internal static void ApplicationQuit()
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (!mb.m_Destroyed && mb.m_Awoken && mb.m_GameObject.IsLive) Send(mb, "OnApplicationQuit");
        }
    }
}
