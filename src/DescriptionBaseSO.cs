/*
 * Adds a multi-line description, edited in a text area, to serializable assets.
 */
using UnityEngine;

public class DescriptionBaseSO : SerializableScriptableObject
{
    [TextArea]
    public string description;
}
