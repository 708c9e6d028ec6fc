// Stand-in for Unity's UnityEngine.RectTransform: a Transform with anchors, pivot and size, and RectTransformUtility.WorldToScreenPoint.
// The rectangle follows Unity's layout rule: size = (anchorMax - anchorMin) * parent size + sizeDelta, and
// anchoredPosition is the pivot's offset from the anchor point (the anchors interpolated by the pivot).
// localPosition is the one stored value; anchoredPosition is read from it and written into it.
namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        private Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        private Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        private Vector2 m_Pivot = new Vector2(0.5f, 0.5f);
        private Vector2 m_SizeDelta = new Vector2(100f, 100f);

        public Vector2 anchorMin
        {
            get => m_AnchorMin;
            set { var ap = anchoredPosition; m_AnchorMin = value; anchoredPosition = ap; }
        }

        public Vector2 anchorMax
        {
            get => m_AnchorMax;
            set { var ap = anchoredPosition; m_AnchorMax = value; anchoredPosition = ap; }
        }

        public Vector2 pivot
        {
            get => m_Pivot;
            set { var ap = anchoredPosition; m_Pivot = value; anchoredPosition = ap; }
        }

        public Vector2 sizeDelta
        {
            get => m_SizeDelta;
            set { var ap = anchoredPosition; m_SizeDelta = value; anchoredPosition = ap; hasChanged = true; }
        }

        public Vector2 anchoredPosition
        {
            get
            {
                Vector3 lp = localPosition;
                Vector2 a = AnchorReference();
                return new Vector2(lp.x - a.x, lp.y - a.y);
            }
            set
            {
                Vector2 a = AnchorReference();
                localPosition = new Vector3(a.x + value.x, a.y + value.y, localPosition.z);
            }
        }

        public Vector3 anchoredPosition3D
        {
            get { Vector2 ap = anchoredPosition; return new Vector3(ap.x, ap.y, localPosition.z); }
            set
            {
                Vector2 a = AnchorReference();
                localPosition = new Vector3(a.x + value.x, a.y + value.y, value.z);
            }
        }

        // The rectangle in this transform's own space: its origin is the pivot.
        public Rect rect
        {
            get
            {
                Vector2 size = Size();
                return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
            }
        }

        private Rect ParentRect()
        {
            var p = parent as RectTransform;
            return p != null ? p.rect : new Rect(0f, 0f, 0f, 0f);
        }

        private Vector2 Size()
        {
            Rect pr = ParentRect();
            return new Vector2((m_AnchorMax.x - m_AnchorMin.x) * pr.width + m_SizeDelta.x,
                               (m_AnchorMax.y - m_AnchorMin.y) * pr.height + m_SizeDelta.y);
        }

        // The anchor point in the parent's space: the anchors interpolated by the pivot.
        private Vector2 AnchorReference()
        {
            Rect pr = ParentRect();
            float ax = m_AnchorMin.x + (m_AnchorMax.x - m_AnchorMin.x) * m_Pivot.x;
            float ay = m_AnchorMin.y + (m_AnchorMax.y - m_AnchorMin.y) * m_Pivot.y;
            return new Vector2(pr.x + ax * pr.width, pr.y + ay * pr.height);
        }
    }

    // A world point on the screen: through the camera, or with no camera (an overlay canvas) the point's x and y.
    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            return cam == null ? new Vector2(worldPoint.x, worldPoint.y) : (Vector2)cam.WorldToScreenPoint(worldPoint);
        }
    }
}
