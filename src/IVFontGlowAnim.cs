/*
 * Fades TextMeshPro texts between a bright and a dim alpha as a UI element is hovered or selected,
 * and resets them to dim each time the object is enabled. It also dims them on an IVInputManager
 * Back event, or on a Select event when another element is selected. Awake and OnDestroy pair the
 * subscription to the input manager's static delegate.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems; // Required when using Event data.

/// <summary>
/// DefaultExecutionOrder(-10) runs this component's Awake and OnEnable before scripts at the
/// default order 0.
/// </summary>
[DefaultExecutionOrder(-10)]
public class IVFontGlowAnim : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
{
    private void Awake()
    {
        IVInputManager._EventDelegate += new IVInputManager.EventDelegate(OnIMEventDelegate);
    }
    private void OnDestroy()
    {
        IVInputManager._EventDelegate -= new IVInputManager.EventDelegate(OnIMEventDelegate);
    }

    private void OnEnable()
    {
        ChangeAlpha(_unglowAlpha);
    }
    public void OnDeselect(BaseEventData eventData)
    {
        ChangeAlpha(_unglowAlpha);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        ChangeAlpha(_glowAlpha);
    }
    public void OnPointerExit(PointerEventData eventData)
    {
        ChangeAlpha(_unglowAlpha);
    }

    public void OnSelect(BaseEventData eventData)
    {
        ChangeAlpha(_glowAlpha);
    }

    [SerializeField]
    private float _glowAlpha = 1.0f;

    [SerializeField]
    private float _unglowAlpha = 0.7f;

    
    [SerializeField]
    private TMP_Text[] _texts;
    private void ChangeAlpha(float alpha)
    {
        for (int i = 0; i < _texts.Length; i++)
        {
            var color = _texts[i].color;
            // Color is a struct, so the alpha is changed on a copy and assigned back; writing
            // _texts[i].color.a directly does not compile.
            color.a = alpha;
            _texts[i].color = color;
        }   
    }

    private void OnIMEventDelegate(IVInputManager.Event eventID, object matbtn)
    {
        if (this.gameObject.activeSelf)
        {
            if (eventID == IVInputManager.Event.Back )
            {
                ChangeAlpha(_unglowAlpha);
            }

            if (eventID == IVInputManager.Event.Select)
            {
                if (EventSystem.current.currentSelectedGameObject != this.gameObject)
                {
                    ChangeAlpha(_unglowAlpha);
                }
            }
        }
    }
}
