// Engine stand-in: Camera keeps its settings and draws nothing; its projections are a plain perspective
// (fieldOfView, the screen's aspect, near 0.3, far 1000) looking along the transform's forward axis.
using System;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        /// <summary>
        /// Both clip planes are fixed here, whereas Unity exposes nearClipPlane and farClipPlane as
        /// settable camera properties.
        /// </summary>
        private const float Near = 0.3f, Far = 1000f;
        [SerializeField] private CameraClearFlags m_ClearFlags = CameraClearFlags.Skybox;
        [SerializeField] private int m_CullingMask = -1;
        [SerializeField] private float m_Depth;
        [SerializeField] private DepthTextureMode m_DepthTextureMode;
        [SerializeField] private float m_FieldOfView = 60f;

        public CameraClearFlags clearFlags { get { return m_ClearFlags; } set { m_ClearFlags = value; } }
        public int cullingMask { get { return m_CullingMask; } set { m_CullingMask = value; } }
        public float depth { get { return m_Depth; } set { m_Depth = value; } }
        public DepthTextureMode depthTextureMode { get { return m_DepthTextureMode; } set { m_DepthTextureMode = value; } }
        public float fieldOfView { get { return m_FieldOfView; } set { m_FieldOfView = value; } }

        /// <summary>The first enabled camera tagged MainCamera on an active object.</summary>
        public static Camera main
        {
            get
            {
                foreach (var go in EngineHost.AllGameObjects())
                    if (go.activeInHierarchy && go.CompareTag("MainCamera"))
                        foreach (var c in go.m_Components)
                            if (c is Camera cam && cam.enabled && cam) return cam;
                return null;
            }
        }

        // Copies the settings, the transform's place and the layer of the other camera.
        public void CopyFrom(Camera other)
        {
            m_ClearFlags = other.m_ClearFlags;
            m_CullingMask = other.m_CullingMask;
            m_Depth = other.m_Depth;
            m_DepthTextureMode = other.m_DepthTextureMode;
            m_FieldOfView = other.m_FieldOfView;
            transform.position = other.transform.position;
            transform.rotation = other.transform.rotation;
            gameObject.layer = other.gameObject.layer;
        }

        /// <summary>
        /// The aspect always follows the screen here; Unity's Camera.aspect starts from the
        /// screen's ratio but can also be set.
        /// </summary>
        private static float Aspect { get { return (float)Screen.width / Screen.height; } }
        private float TanHalfFov { get { return (float)Math.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad); } }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var v = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float h = 2f * TanHalfFov * v.z;
            return new Vector3(0.5f + v.x / (h * Aspect), 0.5f + v.y / h, v.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float h = 2f * TanHalfFov * position.z;
            var v = new Vector3((position.x - 0.5f) * h * Aspect, (position.y - 0.5f) * h, position.z);
            return transform.position + transform.rotation * v;
        }

        /// <summary>
        /// Screen points span the whole screen here, while Unity maps them through the camera's
        /// pixel rectangle.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var v = WorldToViewportPoint(position);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(new Vector3(position.x / Screen.width, position.y / Screen.height, position.z));
        }

        public Ray ScreenPointToRay(Vector3 pos)
        {
            var onNear = ScreenToWorldPoint(new Vector3(pos.x, pos.y, Near));
            return new Ray(onNear, onNear - transform.position);
        }

        // Left, right, bottom, top, near and far, their normals pointing inwards.
        internal Plane[] FrustumPlanes()
        {
            float tv = TanHalfFov, th = tv * Aspect;
            Quaternion r = transform.rotation;
            Vector3 p = transform.position, f = r * new Vector3(0f, 0f, 1f);
            return new[]
            {
                new Plane(r * new Vector3(1f, 0f, th), p), new Plane(r * new Vector3(-1f, 0f, th), p),
                new Plane(r * new Vector3(0f, 1f, tv), p), new Plane(r * new Vector3(0f, -1f, tv), p),
                new Plane(f, p + f * Near), new Plane(-f, p + f * Far),
            };
        }
    }

    public enum CameraClearFlags
    {
        Skybox = 1,
        SolidColor = 2,
        Depth = 3,
        Nothing = 4,
    }

    [Flags]
    public enum DepthTextureMode
    {
        None = 0,
        Depth = 1,
        DepthNormals = 2,
    }

    public static class GeometryUtility
    {
        public static Plane[] CalculateFrustumPlanes(Camera camera)
        {
            return camera.FrustumPlanes();
        }

        // False when the box lies wholly behind one of the planes.
        public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
        {
            Vector3 c = bounds.center, e = bounds.extents;
            foreach (var p in planes)
            {
                var n = p.normal;
                float reach = e.x * Mathf.Abs(n.x) + e.y * Mathf.Abs(n.y) + e.z * Mathf.Abs(n.z);
                if (Vector3.Dot(n, c) + p.distance + reach < 0f) return false;
            }
            return true;
        }
    }
}
