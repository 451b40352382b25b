using System;
using System.Runtime.InteropServices;

namespace MapLibNET
{
    internal class gtPoint : gtObject
    {
        private double m_dblX;
        private double m_dblY;
        public gtPoint(double x, double y)
        {
            bool fin_called = false;
            try
            {
                this.m_dblX = x;
                this.m_dblY = y;
                fin_called = true;
            }
            finally
            {
                if (!fin_called)
                    om();
            }
        }
        public gtPoint(int x, int y)
        {
            bool fin_called = false;
            try
            {
                this.m_dblX = x;
                this.m_dblY = y;
                fin_called = true;
            }
            finally
            {
                if (!fin_called)
                    om();
            }
        }
        public gtPoint()
        {
            bool fin_called = false;
            try
            {
                this.m_dblX = 0.0;
                this.m_dblY = 0.0;
                fin_called = true;
            }
            finally
            {
                if (!fin_called)
                    om();
            }
        }
        public int GetX()
        {
            return (int)(m_dblX);
        }
        public int GetY()
        {
            return (int)(m_dblY);
        }
        public void SetX(int x)
        {
            m_dblX = x;
        }
        public void SetY(int y)
        {
            m_dblY = y;
        }
        public double GetDoubleX()
        {
            return m_dblX;
        }
        public double GetDoubleY()
        {
            return m_dblY;
        }
        public void SetDoubleX(int x)
        {
            m_dblX = x;
        }
        public void SetDoubleY(int y)
        {
            m_dblY = y;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Compare(gtPoint v)
        {
            return this.m_dblX == v.m_dblX && this.m_dblY == v.m_dblY;
        }
        public void Destroy()
        {
            System.GC.SuppressFinalize(this);
            this.Finalize();
        }
    }
}
