// Stand-in for the Unity engine: 2D colliders, Rigidbody2D and Physics2D. Each fixed step moves bodies by
// their velocity and sends OnTriggerEnter2D/Stay2D/Exit2D for overlapping pairs of enabled colliders.
// OverlapPoint returns the collider under the point with the lowest z, as Unity's does.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Only velocity exists here: each step moves a body by it with no gravity, mass or collision
    /// response, where Unity's dynamic Rigidbody2D falls under gravity by default.
    /// </summary>
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        internal Vector2 Center { get { return transform.position; } }
        internal virtual Vector2 Extents { get { return Vector2.zero; } }
        internal virtual bool Contains(Vector2 p) { return false; }
        public Bounds bounds { get { Vector2 e = Extents; return new Bounds(Center, new Vector3(e.x * 2f, e.y * 2f, 0f)); } }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal float WorldRadius { get { Vector3 s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y)); } }
        internal override Vector2 Extents { get { float r = WorldRadius; return new Vector2(r, r); } }
        internal override bool Contains(Vector2 p) { return (p - Center).sqrMagnitude <= WorldRadius * WorldRadius; }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        /// <summary>
        /// Boxes stay axis-aligned and ignore any offset and the object's rotation here; Unity's
        /// BoxCollider2D turns with its transform.
        /// </summary>
        internal override Vector2 Extents { get { Vector3 s = transform.lossyScale; return new Vector2(Mathf.Abs(size.x * s.x) / 2f, Mathf.Abs(size.y * s.y) / 2f); } }
        internal override bool Contains(Vector2 p)
        {
            Vector2 d = p - Center, e = Extents;
            return Mathf.Abs(d.x) <= e.x && Mathf.Abs(d.y) <= e.y;
        }
    }

    public static class Physics2D
    {
        static readonly List<Collider2D> colliders = new List<Collider2D>();
        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        internal static void Add(Collider2D c) { colliders.Add(c); }
        internal static void Remove(Collider2D c) { colliders.Remove(c); }
        internal static void Clear() { colliders.Clear(); touching.Clear(); }

        static bool Overlap(Collider2D a, Collider2D b)
        {
            Vector2 ca = a.Center, cb = b.Center;
            if (a is CircleCollider2D x && b is CircleCollider2D y)
            {
                float r = x.WorldRadius + y.WorldRadius;
                return (ca - cb).sqrMagnitude <= r * r;
            }
            if (a is CircleCollider2D circle && b is BoxCollider2D) return CircleBox(circle, b);
            if (b is CircleCollider2D circle2 && a is BoxCollider2D) return CircleBox(circle2, a);
            Vector2 ea = a.Extents, eb = b.Extents;
            return Mathf.Abs(ca.x - cb.x) <= ea.x + eb.x && Mathf.Abs(ca.y - cb.y) <= ea.y + eb.y;
        }

        static bool CircleBox(CircleCollider2D c, Collider2D box)
        {
            Vector2 center = c.Center, bc = box.Center, e = box.Extents;
            Vector2 nearest = new Vector2(Mathf.Clamp(center.x, bc.x - e.x, bc.x + e.x), Mathf.Clamp(center.y, bc.y - e.y, bc.y + e.y));
            return (center - nearest).sqrMagnitude <= c.WorldRadius * c.WorldRadius;
        }

        static bool Live(Collider2D c) { return !c.destroyed && c.enabled && c.gameObject.activeInHierarchy; }

        internal static void Step(float dt)
        {
            foreach (Rigidbody2D body in Engine.Live<Rigidbody2D>())
                if (body.velocity != Vector2.zero) body.transform.position += (Vector3)(body.velocity * dt);
            Collider2D[] live = colliders.Where(Live).ToArray();
            var now = new HashSet<(Collider2D, Collider2D)>();
            var boxes = live.Select(c => (c, c.Center, c.Extents)).OrderBy(t => t.Center.x - t.Extents.x).ToArray();
            for (int i = 0; i < boxes.Length; i++)
            {
                var a = boxes[i];
                for (int j = i + 1; j < boxes.Length; j++)
                {
                    var b = boxes[j];
                    if (b.Center.x - b.Extents.x > a.Center.x + a.Extents.x) break;
                    if (a.c.gameObject == b.c.gameObject || Mathf.Abs(a.Center.y - b.Center.y) > a.Extents.y + b.Extents.y) continue;
                    // Pairs are reported whether or not either collider is a trigger or has a
                    // Rigidbody2D; Unity sends trigger messages only when at least one collider is
                    // a trigger and a Rigidbody2D takes part, and collision messages otherwise.
                    if (Overlap(a.c, b.c)) now.Add(Key(a.c, b.c));
                }
            }
            foreach (var pair in now) Send(pair, touching.Contains(pair) ? "OnTriggerStay2D" : "OnTriggerEnter2D");
            foreach (var pair in touching) if (!now.Contains(pair)) Send(pair, "OnTriggerExit2D");
            touching = now;
        }

        static (Collider2D, Collider2D) Key(Collider2D a, Collider2D b)
        {
            return a.GetHashCode() < b.GetHashCode() ? (a, b) : (b, a);
        }

        static void Send((Collider2D, Collider2D) pair, string message)
        {
            Notify(pair.Item1, pair.Item2, message);
            Notify(pair.Item2, pair.Item1, message);
        }

        static void Notify(Collider2D self, Collider2D other, string message)
        {
            // A collider switched off earlier in this step's callbacks has lost its contacts: no Enter/Stay for it.
            if (self.destroyed || !self.gameObject.activeInHierarchy || message != "OnTriggerExit2D" && !Live(other)) return;
            foreach (Component c in self.gameObject.components.ToArray())
                if (c is MonoBehaviour && !c.destroyed && c.awoken && self.gameObject.activeInHierarchy) Engine.Call(c, message, other);
        }

        public static Collider2D OverlapPoint(Vector2 point)
        {
            return colliders.Where(c => Live(c) && c.Contains(point)).OrderBy(c => c.transform.position.z).FirstOrDefault();
        }
    }
}
