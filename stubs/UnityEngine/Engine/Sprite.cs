// Stand-in for Unity's UnityEngine.Sprite and UnityEngine.U2D.SpriteAtlas: a sprite keeps its texture, rect and
// pivot; an atlas answers each name with a blank sprite of that name (the packed images are not shipped).
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        Texture2D _texture;
        Rect? _rect;

        Sprite() { }

        public Texture2D texture
        {
            get
            {
                // A blank sprite (placeholder or atlas entry) gets a small blank texture, as every Unity sprite has one.
                if (_texture == null) _texture = new Texture2D(4, 4, TextureFormat.RGBA32, false) { name = name };
                return _texture;
            }
        }

        public Rect rect => _rect ?? new Rect(0f, 0f, texture.width, texture.height);
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;

        public Bounds bounds
        {
            get
            {
                Rect r = rect;
                Vector3 size = new Vector3(r.width / pixelsPerUnit, r.height / pixelsPerUnit, 0f);
                Vector3 center = new Vector3((r.width * 0.5f - pivot.x) / pixelsPerUnit, (r.height * 0.5f - pivot.y) / pixelsPerUnit, 0f);
                return new Bounds(center, size);
            }
        }

        // pivot is given normalised (0..1 of the rect) and kept in pixels, as Unity's Sprite.pivot reports it.
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            if (texture == null) return null;
            return new Sprite
            {
                _texture = texture,
                _rect = rect,
                pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
                pixelsPerUnit = pixelsPerUnit,
                name = ""
            };
        }

        // The physics shape of a stand-in sprite is its rect's outline, in units around the pivot.
        public int GetPhysicsShapeCount() => 1;

        public int GetPhysicsShape(int shapeIdx, List<Vector2> physicsShape)
        {
            if (shapeIdx != 0) throw new System.IndexOutOfRangeException("shapeIdx");
            Rect r = rect;
            float x0 = -pivot.x / pixelsPerUnit, y0 = -pivot.y / pixelsPerUnit;
            float x1 = (r.width - pivot.x) / pixelsPerUnit, y1 = (r.height - pivot.y) / pixelsPerUnit;
            physicsShape.Clear();
            physicsShape.Add(new Vector2(x0, y0));
            physicsShape.Add(new Vector2(x0, y1));
            physicsShape.Add(new Vector2(x1, y1));
            physicsShape.Add(new Vector2(x1, y0));
            return 4;
        }

        internal static Sprite Blank(string name) => new Sprite { name = name, pivot = new Vector2(2f, 2f) };
    }
}

namespace UnityEngine.U2D
{
    public class SpriteAtlas : Object
    {
        readonly Dictionary<string, Sprite> _sprites = new Dictionary<string, Sprite>();

        SpriteAtlas() { }

        // Like Unity, each call returns a clone named "<name>(Clone)"; the atlas keeps the sprites it has handed out.
        public Sprite GetSprite(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            if (!_sprites.TryGetValue(name, out Sprite s)) { s = Sprite.Blank(name); _sprites[name] = s; }
            Sprite clone = Sprite.Create(s.texture, s.rect, new Vector2(0.5f, 0.5f), s.pixelsPerUnit);
            clone.name = name + "(Clone)";
            return clone;
        }
    }
}
