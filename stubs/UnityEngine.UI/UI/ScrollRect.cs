// Stand-in for Unity's UnityEngine.UI.ScrollRect: drags move the content within the viewport on the enabled axes
// (Clamped keeps it inside; Elastic snaps back inside at the drag's end; Unrestricted leaves it); the vertical
// normalized position is read from and written into the content's position; a vertical scrollbar's size and value
// follow the content. The drag distance is the pointer's screen movement divided by the viewport's scale.
// No inertia: the content stops where the drag leaves it.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public enum MovementType { Unrestricted = 0, Elastic = 1, Clamped = 2 }

        [SerializeField] private RectTransform m_Content;
        [SerializeField] private Scrollbar m_VerticalScrollbar;
        private bool m_Dragging;
        private Vector2 m_PointerStart;
        private Vector2 m_ContentStart;

        public RectTransform content { get => m_Content; set => m_Content = value; }
        public bool horizontal { get; set; } = true;
        public bool vertical { get; set; } = true;
        public MovementType movementType { get; set; } = MovementType.Elastic;

        public Scrollbar verticalScrollbar
        {
            get => m_VerticalScrollbar;
            set { m_VerticalScrollbar = value; UpdateScrollbars(); }
        }

        // The content's parent (the viewport), else this object's own RectTransform.
        private RectTransform ViewRect
        {
            get
            {
                var parent = m_Content != null ? m_Content.parent as RectTransform : null;
                return parent != null ? parent : transform as RectTransform;
            }
        }

        // The content's rectangle in the view's space, widened to the view's size around the content's pivot when smaller.
        private bool Bounds(out Rect view, out Rect content)
        {
            view = default;
            content = default;
            var vr = ViewRect;
            if (m_Content == null || vr == null) return false;
            view = vr.rect;
            Rect cr = m_Content.rect;
            Vector3 a = vr.InverseTransformPoint(m_Content.TransformPoint(new Vector3(cr.xMin, cr.yMin, 0f)));
            Vector3 b = vr.InverseTransformPoint(m_Content.TransformPoint(new Vector3(cr.xMax, cr.yMax, 0f)));
            float xMin = Mathf.Min(a.x, b.x), xMax = Mathf.Max(a.x, b.x);
            float yMin = Mathf.Min(a.y, b.y), yMax = Mathf.Max(a.y, b.y);
            Vector2 pivot = m_Content.pivot;
            float padX = view.width - (xMax - xMin);
            if (padX > 0f) { xMin -= padX * pivot.x; xMax += padX * (1f - pivot.x); }
            float padY = view.height - (yMax - yMin);
            if (padY > 0f) { yMin -= padY * pivot.y; yMax += padY * (1f - pivot.y); }
            content = Rect.MinMaxRect(xMin, yMin, xMax, yMax);
            return true;
        }

        // How far (in the view's space) the content must move to lie within the view.
        private static Vector2 Offset(Rect view, Rect content)
        {
            Vector2 offset = Vector2.zero;
            if (content.xMin > view.xMin) offset.x = view.xMin - content.xMin;
            else if (content.xMax < view.xMax) offset.x = view.xMax - content.xMax;
            if (content.yMin > view.yMin) offset.y = view.yMin - content.yMin;
            else if (content.yMax < view.yMax) offset.y = view.yMax - content.yMax;
            return offset;
        }

        // Moves the content by a distance given in the view's space.
        private void MoveContent(Vector2 viewDelta)
        {
            if (viewDelta == Vector2.zero) return;
            var vr = ViewRect;
            Vector3 world = vr.TransformVector(new Vector3(viewDelta.x, viewDelta.y, 0f));
            Transform parent = m_Content.parent;
            Vector3 local = parent != null ? parent.InverseTransformVector(world) : world;
            m_Content.anchoredPosition += new Vector2(local.x, local.y);
            UpdateScrollbars();
        }

        public float verticalNormalizedPosition
        {
            get
            {
                if (!Bounds(out Rect view, out Rect content)) return 0f;
                if (content.height <= view.height) return view.yMin > content.yMin ? 1f : 0f;
                return (view.yMin - content.yMin) / (content.height - view.height);
            }
            set
            {
                if (!Bounds(out Rect view, out Rect content)) return;
                float hidden = content.height - view.height;
                float desiredMin = view.yMin - value * hidden;
                MoveContent(new Vector2(0f, desiredMin - content.yMin));
            }
        }

        private void UpdateScrollbars()
        {
            if (m_VerticalScrollbar == null || !Bounds(out Rect view, out Rect content)) return;
            m_VerticalScrollbar.size = content.height > 0f ? Mathf.Clamp01(view.height / content.height) : 1f;
            m_VerticalScrollbar.value = verticalNormalizedPosition;
        }

        protected virtual void LateUpdate() => UpdateScrollbars();

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData == null || eventData.button != PointerEventData.InputButton.Left || !IsActive() || m_Content == null) return;
            m_PointerStart = eventData.position;
            m_ContentStart = m_Content.anchoredPosition;
            m_Dragging = true;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!m_Dragging || eventData == null || eventData.button != PointerEventData.InputButton.Left || !IsActive() || m_Content == null) return;
            var vr = ViewRect;
            Vector3 scale = vr != null ? vr.lossyScale : Vector3.one;
            Vector2 pointerDelta = eventData.position - m_PointerStart;
            Vector2 wanted = m_ContentStart + new Vector2(scale.x != 0f ? pointerDelta.x / scale.x : 0f, scale.y != 0f ? pointerDelta.y / scale.y : 0f);
            Vector2 current = m_Content.anchoredPosition;
            if (!horizontal) wanted.x = current.x;
            if (!vertical) wanted.y = current.y;
            m_Content.anchoredPosition = wanted;
            if (movementType == MovementType.Clamped) Clamp();
            UpdateScrollbars();
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (eventData == null || eventData.button != PointerEventData.InputButton.Left) return;
            if (m_Dragging && movementType != MovementType.Unrestricted) Clamp();
            m_Dragging = false;
        }

        private void Clamp()
        {
            if (!Bounds(out Rect view, out Rect content)) return;
            Vector2 offset = Offset(view, content);
            if (!horizontal) offset.x = 0f;
            if (!vertical) offset.y = 0f;
            MoveContent(offset);
        }

        protected override void OnDisable()
        {
            m_Dragging = false;
            base.OnDisable();
        }
    }
}
