// Stand-in for Unity's UnityEngine.Mesh, MeshFilter, MeshTopology and UnityEngine.Rendering.SubMeshDescriptor:
// a mesh keeps its vertex data and sub-mesh index lists; normals and bounds are really recalculated.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum MeshTopology { Triangles = 0 }

    public sealed class Mesh : Object
    {
        Vector3[] _vertices = new Vector3[0];
        Vector3[] _normals = new Vector3[0];
        Vector2[] _uv = new Vector2[0];
        Color[] _colors = new Color[0];
        List<int[]> _subMeshes = new List<int[]> { new int[0] };
        List<MeshTopology> _topologies = new List<MeshTopology> { MeshTopology.Triangles };

        public Mesh() { }

        // Bumped at each change, so that mesh colliders know when to rebuild their world triangles.
        internal int version { get; private set; }

        public Bounds bounds { get; set; }

        public Vector3[] vertices
        {
            get => (Vector3[])_vertices.Clone();
            set { _vertices = value != null ? (Vector3[])value.Clone() : new Vector3[0]; version++; }
        }

        public Vector2[] uv { get => (Vector2[])_uv.Clone(); set => _uv = value != null ? (Vector2[])value.Clone() : new Vector2[0]; }

        // All sub-meshes' indices, one after another.
        public int[] triangles
        {
            get
            {
                List<int> all = new List<int>();
                foreach (int[] s in _subMeshes) all.AddRange(s);
                return all.ToArray();
            }
            // Unity checks that the index count is a multiple of three and that every index names
            // an existing vertex; this stub stores the array without either check.
            set
            {
                _subMeshes.Clear(); _topologies.Clear();
                _subMeshes.Add(value != null ? (int[])value.Clone() : new int[0]);
                _topologies.Add(MeshTopology.Triangles);
                version++;
                RecalculateBounds();
            }
        }

        public int subMeshCount
        {
            get => _subMeshes.Count;
            set
            {
                if (value < 0) value = 0;
                while (_subMeshes.Count > value) { _subMeshes.RemoveAt(_subMeshes.Count - 1); _topologies.RemoveAt(_topologies.Count - 1); }
                while (_subMeshes.Count < value) { _subMeshes.Add(new int[0]); _topologies.Add(MeshTopology.Triangles); }
                version++;
            }
        }

        internal MeshTopology GetTopology(int submesh) => _topologies[submesh];

        uint GetIndexStart(int submesh)
        {
            uint start = 0;
            for (int i = 0; i < submesh; i++) start += (uint)_subMeshes[i].Length;
            return start;
        }

        public void SetTriangles(int[] triangles, int submesh) { SetTriangles(triangles, submesh, true); }

        public void SetTriangles(int[] triangles, int submesh, bool calculateBounds)
        {
            // Unity rejects a sub-mesh index at or past subMeshCount, but this stub grows
            // subMeshCount to fit. It also does not check the indices against the vertex count.
            if (submesh >= _subMeshes.Count) subMeshCount = submesh + 1;
            _subMeshes[submesh] = triangles != null ? (int[])triangles.Clone() : new int[0];
            _topologies[submesh] = MeshTopology.Triangles;
            version++;
            if (calculateBounds) RecalculateBounds();
        }


        public Rendering.SubMeshDescriptor GetSubMesh(int index)
        {
            int[] idx = _subMeshes[index];
            Rendering.SubMeshDescriptor d = new Rendering.SubMeshDescriptor((int)GetIndexStart(index), idx.Length, _topologies[index]);
            if (idx.Length > 0)
            {
                int first = int.MaxValue, last = int.MinValue;
                foreach (int i in idx) { if (i < first) first = i; if (i > last) last = i; }
                d.firstVertex = first;
                d.vertexCount = last - first + 1;
                Bounds b = new Bounds(_vertices.Length > first ? _vertices[first] : Vector3.zero, Vector3.zero);
                foreach (int i in idx) if (i >= 0 && i < _vertices.Length) b.Encapsulate(_vertices[i]);
                d.bounds = b;
            }
            return d;
        }

        public void RecalculateBounds()
        {
            if (_vertices.Length == 0) { bounds = new Bounds(Vector3.zero, Vector3.zero); return; }
            Bounds b = new Bounds(_vertices[0], Vector3.zero);
            for (int i = 1; i < _vertices.Length; i++) b.Encapsulate(_vertices[i]);
            bounds = b;
        }

        // Area-weighted vertex normals from the triangles.
        public void RecalculateNormals()
        {
            Vector3[] n = new Vector3[_vertices.Length];
            for (int s = 0; s < _subMeshes.Count; s++)
            {
                if (_topologies[s] != MeshTopology.Triangles) continue;
                int[] t = _subMeshes[s];
                for (int i = 0; i + 2 < t.Length; i += 3)
                {
                    int a = t[i], b = t[i + 1], c = t[i + 2];
                    if (a >= n.Length || b >= n.Length || c >= n.Length) continue;
                    Vector3 f = Vector3.Cross(_vertices[b] - _vertices[a], _vertices[c] - _vertices[a]);
                    n[a] += f; n[b] += f; n[c] += f;
                }
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            _normals = n;
        }

        /// <summary>
        /// Does nothing in this stub. In Unity this sends the mesh data to the GPU and, when
        /// markNoLongerReadable is true, frees the CPU copy so the mesh can no longer be read; here
        /// the mesh always stays readable.
        /// </summary>
        public void UploadMeshData(bool markNoLongerReadable) { }

        internal void CopyFrom(Mesh other)
        {
            name = other.name;
            _vertices = (Vector3[])other._vertices.Clone(); _normals = (Vector3[])other._normals.Clone();
            _uv = (Vector2[])other._uv.Clone(); _colors = (Color[])other._colors.Clone();
            _subMeshes.Clear(); foreach (int[] s in other._subMeshes) _subMeshes.Add((int[])s.Clone());
            _topologies.Clear(); _topologies.AddRange(other._topologies);
            bounds = other.bounds;
            version++;
        }

        // Indices straight from the stored lists (no copy), for the physics stand-in.
        internal int[] SubMeshIndices(int submesh) => _subMeshes[submesh];
        internal Vector3[] VerticesNoCopy => _vertices;
    }

    public sealed class MeshFilter : Component
    {
        // Mesh copies made by a filter, and the filter that made each (a copied filter does not own them).
        static readonly System.Runtime.CompilerServices.ConditionalWeakTable<Mesh, MeshFilter> s_owner =
            new System.Runtime.CompilerServices.ConditionalWeakTable<Mesh, MeshFilter>();

        Mesh _shared;

        public Mesh sharedMesh
        {
            get => _shared;
            set => _shared = value;
        }

        void Own(Mesh m)
        {
            if (m is null) return;
            s_owner.Remove(m);
            s_owner.Add(m, this);
        }

        // Like Unity: reading mesh gives this filter its own copy of the shared mesh, once.
        public Mesh mesh
        {
            get
            {
                if (_shared is null || !s_owner.TryGetValue(_shared, out MeshFilter f) || !ReferenceEquals(f, this))
                {
                    Mesh copy = new Mesh();
                    if (_shared != null) { copy.CopyFrom(_shared); copy.name = _shared.name + " Instance"; }
                    Own(copy);
                    _shared = copy;
                }
                return _shared;
            }
            set { _shared = value; Own(value); }
        }
    }
}

namespace UnityEngine.Rendering
{
    public struct SubMeshDescriptor
    {
        public SubMeshDescriptor(int indexStart, int indexCount, MeshTopology topology = MeshTopology.Triangles)
        {
            this.indexStart = indexStart;
            this.indexCount = indexCount;
            this.topology = topology;
            bounds = default;
            baseVertex = 0;
            firstVertex = 0;
            vertexCount = 0;
        }

        public Bounds bounds { get; set; }
        public MeshTopology topology { get; set; }
        public int indexStart { get; set; }
        public int indexCount { get; set; }
        public int baseVertex { get; set; }
        public int firstVertex { get; set; }
        public int vertexCount { get; set; }
    }
}
