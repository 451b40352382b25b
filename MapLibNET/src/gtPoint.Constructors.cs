using System;
using System.Runtime.InteropServices;

namespace MapLibNET
{
    internal partial class gtPoint : gtObject
    {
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
                    __dtor();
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
                    __dtor();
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
                    __dtor();
            }
        }
    }
}
