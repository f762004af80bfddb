// Stand-in for UnityEngine.Collider and BoxCollider (3D): axis-aligned boxes that only give trigger-enter messages
// (no 3D bodies or collisions are simulated).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        static readonly List<Collider> s_all = new List<Collider>();
        static HashSet<(Collider, Collider)> s_touching = new HashSet<(Collider, Collider)>();

        static Collider() { EngineLoop.OnReset += () => s_touching.Clear(); }

        public Collider() { s_all.Add(this); }

        public bool enabled { get; set; } = true;
        public bool isTrigger;

        bool Live => (Object)this != null && enabled && !gameObject.m_isAsset && gameObject.activeInHierarchy;

        internal virtual Bounds WorldBounds => new Bounds(transform.position, Vector3.zero);

        // Once per fixed step: when a trigger starts to overlap another collider, each gets OnTriggerEnter(the other).
        internal static void Step()
        {
            s_all.RemoveAll(c => (Object)c == null);
            var live = s_all.FindAll(c => c.Live);
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < live.Count; i++)
                for (int j = i + 1; j < live.Count; j++)
                {
                    Collider a = live[i], b = live[j];
                    // Unlike Unity, no Rigidbody is needed for trigger messages here, and pairs
                    // with no trigger are skipped instead of getting collision messages.
                    if (!a.isTrigger && !b.isTrigger) continue;
                    Bounds x = a.WorldBounds, y = b.WorldBounds;
                    if (x.max.x < y.min.x || y.max.x < x.min.x || x.max.y < y.min.y || y.max.y < x.min.y || x.max.z < y.min.z || y.max.z < x.min.z) continue;
                    now.Add((a, b));
                    if (s_touching.Contains((a, b))) continue;
                    // Only OnTriggerEnter is sent; this stub has no OnTriggerStay or
                    // OnTriggerExit, which Unity sends.
                    a.gameObject.SendMessage("OnTriggerEnter", b, SendMessageOptions.DontRequireReceiver);
                    b.gameObject.SendMessage("OnTriggerEnter", a, SendMessageOptions.DontRequireReceiver);
                }
            s_touching = now;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal override Bounds WorldBounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                Vector3 abs = new Vector3(Mathf.Abs(s.x * size.x), Mathf.Abs(s.y * size.y), Mathf.Abs(s.z * size.z));
                return new Bounds(transform.position + Vector3.Scale(center, s), abs);
            }
        }
    }
}
