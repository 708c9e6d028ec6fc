using System;
using UnityEngine;

/// <summary>
/// Small GameObject helpers: component get-or-add, child lookup by name, and byte-size text.
/// </summary>
public static class Utils
{
    public static T GetOrAddComponent<T>(GameObject go) where T : Component
    {
        T component = go.GetComponent<T>();
        if (component == null)
            component = go.AddComponent<T>();
        return component;
    }

    /// <summary>
    /// The child GameObject named name: a direct child, or any descendant when recursive.
    /// </summary>
    public static GameObject FindChild(GameObject go, string name = null, bool recursive = false)
    {
        Transform transform = FindChild<Transform>(go, name, recursive);
        if (transform == null)
            return null;
        return transform.gameObject;
    }

    /// <summary>
    /// The T on the child named name (any name when name is empty): a direct child, or any
    /// descendant, inactive ones included, when recursive. Null when none matches.
    /// </summary>
    public static T FindChild<T>(GameObject go, string name = null, bool recursive = false) where T : UnityEngine.Object
    {
        if (go == null)
            return null;

        if (recursive == false)
        {
            for (int i = 0; i < go.transform.childCount; i++)
            {
                Transform child = go.transform.GetChild(i);
                if (string.IsNullOrEmpty(name) || child.name == name)
                {
                    T component = child.GetComponent<T>();
                    if (component != null)
                        return component;
                }
            }
        }
        else
        {
            foreach (T component in go.GetComponentsInChildren<T>(true))
            {
                if (string.IsNullOrEmpty(name) || component.name == name)
                    return component;
            }
        }

        return null;
    }

    /// <summary>
    /// bytes in the given unit with two decimals, e.g. "12.50 MB" (or "12.50" without the unit).
    /// </summary>
    public static string GetConvertedByteString(long bytes, SizeUnits unit, bool appendUnit)
    {
        double value = bytes / Math.Pow(1024, (int)unit);
        string text = value.ToString("0.00");
        if (appendUnit)
            text += " " + unit.ToString();
        return text;
    }
}
