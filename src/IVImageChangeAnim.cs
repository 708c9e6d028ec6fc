/*
 * Swaps a UI element between base and glow images by activating one set and deactivating the
 * other. Selection shows the glow set, while deselection and each enable show the base set.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems; // Required when using Event data.

[DefaultExecutionOrder(-10)]
public class IVImageChangeAnim : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
{
    
    [SerializeField]
    private Image[] _baseImages;

    [SerializeField]
    private Image[] _glowImages;

    void OnEnable()
    {
        UnGlow();
    }

    public void OnDeselect(BaseEventData eventData)
    {
        UnGlow();
        
    }

    /// <summary>
    /// Pointer enter and exit are empty, so hovering changes nothing; only selection switches the
    /// images.
    /// </summary>
    public void OnPointerEnter(PointerEventData eventData)
    {
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        
    }
    
    public void OnSelect(BaseEventData eventData)
    {           
        Glow();
    }

    /// <summary>
    /// Both lists are set on every call, so an image placed in both ends up in the state set by the
    /// second loop.
    /// </summary>
    private void Glow()
    {        
        for (int i = 0; i <  _baseImages.Length; i++)
        {
            _baseImages[i].gameObject.SetActive(false);
        }

        for (int i = 0; i < _glowImages.Length; i++)
        {
            _glowImages[i].gameObject.SetActive(true);
        }
    }

    private void UnGlow()
    {
        for (int i = 0; i <  _baseImages.Length; i++)
        {
            _baseImages[i].gameObject.SetActive(true);
        }

        for (int i = 0; i < _glowImages.Length; i++)
        {
            _glowImages[i].gameObject.SetActive(false);
        }
    }
}
