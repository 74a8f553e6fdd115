// Stand-in for the Unity engine (UnityEngine): 2D colliders and Physics2D. No physics runs here:
// the objects hold no shapes, so a collider covers a circle of radius 0.5 (in its object's scale)
// about its object, and a raycast hits the enabled colliders of active objects that its segment
// (from origin, distance along direction; a point when direction is zero) touches.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        internal bool Touches(Vector2 from, Vector2 to)
        {
            Vector3 p = transform.position, s = transform.lossyScale;
            float r = 0.5f * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
            Vector2 c = new Vector2(p.x, p.y), d = to - from;
            float t = d.sqrMagnitude > 0 ? Math.Clamp(Vector2.Dot(c - from, d) / d.sqrMagnitude, 0f, 1f) : 0f;
            return (from + d * t - c).sqrMagnitude <= r * r;
        }
    }
    public class PolygonCollider2D : Collider2D { }

    public struct RaycastHit2D
    {
        internal Collider2D m_Collider;
        public Transform transform => m_Collider != null ? m_Collider.transform : null;
    }

    public static class Physics2D
    {
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance)
        {
            Vector2 to = direction.sqrMagnitude > 0 ? origin + direction * (distance / direction.magnitude) : origin;
            var hits = new List<RaycastHit2D>();
            foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>())
                if (c.enabled && c.Touches(origin, to)) hits.Add(new RaycastHit2D { m_Collider = c });
            return hits.ToArray();
        }
    }
}
