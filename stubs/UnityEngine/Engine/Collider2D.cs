// Stand-in for Unity's UnityEngine.Collider2D and PolygonCollider2D: the collider keeps its paths; there is no 2D
// physics world.
namespace UnityEngine
{
    /// <summary>
    /// Has none of Unity's Collider2D members, such as isTrigger or bounds; nothing here takes part
    /// in physics.
    /// </summary>
    public class Collider2D : Behaviour
    {
    }

    public sealed class PolygonCollider2D : Collider2D
    {
        System.Collections.Generic.List<Vector2[]> _paths = new System.Collections.Generic.List<Vector2[]> { new Vector2[0] };

        public int pathCount
        {
            get => _paths.Count;
            set
            {
                if (value < 0) value = 0;
                while (_paths.Count > value) _paths.RemoveAt(_paths.Count - 1);
                while (_paths.Count < value) _paths.Add(new Vector2[0]);
            }
        }

        public void SetPath(int index, Vector2[] points)
        {
            if (index >= _paths.Count) pathCount = index + 1;
            _paths[index] = points != null ? (Vector2[])points.Clone() : new Vector2[0];
        }
    }
}
