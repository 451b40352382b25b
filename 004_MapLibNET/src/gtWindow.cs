using System;
using System.Runtime.InteropServices;

namespace MapLibNET
{
    internal partial class gtWindow : gtObject
    {
        public gtWindow(int left, int top, int width, int height)
        {
            bool fin_called = false;
            try
            {
                this.m_left = left;
                this.m_top = top;
                this.m_width = width;
                this.m_height = height;
                fin_called = true;
            }
            finally
            {
                if (!fin_called)
                    __dtor();
            }
        }
        public gtWindow()
        {
            bool fin_called = false;
            try
            {
                this.m_height = 0;
                this.m_width = 0;
                this.m_top = 0;
                this.m_left = 0;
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
