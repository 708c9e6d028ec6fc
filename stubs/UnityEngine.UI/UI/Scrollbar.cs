// Stand-in for Unity's UnityEngine.UI.Scrollbar: size (the visible share, 0..1) and value (0..1) kept;
// a ScrollRect that owns it keeps them in step with its content.
namespace UnityEngine.UI
{
    public class Scrollbar : Selectable
    {
        private float m_Size = 0.2f;
        private float m_Value;

        public float size
        {
            get => m_Size;
            set => m_Size = Mathf.Clamp01(value);
        }

        public float value
        {
            get => m_Value;
            set => m_Value = Mathf.Clamp01(value);
        }
    }
}
