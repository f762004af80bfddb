// Stand-in for UnityEngine.Physics2D: gravity, the fixed-step simulation (bodies, contacts with friction, trigger/collision messages) and Raycast.
// The layer collision matrix (Unity's project physics settings) comes from the game's Resources/Physics2DSettings.json.
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace UnityEngine
{
    public static class Physics2D
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        public static Vector2 gravity = new Vector2(0f, -9.81f);

        // Pairs in contact after the last step (lower id first), and whether the pair is a trigger pair.
        static Dictionary<(Collider2D, Collider2D), bool> s_contacts = new Dictionary<(Collider2D, Collider2D), bool>();

        const float TouchSlop = 0.005f;

        static Physics2D()
        {
            EngineLoop.OnReset += () => { gravity = new Vector2(0f, -9.81f); s_contacts.Clear(); s_ignoredLayers = null; };
        }

        // Per layer, the mask of layers it does not meet; read once from the settings file's named pairs.
        static int[] s_ignoredLayers;

        static bool IgnoresLayer(int a, int b)
        {
            if (s_ignoredLayers == null)
            {
                s_ignoredLayers = new int[32];
                TextAsset settings = Resources.Load<TextAsset>("Physics2DSettings");
                if (settings != null)
                    foreach (JsonElement pair in JsonDocument.Parse(settings.text).RootElement.GetProperty("ignoredLayerCollisions").EnumerateArray())
                    {
                        int x = LayerMask.NameToLayer(pair[0].GetString()), y = LayerMask.NameToLayer(pair[1].GetString());
                        s_ignoredLayers[x] |= 1 << y;
                        s_ignoredLayers[y] |= 1 << x;
                    }
            }
            return (s_ignoredLayers[a] & (1 << b)) != 0;
        }

        struct Shape
        {
            public Collider2D c;
            public Rigidbody2D rb;
            public Vector2 center, half;
            public bool circle;
        }

        static Shape MakeShape(Collider2D c, Rigidbody2D rb) =>
            new Shape { c = c, rb = rb != null && rb.Live ? rb : null, center = c.Center, half = c.HalfSize, circle = c.IsCircle };

        // How far the shape's body moved in this step.
        static Vector2 Moved(Shape s) => s.rb != null ? (Vector2)(s.rb.transform.position - s.rb.m_stepStart) : Vector2.zero;

        // Called once per fixed step after the FixedUpdate messages.
        internal static void Step(float dt)
        {
            Prune(Rigidbody2D.s_all);
            Prune(Collider2D.s_all);
            foreach (Rigidbody2D rb in Rigidbody2D.s_all.ToArray())
                if (rb.Live) rb.Integrate(dt);

            // Live colliders; those with a live body ("movers") are tested against all others.
            var movers = new List<Shape>();
            var statics = new List<Shape>();
            foreach (Collider2D c in Collider2D.s_all)
            {
                if (!c.Live) continue;
                Rigidbody2D rb = c.attachedRigidbody;
                if (rb != null && !rb.simulated) continue;
                Shape s = MakeShape(c, rb);
                (s.rb != null ? movers : statics).Add(s);
            }

            var now = new Dictionary<(Collider2D, Collider2D), bool>();
            var normals = new Dictionary<(Collider2D, Collider2D), Vector2>();
            for (int i = 0; i < movers.Count; i++)
            {
                for (int j = i + 1; j < movers.Count; j++) Test(movers[i], movers[j], now, normals);
                foreach (Shape s in statics) Test(movers[i], s, now, normals);
            }

            var previous = s_contacts;
            s_contacts = now;
            foreach (var kv in now)
            {
                bool stay = previous.TryGetValue(kv.Key, out bool wasTrigger) && wasTrigger == kv.Value;
                normals.TryGetValue(kv.Key, out Vector2 n);
                Send(kv.Key.Item1, kv.Key.Item2, kv.Value, stay ? "Stay2D" : "Enter2D", n);
            }
            foreach (var kv in previous)
                if (!now.TryGetValue(kv.Key, out bool t) || t != kv.Value)
                    Send(kv.Key.Item1, kv.Key.Item2, kv.Value, "Exit2D", Vector2.zero);
        }

        static void Prune<T>(List<T> list) where T : Object
        {
            list.RemoveAll(o => (Object)o == null);
        }

        static void Test(Shape a, Shape b, Dictionary<(Collider2D, Collider2D), bool> now, Dictionary<(Collider2D, Collider2D), Vector2> normals)
        {
            if (a.rb != null && (object)a.rb == b.rb) return;
            if (IgnoresLayer(a.c.gameObject.layer, b.c.gameObject.layer)) return;
            // Movers may have been pushed by an earlier pair in this step.
            a.center = a.c.Center;
            if (b.rb != null) b.center = b.c.Center;
            if (Mathf.Abs(a.center.x - b.center.x) > a.half.x + b.half.x + TouchSlop || Mathf.Abs(a.center.y - b.center.y) > a.half.y + b.half.y + TouchSlop) return;
            bool trigger = a.c.isTrigger || b.c.isTrigger;
            bool dynA = a.rb != null && a.rb.IsDynamic, dynB = b.rb != null && b.rb.IsDynamic;
            if (!trigger && !dynA && !dynB) return;
            if (!Penetration(a, b, out Vector2 n, out float pen) || pen < -TouchSlop) return;
            var key = a.c.GetInstanceID() < b.c.GetInstanceID() ? (a.c, b.c) : (b.c, a.c);
            now[key] = trigger;
            normals[key] = key.Item1 == a.c ? n : -n;
            if (trigger || pen <= 0f) return;
            // Solid contact: the moving body (or both, half each) is pushed out and stopped along the normal (n points a -> b).
            float share = dynA && dynB ? 0.5f : 1f;
            if (dynA) Separate(a.rb, -n, pen * share);
            if (dynB) Separate(b.rb, n, pen * share);
        }

        // Unity's default physics material: friction 0.4.
        const float Friction = 0.4f;

        // The body's speed into the contact is stopped, and friction takes at most Friction times that from its slide along it.
        static void Separate(Rigidbody2D rb, Vector2 dir, float distance)
        {
            rb.transform.position += new Vector3(dir.x * distance, dir.y * distance, 0f);
            float into = Vector2.Dot(rb.velocity, dir);
            if (into >= 0f) return;
            var along = new Vector2(-dir.y, dir.x);
            float slide = Vector2.Dot(rb.velocity, along);
            rb.velocity -= dir * into + along * (Mathf.Sign(slide) * Mathf.Min(Mathf.Abs(slide), -into * Friction));
        }

        // Depth of overlap (negative: the gap) and the normal from a to b.
        static bool Penetration(Shape a, Shape b, out Vector2 n, out float pen)
        {
            Vector2 d = b.center - a.center;
            if (a.circle && b.circle)
            {
                float dist = d.magnitude;
                n = dist > 1e-6f ? d / dist : Vector2.up;
                pen = a.half.x + b.half.x - dist;
                return true;
            }
            if (a.circle != b.circle)
            {
                Shape circle = a.circle ? a : b, box = a.circle ? b : a;
                Vector2 local = circle.center - box.center;
                var closest = new Vector2(Mathf.Clamp(local.x, -box.half.x, box.half.x), Mathf.Clamp(local.y, -box.half.y, box.half.y));
                Vector2 gap = local - closest;
                if (gap.sqrMagnitude > 1e-12f)
                {
                    float dist = gap.magnitude;
                    Vector2 boxToCircle = gap / dist;
                    pen = circle.half.x - dist;
                    n = a.circle ? -boxToCircle : boxToCircle;
                    return true;
                }
                // The circle's centre is inside the box: treat it as its bounding box.
            }
            float sx = a.half.x + b.half.x, sy = a.half.y + b.half.y;
            float px = sx - Mathf.Abs(d.x), py = sy - Mathf.Abs(d.y);
            n = Vector2.zero;
            pen = Mathf.Min(px, py);
            if (pen < -TouchSlop) return true;
            // Pushed back the way it came: the axis on which the two were apart before this step, else the shallower one.
            Vector2 before = d - (Moved(b) - Moved(a));
            bool apartX = Mathf.Abs(before.x) >= sx - TouchSlop, apartY = Mathf.Abs(before.y) >= sy - TouchSlop;
            bool useX = apartX != apartY ? apartX : px < py;
            float side = useX ? (apartX ? before.x : d.x) : (apartY ? before.y : d.y);
            n = useX ? new Vector2(side >= 0f ? 1f : -1f, 0f) : new Vector2(0f, side >= 0f ? 1f : -1f);
            pen = useX ? sx - n.x * d.x : sy - n.y * d.y;
            return true;
        }

        // Each side gets the message with the other side's collider (triggers) or a Collision2D naming the other side.
        static void Send(Collider2D a, Collider2D b, bool trigger, string phase, Vector2 normalAB)
        {
            Deliver(a, b, trigger, phase, normalAB);
            Deliver(b, a, trigger, phase, -normalAB);
        }

        static void Deliver(Collider2D self, Collider2D other, bool trigger, string phase, Vector2 normal)
        {
            if ((Object)self == null || (Object)other == null || !self.gameObject.activeInHierarchy) return;
            object arg = other;
            if (!trigger)
            {
                Vector2 point = self.Center + new Vector2(normal.x * self.HalfSize.x, normal.y * self.HalfSize.y);
                var contact = new ContactPoint2D { point = point, normal = -normal };
                arg = new Collision2D { collider = other, otherCollider = self, contacts = new[] { contact } };
            }
            string message = (trigger ? "OnTrigger" : "OnCollision") + phase;
            GameObject target = self.gameObject;
            target.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            Rigidbody2D body = self.attachedRigidbody;
            if (body != null && body.gameObject != target && body.gameObject.activeInHierarchy)
                body.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            var best = new RaycastHit2D();
            float bestT = float.PositiveInfinity;
            Vector2 dir = direction.normalized;
            if (dir == Vector2.zero) return best;
            foreach (Collider2D c in Collider2D.s_all)
            {
                if (!c.Live || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                if (!RayHit(c, origin, dir, out float t) || t > distance || t >= bestT) continue;
                bestT = t;
                best = new RaycastHit2D { collider = c, point = origin + dir * t, distance = t };
            }
            return best;
        }

        // A ray starting inside a collider hits it at distance 0, as Unity does by default.
        static bool RayHit(Collider2D c, Vector2 o, Vector2 d, out float t)
        {
            Vector2 center = c.Center, half = c.HalfSize;
            t = 0f;
            if (c.OverlapPoint(o)) return true;
            if (c.IsCircle)
            {
                float r = half.x;
                Vector2 m = o - center;
                float bq = Vector2.Dot(m, d), cq = m.sqrMagnitude - r * r, disc = bq * bq - cq;
                if (disc < 0f) return false;
                t = -bq - Mathf.Sqrt(disc);
                return t >= 0f;
            }
            float tmin = 0f, tmax = float.PositiveInfinity;
            for (int i = 0; i < 2; i++)
            {
                float oi = i == 0 ? o.x : o.y, di = i == 0 ? d.x : d.y, lo = (i == 0 ? center.x : center.y) - (i == 0 ? half.x : half.y);
                float hi = lo + 2f * (i == 0 ? half.x : half.y);
                if (Mathf.Abs(di) < 1e-9f) { if (oi < lo || oi > hi) return false; continue; }
                float t1 = (lo - oi) / di, t2 = (hi - oi) / di;
                if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
                tmin = Mathf.Max(tmin, t1);
                tmax = Mathf.Min(tmax, t2);
                if (tmin > tmax) return false;
            }
            t = tmin;
            return true;
        }
    }
}
