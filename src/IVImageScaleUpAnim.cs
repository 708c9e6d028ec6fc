/*
 * Enlarges UI Images by a fixed factor on hover or selection, and restores them on exit,
 * deselection, enable or an IVInputManager Back event. The original scales are recorded once in
 * Awake, and both ScaleUp and ScaleDown work from those, so repeated calls never compound.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems; // Required when using Event data.

public class IVImageScaleUpAnim : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
{
    [SerializeField]
    private float _scaleSize = 1.2f;


    [SerializeField]
    private Image[] _images;
    private Vector3[] originScale;

    private void Awake()
    {
        // Awake reads the scales before anything resizes the images. With _scaleSize 1.2, an image
        // recorded at (1,1,1) is always set to (1.2,1.2,1.2), however often ScaleUp runs.
        originScale = new Vector3[_images.Length];
        for (int i = 0; i < _images.Length; i++)
        {
            originScale[i] = _images[i].GetComponent<RectTransform>().localScale;
        }

        IVInputManager._EventDelegate += new IVInputManager.EventDelegate(OnIMEventDelegate);
    }
    private void OnDestroy()
    {
        IVInputManager._EventDelegate -= new IVInputManager.EventDelegate(OnIMEventDelegate);
    }

    public void OnEnable()
    {        
        ScaleDown();
    }

    public void OnPointerEnter(PointerEventData data)
    {        
        ScaleUp();
    }

    public void OnPointerExit(PointerEventData data)
    {        
        ScaleDown();
    }

    public void OnSelect(BaseEventData data)
    {        
        ScaleUp();
    }

    public void OnDeselect(BaseEventData data)
    {       
        ScaleDown();
    }

    /// <summary>
    /// ScaleUp and ScaleDown are public, so other scripts can set the state directly.
    /// </summary>
    public void ScaleUp()
    {
        for (int i = 0; i < _images.Length; i++)
        {
            _images[i].GetComponent<RectTransform>().localScale = originScale[i] * _scaleSize;
        }        
    }

    public void ScaleDown()
    {
        for (int i = 0; i < _images.Length; i++)
        {
            _images[i].GetComponent<RectTransform>().localScale = originScale[i];
        }
    }

    private void OnIMEventDelegate(IVInputManager.Event eventID, object matbtn)
    {

        if (this.gameObject.activeSelf)
        {
            if (eventID == IVInputManager.Event.Back)
            {
                ScaleDown();
            }
        }
    }
}
