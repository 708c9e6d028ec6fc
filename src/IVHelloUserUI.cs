/*
 * Shows a fixed greeting followed by the nickname, set in Start and again whenever the change
 * delegate reports a "Nickname" tag, then rebuilds layout immediately.
 */
using VELSALIO.Model;
using UnityEngine;
using UnityEngine.UI;

public class IVHelloUserUI : MonoBehaviour
{
    readonly string _hello = "Hello, ";

    [SerializeField] RectTransform _rt;
    [SerializeField] TMPro.TMP_Text _text;

    void Awake()
    {
        if (!_rt)
        {
            _rt = GetComponent<RectTransform>();
        }
        if (!_text)
        {
            _text = GetComponentInChildren<TMPro.TMP_Text>();
        }
        
        Me.Instance._changeEventDelegate += MeChangeEvent;
    }

    void OnDestroy()
    {
        // Must mirror the Awake subscription so no callback reaches a destroyed component.
        Me.Instance._changeEventDelegate -= MeChangeEvent;
    }

    void Start()
    {
        UpdateHelloUser(Me.Instance.Nickname);
    }

    void MeChangeEvent(string tag, object data)
    {
        if (tag == "Nickname")
        {
            UpdateHelloUser(data.ToString());
        }
    }

    void UpdateHelloUser(string nickname)
    {
        _text.text = _hello + nickname;
        // Without the rebuild, the rect keeps its size for the old text until the next layout
        // pass.
        LayoutRebuilder.ForceRebuildLayoutImmediate(_rt);
    }
}
