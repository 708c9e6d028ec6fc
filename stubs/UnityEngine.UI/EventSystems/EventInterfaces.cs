// Stand-in for Unity's UnityEngine.EventSystems handler interfaces: a component implementing one of them
// receives that event when ExecuteEvents sends it to the component's GameObject.
namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    /// <summary>
    /// Unity's versions declare OnPointerEnter, OnPointerExit, OnPointerClick, OnBeginDrag, OnDrag
    /// and OnEndDrag, but these six interfaces in this stub declare no method.
    /// </summary>
    public interface IPointerEnterHandler : IEventSystemHandler { }
    public interface IPointerExitHandler : IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { }
    public interface IBeginDragHandler : IEventSystemHandler { }
    public interface IDragHandler : IEventSystemHandler { }
    public interface IEndDragHandler : IEventSystemHandler { }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
    public interface IMoveHandler : IEventSystemHandler { void OnMove(AxisEventData eventData); }
    public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }
}
