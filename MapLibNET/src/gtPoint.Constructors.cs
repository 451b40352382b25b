/*
 * Builds a point from doubles, from ints, or at the origin, always storing both coordinates as
 * doubles. Each constructor sets ctor_completed only after its assignments, so if one throws, the
 * finally block calls __dtor, which suppresses finalization.
 */
using System;
using System.Runtime.InteropServices;

namespace MapLibNET
{
    internal partial class gtPoint : gtObject
    {
        public gtPoint(double x, double y)
        {
            bool ctor_completed = false;
            try
            {
                this.m_dblX = x;
                this.m_dblY = y;
                ctor_completed = true;
            }
            finally
            {
                if (!ctor_completed)
                    __dtor();
            }
        }
        public gtPoint(int x, int y)
        {
            bool ctor_completed = false;
            try
            {
                // Every int converts exactly to double, so GetX and GetY return these values
                // unchanged.
                this.m_dblX = x;
                this.m_dblY = y;
                ctor_completed = true;
            }
            finally
            {
                if (!ctor_completed)
                    __dtor();
            }
        }
        public gtPoint()
        {
            bool ctor_completed = false;
            try
            {
                this.m_dblX = 0.0;
                this.m_dblY = 0.0;
                ctor_completed = true;
            }
            finally
            {
                if (!ctor_completed)
                    __dtor();
            }
        }
    }
}
