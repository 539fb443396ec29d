// Stand-in for Unity's Rect: a 2D rectangle given by its corner (x, y) and its size.
namespace UnityEngine
{
    public struct Rect
    {
        float m_XMin;
        float m_YMin;
        float m_Width;
        float m_Height;

        public Rect(float x, float y, float width, float height)
        {
            m_XMin = x;
            m_YMin = y;
            m_Width = width;
            m_Height = height;
        }

        internal float x { get { return m_XMin; } }
        internal float y { get { return m_YMin; } }
        public float width { get { return m_Width; } }
        internal float height { get { return m_Height; } }

        /// <summary>
        /// True when the point's x and y (z is ignored) are inside: the lower edges count, the upper
        /// edges do not.
        /// </summary>
        public bool Contains(Vector3 point)
        {
            return point.x >= m_XMin && point.x < m_XMin + m_Width
                && point.y >= m_YMin && point.y < m_YMin + m_Height;
        }
    }
}
