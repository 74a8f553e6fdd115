// Stand-in for the Unity engine (UnityEngine): 2D colliders and Physics2D. No physics runs here:
// raycasts hit nothing.
namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        [SerializeField] bool m_IsTrigger;
        public bool isTrigger { get => m_IsTrigger; set => m_IsTrigger = value; }
    }

    public class PolygonCollider2D : Collider2D { }
    public class BoxCollider2D : Collider2D { }
    public class CircleCollider2D : Collider2D { }

    public struct RaycastHit2D
    {
        internal Collider2D m_Collider;
        public Collider2D collider => m_Collider;
        public Transform transform => m_Collider != null ? m_Collider.transform : null;
        public Vector2 point { get; internal set; }
    }

    public static class Physics2D
    {
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction) => new RaycastHit2D[0];
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance) => new RaycastHit2D[0];
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) => default(RaycastHit2D);
    }
}
