// Stand-in for Unity's 2D physics: bodies with a circle collider move under gravity and collide
// with edge and box colliders; collision and trigger messages; raycasts. Not Unity's code: a
// plain replacement, written from what the game's scripts call, run by the frame loop before Update.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RigidbodyConstraints2D { None = 0, FreezeRotation = 4 }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float gravityScale = 1f;
        /// <summary>
        /// Stored but never read. Bodies here never rotate, so FreezeRotation changes nothing.
        /// </summary>
        public RigidbodyConstraints2D constraints;
        internal bool touching;
        internal Vector2 contactNormal;
        internal HashSet<Collider2D> contacts = new HashSet<Collider2D>(), triggers = new HashSet<Collider2D>();
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
    }

    public class EdgeCollider2D : Collider2D
    {
        public Vector2[] points = new Vector2[0];
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
        public Vector2 offset;
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
    }

    public class Collision2D
    {
        public Collider2D collider;
        public GameObject gameObject { get { return collider.gameObject; } }
    }

    public struct RaycastHit2D
    {
        public Vector2 point;
        public Collider2D collider;
        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0, -9.81f);
        const float Step = 0.01f, Slop = 0.02f, Restitution = 0.3f, ImpactFriction = 0.3f, Rolling = 1.2f, StaticFriction = 0.45f, RestSpeed = 0.1f;

        static List<Collider2D> Colliders()
        {
            var list = new List<Collider2D>();
            foreach (GameObject go in Engine.objects)
                if (go.activeInHierarchy)
                    foreach (Component c in go.components) if (c is Collider2D col) list.Add(col);
            return list;
        }

        internal static void Simulate(float dt)
        {
            List<Collider2D> colliders = Colliders();
            int steps = (int)MathF.Ceiling(dt / Step);
            for (int i = 0; i < steps; i++)
                foreach (Collider2D c in colliders)
                    if (c is CircleCollider2D circle && c.enabled && !c.destroyed && c.gameObject.activeInHierarchy)
                    {
                        Rigidbody2D rb = c.GetComponent<Rigidbody2D>();
                        if (rb != null) Move(rb, circle, colliders, dt / steps);
                    }
        }

        // Friction holds the body still where the slope is gentle enough.
        static bool Holds(Vector2 g, Vector2 normal)
        {
            float into = -Vector2.Dot(g, normal);
            return (g + normal * into).magnitude <= StaticFriction * Math.Max(into, 0f) + 1e-6f;
        }

        static void Move(Rigidbody2D rb, CircleCollider2D circle, List<Collider2D> colliders, float h)
        {
            Transform t = rb.transform;
            Vector2 p = t.position, v = rb.velocity, g = gravity * rb.gravityScale;
            float r = circle.radius;
            if (!(rb.touching && v == Vector2.zero && Holds(g, rb.contactNormal))) v = v + g * h;
            p = p + v * h;
            var contacts = new HashSet<Collider2D>();
            var triggers = new HashSet<Collider2D>();
            rb.touching = false;
            foreach (Collider2D c in colliders)
            {
                // Circles never collide with or trigger on other circles here, while Unity lets
                // them.
                if (c == circle || !c.enabled || c.destroyed || !c.gameObject.activeInHierarchy || c is CircleCollider2D) continue;
                if (!Closest(c, p, r, out Vector2 normal, out float gap)) continue;
                if (c.isTrigger)
                {
                    if (gap < 0) triggers.Add(c);
                    continue;
                }
                if (gap < 0) p = p - normal * gap;
                float vn = Vector2.Dot(v, normal);
                if (vn < 0)
                {
                    Vector2 vt = v - normal * vn;
                    float speed = vt.magnitude, drop = ImpactFriction * -vn;
                    vt = speed > drop ? vt * (1 - drop / speed) : Vector2.zero;
                    v = vt - normal * (vn < -1f ? vn * Restitution : 0f);
                }
                v = v * Math.Max(0f, 1 - Rolling * h);
                rb.touching = true;
                rb.contactNormal = normal;
                contacts.Add(c);
            }
            if (rb.touching && v.magnitude < RestSpeed && Holds(g, rb.contactNormal)) v = Vector2.zero;
            t.position = new Vector3(p.x, p.y, t.position.z);
            rb.velocity = v;

            HashSet<Collider2D> oldContacts = rb.contacts, oldTriggers = rb.triggers;
            rb.contacts = contacts;
            rb.triggers = triggers;
            // Each message goes to the scripts on both objects, naming the other one's collider.
            void Tell(string method, Collider2D other, object toBody, object toOther)
            {
                Engine.Send(rb.gameObject, method, toBody);
                Engine.Send(other.gameObject, method, toOther);
            }
            // Only enter messages are sent for collisions, with no OnCollisionExit2D or stay
            // messages. Triggers get enter and exit but no stay, unlike Unity.
            foreach (Collider2D c in contacts)
                if (!oldContacts.Contains(c)) Tell("OnCollisionEnter2D", c, new Collision2D { collider = c }, new Collision2D { collider = circle });
            foreach (Collider2D c in triggers)
                if (!oldTriggers.Contains(c)) Tell("OnTriggerEnter2D", c, c, circle);
            foreach (Collider2D c in oldTriggers)
                if (!triggers.Contains(c)) Tell("OnTriggerExit2D", c, c, circle);
        }

        // The nearest surface point of a collider to a circle: its outward normal and the gap
        // (negative when overlapping). False when the circle is clear of it.
        static bool Closest(Collider2D c, Vector2 p, float r, out Vector2 normal, out float gap)
        {
            normal = Vector2.zero;
            gap = float.MaxValue;
            if (c is BoxCollider2D box)
            {
                Vector2 center = (Vector2)box.transform.position + box.offset, half = box.size / 2, d = p - center;
                float ox = half.x - Math.Abs(d.x), oy = half.y - Math.Abs(d.y);
                if (ox > 0 && oy > 0)
                {
                    normal = ox < oy ? new Vector2(Math.Sign(d.x), 0) : new Vector2(0, Math.Sign(d.y));
                    gap = -Math.Min(ox, oy) - r;
                }
                else
                {
                    Vector2 q = new Vector2(Math.Clamp(d.x, -half.x, half.x), Math.Clamp(d.y, -half.y, half.y));
                    normal = (d - q).normalized;
                    gap = (d - q).magnitude - r;
                }
            }
            else if (c is EdgeCollider2D edge)
            {
                Vector2 origin = edge.transform.position;
                for (int i = 0; i + 1 < edge.points.Length; i++)
                {
                    Vector2 a = origin + edge.points[i], b = origin + edge.points[i + 1], ab = b - a;
                    float k = Math.Clamp(Vector2.Dot(p - a, ab) / Vector2.Dot(ab, ab), 0f, 1f);
                    Vector2 d = p - (a + ab * k);
                    float dist = d.magnitude;
                    if (dist - r < gap)
                    {
                        gap = dist - r;
                        normal = dist > 1e-6f ? d / dist : new Vector2(-ab.y, ab.x).normalized;
                    }
                }
            }
            return gap < Slop;
        }

        /// <summary>The nearest hit on an enabled edge or box collider of a layer in the mask.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            var best = new RaycastHit2D();
            float nearest = distance;
            Vector2 dir = direction.normalized;
            foreach (Collider2D c in Colliders())
            {
                if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                float hit = float.MaxValue;
                // Circle colliders are never hit by this raycast, while Unity's raycast hits them.
                if (c is EdgeCollider2D edge)
                {
                    Vector2 o = edge.transform.position;
                    for (int i = 0; i + 1 < edge.points.Length; i++)
                    {
                        Vector2 a = o + edge.points[i], s = edge.points[i + 1] - edge.points[i], ao = a - origin;
                        float den = dir.x * s.y - dir.y * s.x;
                        if (Math.Abs(den) < 1e-9f) continue;
                        float tRay = (ao.x * s.y - ao.y * s.x) / den, u = (ao.x * dir.y - ao.y * dir.x) / den;
                        if (tRay >= 0 && u >= 0 && u <= 1) hit = Math.Min(hit, tRay);
                    }
                }
                else if (c is BoxCollider2D box)
                {
                    Vector2 min = (Vector2)box.transform.position + box.offset - box.size / 2, max = min + box.size;
                    float t0 = 0, t1 = float.MaxValue;
                    for (int axis = 0; axis < 2; axis++)
                    {
                        float o = axis == 0 ? origin.x : origin.y, d = axis == 0 ? dir.x : dir.y, lo = axis == 0 ? min.x : min.y, hi = axis == 0 ? max.x : max.y;
                        if (Math.Abs(d) < 1e-9f) { if (o < lo || o > hi) t0 = float.MaxValue; continue; }
                        float a = (lo - o) / d, b = (hi - o) / d;
                        t0 = Math.Max(t0, Math.Min(a, b));
                        t1 = Math.Min(t1, Math.Max(a, b));
                    }
                    if (t0 <= t1) hit = t0;
                }
                if (hit <= nearest)
                {
                    nearest = hit;
                    best = new RaycastHit2D { point = origin + dir * hit, collider = c };
                }
            }
            return best;
        }
    }
}
