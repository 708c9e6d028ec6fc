// Part of the engine stand-in (Unity's built-in primitive meshes): gives the objects made by
// GameObject.CreatePrimitive their mesh (the plane, the one primitive the game makes), a default material and, for
// the mesh collider, the same mesh. Hooked on Placeholders.OnPrimitive at load.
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
                m = Grid(10f, 10);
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
