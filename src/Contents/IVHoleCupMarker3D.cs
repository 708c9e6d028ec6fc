/*
 * Each frame, moves the ConnectionLine object in world space so it appears at the screen position
 * of a UI marker, at the same distance from the main camera as this object. A coroutine started in
 * Start drives the update and skips frames while no main camera exists.
 */
using UnityEngine;
using System.Collections;
using VELSALIO.Model;
namespace Contents
{
    public class IVHoleCupMarker3D : MonoBehaviour
    {
        public Canvas _UICanvas;

        public RectTransform _holeCupMarkerUI;

        public GameObject ConnectionLine;

        SpriteRenderer _bodyRenderer;

        SpriteRenderer _connectionRenderer;

        private Vector2 _connectionPivot = new Vector2(0.5f, 0.0f);

        void Start()
        {
            _bodyRenderer = GetComponent<SpriteRenderer>();

            _connectionRenderer = ConnectionLine.GetComponent<SpriteRenderer>();


            StartCoroutine(CoUpdateMarkerUI());
        }
        IEnumerator CoUpdateMarkerUI()
        {
            Vector3 viewportPos = Vector3.zero;
            RectTransform canvasRect = _UICanvas.GetComponent<RectTransform>();
            // Runs for the lifetime of the component, yielding once per frame; when Camera.main is
            // null it only waits, so ProcessBody never runs without a camera.
            while (true)
            {
                if (Camera.main == null)
                {
                    yield return null;
                }

                else
                {
                    ProcessBody(viewportPos, canvasRect);

                    yield return null;
                }
            }
        }
        /// <summary>
        /// The marker's screen position is taken from its RectTransform. The distance in front of
        /// the camera is taken from this object's position.
        /// </summary>
        void ProcessBody(Vector3 viewportPos, RectTransform canvasRect)
        {
            // A screen-space overlay canvas needs a null camera for RectTransformUtility; other
            // render modes use the canvas's assigned camera.
            Camera uiCamera = _UICanvas.renderMode == RenderMode.ScreenSpaceOverlay ? null : _UICanvas.worldCamera;
            Vector3 screenPos = RectTransformUtility.WorldToScreenPoint(uiCamera, _holeCupMarkerUI.position);
            // Replacing z with this object's depth makes ScreenToWorldPoint return a point at that
            // distance rather than on the camera plane.
            screenPos.z = Camera.main.WorldToScreenPoint(transform.position).z;
            ConnectionLine.transform.position = Camera.main.ScreenToWorldPoint(screenPos);
        }
    }
}
