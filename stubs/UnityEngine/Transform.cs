// Stand-in for the Unity engine (UnityEngine): Transform and RectTransform (parent, children,
// Find by name and "a/b/c" path, local and world position/rotation/scale).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        [SerializeField] internal Vector3 m_LocalPosition;
        [SerializeField] internal Quaternion m_LocalRotation = Quaternion.identity;
        [SerializeField] internal Vector3 m_LocalScale = Vector3.one;
        internal Transform m_Parent;
        internal List<Transform> m_Children = new List<Transform>();

        internal Transform() { }

        // ---- hierarchy ----
        public Transform parent { get => m_Parent; set => SetParent(value, true); }
        public Transform root { get { Transform t = this; while (t.m_Parent != null) t = t.m_Parent; return t; } }
        public int childCount => m_Children.Count;

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == this || m_Destroyed) return;
            for (Transform t = p; t != null; t = t.m_Parent) if (t == this) return;
            GameObject go = m_GameObject;
            bool wasLive = go.IsLive;
            Vector3 wp = position; Quaternion wr = rotation; Vector3 ws = lossyScale;
            SetParentRaw(p);
            if (worldPositionStays)
            {
                position = wp; rotation = wr;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                m_LocalScale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
            }
            bool nowLive = go.IsLive;
            if (!wasLive && nowLive) Lifecycle.Activate(go);
            else if (wasLive && !nowLive) Lifecycle.Deactivate(go);
        }

        // Moves in the hierarchy without messages or position changes.
        internal void SetParentRaw(Transform p)
        {
            GameObject go = m_GameObject;
            if (m_Parent != null) m_Parent.m_Children.Remove(this);
            else Scene.roots.Remove(go);
            m_Parent = p;
            if (p != null) p.m_Children.Add(this);
            else if (!go.m_IsAsset && !go.m_Building) Scene.roots.Add(go);
        }

        static float Div(float a, float b) => Math.Abs(b) < 1e-12f ? a : a / b;

        public Transform GetChild(int index)
        {
            // On a placeholder, an index past the end makes children named after the object plus
            // an index, such as go_0 and go_1, until that index exists; Unity throws instead.
            if (index >= 0 && m_GameObject.m_IsPlaceholder)
                while (m_Children.Count <= index) Placeholders.MakeChild(this, m_GameObject.name + "_" + m_Children.Count);
            if (index < 0 || index >= m_Children.Count) throw new ArgumentOutOfRangeException(nameof(index), "Transform child out of bounds");
            return m_Children[index];
        }

        // By name or "a/b/c" path among the children; on a placeholder the missing ones are made.
        public Transform Find(string n)
        {
            if (n == null) throw new ArgumentNullException(nameof(n));
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform next = t.FindChildNamed(part);
                if (next == null)
                {
                    if (!t.m_GameObject.m_IsPlaceholder) return null;
                    next = Placeholders.MakeChild(t, part);
                }
                t = next;
            }
            return t;
        }
        internal Transform FindExisting(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                if (part.Length == 0) continue;
                t = t.FindChildNamed(part);
                if (t == null) return null;
            }
            return t;
        }

        internal Transform FindChildNamed(string n)
        {
            foreach (Transform c in m_Children)
                if (c.m_GameObject.m_Name == n && !c.m_Destroyed) return c;
            return null;
        }

        public void SetSiblingIndex(int index)
        {
            if (m_Parent == null) return;
            var list = m_Parent.m_Children;
            list.Remove(this);
            list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
        }

        public void DetachChildren()
        {
            foreach (Transform c in m_Children.ToArray()) c.SetParent(null, true);
        }

        public IEnumerator GetEnumerator() => m_Children.ToArray().GetEnumerator();

        // ---- local values ----
        public Vector3 localPosition { get => m_LocalPosition; set => m_LocalPosition = value; }
        public Quaternion localRotation { get => m_LocalRotation; set => m_LocalRotation = value; }
        public Vector3 localScale { get => m_LocalScale; set => m_LocalScale = value; }
        public Vector3 localEulerAngles { get => m_LocalRotation.eulerAngles; set => m_LocalRotation = Quaternion.Euler(value); }

        // ---- world values ----
        public Vector3 position
        {
            get => m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition);
            set => m_LocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation;
            set => m_LocalRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        internal Vector3 lossyScale => m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale);
        public Vector3 up => rotation * Vector3.up;

        internal Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
        internal Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 s = lossyScale;
            Vector3 v = Quaternion.Inverse(rotation) * (p - position);
            return new Vector3(Div(v.x, s.x), Div(v.y, s.y), Div(v.z, s.z));
        }
    }

    public sealed class RectTransform : Transform
    {
        public enum Axis { Horizontal = 0, Vertical = 1 }

        internal RectTransform() { }

        [SerializeField] internal Vector2 m_SizeDelta = new Vector2(100f, 100f);
        [SerializeField] internal Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        // The anchored position is kept as the local position's x and y.
        public Vector2 anchoredPosition
        {
            get => new Vector2(m_LocalPosition.x, m_LocalPosition.y);
            set => m_LocalPosition = new Vector3(value.x, value.y, m_LocalPosition.z);
        }
        public Vector3 anchoredPosition3D { get => m_LocalPosition; set => m_LocalPosition = value; }
        public Vector2 sizeDelta { get => m_SizeDelta; set => m_SizeDelta = value; }
        /// <summary>
        /// No anchors are kept, so this matches Unity only when both anchors sit at one point and
        /// the size is sizeDelta itself. With sizeDelta (100,100) and pivot (0.5,0.5) the rect
        /// starts at (-50,-50) and is 100 by 100; offsetMin, offsetMax and
        /// SetSizeWithCurrentAnchors follow the same rule.
        /// </summary>
        public Rect rect => new Rect(-m_Pivot.x * m_SizeDelta.x, -m_Pivot.y * m_SizeDelta.y, m_SizeDelta.x, m_SizeDelta.y);

        public Vector2 offsetMin
        {
            get => anchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot);
            set
            {
                Vector2 max = offsetMax;
                m_SizeDelta = max - value;
                anchoredPosition = value + Vector2.Scale(m_SizeDelta, m_Pivot);
            }
        }
        public Vector2 offsetMax
        {
            get => anchoredPosition + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot);
            set
            {
                Vector2 min = offsetMin;
                m_SizeDelta = value - min;
                anchoredPosition = min + Vector2.Scale(m_SizeDelta, m_Pivot);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            if (axis == Axis.Horizontal) m_SizeDelta.x = size;
            else m_SizeDelta.y = size;
        }

        // Replaces an object's Transform by a RectTransform keeping its place and values.
        internal static RectTransform MakeRect(GameObject go)
        {
            if (go.m_Transform is RectTransform rt) return rt;
            Transform old = go.m_Transform;
            rt = (RectTransform)Create(typeof(RectTransform), go);
            rt.m_LocalPosition = old.m_LocalPosition;
            rt.m_LocalRotation = old.m_LocalRotation;
            rt.m_LocalScale = old.m_LocalScale;
            rt.m_Parent = old.m_Parent;
            if (old.m_Parent != null) old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = rt;
            rt.m_Children = old.m_Children;
            foreach (Transform c in rt.m_Children) c.m_Parent = rt;
            old.m_Children = new List<Transform>();
            old.m_Parent = null;
            go.m_Components[go.m_Components.IndexOf(old)] = rt;
            go.m_Transform = rt;
            old.m_Destroyed = true;
            return rt;
        }
    }

    public static class RectTransformUtility
    {
        // Screen point to the rectangle's local plane (the camera is ignored: UI space is screen space).
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 p = rect.InverseTransformPoint(new Vector3(screenPoint.x, screenPoint.y, 0));
            localPoint = new Vector2(p.x, p.y);
            // Always true here; Unity returns false when the screen point cannot be projected onto
            // the rectangle's plane.
            return true;
        }
    }
}
