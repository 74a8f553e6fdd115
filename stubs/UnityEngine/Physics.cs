// Stand-in for the Unity engine (UnityEngine): 2D colliders and Physics2D. No physics runs here:
// a raycast hits nothing.
namespace UnityEngine
{
    public class Collider2D : Behaviour { }
    public class PolygonCollider2D : Collider2D { }

    public struct RaycastHit2D
    {
        internal Collider2D m_Collider;
        public Transform transform => m_Collider != null ? m_Collider.transform : null;
    }

    public static class Physics2D
    {
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance) => new RaycastHit2D[0];
    }
}
