// Part of the engine stand-in (Unity's built-in primitive meshes): gives the objects made by
// GameObject.CreatePrimitive their mesh (plane, quad, cube, sphere, cylinder; a capsule gets the cylinder's shape),
// a default material and, for a mesh collider, the same mesh. Hooked on Placeholders.OnPrimitive at load.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine.StandIn
{
    public static class PrimitiveMeshes
    {
        static readonly Dictionary<PrimitiveType, Mesh> s_meshes = new Dictionary<PrimitiveType, Mesh>();

        [ModuleInitializer]
        internal static void Register()
        {
            Placeholders.OnPrimitive += Fill;
        }

        public static void Fill(GameObject go, PrimitiveType type)
        {
            Mesh mesh = Get(type);
            MeshFilter f = go.GetComponent<MeshFilter>();
            if (f != null) f.sharedMesh = mesh;
            MeshRenderer r = go.GetComponent<MeshRenderer>();
            if (r != null && r.sharedMaterial == null) r.sharedMaterial = DefaultMaterial;
            MeshCollider mc = go.GetComponent<MeshCollider>();
            if (mc != null) mc.sharedMesh = mesh;
        }

        static Material s_default;
        static Material DefaultMaterial => s_default ?? (s_default = new Material(Shader.Find("Standard")) { name = "Default-Material" });

        public static Mesh Get(PrimitiveType type)
        {
            lock (s_meshes)
            {
                if (s_meshes.TryGetValue(type, out Mesh m) && m != null) return m;
                switch (type)
                {
                    case PrimitiveType.Plane: m = Grid(10f, 10); break;
                    case PrimitiveType.Quad: m = Quad(); break;
                    case PrimitiveType.Cube: m = Cube(); break;
                    case PrimitiveType.Sphere: m = Sphere(0.5f, 24, 16); break;
                    default: m = Cylinder(0.5f, 2f, 24); break;
                }
                m.name = type.ToString();
                m.RecalculateBounds();
                s_meshes[type] = m;
                return m;
            }
        }

        // size x size in X/Z, facing up, with cells x cells squares.
        static Mesh Grid(float size, int cells)
        {
            List<Vector3> v = new List<Vector3>();
            List<Vector2> uv = new List<Vector2>();
            List<int> t = new List<int>();
            for (int z = 0; z <= cells; z++)
                for (int x = 0; x <= cells; x++)
                {
                    v.Add(new Vector3(size * 0.5f - size * x / cells, 0f, size * 0.5f - size * z / cells));
                    uv.Add(new Vector2((float)x / cells, (float)z / cells));
                }
            int row = cells + 1;
            for (int z = 0; z < cells; z++)
                for (int x = 0; x < cells; x++)
                {
                    int a = z * row + x, b = a + 1, c = a + row, d = c + 1;
                    AddFacing(t, v, Vector3.up, a, b, c);
                    AddFacing(t, v, Vector3.up, b, d, c);
                }
            return Build(v, uv, t);
        }

        // 1 x 1 in X/Y, facing -Z (toward a default camera).
        static Mesh Quad()
        {
            List<Vector3> v = new List<Vector3> { new Vector3(-0.5f, -0.5f, 0f), new Vector3(0.5f, -0.5f, 0f), new Vector3(-0.5f, 0.5f, 0f), new Vector3(0.5f, 0.5f, 0f) };
            List<Vector2> uv = new List<Vector2> { new Vector2(0f, 0f), new Vector2(1f, 0f), new Vector2(0f, 1f), new Vector2(1f, 1f) };
            return Build(v, uv, new List<int> { 0, 2, 1, 2, 3, 1 });
        }

        static Mesh Cube()
        {
            List<Vector3> v = new List<Vector3>();
            List<Vector2> uv = new List<Vector2>();
            List<int> t = new List<int>();
            Vector3[] normals = { Vector3.up, Vector3.down, Vector3.left, Vector3.right, Vector3.forward, Vector3.back };
            foreach (Vector3 n in normals)
            {
                Vector3 u = Mathf.Abs(n.y) > 0.5f ? Vector3.right : Vector3.up;
                Vector3 w = Vector3.Cross(n, u);
                int i = v.Count;
                v.Add((n - u - w) * 0.5f); v.Add((n + u - w) * 0.5f); v.Add((n + u + w) * 0.5f); v.Add((n - u + w) * 0.5f);
                uv.Add(new Vector2(0f, 0f)); uv.Add(new Vector2(1f, 0f)); uv.Add(new Vector2(1f, 1f)); uv.Add(new Vector2(0f, 1f));
                AddFacing(t, v, n, i, i + 1, i + 2);
                AddFacing(t, v, n, i, i + 2, i + 3);
            }
            return Build(v, uv, t);
        }

        static Mesh Sphere(float r, int slices, int stacks)
        {
            List<Vector3> v = new List<Vector3>();
            List<Vector2> uv = new List<Vector2>();
            List<int> t = new List<int>();
            for (int j = 0; j <= stacks; j++)
            {
                float phi = Mathf.PI * j / stacks;
                for (int i = 0; i <= slices; i++)
                {
                    float th = 2f * Mathf.PI * i / slices;
                    v.Add(new Vector3(r * Mathf.Sin(phi) * Mathf.Cos(th), r * Mathf.Cos(phi), r * Mathf.Sin(phi) * Mathf.Sin(th)));
                    uv.Add(new Vector2((float)i / slices, 1f - (float)j / stacks));
                }
            }
            int row = slices + 1;
            for (int j = 0; j < stacks; j++)
                for (int i = 0; i < slices; i++)
                {
                    int a = j * row + i, b = a + 1, c = a + row, d = c + 1;
                    Vector3 n = (v[a] + v[d]).normalized;
                    AddFacing(t, v, n, a, b, d);
                    AddFacing(t, v, n, a, d, c);
                }
            return Build(v, uv, t);
        }

        static Mesh Cylinder(float r, float h, int slices)
        {
            List<Vector3> v = new List<Vector3>();
            List<Vector2> uv = new List<Vector2>();
            List<int> t = new List<int>();
            for (int i = 0; i <= slices; i++)
            {
                float th = 2f * Mathf.PI * i / slices;
                v.Add(new Vector3(r * Mathf.Cos(th), -h * 0.5f, r * Mathf.Sin(th)));
                v.Add(new Vector3(r * Mathf.Cos(th), h * 0.5f, r * Mathf.Sin(th)));
                uv.Add(new Vector2((float)i / slices, 0f)); uv.Add(new Vector2((float)i / slices, 1f));
            }
            for (int i = 0; i < slices; i++)
            {
                int a = 2 * i, b = a + 1, c = a + 2, d = a + 3;
                Vector3 n = new Vector3(v[a].x + v[c].x, 0f, v[a].z + v[c].z).normalized;
                AddFacing(t, v, n, a, b, d);
                AddFacing(t, v, n, a, d, c);
            }
            foreach (float y in new[] { -h * 0.5f, h * 0.5f })
            {
                int centre = v.Count;
                v.Add(new Vector3(0f, y, 0f)); uv.Add(new Vector2(0.5f, 0.5f));
                int first = v.Count;
                for (int i = 0; i <= slices; i++)
                {
                    float th = 2f * Mathf.PI * i / slices;
                    v.Add(new Vector3(r * Mathf.Cos(th), y, r * Mathf.Sin(th)));
                    uv.Add(new Vector2(0.5f + 0.5f * Mathf.Cos(th), 0.5f + 0.5f * Mathf.Sin(th)));
                }
                Vector3 n = y > 0f ? Vector3.up : Vector3.down;
                for (int i = 0; i < slices; i++) AddFacing(t, v, n, centre, first + i, first + i + 1);
            }
            return Build(v, uv, t);
        }

        // Adds the triangle wound so that its front (Cross(b - a, c - a)) faces n.
        static void AddFacing(List<int> t, List<Vector3> v, Vector3 n, int a, int b, int c)
        {
            if (Vector3.Dot(Vector3.Cross(v[b] - v[a], v[c] - v[a]), n) >= 0f) t.AddRange(new[] { a, b, c });
            else t.AddRange(new[] { a, c, b });
        }

        static Mesh Build(List<Vector3> v, List<Vector2> uv, List<int> t)
        {
            Mesh m = new Mesh();
            m.vertices = v.ToArray();
            m.uv = uv.ToArray();
            m.triangles = t.ToArray();
            m.RecalculateNormals();
            m.RecalculateBounds();
            return m;
        }
    }
}
