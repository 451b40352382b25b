/*
 * Builds windows from explicit bounds and trims a rectangle to a frame anchored at 0, 0. Clip
 * wraps the bounds in a window, fits it inside a temporary frame window with SetInside, then
 * releases the frame and returns the window.
 */
using System;
using System.Runtime.InteropServices;

namespace MapLibNET
{
    internal partial class gtWindow : gtObject
    {
        public gtWindow(int left, int top, int width, int height)
        {
            // If an assignment throws, the finally block runs __dtor before the exception leaves
            // the constructor.
            bool ctor_completed = false;
            try
            {
                this.m_left = left;
                this.m_top = top;
                this.m_width = width;
                this.m_height = height;
                ctor_completed = true;
            }
            finally
            {
                if (!ctor_completed)
                    __dtor();
            }
        }
        public gtWindow()
        {
            bool ctor_completed = false;
            try
            {
                this.m_height = 0;
                this.m_width = 0;
                this.m_top = 0;
                this.m_left = 0;
                ctor_completed = true;
            }
            finally
            {
                if (!ctor_completed)
                    __dtor();
            }
        }
        /// <summary>
        /// A new window left, top, width, height trimmed to a frame of frame_width x frame_height
        /// at 0, 0; all four -1 give the whole frame.
        /// </summary>
        public static gtWindow Clip(int left, int top, int width, int height, int frame_width, int frame_height)
        {
            // Only the exact all -1 sentinel selects the whole frame; other negative values are
            // clipped as given.
            if (left == -1 && top == -1 && width == -1 && height == -1)
            {
                left = 0;
                top = 0;
                width = frame_width;
                height = frame_height;
            }
            // For example, (-5, 10, 30, 50) in a 20 by 40 frame becomes left 0, top 10, width 20,
            // height 30.
            gtWindow window = new gtWindow(left, top, width, height);
            gtWindow frame = new gtWindow(0, 0, frame_width, frame_height);
            window.SetInside(frame);
            // While the runtime is shutting down, the frame is not released.
            if (!System.Environment.HasShutdownStarted && frame.ReleaseObject() == 0)
                frame.__dtor();
            return window;
        }
    }
}
