// Stand-in for Unity's UnityEngine.Renderer family (Renderer, MeshRenderer, SkinnedMeshRenderer, SpriteRenderer,
// LineRenderer, TrailRenderer, ParticleSystemRenderer): components that keep their materials, colours and points;
// nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        // Material copies made by a renderer, and the renderer that made each (a copied renderer does not own them).
        static readonly System.Runtime.CompilerServices.ConditionalWeakTable<Material, Renderer> s_owner =
            new System.Runtime.CompilerServices.ConditionalWeakTable<Material, Renderer>();

        Material[] _sharedMaterials = new Material[0];

        public bool enabled { get; set; } = true;

        public Material sharedMaterial
        {
            get => _sharedMaterials.Length > 0 ? _sharedMaterials[0] : null;
            set
            {
                if (_sharedMaterials.Length == 0) _sharedMaterials = new Material[1];
                _sharedMaterials[0] = value;
            }
        }

        public Material[] sharedMaterials
        {
            get => (Material[])_sharedMaterials.Clone();
            set => _sharedMaterials = value != null ? (Material[])value.Clone() : new Material[0];
        }

        // Like Unity: reading material(s) gives this renderer its own copies of the shared materials, once.
        public Material material
        {
            get { Instantiate(); return sharedMaterial; }
            set { sharedMaterial = value; Own(value); }
        }

        void Own(Material m)
        {
            if (m is null) return;
            s_owner.Remove(m);
            s_owner.Add(m, this);
        }

        bool Owns(Material m) => m is null || (s_owner.TryGetValue(m, out Renderer r) && ReferenceEquals(r, this));

        void Instantiate()
        {
            for (int i = 0; i < _sharedMaterials.Length; i++)
            {
                Material m = _sharedMaterials[i];
                if (Owns(m)) continue;
                Material copy = new Material(m) { name = m.name + " (Instance)" };
                Own(copy);
                _sharedMaterials[i] = copy;
            }
        }

        // World-space box of what the renderer draws (a point at the transform when it has no shape).
        public virtual Bounds bounds => new Bounds(transform != null ? transform.position : Vector3.zero, Vector3.zero);
    }

    public class MeshRenderer : Renderer
    {
        public override Bounds bounds
        {
            get
            {
                MeshFilter f = GetComponent<MeshFilter>();
                Mesh m = f != null ? f.sharedMesh : null;
                if (m == null || transform == null) return base.bounds;
                return MeshBounds.ToWorld(m.bounds, transform);
            }
        }
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }

        public override Bounds bounds => sharedMesh != null && transform != null ? MeshBounds.ToWorld(sharedMesh.bounds, transform) : base.bounds;
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }

        // The drawn size: the sprite's own size (in units) unless a size has been set.
        Vector2? _size;
        public Vector2 size
        {
            get
            {
                if (_size.HasValue) return _size.Value;
                if (sprite == null) return Vector2.one;
                Vector3 s = sprite.bounds.size;
                return new Vector2(s.x, s.y);
            }
            set => _size = value;
        }

        public override Bounds bounds => sprite != null && transform != null ? MeshBounds.ToWorld(sprite.bounds, transform) : base.bounds;
    }

    // The colour setting shared by LineRenderer and TrailRenderer.
    public abstract class LineLikeRenderer : Renderer
    {
        public Color startColor { get; set; } = Color.white;
    }

    public sealed class LineRenderer : LineLikeRenderer
    {
        List<Vector3> _points = new List<Vector3>();

        public bool useWorldSpace { get; set; } = true;

        public int positionCount
        {
            get => _points.Count;
            set
            {
                if (value < 0) value = 0;
                while (_points.Count > value) _points.RemoveAt(_points.Count - 1);
                while (_points.Count < value) _points.Add(Vector3.zero);
            }
        }

        public void SetPosition(int index, Vector3 position)
        {
            if (index >= 0 && index < _points.Count) _points[index] = position;
        }

        // Like Unity, sets the first positionCount points from the array.
        public void SetPositions(Vector3[] positions)
        {
            if (positions == null) return;
            for (int i = 0; i < positions.Length && i < _points.Count; i++) _points[i] = positions[i];
        }

        public override Bounds bounds
        {
            get
            {
                if (_points.Count == 0 || transform == null) return base.bounds;
                Bounds b = new Bounds(World(_points[0]), Vector3.zero);
                foreach (Vector3 p in _points) b.Encapsulate(World(p));
                return b;
            }
        }

        Vector3 World(Vector3 p) => useWorldSpace ? p : transform.TransformPoint(p);
    }

    // The trail keeps the positions added with AddPosition; nothing is recorded from movement.
    public sealed class TrailRenderer : LineLikeRenderer
    {
        List<Vector3> _points = new List<Vector3>();

        public float time { get; set; } = 5f;
        public float minVertexDistance { get; set; } = 0.1f;
        public bool emitting { get; set; } = true;

        public void AddPosition(Vector3 position) { _points.Add(position); }
        public void Clear() { _points.Clear(); }
    }

    public sealed class ParticleSystemRenderer : Renderer
    {
        public float maxParticleSize { get; set; } = 0.5f;
    }

    // Helper: a local-space box carried to a world-space axis-aligned box through a transform.
    internal static class MeshBounds
    {
        public static Bounds ToWorld(Bounds local, Transform t)
        {
            Vector3 mn = local.min, mx = local.max;
            Bounds b = new Bounds(t.TransformPoint(mn), Vector3.zero);
            for (int i = 1; i < 8; i++)
            {
                Vector3 c = new Vector3((i & 1) != 0 ? mx.x : mn.x, (i & 2) != 0 ? mx.y : mn.y, (i & 4) != 0 ? mx.z : mn.z);
                b.Encapsulate(t.TransformPoint(c));
            }
            return b;
        }
    }
}
