// Stand-in for Unity's Plane: a plane given by its unit normal and its distance from the origin.
namespace UnityEngine
{
    public struct Plane
    {
        Vector3 m_Normal;
        float m_Distance;

        /// <summary>The plane through the three points; its normal is normalize(cross(b - a, c - a)).</summary>
        public Plane(Vector3 a, Vector3 b, Vector3 c)
        {
            m_Normal = Vector3.Normalize(Vector3.Cross(b - a, c - a));
            m_Distance = -Vector3.Dot(m_Normal, a);
        }

        internal Vector3 normal { get { return m_Normal; } }
        internal float distance { get { return m_Distance; } }

        /// <summary>
        /// Where the ray meets the plane: true with enter the distance along the ray when it hits in
        /// front of its origin; false with enter 0 when the ray is parallel; false with a negative
        /// enter when the plane is behind the ray.
        /// </summary>
        public bool Raycast(Ray ray, out float enter)
        {
            float vdot = Vector3.Dot(ray.direction, m_Normal);
            float ndot = -Vector3.Dot(ray.origin, m_Normal) - m_Distance;
            if (Mathf.Approximately(vdot, 0f))
            {
                enter = 0f;
                return false;
            }
            enter = ndot / vdot;
            return enter > 0f;
        }
    }
}
