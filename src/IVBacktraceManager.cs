/*
 * Keeps a running set of key/value attributes and pushes the whole set to the BacktraceClient on
 * the same object whenever one changes. Start adds the system language as the first entry.
 */
using System.Collections.Generic;
using Backtrace.Unity;
using UnityEngine;

/// <summary>
/// Unity 에러 모니터링에 사용되는 Backtrace Attribute 관리 스크립트
/// </summary>
[RequireComponent(typeof(BacktraceClient))]
public class IVBacktraceManager : MonoBehaviour
{
    [SerializeField] BacktraceClient client;
    private Dictionary<string, string> attributes = new Dictionary<string, string>();

    void Awake()
    {
        if (client == null) client = GetComponent<BacktraceClient>();          
    }

    private void Start()
    {        
        SetAttribute("System Language", Application.systemLanguage.ToString());      
    }

    /// <summary> Attribute 추가 함수 </summary>
    public void SetAttribute(string key, string value)
    {
        // Setting an existing key overwrites its value, and the full dictionary is re-sent each
        // call, so every attribute set so far is reapplied.
        if (attributes.ContainsKey(key)) attributes[key] = value;
        else attributes.Add(key, value);

        client.SetAttributes(attributes);
    }
}
