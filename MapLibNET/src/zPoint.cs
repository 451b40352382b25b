/*
 * Public point type that delegates its coordinates to a wrapped gtPoint.
 */
namespace MapLibNET
{
    public partial class zPoint
    {
        private gtPoint m_gtPoint = null;

        /// <summary>
        /// Keeps the given point itself, with no copy and no added reference, so changes made here
        /// are seen by every other holder of that gtPoint.
        /// </summary>
        internal zPoint(gtPoint pt)
        {
            m_gtPoint = pt;
        }

        public zPoint(int X, int Y)
        {
            m_gtPoint = new gtPoint(X, Y);
        }

        public int Y
        {
            get
            {
                return m_gtPoint.GetY();
            }

            set
            {
                // Writes straight into the wrapped gtPoint.
                m_gtPoint.SetY(value);
            }
        }

        public double DoubleX
        {
            get
            {
                return m_gtPoint.GetDoubleX();
            }
        }

        public double DoubleY
        {
            get
            {
                return m_gtPoint.GetDoubleY();
            }
        }

        internal gtPoint GetGtPoint()
        {
            return m_gtPoint;
        }

        /// <summary>
        /// Replaces the wrapped point without releasing the previous one.
        /// </summary>
        internal void SetGtPoint(gtPoint pt)
        {
            m_gtPoint = pt;
        }
    }
}
