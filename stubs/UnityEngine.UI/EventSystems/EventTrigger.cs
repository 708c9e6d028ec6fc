// Stand-in for Unity's UnityEngine.EventSystems.EventTrigger: receives the pointer down/up, selection, move and submit
// events of its GameObject and invokes the callback of each entry whose eventID matches.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    public enum EventTriggerType
    {
        PointerEnter = 0,
        PointerDown = 2,
        PointerUp = 3,
        PointerClick = 4,
        Select = 9,
        Deselect = 10,
        Move = 11,
        Submit = 15
    }

    /// <summary>
    /// PointerEnter and PointerClick entries never fire here, because this stub implements no enter
    /// or click handler; Unity's EventTrigger handles those and more trigger types (exit, drag,
    /// drop, scroll, cancel) that this enum lacks.
    /// </summary>
    public class EventTrigger : MonoBehaviour,
        IPointerDownHandler, IPointerUpHandler, ISelectHandler, IDeselectHandler, IMoveHandler, ISubmitHandler
    {
        [Serializable]
        public class TriggerEvent : UnityEvent<BaseEventData> { }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        private List<Entry> m_Delegates;

        public List<Entry> triggers
        {
            get => m_Delegates ??= new List<Entry>();
            set => m_Delegates = value;
        }

        private void Fire(EventTriggerType id, BaseEventData eventData)
        {
            foreach (var entry in triggers.ToArray())
                if (entry != null && entry.eventID == id && entry.callback != null)
                    entry.callback.Invoke(eventData);
        }

        public virtual void OnPointerDown(PointerEventData eventData) => Fire(EventTriggerType.PointerDown, eventData);
        public virtual void OnPointerUp(PointerEventData eventData) => Fire(EventTriggerType.PointerUp, eventData);
        public virtual void OnSelect(BaseEventData eventData) => Fire(EventTriggerType.Select, eventData);
        public virtual void OnDeselect(BaseEventData eventData) => Fire(EventTriggerType.Deselect, eventData);
        public virtual void OnMove(AxisEventData eventData) => Fire(EventTriggerType.Move, eventData);
        public virtual void OnSubmit(BaseEventData eventData) => Fire(EventTriggerType.Submit, eventData);
    }
}
