// Stand-in for Unity's Camera and Screen. Camera keeps a perspective projection (vertical field of view,
// near and far planes) and projects with it from its transform's position and rotation (scale is ignored,
// as Unity's view matrix ignores it): it looks along its transform's forward (+z); screen (0,0) is the
// bottom-left corner and (Screen.width, Screen.height) the top-right; aspect = Screen.width / Screen.height.
// There is no rendering. Screen keeps the window's size, 1280x720 unless the host sets it.
using System;
using System.Linq;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        [SerializeField] float m_FieldOfView = 60f;
        [SerializeField] float m_NearClipPlane = 0.3f;
        [SerializeField] float m_FarClipPlane = 1000f;

        /// <summary>The vertical field of view in degrees. The accessors are for the host (a scene would set it).</summary>
        public float fieldOfView
        {
            get { return m_FieldOfView; }
            set { m_FieldOfView = value; }
        }

        /// <summary>Host-side accessors, as a scene would set them.</summary>
        public float nearClipPlane
        {
            get { return m_NearClipPlane; }
            set { m_NearClipPlane = value; }
        }

        /// <summary>Host-side accessors, as a scene would set them.</summary>
        public float farClipPlane
        {
            get { return m_FarClipPlane; }
            set { m_FarClipPlane = value; }
        }

        /// <summary>The first enabled camera on an active object tagged "MainCamera", or null.</summary>
        public static Camera main
        {
            get { return FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.gameObject.tag == "MainCamera"); }
        }

        float TanHalfFov { get { return (float)Math.Tan(m_FieldOfView * 0.5f * Math.PI / 180.0); } }
        static float Aspect { get { return Screen.height == 0 ? 1f : (float)Screen.width / Screen.height; } }

        /// <summary>The camera-space direction (z = 1) through a screen pixel.</summary>
        Vector3 ViewDirection(Vector3 screen)
        {
            float ndcX = Screen.width == 0 ? 0f : screen.x / Screen.width * 2f - 1f;
            float ndcY = Screen.height == 0 ? 0f : screen.y / Screen.height * 2f - 1f;
            float tan = TanHalfFov;
            return new Vector3(ndcX * tan * Aspect, ndcY * tan, 1f);
        }

        /// <summary>The ray from the near plane through the screen pixel (z ignored), as Unity's.</summary>
        public Ray ScreenPointToRay(Vector3 pos)
        {
            var t = transform;
            Vector3 view = ViewDirection(pos);
            Vector3 origin = t.position + t.rotation * (view * m_NearClipPlane);
            return new Ray(origin, t.rotation * view);
        }

        /// <summary>The world point at the screen pixel (x, y), z world units in front of the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var t = transform;
            return t.position + t.rotation * (ViewDirection(position) * position.z);
        }

        /// <summary>The screen pixel of a world point; z is its depth in world units in front of the camera.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var t = transform;
            Vector3 view = Quaternion.Inverse(t.rotation) * (position - t.position);
            float depth = view.z;
            if (Mathf.Abs(depth) < 1e-7f) depth = depth < 0f ? -1e-7f : 1e-7f;
            float tan = TanHalfFov;
            float ndcX = view.x / (depth * tan * Aspect);
            float ndcY = view.y / (depth * tan);
            return new Vector3((ndcX + 1f) * 0.5f * Screen.width, (ndcY + 1f) * 0.5f * Screen.height, view.z);
        }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 720;

        /// <summary>Host-side (Unity's player call): the window's size in pixels, at once; fullscreen is ignored.</summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            if (width <= 0 || height <= 0) throw new ArgumentException("The screen's size must be positive");
            Screen.width = width;
            Screen.height = height;
        }
    }
}
