// Replacement for LINQ to GameObject (namespace Unity.Linq): traversal of the Transform hierarchy as sequences of
// GameObjects (children, descendants depth-first, inactive ones included) and Destroy over a sequence.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Unity.Linq
{
    public static class GameObjectExtensions
    {
        /// <summary>The direct children, in sibling order.</summary>
        public static IEnumerable<GameObject> Children(this GameObject origin)
        {
            if (origin == null) yield break;
            Transform t = origin.transform;
            for (int i = 0; i < t.childCount; i++) yield return t.GetChild(i).gameObject;
        }

        /// <summary>All descendants, depth-first in sibling order, without the origin.</summary>
        public static IEnumerable<GameObject> Descendants(this GameObject origin)
        {
            if (origin == null) yield break;
            foreach (var child in origin.Children().ToList())
            {
                yield return child;
                foreach (var d in child.Descendants()) yield return d;
            }
        }

        /// <summary>The origin, then its descendants depth-first.</summary>
        public static IEnumerable<GameObject> DescendantsAndSelf(this GameObject origin)
        {
            if (origin == null) yield break;
            yield return origin;
            foreach (var d in origin.Descendants()) yield return d;
        }

        /// <summary>Destroys each GameObject of the sequence (at the frame's end, as Object.Destroy does).</summary>
        public static void Destroy(this IEnumerable<GameObject> source)
        {
            foreach (var go in source.ToList())
                if (go != null) Object.Destroy(go);
        }
    }
}
