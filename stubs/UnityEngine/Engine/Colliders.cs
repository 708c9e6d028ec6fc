// Stand-in for Unity's UnityEngine.Collider, BoxCollider, SphereCollider, MeshCollider and RaycastHit: each collider
// answers bounds, ClosestPoint and Raycast from its shape in world space (a mesh collider tests its shared mesh's
// triangles); Physics.cs queries every enabled collider of an active object.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct RaycastHit
    {
        internal Collider m_Collider;
        internal int m_FaceID;

        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider => m_Collider;
        public int triangleIndex => m_FaceID;
        public Rigidbody rigidbody => m_Collider != null ? m_Collider.attachedRigidbody : null;

        public Transform transform
        {
            get
            {
                Rigidbody rb = rigidbody;
                if (rb != null) return rb.transform;
                return m_Collider != null ? m_Collider.transform : null;
            }
        }
    }

    public class Collider : Component
    {
        static readonly List<Collider> s_all = new List<Collider>();

        protected Collider()
        {
            lock (s_all) s_all.Add(this);
        }

        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        public Rigidbody attachedRigidbody => gameObject != null ? gameObject.GetComponentInParent<Rigidbody>() : null;

        // Colliders that take part in queries now: not destroyed, enabled, on an active object.
        internal static List<Collider> Live()
        {
            List<Collider> list = new List<Collider>();
            lock (s_all)
            {
                s_all.RemoveAll(c => c == null);
                foreach (Collider c in s_all)
                    if (c.enabled && c.gameObject != null && c.gameObject.activeInHierarchy) list.Add(c);
            }
            return list;
        }

        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

        // Nearest point of the collider to a position (the position itself when inside).
        public virtual Vector3 ClosestPoint(Vector3 position) => AabbMath.Closest(bounds, position);

        // The collider's own ray test: nearest hit within maxDistance, back faces not hit.
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            if (!enabled || gameObject == null || !gameObject.activeInHierarchy) return false;
            Vector3 d = ray.direction.normalized;
            if (!Cast(ray.origin, d, 0f, maxDistance, out hitInfo)) return false;
            hitInfo.m_Collider = this;
            return true;
        }

        // Sweeps a sphere of the given radius (0: a ray) from origin along unit direction dir; the hit is the first
        // contact within maxDistance. A sphere that already overlaps the shape at the start does not hit it.
        internal virtual bool Cast(Vector3 origin, Vector3 dir, float radius, float maxDistance, out RaycastHit hit)
        {
            hit = default;
            return false;
        }

        // Overlap of this collider with a sphere (used for trigger messages).
        internal virtual bool OverlapsSphere(Vector3 center, float radius)
        {
            Vector3 p = ClosestPoint(center);
            return (p - center).sqrMagnitude <= radius * radius;
        }

        // Ray against a sphere: the smallest t >= 0 at which |o + d t - c| = r; no hit when o starts inside.
        internal static bool RaySphere(Vector3 o, Vector3 d, Vector3 c, float r, out float t)
        {
            t = 0f;
            Vector3 m = o - c;
            float b = Vector3.Dot(m, d);
            float cc = Vector3.Dot(m, m) - r * r;
            if (cc < 0f) return false;
            if (b > 0f) return false;
            float disc = b * b - cc;
            if (disc < 0f) return false;
            t = -b - Mathf.Sqrt(disc);
            if (t < 0f) t = 0f;
            return true;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        internal Vector3 WorldCenter => transform.TransformPoint(center);

        internal float WorldRadius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
            }
        }

        public override Bounds bounds
        {
            get { float r = WorldRadius; return new Bounds(WorldCenter, new Vector3(2f * r, 2f * r, 2f * r)); }
        }

        public override Vector3 ClosestPoint(Vector3 position)
        {
            Vector3 c = WorldCenter;
            float r = WorldRadius;
            Vector3 d = position - c;
            return d.magnitude <= r ? position : c + d.normalized * r;
        }

        internal override bool Cast(Vector3 origin, Vector3 dir, float radius, float maxDistance, out RaycastHit hit)
        {
            hit = default;
            Vector3 c = WorldCenter;
            float r = WorldRadius;
            if (!RaySphere(origin, dir, c, r + radius, out float t) || t > maxDistance) return false;
            Vector3 at = origin + dir * t;
            Vector3 n = (at - c).normalized;
            hit.point = c + n * r;
            hit.normal = n;
            hit.distance = t;
            hit.m_Collider = this;
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        public override Bounds bounds => MeshBounds.ToWorld(new Bounds(center, size), transform);

        public override Vector3 ClosestPoint(Vector3 position)
        {
            Vector3 l = transform.InverseTransformPoint(position);
            Vector3 mn = center - size * 0.5f, mx = center + size * 0.5f;
            Vector3 q = new Vector3(Mathf.Clamp(l.x, mn.x, mx.x), Mathf.Clamp(l.y, mn.y, mx.y), Mathf.Clamp(l.z, mn.z, mx.z));
            return q == l ? position : transform.TransformPoint(q);
        }

        // The sweep uses the box grown by the radius on each side (its rounded edges are taken as square).
        internal override bool Cast(Vector3 origin, Vector3 dir, float radius, float maxDistance, out RaycastHit hit)
        {
            hit = default;
            Vector3 s = transform.lossyScale;
            Vector3 grow = new Vector3(s.x != 0f ? radius / Mathf.Abs(s.x) : 0f, s.y != 0f ? radius / Mathf.Abs(s.y) : 0f, s.z != 0f ? radius / Mathf.Abs(s.z) : 0f);
            Vector3 mn = center - size * 0.5f - grow, mx = center + size * 0.5f + grow;
            Vector3 lo = transform.InverseTransformPoint(origin);
            Vector3 ld = transform.InverseTransformPoint(origin + dir) - lo;
            float tmin = 0f, tmax = float.PositiveInfinity;
            int axis = -1;
            float sign = 0f;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(ld[i]) < 1e-12f)
                {
                    if (lo[i] < mn[i] || lo[i] > mx[i]) return false;
                    continue;
                }
                float inv = 1f / ld[i];
                float t1 = (mn[i] - lo[i]) * inv, t2 = (mx[i] - lo[i]) * inv;
                float sg = -1f;
                if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; sg = 1f; }
                if (t1 > tmin) { tmin = t1; axis = i; sign = sg; }
                if (t2 < tmax) tmax = t2;
                if (tmin > tmax) return false;
            }
            if (axis < 0) return false; // the origin is inside the box
            if (tmin > maxDistance) return false;
            Vector3 ln = Vector3.zero;
            ln[axis] = sign;
            Vector3 n = transform.TransformDirection(ln).normalized;
            Vector3 at = origin + dir * tmin;
            hit.point = at - n * radius;
            hit.normal = n;
            hit.distance = tmin;
            hit.m_Collider = this;
            return true;
        }
    }

    public class MeshCollider : Collider
    {
        Mesh _mesh;
        Vector3[] _world;          // world-space vertices for the cached state
        int _meshVersion = -1;
        Matrix4x4 _cachedMatrix;
        Bounds _worldBounds;

        public Mesh sharedMesh
        {
            get => _mesh;
            set { _mesh = value; _world = null; }
        }

        // World vertices, rebuilt when the mesh or the transform changes.
        Vector3[] World()
        {
            if (_mesh == null) return null;
            Matrix4x4 m = transform.localToWorldMatrix;
            // The world vertices are rebuilt whenever the mesh's version changes, so later edits
            // to the mesh also change the collider's shape. In Unity, a mesh collider keeps the
            // shape baked when sharedMesh was assigned until sharedMesh is assigned again.
            if (_world == null || _meshVersion != _mesh.version || !SameMatrix(m, _cachedMatrix))
            {
                Vector3[] v = _mesh.VerticesNoCopy;
                _world = new Vector3[v.Length];
                for (int i = 0; i < v.Length; i++) _world[i] = transform.TransformPoint(v[i]);
                _meshVersion = _mesh.version;
                _cachedMatrix = m;
                _worldBounds = new Bounds(_world.Length > 0 ? _world[0] : transform.position, Vector3.zero);
                foreach (Vector3 p in _world) _worldBounds.Encapsulate(p);
            }
            return _world;
        }

        static bool SameMatrix(Matrix4x4 a, Matrix4x4 b)
        {
            for (int i = 0; i < 16; i++) if (a[i] != b[i]) return false;
            return true;
        }

        public override Bounds bounds
        {
            get
            {
                if (World() == null) return new Bounds(transform.position, Vector3.zero);
                return _worldBounds;
            }
        }

        /// <summary>
        /// This returns the nearest point of the world bounding box, not of the triangles, so any
        /// point inside the box comes back unchanged. Unity computes ClosestPoint only for convex
        /// mesh colliders.
        /// </summary>
        public override Vector3 ClosestPoint(Vector3 position) => AabbMath.Closest(bounds, position);

        internal override bool Cast(Vector3 origin, Vector3 dir, float radius, float maxDistance, out RaycastHit hit)
        {
            hit = default;
            Vector3[] w = World();
            if (w == null || w.Length == 0) return false;

            // Broad phase: the ray against the world bounds grown by the radius.
            if (!AabbMath.RayHits(_worldBounds.min, _worldBounds.max, radius + 1e-4f, origin, dir, maxDistance)) return false;

            float best = maxDistance;
            bool found = false;
            int faceBase = 0;
            for (int s = 0; s < _mesh.subMeshCount; s++)
            {
                if (_mesh.GetTopology(s) != MeshTopology.Triangles) { faceBase += _mesh.SubMeshIndices(s).Length / 3; continue; }
                int[] idx = _mesh.SubMeshIndices(s);
                for (int i = 0; i + 2 < idx.Length; i += 3)
                {
                    int ia = idx[i], ib = idx[i + 1], ic = idx[i + 2];
                    if (ia >= w.Length || ib >= w.Length || ic >= w.Length) continue;
                    bool ok = radius > 0f
                        ? SweepTriangle(origin, dir, radius, w[ia], w[ib], w[ic], best, out float t, out Vector3 point, out Vector3 normal)
                        : RayTriangle(origin, dir, w[ia], w[ib], w[ic], best, out t, out point, out normal);
                    if (!ok || t > best) continue;
                    best = t;
                    found = true;
                    hit.distance = t;
                    hit.point = point;
                    hit.normal = normal;
                    hit.m_FaceID = faceBase + i / 3;
                }
                faceBase += idx.Length / 3;
            }
            if (found) hit.m_Collider = this;
            return found;
        }

        static Vector3 Normal(Vector3 a, Vector3 b, Vector3 c) => Vector3.Cross(b - a, c - a).normalized;

        // Möller–Trumbore with back faces culled (Unity's default for queries).
        static bool RayTriangle(Vector3 o, Vector3 d, Vector3 a, Vector3 b, Vector3 c, float maxT, out float t, out Vector3 point, out Vector3 normal)
        {
            t = 0f; point = Vector3.zero; normal = Vector3.zero;
            Vector3 e1 = b - a, e2 = c - a;
            Vector3 n = Vector3.Cross(e1, e2);
            if (Vector3.Dot(n, d) >= 0f) return false;
            Vector3 p = Vector3.Cross(d, e2);
            float det = Vector3.Dot(e1, p);
            if (Mathf.Abs(det) < 1e-12f) return false;
            float inv = 1f / det;
            Vector3 s = o - a;
            float u = Vector3.Dot(s, p) * inv;
            if (u < 0f || u > 1f) return false;
            Vector3 q = Vector3.Cross(s, e1);
            float v = Vector3.Dot(d, q) * inv;
            if (v < 0f || u + v > 1f) return false;
            t = Vector3.Dot(e2, q) * inv;
            if (t < 0f || t > maxT) return false;
            point = o + d * t;
            normal = n.normalized;
            return true;
        }

        static Vector3 Barycentric(Vector3 p, Vector3 a, Vector3 b, Vector3 c)
        {
            Vector3 v0 = b - a, v1 = c - a, v2 = p - a;
            float d00 = Vector3.Dot(v0, v0), d01 = Vector3.Dot(v0, v1), d11 = Vector3.Dot(v1, v1);
            float d20 = Vector3.Dot(v2, v0), d21 = Vector3.Dot(v2, v1);
            float den = d00 * d11 - d01 * d01;
            if (Mathf.Abs(den) < 1e-20f) return new Vector3(1f, 0f, 0f);
            float v = (d11 * d20 - d01 * d21) / den;
            float w = (d00 * d21 - d01 * d20) / den;
            return new Vector3(1f - v - w, v, w);
        }

        static Vector3 ClosestOnSegment(Vector3 p, Vector3 a, Vector3 b)
        {
            Vector3 ab = b - a;
            float l = Vector3.Dot(ab, ab);
            float t = l > 0f ? Mathf.Clamp01(Vector3.Dot(p - a, ab) / l) : 0f;
            return a + ab * t;
        }

        internal static Vector3 ClosestOnTriangle(Vector3 p, Vector3 a, Vector3 b, Vector3 c)
        {
            Vector3 n = Vector3.Cross(b - a, c - a);
            float nn = Vector3.Dot(n, n);
            if (nn > 0f)
            {
                Vector3 q = p - n * (Vector3.Dot(p - a, n) / nn);
                Vector3 bc = Barycentric(q, a, b, c);
                if (bc.x >= 0f && bc.y >= 0f && bc.z >= 0f) return q;
            }
            Vector3 p1 = ClosestOnSegment(p, a, b), p2 = ClosestOnSegment(p, b, c), p3 = ClosestOnSegment(p, c, a);
            float d1 = (p1 - p).sqrMagnitude, d2 = (p2 - p).sqrMagnitude, d3 = (p3 - p).sqrMagnitude;
            return d1 <= d2 && d1 <= d3 ? p1 : d2 <= d3 ? p2 : p3;
        }

        // Ray against a capsule's side (segment a-b, radius r), without its end caps.
        static bool RayCylinder(Vector3 o, Vector3 d, Vector3 a, Vector3 b, float r, out float t)
        {
            t = 0f;
            Vector3 ab = b - a;
            float abl = Vector3.Dot(ab, ab);
            if (abl < 1e-20f) return false;
            Vector3 ao = o - a;
            Vector3 dPerp = d - ab * (Vector3.Dot(d, ab) / abl);
            Vector3 oPerp = ao - ab * (Vector3.Dot(ao, ab) / abl);
            float qa = Vector3.Dot(dPerp, dPerp), qb = 2f * Vector3.Dot(dPerp, oPerp), qc = Vector3.Dot(oPerp, oPerp) - r * r;
            if (qa < 1e-20f || qc < 0f) return false;
            float disc = qb * qb - 4f * qa * qc;
            if (disc < 0f) return false;
            t = (-qb - Mathf.Sqrt(disc)) / (2f * qa);
            if (t < 0f) return false;
            float s = Vector3.Dot(o + d * t - a, ab) / abl;
            return s >= 0f && s <= 1f;
        }

        // Sphere sweep against one triangle (front side only): face, then edges, then corners.
        static bool SweepTriangle(Vector3 o, Vector3 d, float r, Vector3 a, Vector3 b, Vector3 c, float maxT,
                                  out float t, out Vector3 point, out Vector3 normal)
        {
            t = 0f; point = Vector3.zero; normal = Vector3.zero;
            Vector3 n = Normal(a, b, c);
            if (n == Vector3.zero) return false;
            float dn = Vector3.Dot(d, n);
            if (dn >= 0f) return false;
            // A sphere already touching the triangle does not hit it (Unity ignores initial overlaps).
            if ((ClosestOnTriangle(o, a, b, c) - o).sqrMagnitude < r * r) return false;

            float sdist = Vector3.Dot(o - a, n);
            if (sdist >= r)
            {
                float tf = (r - sdist) / dn;
                Vector3 contact = o + d * tf - n * r;
                Vector3 bc = Barycentric(contact, a, b, c);
                if (bc.x >= 0f && bc.y >= 0f && bc.z >= 0f)
                {
                    if (tf > maxT) return false;
                    t = tf; point = contact; normal = n;
                    return true;
                }
            }

            float best = float.PositiveInfinity;
            Vector3[] v = { a, b, c };
            for (int i = 0; i < 3; i++)
            {
                if (RayCylinder(o, d, v[i], v[(i + 1) % 3], r, out float te) && te < best) best = te;
                if (RaySphere(o, d, v[i], r, out float tv) && tv < best) best = tv;
            }
            if (best > maxT) return false;
            Vector3 centre = o + d * best;
            point = ClosestOnTriangle(centre, a, b, c);
            Vector3 nn = centre - point;
            normal = nn.sqrMagnitude > 0f ? nn.normalized : n;
            t = best;
            return true;
        }

        internal override bool OverlapsSphere(Vector3 center, float radius)
        {
            Vector3[] w = World();
            if (w == null || w.Length == 0) return false;
            if (!AabbMath.Contains(_worldBounds.min, _worldBounds.max, radius, center)) return false;
            for (int s = 0; s < _mesh.subMeshCount; s++)
            {
                if (_mesh.GetTopology(s) != MeshTopology.Triangles) continue;
                int[] idx = _mesh.SubMeshIndices(s);
                for (int i = 0; i + 2 < idx.Length; i += 3)
                {
                    if (idx[i] >= w.Length || idx[i + 1] >= w.Length || idx[i + 2] >= w.Length) continue;
                    if ((ClosestOnTriangle(center, w[idx[i]], w[idx[i + 1]], w[idx[i + 2]]) - center).sqrMagnitude <= radius * radius) return true;
                }
            }
            return false;
        }
    }

    // Axis-aligned box helpers used by the colliders.
    internal static class AabbMath
    {
        public static Vector3 Closest(Bounds b, Vector3 p)
        {
            Vector3 mn = b.min, mx = b.max;
            return new Vector3(Mathf.Clamp(p.x, mn.x, mx.x), Mathf.Clamp(p.y, mn.y, mx.y), Mathf.Clamp(p.z, mn.z, mx.z));
        }

        public static bool Contains(Vector3 mn, Vector3 mx, float grow, Vector3 p)
        {
            return p.x >= mn.x - grow && p.x <= mx.x + grow && p.y >= mn.y - grow && p.y <= mx.y + grow &&
                   p.z >= mn.z - grow && p.z <= mx.z + grow;
        }

        public static bool Overlap(Bounds a, Bounds b)
        {
            Vector3 amn = a.min, amx = a.max, bmn = b.min, bmx = b.max;
            return amn.x <= bmx.x && amx.x >= bmn.x && amn.y <= bmx.y && amx.y >= bmn.y && amn.z <= bmx.z && amx.z >= bmn.z;
        }

        // Slab test of the ray (o, unit d) against the box grown by grow, within maxT.
        public static bool RayHits(Vector3 mn, Vector3 mx, float grow, Vector3 o, Vector3 d, float maxT)
        {
            float tmin = 0f, tmax = maxT;
            for (int i = 0; i < 3; i++)
            {
                float lo = mn[i] - grow, hi = mx[i] + grow;
                if (Mathf.Abs(d[i]) < 1e-12f)
                {
                    if (o[i] < lo || o[i] > hi) return false;
                    continue;
                }
                float t1 = (lo - o[i]) / d[i], t2 = (hi - o[i]) / d[i];
                if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; }
                if (t1 > tmin) tmin = t1;
                if (t2 < tmax) tmax = t2;
                if (tmin > tmax) return false;
            }
            return true;
        }
    }
}
