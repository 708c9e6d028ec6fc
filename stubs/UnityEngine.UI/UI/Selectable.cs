// Stand-in for Unity's UnityEngine.UI.Selectable: the base of every control that can be selected and navigated.
// interactable (and any parent CanvasGroup's interactable) gates the control; OnMove follows the Navigation: the
// explicit neighbour, or in Automatic/Horizontal/Vertical mode the nearest interactable Selectable lying in the move's
// direction. Visual transitions are not drawn.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour,
        IMoveHandler, IPointerDownHandler, ISelectHandler, IDeselectHandler
    {
        private static readonly List<Selectable> s_Selectables = new List<Selectable>();

        private Navigation m_Navigation = Navigation.defaultNavigation;
        private bool m_Interactable = true;

        public Navigation navigation
        {
            get => m_Navigation;
            set => m_Navigation = value;
        }

        public bool interactable
        {
            get => m_Interactable;
            set
            {
                if (m_Interactable == value) return;
                m_Interactable = value;
                // A control made non-interactable gives up the selection.
                var es = EventSystem.current;
                if (!m_Interactable && es != null && es.currentSelectedGameObject == gameObject)
                    es.SetSelectedGameObject(null);
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (!s_Selectables.Contains(this)) s_Selectables.Add(this);
        }

        protected override void OnDisable()
        {
            s_Selectables.Remove(this);
            base.OnDisable();
        }

        public virtual bool IsInteractable() => m_Interactable && GroupsAllowInteraction();

        // An enabled CanvasGroup on this object or a parent with interactable off blocks the control.
        private bool GroupsAllowInteraction()
        {
            // Unlike Unity, the walk does not stop at a CanvasGroup with ignoreParentGroups, so a
            // non-interactable group above it still blocks here; Unity also caches this result
            // when groups change instead of checking on each call.
            for (Transform t = transform; t != null; t = t.parent)
            {
                var group = t.GetComponent<CanvasGroup>();
                if (group == null || !group.enabled) continue;
                if (!group.interactable) return false;
            }
            return true;
        }

        public virtual void OnMove(AxisEventData eventData)
        {
            switch (eventData.moveDir)
            {
                case MoveDirection.Left: Navigate(eventData, FindSelectableOnLeft()); break;
                case MoveDirection.Right: Navigate(eventData, FindSelectableOnRight()); break;
                case MoveDirection.Up: Navigate(eventData, FindSelectableOnUp()); break;
                case MoveDirection.Down: Navigate(eventData, FindSelectableOnDown()); break;
            }
        }

        private void Navigate(AxisEventData eventData, Selectable target)
        {
            if (target != null && target.IsActive())
                eventData.selectedObject = target.gameObject;
        }

        public virtual Selectable FindSelectableOnLeft()
        {
            if (m_Navigation.mode == Navigation.Mode.Explicit) return m_Navigation.selectOnLeft;
            if ((m_Navigation.mode & Navigation.Mode.Horizontal) != 0) return FindSelectable(transform.rotation * Vector3.left);
            return null;
        }

        public virtual Selectable FindSelectableOnRight()
        {
            if (m_Navigation.mode == Navigation.Mode.Explicit) return m_Navigation.selectOnRight;
            if ((m_Navigation.mode & Navigation.Mode.Horizontal) != 0) return FindSelectable(transform.rotation * Vector3.right);
            return null;
        }

        public virtual Selectable FindSelectableOnUp()
        {
            if (m_Navigation.mode == Navigation.Mode.Explicit) return m_Navigation.selectOnUp;
            if ((m_Navigation.mode & Navigation.Mode.Vertical) != 0) return FindSelectable(transform.rotation * Vector3.up);
            return null;
        }

        public virtual Selectable FindSelectableOnDown()
        {
            if (m_Navigation.mode == Navigation.Mode.Explicit) return m_Navigation.selectOnDown;
            if ((m_Navigation.mode & Navigation.Mode.Vertical) != 0) return FindSelectable(transform.rotation * Vector3.down);
            return null;
        }

        // The interactable, navigable Selectable in world direction dir from this one's centre that scores best:
        // nearly straight ahead and near (the component along dir divided by the squared distance).
        public Selectable FindSelectable(Vector3 dir)
        {
            dir = dir.normalized;
            // The search starts from this control's centre, where Unity starts from the point on
            // its rect edge facing the move, so near or overlapping neighbours can score
            // differently.
            Vector3 origin = Centre(this);
            Selectable best = null;
            float bestScore = 0f;
            foreach (var s in s_Selectables)
            {
                if (s == this || s == null || !s.IsActive()) continue;
                if (!s.IsInteractable() || s.navigation.mode == Navigation.Mode.None) continue;
                Vector3 v = Centre(s) - origin;
                float along = Vector3.Dot(dir, v);
                if (along <= 0f) continue;
                float score = along / v.sqrMagnitude;
                if (score > bestScore)
                {
                    bestScore = score;
                    best = s;
                }
            }
            return best;
        }

        private static Vector3 Centre(Selectable s)
        {
            var rt = s.transform as RectTransform;
            if (rt == null) return s.transform.position;
            Rect r = rt.rect;
            return rt.TransformPoint(new Vector3(r.x + r.width * 0.5f, r.y + r.height * 0.5f, 0f));
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            // A null eventData passes here and can still select, where Unity reads its button
            // directly and would throw.
            if (eventData != null && eventData.button != PointerEventData.InputButton.Left) return;
            var es = EventSystem.current;
            if (IsInteractable() && m_Navigation.mode != Navigation.Mode.None && es != null)
                es.SetSelectedGameObject(gameObject, eventData);
        }

        public virtual void OnSelect(BaseEventData eventData) { }
        public virtual void OnDeselect(BaseEventData eventData) { }
    }
}
