/*
 * Repeats the Button's click while the pointer is held, firing at most one click per frame.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class IVHoldingButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    private bool _pointerDown;

    [SerializeField] private float _initialTime = 1f;
    [SerializeField] private float _period = 0.25f;

    private float _downStart = float.PositiveInfinity;

    Button _button;
    public Button.ButtonClickedEvent onClick => _button.onClick;

    void Awake()
    {
        _button = GetComponent<Button>();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        _pointerDown = true;
        _downStart = Time.time;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        _pointerDown = false;
        _downStart = float.PositiveInfinity;
    }

    void Update()
    {
        if (!_pointerDown)
        {
            return;
        }

        if (Time.time - _downStart > _period)
        {
            // Moving the start forward by one period keeps the rate steady: pressed at 0, clicks
            // fire on the first frames after 0.25, 0.5 and 0.75.
            _downStart += _period;
            onClick.Invoke();
        }
    }
}
