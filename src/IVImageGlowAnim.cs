/*
 * Fades UI Images between a bright and a dim alpha on hover and selection, resets them to dim when
 * enabled, and dims them on IVInputManager Back events. Unlike IVFontGlowAnim, it ignores Select
 * events from the input manager and has no DefaultExecutionOrder attribute.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems; // Required when using Event data.
using UnityEngine.UI;

public class IVImageGlowAnim : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
{
    private void Awake()
    {
        // Subscribing in Awake and removing in OnDestroy keeps the handler registered while the
        // object is disabled, which is why the handler checks activeSelf.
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
    private Image[] _images;
    private void ChangeAlpha(float alpha)
    {
        for (int i = 0; i < _images.Length; i++)
        {
            // Only the alpha changes; the image's RGB tint is kept.
            var color = _images[i].color;
            color.a = alpha;
            _images[i].color = color;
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
        }
    }
}
