/*
 * Base behaviour for popups: Open registers the object with IVUtil, may schedule an automatic
 * close and defers selecting a first UI element; Close unregisters it, runs the accumulated
 * callbacks, then destroys the object.
 */
using VELSALIO;
using System;
using System.Collections;
using UnityEngine;

namespace VELSALIO
{
    public class IVBasePopup : MonoBehaviour
    {
        public GameObject m_firstSelectedObject = default;

        /// <summary>
        /// Zero or anything up to 0.1 seconds disables the automatic close in Update.
        /// </summary>
        private float m_CloseDuration = 0;
        private float m_OpenTime = 0;

        private Action m_OnFinish = null;

        public virtual void Open(float duration = 0)
        {
            m_OpenTime = Time.time;
            m_CloseDuration = duration;

            IVUtil.AddPopup(gameObject);

            if (m_firstSelectedObject)
            {
                StartCoroutine(CoSelectObject());
            }
        }

        public virtual void Update()
        {
            // Example: Open(3) at Time.time 10 closes on the first frame after 13; the duration is
            // zeroed first so Close runs once.
            if (m_CloseDuration > 0.1f && ((Time.time - m_OpenTime) > m_CloseDuration))
            {
                m_CloseDuration = 0;
                Close();
            }
        }

        public virtual void SetCallback(Action callback = null)
        {
            // Uses += so each call adds another listener rather than replacing earlier ones.
            m_OnFinish += callback;
        }


        public virtual void Close()
        {
            // Unity's equality reports destroyed objects as null, skipping them here.
            if (this != null && gameObject != null)
            {
                IVUtil.RemovePopup(gameObject);
            }

            OnClosed();

            if (this != null && gameObject != null)
            {
                StartCoroutine(RunPopupDestroy());
            }
        }

        protected virtual void OnClosed()
        {
            if (m_OnFinish != null)
            {
                m_OnFinish();
            }
        }

        IEnumerator RunPopupDestroy()
        {
            Destroy(gameObject);
            yield return null;
        }

        private IEnumerator CoSelectObject()
        {
            yield return IVUtil.YieldInstructionCache.WaitForEndOfFrame;
            IVUtil.SetSelectedGameObject(m_firstSelectedObject);
        }
    }

}
