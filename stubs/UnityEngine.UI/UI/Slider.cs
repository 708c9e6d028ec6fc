// Stand-in for Unity's UnityEngine.UI.Slider: value kept within minValue..maxValue, onValueChanged on each change;
// a left/right move steps the value by a tenth of the range.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        private float m_MinValue;
        private float m_MaxValue = 1f;
        private float m_Value;
        private SliderEvent m_OnValueChanged = new SliderEvent();

        public SliderEvent onValueChanged
        {
            get => m_OnValueChanged ??= new SliderEvent();
            set => m_OnValueChanged = value;
        }

        public float minValue
        {
            get => m_MinValue;
            set { if (m_MinValue == value) return; m_MinValue = value; Set(m_Value, true); }
        }

        public float maxValue
        {
            get => m_MaxValue;
            set { if (m_MaxValue == value) return; m_MaxValue = value; Set(m_Value, true); }
        }

        public virtual float value
        {
            get => m_Value;
            set => Set(value, true);
        }

        protected virtual void Set(float input, bool sendCallback)
        {
            float v = Mathf.Clamp(input, m_MinValue, m_MaxValue);
            if (m_Value == v) return;
            m_Value = v;
            if (sendCallback) onValueChanged.Invoke(v);
        }

        /// <summary>
        /// Unity steps by 1 instead when wholeNumbers is set; that option is absent here.
        /// </summary>
        private float StepSize => (m_MaxValue - m_MinValue) * 0.1f;

        /// <summary>
        /// The slider always acts as a left-to-right horizontal bar: up and down only navigate and
        /// left always lowers the value, while in Unity its direction can make it vertical or
        /// reversed.
        /// </summary>
        public override void OnMove(AxisEventData eventData)
        {
            if (!IsActive() || !IsInteractable())
            {
                base.OnMove(eventData);
                return;
            }
            switch (eventData.moveDir)
            {
                case MoveDirection.Left when FindSelectableOnLeft() == null:
                    Set(value - StepSize, true);
                    break;
                case MoveDirection.Right when FindSelectableOnRight() == null:
                    Set(value + StepSize, true);
                    break;
                default:
                    base.OnMove(eventData);
                    break;
            }
        }

        // In automatic navigation a horizontal slider keeps left and right for itself.
        public override Selectable FindSelectableOnLeft() =>
            navigation.mode == Navigation.Mode.Automatic ? null : base.FindSelectableOnLeft();

        public override Selectable FindSelectableOnRight() =>
            navigation.mode == Navigation.Mode.Automatic ? null : base.FindSelectableOnRight();
    }
}
