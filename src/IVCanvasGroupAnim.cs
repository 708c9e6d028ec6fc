/*
 * Dims or brightens a set of CanvasGroups as a UI element gains or loses hover or selection, and
 * also dims it on IVInputManager events. Awake subscribes to the input manager's static delegate
 * and OnDestroy removes it, which works because delegates built from the same instance method
 * compare equal.
 */
using UnityEngine;
using UnityEngine.EventSystems; // Required when using Event data.
[DefaultExecutionOrder(-10)]
public class IVCanvasGroupAnim : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
{
    private void Awake()
    {
        IVInputManager._EventDelegate += new IVInputManager.EventDelegate(OnIMEventDelegate);
    }
    private void OnDestroy()
    {
        IVInputManager._EventDelegate -= new IVInputManager.EventDelegate(OnIMEventDelegate);
    }

    // Start is called before the first frame update
    void Start()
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
    private float _unglowAlpha = 0.6f;


    [SerializeField]
    private CanvasGroup[] _canvasGroup;
    private void ChangeAlpha(float alpha)
    {
        for (int i = 0; i < _canvasGroup.Length;i++)
        {
            _canvasGroup[i].alpha = alpha;
        }        
    }

    private void OnIMEventDelegate(IVInputManager.Event eventID, object matbtn)
    {

        // activeSelf checks only this object's own flag, so the handler still runs for an object
        // inside an inactive parent.
        if (this.gameObject.activeSelf)
        {
            if (eventID == IVInputManager.Event.Back )
            {
                ChangeAlpha(_unglowAlpha);
            }

            if (eventID == IVInputManager.Event.Select)
            {
                // On a Select event, each subscribed element other than the newly selected one
                // dims, so only the selection stays bright.
                if (EventSystem.current.currentSelectedGameObject != this.gameObject)
                {
                    ChangeAlpha(_unglowAlpha);
                }
            }
        }
    }
}
