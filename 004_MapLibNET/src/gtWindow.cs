using System;
using System.Runtime.InteropServices;

namespace MapLibNET
{
    internal class gtWindow : gtObject
    {
        private int m_left;
        private int m_top;
        private int m_width;
        private int m_height;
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
                    om();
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
                    om();
            }
        }
        public void SetLeft(int left)
        {
            m_left = left;
        }
        public void SetTop(int top)
        {
            m_top = top;
        }
        public void SetWidth(int width)
        {
            m_width = width;
        }
        public void SetHeight(int height)
        {
            m_height = height;
        }
        public int GetLeft()
        {
            return m_left;
        }
        public int GetTop()
        {
            return m_top;
        }
        public int GetWidth()
        {
            return m_width;
        }
        public int GetHeight()
        {
            return m_height;
        }
        public int GetRight()
        {
            return m_width + m_left - 1;
        }
        public int GetBottom()
        {
            return m_height + m_top - 1;
        }
        public void SetBounds(int left, int top, int width, int height)
        {
            m_left = left;
            m_top = top;
            m_width = width;
            m_height = height;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Compare(gtWindow other)
        {
            bool equal = false;

            if (other != null)
            {
                equal = this.m_left == other.m_left && this.m_top == other.m_top && this.m_width == other.m_width && this.m_height == other.m_height;
            }
            return equal;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Overlaps(gtWindow other)
        {
            return this.m_left <= other.m_left + other.m_width - 1 && other.m_left <= this.m_left + this.m_width - 1 && this.m_top <= other.m_top + other.m_height - 1 && other.m_top <= this.m_top + this.m_height - 1;
        }
        public void SetInside(gtWindow frame)
        {
            int top;
            int frameTop;
            int left;
            int frameLeft;

            frameLeft = frame.m_left;
            left = this.m_left;
            if (left < frameLeft)
            {
                m_width = left - frameLeft + m_width;
                m_left = frameLeft;
            }
            frameTop = frame.m_top;
            top = this.m_top;
            if (top < frameTop)
            {
                m_height = top - frameTop + m_height;
                m_top = frameTop;
            }
            if (m_left + m_width - 1 > frame.m_left + frame.m_width - 1)
            {
                m_width = frame.m_left - m_left + frame.m_width;
            }
            if (m_top + m_height - 1 > frame.m_top + frame.m_height - 1)
            {
                m_height = frame.m_top - m_top + frame.m_height;
            }
        }
        public void Destroy()
        {
            System.GC.SuppressFinalize(this);
            this.Finalize();
        }
    }
}
