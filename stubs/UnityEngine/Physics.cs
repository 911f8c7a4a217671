// Stand-in for Unity's 3D physics (UnityEngine): Rigidbody, box and sphere colliders, triggers,
// bounces with their Enter/Exit messages, Raycast and the layer table. Shapes are axis-aligned.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool isKinematic;
    }

    public abstract class Collider : Component
    {
        public bool isTrigger;
        public bool enabled = true;
        public Vector3 center;
        public abstract Bounds bounds { get; }
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
        internal Vector3 worldCenter => transform.position + Vector3.Scale(transform.lossyScale, center);
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
        public override Bounds bounds
        {
            get
            {
                Vector3 s = Vector3.Scale(transform.lossyScale, size);
                return new Bounds(worldCenter, new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)));
            }
        }
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
        internal float worldRadius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            }
        }
        public override Bounds bounds => new Bounds(worldCenter, Vector3.one * (2 * worldRadius));
    }

    public class Collision
    {
        public Collider collider;
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
    }

    public struct RaycastHit
    {
        public float distance;
        public Collider collider;
    }

    public struct LayerMask
    {
        /// <summary>The project's layer table; the start names its own layers.</summary>
        public static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "" };
        public static int NameToLayer(string layerName) => Array.IndexOf(names, layerName);
    }

    public static class Physics
    {
        static readonly HashSet<(int, int)> ignored = new HashSet<(int, int)>();
        // Pairs in contact after the last step, the collider with the lower id first; the value says whether it is a trigger contact.
        static readonly Dictionary<(Collider, Collider), bool> contacts = new Dictionary<(Collider, Collider), bool>();

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            if (ignore) { ignored.Add((layer1, layer2)); ignored.Add((layer2, layer1)); }
            else { ignored.Remove((layer1, layer2)); ignored.Remove((layer2, layer1)); }
        }

        internal static void Reset() { ignored.Clear(); contacts.Clear(); }

        static List<Collider> Colliders() => Object.FindObjectsOfType<Collider>().Where(c => c.enabled).ToList();

        internal static void Step(float dt)
        {
            // Bodies move only by their velocity, with no gravity, drag or mass, unlike Unity,
            // whose rigidbodies fall under gravity by default.
            foreach (Rigidbody rb in Object.FindObjectsOfType<Rigidbody>())
                if (!rb.isKinematic && rb.transform.parent is null)
                    rb.transform.position += rb.velocity * dt;

            List<Collider> all = Colliders();
            Dictionary<Collider, Rigidbody> bodies = all.ToDictionary(c => c, c => c.attachedRigidbody);
            var touching = new HashSet<(Collider, Collider)>();
            var messages = new List<Action>();
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++)
                {
                    Collider a = all[i].id < all[j].id ? all[i] : all[j], b = ReferenceEquals(a, all[i]) ? all[j] : all[i];
                    Rigidbody ra = bodies[a], rb = bodies[b];
                    if (ReferenceEquals(a.gameObject, b.gameObject) || (ra is null && rb is null) || ignored.Contains((a.gameObject.layer, b.gameObject.layer)))
                        continue;
                    bool trigger = a.isTrigger || b.isTrigger;
                    bool movesA = ra is object && !ra.isKinematic, movesB = rb is object && !rb.isKinematic;
                    if ((!trigger && !movesA && !movesB) || !Overlap(a, b, out Vector3 normal, out float depth))
                        continue;
                    touching.Add((a, b));
                    if (!trigger)
                    {
                        if (movesA) Resolve(ra, normal, movesB ? depth / 2 : depth);
                        if (movesB) Resolve(rb, -normal, movesA ? depth / 2 : depth);
                    }
                    // A pair already in contact gets no further message, so OnCollisionStay and
                    // OnTriggerStay are never sent, unlike Unity, which sends them every physics
                    // step.
                    if (contacts.ContainsKey((a, b)))
                        continue;
                    contacts[(a, b)] = trigger;
                    messages.Add(() => Tell(a, b, trigger ? "OnTriggerEnter" : "OnCollisionEnter", trigger));
                }
            HashSet<Collider> present = new HashSet<Collider>(all);
            foreach (var pair in contacts.ToList())
                if (!touching.Contains(pair.Key))
                {
                    contacts.Remove(pair.Key);
                    // A collider that was destroyed or switched off takes part no more.
                    if (present.Contains(pair.Key.Item1) && present.Contains(pair.Key.Item2))
                        messages.Add(() => Tell(pair.Key.Item1, pair.Key.Item2, pair.Value ? "OnTriggerExit" : "OnCollisionExit", pair.Value));
                }
            messages.ForEach(m => m());
        }

        static void Tell(Collider a, Collider b, string message, bool trigger)
        {
            Engine.SendTo(a.gameObject, message, trigger ? b : (object)new Collision { collider = b });
            Engine.SendTo(b.gameObject, message, trigger ? a : (object)new Collision { collider = a });
        }

        /// <summary>Pushes the body out along the normal and reflects its velocity when it moves into the contact.</summary>
        static void Resolve(Rigidbody body, Vector3 normal, float depth)
        {
            body.transform.position += normal * depth;
            // The part of the velocity going into the contact is reversed in full, a bounce that
            // loses nothing, unlike Unity, whose default physic material has zero bounciness; for
            // example, velocity (0,-4,0) against normal (0,1,0) gives into = -4 and leaves
            // (0,4,0).
            float into = Vector3.Dot(body.velocity, normal);
            if (into < 0)
                body.velocity -= normal * (2 * into);
        }

        /// <summary>Tests two colliders; normal points from b towards a, depth is how far they overlap.</summary>
        static bool Overlap(Collider a, Collider b, out Vector3 normal, out float depth)
        {
            if (a is SphereCollider sa && b is SphereCollider sb)
            {
                Vector3 d = sa.worldCenter - sb.worldCenter;
                float dist = d.magnitude;
                depth = sa.worldRadius + sb.worldRadius - dist;
                normal = dist > 1e-6f ? d / dist : Vector3.up;
                return depth > 1e-6f;
            }
            if (a is SphereCollider s)
                return SphereBox(s, b.bounds, out normal, out depth);
            if (b is SphereCollider s2)
            {
                bool hit = SphereBox(s2, a.bounds, out normal, out depth);
                normal = -normal;
                return hit;
            }
            return BoxBox(a.bounds, b.bounds, out normal, out depth);
        }

        static bool SphereBox(SphereCollider s, Bounds box, out Vector3 normal, out float depth)
        {
            Vector3 c = s.worldCenter, min = box.min, max = box.max;
            Vector3 closest = new Vector3(Mathf.Clamp(c.x, min.x, max.x), Mathf.Clamp(c.y, min.y, max.y), Mathf.Clamp(c.z, min.z, max.z));
            Vector3 d = c - closest;
            float dist = d.magnitude, r = s.worldRadius;
            if (dist > 1e-6f)
            {
                normal = d / dist;
                depth = r - dist;
                return depth > 1e-6f;
            }
            bool hit = BoxBox(new Bounds(c, Vector3.zero), box, out normal, out depth);
            depth += r;
            return hit;
        }

        static bool BoxBox(Bounds a, Bounds b, out Vector3 normal, out float depth)
        {
            normal = Vector3.up;
            depth = float.MaxValue;
            for (int axis = 0; axis < 3; axis++)
            {
                float aMin = Get(a.min, axis), aMax = Get(a.max, axis), bMin = Get(b.min, axis), bMax = Get(b.max, axis);
                float overlap = Math.Min(aMax, bMax) - Math.Max(aMin, bMin);
                if (overlap < 0 || (overlap == 0 && aMax - aMin > 0))
                    return false;
                float push = Get(a.center, axis) >= Get(b.center, axis) ? bMax - aMin : aMax - bMin;
                if (push < depth)
                {
                    depth = push;
                    Vector3 n = Vector3.zero;
                    if (axis == 0) n.x = 1; else if (axis == 1) n.y = 1; else n.z = 1;
                    normal = Get(a.center, axis) >= Get(b.center, axis) ? n : -n;
                }
            }
            return true;
        }

        static float Get(Vector3 v, int axis) => axis == 0 ? v.x : axis == 1 ? v.y : v.z;

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity)
        {
            hitInfo = default;
            direction = direction.normalized;
            float best = maxDistance;
            // Every enabled collider is tested, including those on the Ignore Raycast layer,
            // unlike Unity, whose default raycast mask leaves that layer out.
            foreach (Collider c in Colliders())
            {
                float t = c is SphereCollider s ? RaySphere(origin, direction, s.worldCenter, s.worldRadius) : RayBox(origin, direction, c.bounds);
                if (t >= 0 && t <= best)
                {
                    best = t;
                    hitInfo = new RaycastHit { distance = t, collider = c };
                }
            }
            return hitInfo.collider is object;
        }

        /// <summary>Distance to where the ray enters the sphere, or -1; a sphere holding the origin is skipped.</summary>
        static float RaySphere(Vector3 o, Vector3 d, Vector3 c, float r)
        {
            Vector3 m = o - c;
            float b = Vector3.Dot(m, d), k = Vector3.Dot(m, m) - r * r;
            if (k <= 0 || b > 0 || b * b - k < 0)
                return -1;
            return -b - (float)Math.Sqrt(b * b - k);
        }

        /// <summary>Distance to where the ray enters the box, or -1; a box holding the origin is skipped.</summary>
        static float RayBox(Vector3 o, Vector3 d, Bounds box)
        {
            float near = float.MinValue, far = float.MaxValue;
            for (int axis = 0; axis < 3; axis++)
            {
                float oa = Get(o, axis), da = Get(d, axis), lo = Get(box.min, axis), hi = Get(box.max, axis);
                if (Math.Abs(da) < 1e-9f)
                {
                    if (oa < lo || oa > hi) return -1;
                    continue;
                }
                float t1 = (lo - oa) / da, t2 = (hi - oa) / da;
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            return near > 0 && near <= far ? near : -1;
        }
    }
}
