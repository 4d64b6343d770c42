// Stand-in for UnityEngine's physics queries (plain: no physics world; the sphere overlap and sweep that bullets use test
// colliders' bounds, every other query hits nothing; triggers and collisions meet by bounds).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Physics queries and contact messages worked from colliders' axis-aligned bounds: the sphere
    /// overlap and sphere sweep into arrays test colliders, and each fixed step Triggers pairs up
    /// overlapping bounds and sends trigger and collision messages to behaviours by reflection.
    /// </summary>
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;
        public const int AllLayers = -1;
        const QueryTriggerInteraction G = QueryTriggerInteraction.UseGlobal;
        const float Inf = float.PositiveInfinity;
        static bool Miss(out RaycastHit hit) { hit = default; return false; }

        /// <summary>
        /// Every raycast, sphere cast, box cast and check from here through OverlapSphere reports
        /// no hit, unlike Unity, which tests the scene's colliders.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Inf, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = G) => false;
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Inf, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = G) => Miss(out hitInfo);
        public static bool Raycast(Ray ray, float maxDistance = Inf, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = G) => false;
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Inf, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = G) => Miss(out hitInfo);
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Inf, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = G) => new RaycastHit[0];
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Inf, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = G) => new RaycastHit[0];
        public static int RaycastNonAlloc(Vector3 origin, Vector3 direction, RaycastHit[] results, float maxDistance = Inf, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = G) => 0;
        public static int RaycastNonAlloc(Ray ray, RaycastHit[] results, float maxDistance = Inf, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = G) => 0;
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Inf, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = G) => Miss(out hitInfo);
        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance = Inf, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = G) => Miss(out hitInfo);
        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = Inf, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = G) => new RaycastHit[0];
        public static RaycastHit[] SphereCastAll(Ray ray, float radius, float maxDistance = Inf, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = G) => new RaycastHit[0];
        public static int SphereCastNonAlloc(Vector3 origin, float radius, Vector3 direction, RaycastHit[] results, float maxDistance = Inf, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = G) => 0;
        public static RaycastHit[] BoxCastAll(Vector3 center, Vector3 halfExtents, Vector3 direction, Quaternion orientation = default, float maxDistance = Inf, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = G) => new RaycastHit[0];
        public static bool CheckBox(Vector3 center, Vector3 halfExtents, Quaternion orientation = default, int layermask = DefaultRaycastLayers, QueryTriggerInteraction q = G) => false;
        public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = G) => false;
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction q = G) => new Collider[0];
        /// <summary>
        /// The trigger interaction argument is ignored, so trigger colliders are always counted,
        /// unlike Unity, where Ignore leaves them out.
        /// </summary>
        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask = AllLayers, QueryTriggerInteraction q = G)
        {
            int n = 0;
            foreach (var c in Shapes(layerMask))
                if (n < results.Length && (c.bounds.ClosestPoint(position) - position).sqrMagnitude <= radius * radius) results[n++] = c;
            return n;
        }

        // The sweep meets a collider where the ray enters its bounds grown by the radius; as in Unity, one the sphere
        // already overlaps at the start is reported at distance 0 with a zero point and the normal against the sweep.
        public static int SphereCastNonAlloc(Ray ray, float radius, RaycastHit[] results, float maxDistance = Inf, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = G)
        {
            int n = 0;
            foreach (var c in Shapes(layerMask))
            {
                if (n >= results.Length) break;
                var b = c.bounds;
                if ((b.ClosestPoint(ray.origin) - ray.origin).sqrMagnitude <= radius * radius) { results[n++] = new RaycastHit { collider = c, distance = 0f, point = Vector3.zero, normal = -ray.direction }; continue; }
                b.Expand(2f * radius);
                float enter = 0f, exit = maxDistance;
                for (int i = 0; i < 3 && enter <= exit; i++)
                {
                    float o = ray.origin[i], d = ray.direction[i], lo = b.min[i], hi = b.max[i];
                    if (Math.Abs(d) < 1e-6f) { if (o < lo || o > hi) enter = float.MaxValue; continue; }
                    float t1 = (lo - o) / d, t2 = (hi - o) / d;
                    enter = Math.Max(enter, Math.Min(t1, t2));
                    exit = Math.Min(exit, Math.Max(t1, t2));
                }
                if (enter <= exit) results[n++] = new RaycastHit { collider = c, distance = enter, point = c.bounds.ClosestPoint(ray.GetPoint(enter)), normal = -ray.direction };
            }
            return n;
        }

        // Enabled colliders with a shape on the mask's layers.
        static IEnumerable<Collider> Shapes(int layerMask) =>
            Object.FindObjectsOfType<Collider>().Where(c => c.enabled && c.bounds.size != Vector3.zero && (layerMask & (1 << c.gameObject.layer)) != 0);

        // Each fixed step: enabled colliders with a shape on different objects, one of them a trigger and one of them on a
        // rigidbody (as in Unity, two static colliders send nothing), whose bounds meet get OnTriggerEnter (then
        // OnTriggerStay each step, OnTriggerExit when they part) on both objects' behaviours.
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        internal static void Triggers()
        {
            var all = Object.FindObjectsOfType<Collider>().Where(c => c.enabled && c.bounds.size != Vector3.zero).ToList();
            var moving = all.Select(c => c.attachedRigidbody != null).ToList();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++)
                    if ((all[i].isTrigger || all[j].isTrigger) && (moving[i] || moving[j]) && all[i].gameObject != all[j].gameObject && all[i].bounds.Intersects(all[j].bounds)) now.Add((all[i], all[j]));
            foreach (var p in now) { var m = touching.Contains(p) ? "OnTriggerStay" : "OnTriggerEnter"; Send(p.Item1, m, p.Item2); Send(p.Item2, m, p.Item1); }
            foreach (var p in touching) if (!now.Contains(p) && p.Item1 && p.Item2) { Send(p.Item1, "OnTriggerExit", p.Item2); Send(p.Item2, "OnTriggerExit", p.Item1); }
            touching = now;
            Collisions(all);
        }

        // Each fixed step as well: two non-trigger colliders on different objects, one of them on a non-kinematic
        // rigidbody, whose bounds meet get OnCollisionEnter (then OnCollisionStay, OnCollisionExit when they part),
        // each with a Collision naming the other collider. Nothing is pushed apart.
        static HashSet<(Collider, Collider)> colliding = new HashSet<(Collider, Collider)>();
        static void Collisions(List<Collider> all)
        {
            var dynamic = all.Select(c => c.attachedRigidbody != null && !c.attachedRigidbody.isKinematic).ToList();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++)
                    if (!all[i].isTrigger && !all[j].isTrigger && (dynamic[i] || dynamic[j]) && all[i].gameObject != all[j].gameObject && all[i].bounds.Intersects(all[j].bounds)) now.Add((all[i], all[j]));
            foreach (var p in now) { var m = colliding.Contains(p) ? "OnCollisionStay" : "OnCollisionEnter"; Send(p.Item1, m, new Collision { collider = p.Item2 }); Send(p.Item2, m, new Collision { collider = p.Item1 }); }
            foreach (var p in colliding) if (!now.Contains(p) && p.Item1 && p.Item2) { Send(p.Item1, "OnCollisionExit", new Collision { collider = p.Item2 }); Send(p.Item2, "OnCollisionExit", new Collision { collider = p.Item1 }); }
            colliding = now;
        }
        static void Send(Collider to, string name, object other)
        {
            foreach (var mb in to.GetComponents<MonoBehaviour>())
                for (var t = mb.GetType(); t != null && mb.isActiveAndEnabled; t = t.BaseType)
                {
                    var m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, new[] { other.GetType() }, null);
                    if (m == null) continue;
                    try { m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, new object[] { other }, null); } catch (Exception e) { Debug.LogException(e); }
                    break;
                }
        }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public int triangleIndex { get; set; }
        public Collider collider { get; set; }
        public Rigidbody rigidbody => collider != null ? collider.attachedRigidbody : null;
        public Transform transform => rigidbody != null ? rigidbody.transform : collider != null ? collider.transform : null;
    }

    public struct ContactPoint
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public Collider thisCollider { get; set; }
        public Collider otherCollider { get; set; }
    }

    // What OnCollisionEnter/Stay/Exit receive (Triggers' collision pass sends them).
    public class Collision
    {
        public Collider collider { get; set; }
        /// <summary>
        /// Always empty in this stub, while Unity fills in the contact points.
        /// </summary>
        public ContactPoint[] contacts { get; set; } = new ContactPoint[0];
        public GameObject gameObject => collider != null ? collider.gameObject : null;
    }

    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }
    public enum CollisionDetectionMode { Discrete, Continuous, ContinuousDynamic, ContinuousSpeculative }
    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
        FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
    }
}
