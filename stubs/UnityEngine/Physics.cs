// Stand-in for UnityEngine's physics (colliders, CharacterController, Rigidbody, queries, trigger messages, layer collision matrix), not Unity's code; simplification: boxes and MeshColliders (center, size) are axis-aligned boxes.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }
    [Flags] public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider;
        /// <summary>
        /// This always gives the hit collider's own Transform; Unity gives the Transform of the
        /// collider's attached Rigidbody when there is one.
        /// </summary>
        public Transform transform => collider ? collider.transform : null;
    }

    public struct LayerMask
    {
        /// <summary>
        /// Layer names come from this fixed table, not from the project settings as in Unity, so
        /// NameToLayer and GetMask only know these names and give -1 or leave out any other name.
        /// </summary>
        static readonly string[] _names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Ground", "PlayerObject", "Interactable", "Cull Object Render", "Creep", "Projectile", "Hitbox" };
        public int value { get; set; }
        public static implicit operator int(LayerMask m) => m.value;
        public static implicit operator LayerMask(int v) => new LayerMask { value = v };
        public static int NameToLayer(string layerName) => string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(_names, layerName);
        public static int GetMask(params string[] layerNames) => layerNames.Select(NameToLayer).Where(l => l >= 0).Aggregate(0, (m, l) => m | 1 << l);
    }

    // A world-space shape: an axis-aligned box (a = centre, b = half size) or a capsule (segment a-b, radius r; a sphere when a == b).
    internal struct Shape
    {
        public bool box;
        public Vector3 a, b;
        public float r;

        static float S(float v) => v < 0 ? -1f : 1f;
        internal static Vector3 Abs(Vector3 v) => new Vector3(MathF.Abs(v.x), MathF.Abs(v.y), MathF.Abs(v.z));
        // unit normal along the axis where q is largest, signed like d
        static Vector3 Axis(Vector3 d, Vector3 q, float m) => q.x == m ? new Vector3(S(d.x), 0, 0) : q.y == m ? new Vector3(0, S(d.y), 0) : new Vector3(0, 0, S(d.z));
        Vector3 At(float u) => a + (b - a) * u;
        Vector3 Mid => box ? a : (a + b) * 0.5f;
        float Reach => box ? b.magnitude : (b - a).magnitude * 0.5f + r;

        // signed distance from p to the surface (negative inside), and the outward normal there
        public float Dist(Vector3 p, out Vector3 n)
        {
            if (box)
            {
                Vector3 d = p - a, q = Abs(d) - b;
                float m = MathF.Max(q.x, MathF.Max(q.y, q.z));
                n = Axis(d, q, m);
                return m > 0 ? new Vector3(MathF.Max(q.x, 0), MathF.Max(q.y, 0), MathF.Max(q.z, 0)).magnitude : m;
            }
            Vector3 ab = b - a;
            float l2 = Vector3.Dot(ab, ab);
            Vector3 v = p - (l2 < 1e-12f ? a : At(Math.Clamp(Vector3.Dot(p - a, ab) / l2, 0f, 1f)));
            float l = v.magnitude;
            n = l > 1e-6f ? v / l : Vector3.up;
            return l - r;
        }

        // point of this capsule's segment nearest to o (distance to a convex shape is convex along a segment)
        Vector3 Nearest(Shape o)
        {
            float lo = 0, hi = 1;
            for (int i = 0; i < 40 && a != b; i++)
            {
                float m1 = lo + (hi - lo) / 3, m2 = hi - (hi - lo) / 3;
                if (o.Dist(At(m1), out _) <= o.Dist(At(m2), out _)) hi = m2; else lo = m1;
            }
            return At((lo + hi) / 2);
        }

        // whether s overlaps o, and how to move s out of o (direction n, length depth)
        public static bool Push(Shape s, Shape o, out Vector3 n, out float depth)
        {
            n = default;
            depth = 0;
            if ((s.Mid - o.Mid).magnitude >= s.Reach + o.Reach) return false;
            if (s.box && o.box)
            {
                Vector3 d = s.a - o.a, ov = s.b + o.b - Abs(d);
                depth = MathF.Min(ov.x, MathF.Min(ov.y, ov.z));
                n = Axis(d, -ov, -depth);
                return depth > 0;
            }
            if (s.box)
            {
                bool hit = Push(o, s, out n, out depth);
                n = -n;
                return hit;
            }
            depth = s.r - o.Dist(s.Nearest(o), out n);
            return depth > 0;
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();

        internal virtual Shape GetShape() => new Shape { a = transform.position, b = transform.position };

        // the point of the collider nearest to position (position itself when inside)
        public Vector3 ClosestPoint(Vector3 position)
        {
            Shape s = GetShape();
            float d = s.Dist(position, out Vector3 n);
            return d <= 0 ? position : s.box ? Vector3.Max(s.a - s.b, Vector3.Min(s.a + s.b, position)) : position - n * d;
        }

        internal Shape Box(Vector3 center, Vector3 size) => new Shape { box = true, a = transform.TransformPoint(center), b = Shape.Abs(Vector3.Scale(size, transform.lossyScale)) * 0.5f };

        internal Shape Capsule(Vector3 center, float radius, float height, int direction)
        {
            Vector3 s = Shape.Abs(transform.lossyScale), axis = direction == 0 ? Vector3.right : direction == 2 ? Vector3.forward : Vector3.up;
            float along = direction == 0 ? s.x : direction == 2 ? s.z : s.y;
            float r = radius * (direction == 0 ? MathF.Max(s.y, s.z) : direction == 2 ? MathF.Max(s.x, s.y) : MathF.Max(s.x, s.z));
            Vector3 c = transform.TransformPoint(center), h = transform.TransformDirection(axis) * MathF.Max(0, height * along / 2 - r);
            return new Shape { a = c - h, b = c + h, r = r };
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;
        internal override Shape GetShape() => Box(center, size);
    }

    public class MeshCollider : Collider
    {
        public Vector3 center, size = Vector3.one;
        internal override Shape GetShape() => Box(center, size);
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        internal override Shape GetShape()
        {
            Vector3 s = Shape.Abs(transform.lossyScale), c = transform.TransformPoint(center);
            return new Shape { a = c, b = c, r = radius * MathF.Max(s.x, MathF.Max(s.y, s.z)) };
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f, height = 2f;
        public int direction = 1;
        internal override Shape GetShape() => Capsule(center, radius, height, direction);
    }

    public class CharacterController : Collider
    {
        public Vector3 center;
        /// <summary>
        /// Move never reads slopeLimit or stepOffset, so slopes of any angle can be climbed and
        /// ledges are never stepped up; Unity's CharacterController uses both.
        /// </summary>
        public float radius = 0.5f, height = 2f, slopeLimit = 45f, stepOffset = 0.3f;
        public CollisionFlags collisionFlags { get; private set; }
        public bool isGrounded => (collisionFlags & CollisionFlags.Below) != 0;
        internal override Shape GetShape() => Capsule(center, radius, height, 1);

        // moves in steps of half the radius; after each step pushes out of the solid colliders of its scene
        public CollisionFlags Move(Vector3 motion)
        {
            if (!enabled || !gameObject.activeInHierarchy) return CollisionFlags.None;
            var others = Physics.Colliders(gameObject.scene).Where(c => !c.isTrigger && !c.transform.IsChildOf(transform) && !Physics.GetIgnoreLayerCollision(gameObject.layer, c.gameObject.layer)).ToList();
            collisionFlags = CollisionFlags.None;
            int steps = Math.Clamp((int)MathF.Ceiling(motion.magnitude / MathF.Max(GetShape().r * 0.5f, 0.01f)), 1, 200);
            for (int i = 0; i < steps; i++)
            {
                transform.position += motion / steps;
                for (int pass = 0; pass < 4; pass++)
                {
                    bool pushed = false;
                    foreach (var c in others)
                        if (Shape.Push(GetShape(), c.GetShape(), out Vector3 n, out float depth))
                        {
                            transform.position += n * depth;
                            collisionFlags |= n.y > 0.7f ? CollisionFlags.Below : n.y < -0.7f ? CollisionFlags.Above : CollisionFlags.Sides;
                            pushed = true;
                        }
                    if (!pushed) break;
                }
            }
            return collisionFlags;
        }
    }

    public class Rigidbody : Component
    {
        public float mass = 1f;
        public bool useGravity = true, isKinematic;
        public Vector3 velocity { get; set; }
        Vector3 _acceleration;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            if (mode == ForceMode.Force) _acceleration += force / mass;
            else if (mode == ForceMode.Acceleration) _acceleration += force;
            else velocity += mode == ForceMode.Impulse ? force / mass : force;
        }

        public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force) => AddForce(transform.TransformDirection(force), mode);

        // integrates, then pushes its solid colliders out of the static (rigidbody-less) solid ones
        internal void Step(float dt, List<Collider> cols)
        {
            if (useGravity) velocity += Physics.gravity * dt;
            velocity += _acceleration * dt;
            _acceleration = Vector3.zero;
            transform.position += velocity * dt;
            // Unlike Unity, only rigidbody-less colliders block a rigidbody, so two rigidbodies
            // pass through each other, and no OnCollision messages are sent for any contact.
            foreach (var own in cols.Where(c => !c.isTrigger && c.attachedRigidbody == this).ToList())
                foreach (var o in cols)
                    if (!o.isTrigger && o.attachedRigidbody == null && !Physics.GetIgnoreLayerCollision(own.gameObject.layer, o.gameObject.layer) && Shape.Push(own.GetShape(), o.GetShape(), out Vector3 n, out float depth))
                    {
                        transform.position += n * depth;
                        float into = Vector3.Dot(velocity, n);
                        if (into < 0) velocity -= n * into;
                    }
        }
    }

    public struct PhysicsScene
    {
        internal Scene scene;
        internal PhysicsScene(Scene s) { scene = s; }

        public bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = Physics.DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Physics.Cast(Physics.Colliders(scene), origin, direction, 0, out _, maxDistance, layerMask, queryTriggerInteraction);

        public bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = Physics.DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Physics.Cast(Physics.Colliders(scene), origin, direction, 0, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);

        public bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = Physics.DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Physics.Cast(Physics.Colliders(scene), origin, direction, radius, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);

        public int OverlapSphere(Vector3 position, float radius, Collider[] results, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
            => Physics.Overlap(Physics.Colliders(scene), position, radius, results, layerMask, queryTriggerInteraction);
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        public static bool queriesHitTriggers = true;
        static readonly HashSet<int> _ignoredLayers = new HashSet<int>();

        // the layer collision matrix: pairs of layers whose colliders never touch
        static int LayerPair(int a, int b) => Math.Min(a, b) * 32 + Math.Max(a, b);
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true) { if (ignore) _ignoredLayers.Add(LayerPair(layer1, layer2)); else _ignoredLayers.Remove(LayerPair(layer1, layer2)); }
        public static bool GetIgnoreLayerCollision(int layer1, int layer2) => _ignoredLayers.Contains(LayerPair(layer1, layer2));
        static HashSet<(Collider, Collider)> _pairs = new HashSet<(Collider, Collider)>();

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Cast(Scenes().SelectMany(Colliders), origin, direction, 0, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);

        static IEnumerable<Scene> Scenes() => SceneManager.AllScenes().Select(d => new Scene(d));

        // enabled colliders on active objects of a scene
        internal static IEnumerable<Collider> Colliders(Scene s)
            => Engine.AllActive<Collider>(s).Where(c => c.enabled);

        static IEnumerable<Collider> Filter(IEnumerable<Collider> cols, int mask, QueryTriggerInteraction q)
        {
            bool triggers = q == QueryTriggerInteraction.Collide || q == QueryTriggerInteraction.UseGlobal && queriesHitTriggers;
            return cols.Where(c => (mask & 1 << c.gameObject.layer) != 0 && (triggers || !c.isTrigger));
        }

        // sphere tracing against each shape inflated by radius; shapes the cast starts in are not hit (as in Unity)
        internal static bool Cast(IEnumerable<Collider> cols, Vector3 origin, Vector3 direction, float radius, out RaycastHit hit, float maxDistance, int layerMask, QueryTriggerInteraction q)
        {
            hit = default;
            Vector3 d = direction.normalized;
            // Casting distance is cut to 100000 units, so an infinite maxDistance stops there;
            // Unity casts over the full distance.
            float max = MathF.Min(maxDistance, 1e5f);
            foreach (var c in Filter(cols, layerMask, q))
            {
                Shape s = c.GetShape();
                if (s.Dist(origin, out _) <= radius) continue;
                float t = 0;
                for (int i = 0; i < 256 && t <= max && (hit.collider == null || t < hit.distance); i++)
                {
                    float dist = s.Dist(origin + d * t, out Vector3 n) - radius;
                    if (dist < 1e-4f)
                    {
                        hit = new RaycastHit { point = origin + d * t - n * radius, normal = n, distance = t, collider = c };
                        break;
                    }
                    t += dist;
                }
            }
            return hit.collider != null;
        }

        // nearest first
        internal static int Overlap(IEnumerable<Collider> cols, Vector3 position, float radius, Collider[] results, int layerMask, QueryTriggerInteraction q)
        {
            int count = 0;
            foreach (var c in Filter(cols, layerMask, q).Select(c => (c, d: c.GetShape().Dist(position, out _))).Where(x => x.d <= radius).OrderBy(x => x.d).Take(results.Length))
                results[count++] = c.c;
            return count;
        }

        // moves non-kinematic rigidbodies, then sends OnTriggerEnter/Stay/Exit for overlapping pairs (one a trigger) per scene
        public static void Simulate(float step)
        {
            var now = new HashSet<(Collider, Collider)>();
            foreach (Scene s in Scenes())
            {
                var cols = Colliders(s).ToList();
                foreach (var rb in Engine.AllActive<Rigidbody>(s))
                    if (!rb.isKinematic) rb.Step(step, cols);
                var shapes = cols.Select(c => c.GetShape()).ToArray();
                for (int i = 0; i < cols.Count; i++)
                    for (int j = i + 1; j < cols.Count; j++)
                    {
                        Collider a = cols[i], b = cols[j];
                        // A pair counts even when neither collider has a Rigidbody; Unity sends
                        // trigger messages only when at least one side has a Rigidbody or is a
                        // CharacterController.
                        if ((a.isTrigger || b.isTrigger) && a.gameObject != b.gameObject && !GetIgnoreLayerCollision(a.gameObject.layer, b.gameObject.layer) && Shape.Push(shapes[i], shapes[j], out _, out _)
                            && (a.attachedRigidbody == null || a.attachedRigidbody != b.attachedRigidbody))
                            now.Add(a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a));
                    }
            }
            var old = _pairs;
            _pairs = now;
            foreach (var p in old) if (!now.Contains(p)) Send(p, "OnTriggerExit");
            foreach (var p in now) Send(p, old.Contains(p) ? "OnTriggerStay" : "OnTriggerEnter");
        }

        static void Send((Collider a, Collider b) p, string message)
        {
            Send(p.a, p.b, message);
            Send(p.b, p.a, message);
        }

        static void Send(Collider c, Collider other, string message)
        {
            if (!c || !c.gameObject.activeInHierarchy) return;
            c.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
            Rigidbody rb = c.attachedRigidbody;
            if (rb && rb.gameObject != c.gameObject) rb.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
        }
    }
}
