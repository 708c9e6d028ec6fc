/*
 * Passes drags from this element to the ScrollRect two levels up and keeps this element selected
 * while dragging. UpScroll and DownScroll shift the parent container by a fixed 229 units. Start
 * must run before any of these, since it looks up both references.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace VELSALIO
{
    public class IVUITouchScroll : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler
    {
        ScrollRect _sr;
        RectTransform _container;
        float _value = 229;

        Vector2 m_velocity;

        void Start()
        {
            // Assumes the parent is the scrolled container and the grandparent holds the
            // ScrollRect.
            _sr = transform.parent.parent.GetComponent<ScrollRect>();
            _container = transform.parent.GetComponent<RectTransform>();
        }

        int _cnt;

        public void UpScroll()
        {
            _container.anchoredPosition -= new Vector2(0, _value);
        }

        public void DownScroll()
        {
            _container.anchoredPosition += new Vector2(0, _value);
        }

        /// <summary>
        /// This element handles drag events itself, so each one is forwarded for the ScrollRect to
        /// keep scrolling.
        /// </summary>
        public void OnBeginDrag(PointerEventData e)
        {
            _sr.OnBeginDrag(e);
            IVUtil.SetSelectedGameObject(gameObject);
        }

        public void OnDrag(PointerEventData e)
        {
            _sr.OnDrag(e);
            IVUtil.SetSelectedGameObject(gameObject);
        }

        public void OnEndDrag(PointerEventData e)
        {
            _sr.OnEndDrag(e);
            IVUtil.SetSelectedGameObject(gameObject);
        }
    }
}
