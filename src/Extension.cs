/*
 * Extension methods for Unity types: component lookup handed to Utils, an in-place random list
 * shuffle, and rebuilding a PolygonCollider2D's paths from a sprite's physics shape.
 */
using System.Collections.Generic;

using System.Linq;
using System;

using UnityEngine;
using UnityEngine.UI;

public static class Extension
{
    public static T GetOrAddComponent<T>(this GameObject go) where T : Component
    {
        return Utils.GetOrAddComponent<T>(go);
    }

    private static System.Random _rand = new System.Random();
    /// <summary>
    /// Fisher–Yates shuffle: n walks down from the end, and each slot swaps with a random index in
    /// [0, n], so lists of zero or one item stay unchanged.
    /// </summary>
    public static void Shuffle<T>(this IList<T> list)
    {
        int n = list.Count;
        while (n > 1)
        {
            n--;
            int k = _rand.Next(n + 1);
            T value = list[k];
            list[k] = list[n];
            list[n] = value;
        }
    }

    public static void TryUpdateShapeToAttachedSprite(this PolygonCollider2D collider)
    {
        // Needs a SpriteRenderer on the same GameObject.
        collider.UpdateShapeToSprite(collider.GetComponent<SpriteRenderer>().sprite);
    }

    public static void UpdateShapeToSprite(this PolygonCollider2D collider, Sprite sprite)
    {
        if (collider != null && sprite != null)
        {
            // Setting pathCount first sizes the collider so SetPath(i) is valid for each shape.
            collider.pathCount = sprite.GetPhysicsShapeCount();
            List<Vector2> path = new List<Vector2>();

            for (int i = 0; i < collider.pathCount; i++)
            {
                path.Clear();
                sprite.GetPhysicsShape(i, path);
                collider.SetPath(i, path.ToArray());
            }
        }
    }
}
