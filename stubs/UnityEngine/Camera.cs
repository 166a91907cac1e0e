// Stand-in for UnityEngine's Camera: viewport, perspective or orthographic projection, and the world/viewport/screen conversions.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2 }

    public class Camera : Behaviour
    {
        static readonly List<Camera> msEnabled = new List<Camera>();

        [SerializeField] float m_FieldOfView = 60f;
        [SerializeField] float m_NearClipPlane = 0.3f;
        [SerializeField] float m_FarClipPlane = 1000f;
        [SerializeField] bool m_Orthographic;
        [SerializeField] float m_OrthographicSize = 5f;
        [SerializeField] Rect m_Rect = new Rect(0f, 0f, 1f, 1f);

        Matrix4x4 mProjection;
        bool mCustomProjection;

        public float fieldOfView { get { return m_FieldOfView; } set { m_FieldOfView = value; } }
        public float nearClipPlane { get { return m_NearClipPlane; } set { m_NearClipPlane = value; } }
        public float farClipPlane { get { return m_FarClipPlane; } set { m_FarClipPlane = value; } }
        public bool orthographic { get { return m_Orthographic; } set { m_Orthographic = value; } }
        public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }
        public int cullingMask { get; set; } = -1;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        public bool useOcclusionCulling { get; set; } = true;

        /// <summary>The normalized viewport rect within the screen.</summary>
        public Rect rect { get { return m_Rect; } set { m_Rect = value; } }
        public Rect pixelRect { get { return new Rect(m_Rect.x * Screen.width, m_Rect.y * Screen.height, pixelWidth, pixelHeight); } }
        public int pixelWidth { get { return (int)(m_Rect.width * Screen.width); } }
        public int pixelHeight { get { return (int)(m_Rect.height * Screen.height); } }
        public float aspect { get { return pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f; } }

        /// <summary>The first enabled camera tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                foreach (Camera camera in msEnabled)
                {
                    if (camera.CompareTag("MainCamera"))
                        return camera;
                }
                return null;
            }
        }

        public static Camera[] allCameras { get { return msEnabled.ToArray(); } }

        void OnEnable() { msEnabled.Add(this); }
        void OnDisable() { msEnabled.Remove(this); }

        /// <summary>
        /// The set matrix, or else the one made from fieldOfView (or orthographicSize), aspect and the clip planes,
        /// mapping camera space (looking down -z) to clip space.
        /// </summary>
        public Matrix4x4 projectionMatrix
        {
            get
            {
                if (mCustomProjection)
                    return mProjection;
                Matrix4x4 m = new Matrix4x4();
                float near = m_NearClipPlane, far = m_FarClipPlane;
                if (m_Orthographic)
                {
                    m.m00 = 1f / (m_OrthographicSize * aspect);
                    m.m11 = 1f / m_OrthographicSize;
                    m.m22 = -2f / (far - near);
                    m.m23 = -(far + near) / (far - near);
                    m.m33 = 1f;
                }
                else
                {
                    float f = 1f / Mathf.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad);
                    m.m00 = f / aspect;
                    m.m11 = f;
                    m.m22 = -(far + near) / (far - near);
                    m.m23 = -2f * far * near / (far - near);
                    m.m32 = -1f;
                }
                return m;
            }
            set { mProjection = value; mCustomProjection = true; }
        }

        public void ResetProjectionMatrix() { mCustomProjection = false; }

        /// <summary>x, y in 0..1 across the camera's rect; z is the distance in front of the camera.</summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 c = WorldToCamera(position);
            Vector3 ndc = projectionMatrix.MultiplyPoint(c);
            return new Vector3((ndc.x + 1f) * 0.5f, (ndc.y + 1f) * 0.5f, -c.z);
        }

        /// <summary>Pixels from the screen's bottom-left corner; z is the distance in front of the camera.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            Rect pixels = pixelRect;
            return new Vector3(pixels.x + v.x * pixels.width, pixels.y + v.y * pixels.height, v.z);
        }

        /// <summary>The world point at viewport x, y and z units in front of the camera.</summary>
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector3 near, far;
            ViewportLine(position, out near, out far);
            // Points of one viewport x, y lie on a straight line in camera space; take the one at depth z.
            float t = (position.z + near.z) / (near.z - far.z);
            return CameraToWorld(near + (far - near) * t);
        }

        /// <summary>The ray from the near plane through the screen point.</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            Rect pixels = pixelRect;
            Vector3 viewport = new Vector3((position.x - pixels.x) / pixels.width, (position.y - pixels.y) / pixels.height, 0f);
            Vector3 near, far;
            ViewportLine(viewport, out near, out far);
            Vector3 origin = CameraToWorld(near);
            return new Ray(origin, (CameraToWorld(far) - origin).normalized);
        }

        /// <summary>The camera-space points on the near and far planes at the viewport point's x, y.</summary>
        void ViewportLine(Vector3 viewport, out Vector3 near, out Vector3 far)
        {
            Matrix4x4 inverse = projectionMatrix.inverse;
            float x = viewport.x * 2f - 1f, y = viewport.y * 2f - 1f;
            near = inverse.MultiplyPoint(new Vector3(x, y, -1f));
            far = inverse.MultiplyPoint(new Vector3(x, y, 1f));
        }

        /// <summary>Camera space: the transform's position and rotation (not its scale), with z pointing backwards.</summary>
        Vector3 WorldToCamera(Vector3 world)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (world - transform.position);
            return new Vector3(local.x, local.y, -local.z);
        }

        Vector3 CameraToWorld(Vector3 c)
        {
            return transform.position + transform.rotation * new Vector3(c.x, c.y, -c.z);
        }
    }
}
