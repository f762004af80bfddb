// Stand-in for UnityEngine.Collision2D, ContactPoint2D and RaycastHit2D: what the 2D contact messages and raycasts report.
namespace UnityEngine
{
    public struct ContactPoint2D
    {
        public Vector2 point { get; internal set; }
        public Vector2 normal { get; internal set; }   // from the other collider towards the receiver's
    }

    // Sent to one side of a contact: collider/gameObject are the OTHER side, otherCollider is the receiver's own.
    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public Collider2D otherCollider { get; internal set; }
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
        public ContactPoint2D[] contacts { get; internal set; }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public float distance { get; internal set; }
    }
}
