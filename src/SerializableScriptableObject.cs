/*
 * A ScriptableObject that exposes a read-only Guid string kept in a hidden serialized field.
 */
using UnityEngine;

public class SerializableScriptableObject : ScriptableObject
{
    [SerializeField, HideInInspector]
    private string _guid;

    public string Guid { get { return _guid; } }


}
