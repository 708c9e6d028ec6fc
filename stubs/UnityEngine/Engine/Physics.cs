// Stand-in for Unity's UnityEngine.Physics and QueryTriggerInteraction: ray casts and sphere casts against every
// enabled collider of an active object (layer masks from gameObject.layer, triggers per QueryTriggerInteraction),
// and OnTriggerEnter/OnTriggerExit messages for colliders that overlap a rigidbody's colliders after each fixed step;
// contacts: a moving body's sphere collider stops at the surface of colliders that have no rigidbody.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Unity also has Collide, which always hits triggers. Here only UseGlobal and Ignore exist,
    /// and any other value cast to this type lets triggers through in Accepts.
    /// </summary>
    public enum QueryTriggerInteraction { UseGlobal = 0, Ignore = 1 }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
        public static bool queriesHitTriggers { get; set; } = true;

        static bool Accepts(Collider c, int layerMask, QueryTriggerInteraction q)
        {
            if (((1 << c.gameObject.layer) & layerMask) == 0) return false;
            if (c.isTrigger)
            {
                if (q == QueryTriggerInteraction.Ignore) return false;
                if (q == QueryTriggerInteraction.UseGlobal && !queriesHitTriggers) return false;
            }
            return true;
        }

        static List<RaycastHit> CastAll(Vector3 origin, Vector3 direction, float radius, float maxDistance, int layerMask, QueryTriggerInteraction q)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            if (direction.sqrMagnitude < 1e-20f) return hits;
            Vector3 d = direction.normalized;
            if (float.IsNaN(maxDistance) || maxDistance < 0f) return hits;
            foreach (Collider c in Collider.Live())
            {
                if (!Accepts(c, layerMask, q)) continue;
                if (c.Cast(origin, d, radius, maxDistance, out RaycastHit h))
                {
                    h.m_Collider = c;
                    hits.Add(h);
                }
            }
            return hits;
        }

        static bool CastFirst(Vector3 origin, Vector3 direction, float radius, float maxDistance, int layerMask, QueryTriggerInteraction q, out RaycastHit hitInfo)
        {
            hitInfo = default;
            bool found = false;
            foreach (RaycastHit h in CastAll(origin, direction, radius, maxDistance, layerMask, q))
            {
                if (!found || h.distance < hitInfo.distance) { hitInfo = h; found = true; }
            }
            return found;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => CastFirst(origin, direction, 0f, maxDistance, layerMask, queryTriggerInteraction, out hitInfo);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => CastFirst(ray.origin, ray.direction, 0f, maxDistance, layerMask, queryTriggerInteraction, out hitInfo);

        // SphereCast: colliders that the sphere already overlaps at the start are not hit.
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => CastFirst(origin, direction, Mathf.Max(0f, radius), maxDistance, layerMask, queryTriggerInteraction, out hitInfo);

        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => CastFirst(ray.origin, ray.direction, Mathf.Max(0f, radius), maxDistance, layerMask, queryTriggerInteraction, out hitInfo);

        // ---- contacts, run by Rigidbody as it moves ----

        // The motion that keeps the sphere outside every solid collider without a rigidbody: it slides along the surface that
        // it meets (swept, or resting within the radius above it), whose normal velocity is taken out of v (no bounce, no friction).
        internal static Vector3 Contact(SphereCollider sphere, Vector3 motion, ref Vector3 v)
        {
            Vector3 c = sphere.WorldCenter;
            float r = sphere.WorldRadius;
            float dist = motion.magnitude;
            if (dist > 1e-6f && CastSolid(c, motion / dist, r, dist, out RaycastHit hit))
            {
                Vector3 rest = motion - motion / dist * hit.distance;
                motion = motion / dist * hit.distance + rest - hit.normal * Mathf.Min(0f, Vector3.Dot(rest, hit.normal));
                v -= hit.normal * Mathf.Min(0f, Vector3.Dot(v, hit.normal));
            }
            Vector3 e = c + motion;
            if (CastSolid(e + Vector3.up * r, Vector3.down, 0f, 2f * r, out RaycastHit ground))
            {
                motion.y += 2f * r - ground.distance;
                v -= ground.normal * Mathf.Min(0f, Vector3.Dot(v, ground.normal));
            }
            return motion;
        }

        static bool CastSolid(Vector3 origin, Vector3 dir, float radius, float maxDistance, out RaycastHit hitInfo)
        {
            hitInfo = default;
            bool found = false;
            foreach (Collider c in Collider.Live())
            {
                if (c.isTrigger || c.attachedRigidbody != null) continue;
                if (c.Cast(origin, dir, radius, maxDistance, out RaycastHit h) && (!found || h.distance < hitInfo.distance))
                {
                    h.m_Collider = c;
                    hitInfo = h;
                    found = true;
                }
            }
            return found;
        }

        // ---- trigger messages, run by Rigidbody after each fixed step ----

        static HashSet<(Collider, Collider)> s_touching = new HashSet<(Collider, Collider)>();
        static readonly Dictionary<(Type, string), MethodInfo> s_methods = new Dictionary<(Type, string), MethodInfo>();

        static bool Overlap(Collider a, Collider b)
        {
            if (a is SphereCollider sa) return b.OverlapsSphere(sa.WorldCenter, sa.WorldRadius);
            if (b is SphereCollider sb) return a.OverlapsSphere(sb.WorldCenter, sb.WorldRadius);
            // When neither collider is a sphere, this stub counts them as touching whenever their
            // world bounds boxes overlap, even where the shapes themselves do not meet. Unity
            // tests the actual shapes.
            return AabbMath.Overlap(a.bounds, b.bounds);
        }

        /// <summary>
        /// Unity also sends OnTriggerStay on every step while a pair overlaps, and its layer
        /// collision matrix can stop some layer pairs from ever touching. This stub sends only
        /// enter and exit messages and does not consult the matrix.
        /// </summary>
        internal static void RunTriggers(Rigidbody[] bodies)
        {
            List<Collider> live = Collider.Live();
            if (live.Count == 0 && s_touching.Count == 0) return;
            Dictionary<Collider, Rigidbody> owner = new Dictionary<Collider, Rigidbody>();
            foreach (Collider c in live) owner[c] = c.attachedRigidbody;

            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
            foreach (Collider a in live)
            {
                Rigidbody ra = owner[a];
                if (ra == null || !ra.detectCollisions || !ra.Simulated) continue;
                foreach (Collider b in live)
                {
                    if (a == b || !(a.isTrigger || b.isTrigger)) continue;
                    Rigidbody rb = owner[b];
                    if (rb == ra) continue;
                    if (rb != null && !rb.detectCollisions) continue;
                    if (now.Contains((b, a))) continue;
                    if (Overlap(a, b)) now.Add((a, b));
                }
            }

            HashSet<(Collider, Collider)> before = s_touching;
            s_touching = now;
            foreach ((Collider a, Collider b) in now)
            {
                if (before.Contains((a, b)) || before.Contains((b, a))) continue;
                Send(a, "OnTriggerEnter", b);
                Send(b, "OnTriggerEnter", a);
            }
            foreach ((Collider a, Collider b) in before)
            {
                if (now.Contains((a, b)) || now.Contains((b, a))) continue;
                // As in Unity, a collider deactivated, disabled or destroyed inside a trigger sends no exit.
                if (!live.Contains(a) || !live.Contains(b)) continue;
                Send(a, "OnTriggerExit", b);
                Send(b, "OnTriggerExit", a);
            }
        }

        // Calls message(other) on every MonoBehaviour of the collider's object (and of its rigidbody's object).
        static void Send(Collider self, string message, Collider other)
        {
            if (self == null || self.gameObject == null) return;
            List<GameObject> targets = new List<GameObject> { self.gameObject };
            Rigidbody rb = self.attachedRigidbody;
            if (rb != null && rb.gameObject != self.gameObject) targets.Add(rb.gameObject);
            foreach (GameObject go in targets)
            {
                foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
                {
                    if (mb == null) continue;
                    MethodInfo m = Find(mb.GetType(), message);
                    if (m == null) continue;
                    try { m.Invoke(mb, new object[] { other }); }
                    catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
                }
            }
        }

        static MethodInfo Find(Type t, string name)
        {
            lock (s_methods)
            {
                if (s_methods.TryGetValue((t, name), out MethodInfo m)) return m;
                for (Type k = t; k != null && k != typeof(MonoBehaviour); k = k.BaseType)
                {
                    m = k.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                                    null, new[] { typeof(Collider) }, null);
                    if (m != null) break;
                }
                s_methods[(t, name)] = m;
                return m;
            }
        }
    }
}
