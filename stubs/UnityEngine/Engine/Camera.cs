// Stand-in for Unity's UnityEngine.Camera and CameraClearFlags: keeps its settings and does Unity's
// world/viewport/screen point maths against Screen.width/height; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum CameraClearFlags
    {
        Skybox = 1,
        SolidColor = 2
    }

    public sealed class Camera : Behaviour
    {
        static readonly List<Camera> s_all = new List<Camera>();

        public Camera() { s_all.Add(this); }

        float? _aspect;

        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public int cullingMask { get; set; } = -1;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; } = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);
        public RenderTexture targetTexture { get; set; }
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

        // Main camera: the first enabled camera on an active object tagged "MainCamera".
        public static Camera main
        {
            get
            {
                Prune();
                foreach (Camera c in s_all)
                    if (c.isActiveAndEnabled && c.gameObject.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        static void Prune()
        {
            s_all.RemoveAll(c => c == null || c.gameObject == null);
        }

        // Pixel size of what the camera renders to: its target texture or the screen.
        int TargetWidth => targetTexture != null ? targetTexture.width : Screen.width;
        int TargetHeight => targetTexture != null ? targetTexture.height : Screen.height;

        public Rect pixelRect
        {
            get
            {
                Rect r = rect;
                float x0 = Mathf.Clamp01(r.x), y0 = Mathf.Clamp01(r.y);
                float x1 = Mathf.Clamp01(r.x + r.width), y1 = Mathf.Clamp01(r.y + r.height);
                return new Rect(x0 * TargetWidth, y0 * TargetHeight, (x1 - x0) * TargetWidth, (y1 - y0) * TargetHeight);
            }
            set
            {
                rect = new Rect(value.x / TargetWidth, value.y / TargetHeight, value.width / TargetWidth, value.height / TargetHeight);
            }
        }

        public float aspect
        {
            get
            {
                if (_aspect.HasValue) return _aspect.Value;
                Rect p = pixelRect;
                return p.height > 0f ? p.width / p.height : 1f;
            }
            set => _aspect = value;
        }

        /// <summary>
        /// The projection matrix is read-only here and is always rebuilt from the current settings.
        /// A Unity camera also accepts an assigned projection matrix and keeps it until
        /// ResetProjectionMatrix is called.
        /// </summary>
        public Matrix4x4 projectionMatrix
        {
            get
            {
                if (orthographic)
                {
                    float h = orthographicSize, w = orthographicSize * aspect;
                    return Matrix4x4.Ortho(-w, w, -h, h, nearClipPlane, farClipPlane);
                }
                return Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);
            }
        }

        // Unity's view matrix: the camera's world-to-local matrix with z negated (OpenGL convention).
        public Matrix4x4 worldToCameraMatrix => Matrix4x4.Scale(new Vector3(1f, 1f, -1f)) * transform.worldToLocalMatrix;

        public Matrix4x4 cameraToWorldMatrix => worldToCameraMatrix.inverse;

        // Camera-local point (x right, y up, z forward) of a world point, and back (the camera's scale is ignored).
        Vector3 ToLocal(Vector3 world) => Quaternion.Inverse(transform.rotation) * (world - transform.position);
        Vector3 ToWorld(Vector3 local) => transform.position + transform.rotation * local;

        float HalfHeightAt(float z) => orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * z;

        // Viewport coordinates (0..1 over the camera rect, z = distance along the view axis).
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 l = ToLocal(position);
            float hh = HalfHeightAt(l.z);
            float hw = hh * aspect;
            float nx = hw != 0f ? l.x / hw : 0f;
            float ny = hh != 0f ? l.y / hh : 0f;
            return new Vector3(nx * 0.5f + 0.5f, ny * 0.5f + 0.5f, l.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float z = position.z;
            float hh = HalfHeightAt(z);
            float hw = hh * aspect;
            Vector3 l = new Vector3((position.x * 2f - 1f) * hw, (position.y * 2f - 1f) * hh, z);
            return ToWorld(l);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            Rect p = pixelRect;
            return new Vector3(p.x + v.x * p.width, p.y + v.y * p.height, v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(ScreenToViewportPoint(position));
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect p = pixelRect;
            return new Vector3(p.width != 0f ? (position.x - p.x) / p.width : 0f,
                               p.height != 0f ? (position.y - p.y) / p.height : 0f, position.z);
        }
    }
}
