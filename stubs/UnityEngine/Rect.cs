// Engine stand-in: UnityEngine.Rect, a 2D rectangle given by position and size.
namespace UnityEngine
{
    public struct Rect
    {
        private float m_XMin;
        private float m_YMin;
        private float m_Width;
        private float m_Height;

        public Rect(float x, float y, float width, float height)
        {
            m_XMin = x;
            m_YMin = y;
            m_Width = width;
            m_Height = height;
        }

        public float x { get { return m_XMin; } set { m_XMin = value; } }
        public float y { get { return m_YMin; } set { m_YMin = value; } }
        public float width { get { return m_Width; } set { m_Width = value; } }
        public float height { get { return m_Height; } set { m_Height = value; } }

        public Vector2 position
        {
            get { return new Vector2(m_XMin, m_YMin); }
            set { m_XMin = value.x; m_YMin = value.y; }
        }

        public Vector2 size
        {
            get { return new Vector2(m_Width, m_Height); }
            set { m_Width = value.x; m_Height = value.y; }
        }

        // Setting min keeps max where it was; setting max keeps min.
        public Vector2 min
        {
            get { return new Vector2(m_XMin, m_YMin); }
            set
            {
                m_Width += m_XMin - value.x;
                m_Height += m_YMin - value.y;
                m_XMin = value.x;
                m_YMin = value.y;
            }
        }

        public Vector2 max
        {
            get { return new Vector2(m_XMin + m_Width, m_YMin + m_Height); }
            set
            {
                m_Width = value.x - m_XMin;
                m_Height = value.y - m_YMin;
            }
        }

        public override bool Equals(object other)
        {
            if (!(other is Rect)) return false;
            Rect r = (Rect)other;
            // Compares with ==, so a rect with a NaN field is unequal to itself, unlike Unity,
            // whose Equals compares each field with float.Equals.
            return m_XMin == r.m_XMin && m_YMin == r.m_YMin && m_Width == r.m_Width && m_Height == r.m_Height;
        }

        public override int GetHashCode() { return m_XMin.GetHashCode() ^ (m_Width.GetHashCode() << 2) ^ (m_YMin.GetHashCode() >> 2) ^ (m_Height.GetHashCode() >> 1); }

        public override string ToString() { return string.Format("(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", m_XMin, m_YMin, m_Width, m_Height); }
    }
}
