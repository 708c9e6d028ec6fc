/*
 * Forces an immediate layout rebuild of its own RectTransform on each enable.
 */
using UnityEngine;
using UnityEngine.UI;

[DisallowMultipleComponent]
public class IVLayoutRebuild : MonoBehaviour
{
    public void OnEnable()
    {
        LayoutRebuilder.ForceRebuildLayoutImmediate(GetComponent<RectTransform>());
    }
}
