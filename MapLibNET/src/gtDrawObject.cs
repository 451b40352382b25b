/*
 * Holds the placement, style and transform state of an object drawn on a map, and works out its
 * on-screen box from a point plus alignment, offset and size. A geographic position is turned into
 * a map point through the map; setting a point directly skips that step. Pen, brush, point,
 * position and the cached segment window are reference-counted: setters take a reference on the
 * new object before releasing the old one. Geometry setters drop the cached segment window and
 * mark the object dirty, and most public methods first clear the error left by the previous call.
 */
using System;
using System.Runtime.InteropServices;

namespace MapLibNET
{
    internal partial class gtDrawObject : gtObject
    {
        /// <summary>
        /// Map used to turn positions into points; while it is null, SetPosition changes nothing
        /// and OverlapsSegWin answers false.
        /// </summary>
        protected gtMap m_map;
        protected gtPen m_pen;
        protected gtBrush m_brush;
        protected Boolean m_bAbortDraw;
        private gtCriticalSection m_abortLock;
        private gtCriticalSection m_positionLock;

        /// <summary>
        /// Object kind fixed by m_init and returned by GetType, which hides object.GetType for
        /// callers holding this class type.
        /// </summary>
        private Int32 m_type;
        private Int32 m_offset_x;
        private Int32 m_offset_y;
        private Int32 m_align_x;
        private Int32 m_align_y;
        private Int32 m_width;
        private Int32 m_height;
        private Int32 m_left;
        private Int32 m_top;

        /// <summary>
        /// Anchor point that alignment and offsets are measured from; m_init creates it, so the
        /// getters read it without a null check.
        /// </summary>
        private gtPoint m_point;
        /// <summary>
        /// Last geographic position given to SetPosition; it is kept so MapRescaled can project it
        /// again.
        /// </summary>
        private gtPosition m_position;

        /// <summary>
        /// Cached segment window. The point, position, offset, alignment, size, left and top
        /// setters release it and set it to null; zoom and rotation do not.
        /// </summary>
        private gtWindow m_seg_win;

        private Double m_zoom;
        private Double m_rotation_deg;
        /// <summary>
        /// Negated radian form of m_rotation_deg, narrowed to Single; it is what SetRotationDeg
        /// compares to decide on dirtiness.
        /// </summary>
        private Single m_rotation_rads;

        private Int32 m_last_pen_mod_cnt;
        private Int32 m_last_brush_mod_cnt;
        /// <summary>
        /// Reset to 0 by SetPosition and checked through m_check_position_mod in GetLeft and
        /// GetTop.
        /// </summary>
        private Int32 m_last_position_mod_count;
        private Boolean m_check_position_mod_called;

        /// <summary>
        /// When true, GetLeft and GetTop return m_left and m_top as stored instead of deriving them
        /// from the point.
        /// </summary>
        private Boolean m_custom_object;

        protected Boolean m_dirty;
        public Int32 GetType()
        {
            return m_type;
        }

        /// <summary>
        /// Projects the stored position again, so the same place lands on the map's new pixel; the
        /// object is marked dirty only if the point moved. Passing m_position back to SetPosition
        /// is safe because SetPosition adds the new reference before releasing the old.
        /// </summary>
        public virtual void MapRescaled()
        {
            if (m_err_num != 0)
	        {
                m_clear_err0();
	        }

            SetPosition(m_position);
        }

        /// <summary>
        /// If ToPoint returns null, the old point is kept and dirty is not set. The position is
        /// still replaced. The segment window is dropped in either case.
        /// </summary>
        public virtual void SetPosition(gtPosition pos)
		{
            if (m_err_num != 0)
	        {
                m_clear_err0();
	        }
            EnterLock();
            if (m_map != null)
            {
                Int32 orgx = m_point.GetX();
                Int32 orgy = m_point.GetY();

                // Releasing only while the runtime is not shutting down; during shutdown the old
                // object is just overwritten by the assignment further down.
                if (m_seg_win != null && !Environment.HasShutdownStarted)
                {
                    if (m_seg_win.ReleaseObject() == 0) { m_seg_win.__dtor(); }
                    m_seg_win = null;
                }

                gtPoint pt = m_map.ToPoint(pos);
                if (pt != null)
                {
                    if (m_point != null && !Environment.HasShutdownStarted)
                    {
                        if (m_point.ReleaseObject() == 0) { m_point.__dtor(); }
                        m_point = null;
                    }

                    m_point = pt;
                }

                if (orgx != m_point.GetX() || orgy != m_point.GetY())
                {
                    SetDirty(true);
                }

                // The reference is taken before the old position is released. If pos is already
                // m_position, its count can't reach zero in between and the object survives.
                if (pos != null) { pos.AddReference(); }
                if (m_position != null && !Environment.HasShutdownStarted)
                {
                    if (m_position.ReleaseObject() == 0) { m_position.__dtor(); }
                    m_position = null;
                }
                m_position = pos;

                m_last_position_mod_count = 0; // force a position update when drawing if required
            }
            ExitLock();
        }

        /// <summary>
        /// Clears the error and then defers entirely to SetPosition, which takes the lock itself.
        /// </summary>
        public virtual void ThreadSetPosition(gtPosition pos)
		{
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            SetPosition(pos);
        }

        /// <summary>
        /// The caller gets its own reference to the position, to be released with ReleaseObject;
        /// null when none has been set.
        /// </summary>
        public gtPosition GetPosition ()
		{
            if (m_err_num != 0)
			{
                m_clear_err0();
			}
            if (m_position != null) { m_position.AddReference(); }
            return m_position;
        }

        /// <summary>
        /// Mutates the shared point in place. Like the gtPoint overload, it drops the cached
        /// m_seg_win.
        /// </summary>
        public void SetPoint (Int32 x, Int32 y)
		{
            if (m_err_num != 0)
			{
                m_clear_err0();
			}
            // Nothing happens when x and y are unchanged: the object is not marked dirty and the
            // segment window is kept.
            EnterLock();
            if (m_point.GetX() != x || m_point.GetY() != y)
			{
                SetDirty(true);

                m_point.SetX(x);
                m_point.SetY(y);

                if (m_seg_win != null && !Environment.HasShutdownStarted)
                {
                    if (m_seg_win.ReleaseObject() == 0) { m_seg_win.__dtor(); }
                    m_seg_win = null;
                }
            }
            ExitLock();
        }

        /// <summary>
        /// A null point is ignored without setting an error. Otherwise the segment window is always
        /// dropped, but dirty is set only when the coordinates differ.
        /// </summary>
        public void SetPoint (gtPoint pt)
		{
            if (m_err_num != 0)
			{
                m_clear_err0();
			}
            EnterLock();
            if (pt != null)
			{
                Int32 orgy = m_point.GetY();
                Int32 orgx = m_point.GetX();

                // The reference is added before the old point is released, which keeps the object
                // alive when pt is the current point.
                pt.AddReference();
                if (m_point != null && !Environment.HasShutdownStarted)
                {
                    if (m_point.ReleaseObject() == 0) { m_point.__dtor(); }
                    m_point = null;
                }
                m_point = pt;

                if (m_seg_win != null && !Environment.HasShutdownStarted)
                {
                    if (m_seg_win.ReleaseObject() == 0) { m_seg_win.__dtor(); }
                    m_seg_win = null;
                }

                if (orgx != m_point.GetX() || orgy != m_point.GetY())
                {
                    SetDirty(true);
                }
            }
            ExitLock();
        }

        /// <summary>
        /// The result is marshalled as a one-byte boolean for unmanaged callers.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual Boolean OverlapsSegWin (gtWindow seg_win)
        {
            if (m_err_num != 0)
			{
                m_clear_err0();
			}
            Boolean res;
            if (m_map == null)
            {
                res = false;
            }
            else
            {
                // GetSegWin hands back a reference that is released right after the overlap test.
                gtWindow win = GetSegWin();
                Boolean overlaps = win.Overlaps(seg_win);
                if (win != null && !Environment.HasShutdownStarted && win.ReleaseObject() == 0) win.__dtor();
                res = overlaps;
            }
            return res;
        }

        public gtMap GetMap ()
		{
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            // The caller receives an added reference, as with GetPen, GetBrush and GetPosition.
            if (m_map != null) { m_map.AddReference(); }
            return m_map;
        }

        /// <summary>
        /// No error clearing or dirty marking: switching the mode changes what GetLeft and GetTop
        /// return without requesting a redraw.
        /// </summary>
        public void SetCustomObject([MarshalAs(UnmanagedType.U1)] Boolean v)
        {
            m_custom_object = v;
        }

        public virtual void UpdateBoundingArea (gtWindow bb)
        {
        }

        /// <summary>
        /// A null pen sets error 10003 and keeps the current pen. Any non-null pen marks the object
        /// dirty, even the same one, and the reference is added before the old pen is released.
        /// </summary>
        public unsafe void SetPen (gtPen pen)
		{
            if (m_err_num != 0)
			{
                m_clear_err0();
			}
            if (pen == null)
            {
                m_set_err(10003, Module.ERRMSG_PARAMETER_NO_VALID_OBJECT);
            }
            else
			{
                SetDirty(true);

                pen.AddReference();
                if (m_pen != null && !Environment.HasShutdownStarted)
                {
                    if (m_pen.ReleaseObject() == 0) { m_pen.__dtor(); }
                    m_pen = null;
                }
                m_pen = pen;
            }
        }

        public gtPen GetPen ()
		{
            if (m_err_num != 0)
			{
                m_clear_err0();
			}
            if (m_pen != null) { m_pen.AddReference(); }
            return m_pen;
        }

        /// <summary>
        /// Same rules as SetPen: null gives error 10003, and dirty is set on every accepted brush.
        /// </summary>
        public unsafe void SetBrush (gtBrush brush)
		{
            if (m_err_num != 0)
			{
                m_clear_err0();
			}
            if (brush == null)
            {
                m_set_err(10003, Module.ERRMSG_PARAMETER_NO_VALID_OBJECT);
            }
            else
			{
                SetDirty(true);

                brush.AddReference();
                if (m_brush != null && !Environment.HasShutdownStarted)
                {
                    if (m_brush.ReleaseObject() == 0) { m_brush.__dtor(); }
                    m_brush = null;
                }
                m_brush = brush;
            }
        }

        public gtBrush GetBrush ()
		{
            if (m_err_num != 0)
			{
                m_clear_err0();
			}
            if (m_brush != null) { m_brush.AddReference(); }
            return m_brush;
        }

        public Int32 GetOffsetX ()
		{
            return m_offset_x;
        }

        public Int32 GetOffsetY ()
		{
            return m_offset_y;
        }

        /// <summary>
        /// The offset is added to the aligned coordinate in GetLeft; a change marks dirty and drops
        /// the segment window under the lock.
        /// </summary>
        public void SetOffsetX (Int32 v)
		{
            if (m_err_num != 0)
			{
                m_clear_err0();
			}
            if (m_offset_x != v)
			{
                SetDirty(true);

                m_offset_x = v;

                EnterLock();
                if (m_seg_win != null && !Environment.HasShutdownStarted)
                {
                    if (m_seg_win.ReleaseObject() == 0) { m_seg_win.__dtor(); }
                    m_seg_win = null;
                }
                ExitLock();
            }
        }

        public void SetOffsetY (Int32 v)
		{
            if (m_err_num != 0)
			{
                m_clear_err0();
			}
            if (m_offset_y != v)
			{
                SetDirty(true);

                m_offset_y = v;

                EnterLock();
                if (m_seg_win != null && !Environment.HasShutdownStarted)
                {
                    if (m_seg_win.ReleaseObject() == 0) { m_seg_win.__dtor(); }
                    m_seg_win = null;
                }
                ExitLock();
            }
        }

        public Int32 GetAlignX ()
		{
            return m_align_x;
        }

        public Int32 GetAlignY ()
		{
            return m_align_y;
        }

        /// <summary>
        /// Validation runs only when the value differs, so passing the current value back never
        /// raises an error. Anything other than left, center or right sets error 10003 and leaves
        /// the alignment unchanged.
        /// </summary>
        public unsafe void SetAlignX (Int32 v)
		{
            if (m_err_num != 0)
			{
                m_clear_err0();
			}
            if (v != m_align_x)
            {
                if (v != (Int32)GT_ALIGNMENT_X.GT_ALIGNMENT_X_LEFT && v != (Int32)GT_ALIGNMENT_X.GT_ALIGNMENT_X_CENTER && v != (Int32)GT_ALIGNMENT_X.GT_ALIGNMENT_X_RIGHT)
                {
                    m_set_err(10003, Module.ERRMSG_INVALID_ARGUMENT);
                }
                else
				{
                    SetDirty(true);

                    m_align_x = v;

                    EnterLock();
                    if (m_seg_win != null && !Environment.HasShutdownStarted)
                    {
                        if (m_seg_win.ReleaseObject() == 0) { m_seg_win.__dtor(); }
                        m_seg_win = null;
                    }
                    ExitLock();
                }
            }
        }

        /// <summary>
        /// Same rules as SetAlignX, for top, middle or bottom.
        /// </summary>
        public unsafe void SetAlignY (Int32 v)
		{
            if (m_err_num != 0)
			{
                m_clear_err0();
			}
            if (v != m_align_y)
            {
                if (v != (Int32)GT_ALIGNMENT_Y.GT_ALIGNMENT_Y_TOP && v != (Int32)GT_ALIGNMENT_Y.GT_ALIGNMENT_Y_MIDDLE && v != (Int32)GT_ALIGNMENT_Y.GT_ALIGNMENT_Y_BOTTOM)
                {
                    m_set_err(10003, Module.ERRMSG_INVALID_ARGUMENT);
                }
                else
				{
                    SetDirty(true);

                    m_align_y = v;

                    EnterLock();
                    if (m_seg_win != null && !Environment.HasShutdownStarted)
                    {
                        if (m_seg_win.ReleaseObject() == 0) { m_seg_win.__dtor(); }
                        m_seg_win = null;
                    }
                    ExitLock();
                }
            }
        }

        public Int32 GetWidth ()
		{
            return m_width;
        }

        public Int32 GetHeight ()
		{
            return m_height;
        }

        /// <summary>
        /// Width feeds the alignment math in GetLeft and is added by GetRight; no range check is
        /// made, so zero and negative values are stored as given.
        /// </summary>
        public void SetWidth (Int32 v)
		{
            if (m_err_num != 0)
			{
                m_clear_err0();
			}
            if (m_width != v)
			{
                SetDirty(true);

                m_width = v;

                EnterLock();
                if (m_seg_win != null && !Environment.HasShutdownStarted)
                {
                    if (m_seg_win.ReleaseObject() == 0) { m_seg_win.__dtor(); }
                    m_seg_win = null;
                }
                ExitLock();
            }
        }

        public void SetHeight (Int32 v)
		{
            if (m_err_num != 0)
			{
                m_clear_err0();
			}
            if (m_height != v)
			{
                SetDirty(true);

                m_height = v;

                EnterLock();
                if (m_seg_win != null && !Environment.HasShutdownStarted)
                {
                    if (m_seg_win.ReleaseObject() == 0) { m_seg_win.__dtor(); }
                    m_seg_win = null;
                }
                ExitLock();
            }
        }

        /// <summary>
        /// Example with the point at x=100, width 21 and offset 5: center gives 100-10+5=95,
        /// because 21/2 truncates to 10; left gives 105; right gives 84. An unknown alignment value
        /// falls through to the center formula.
        /// </summary>
        public Int32 GetLeft ()
		{
            if (m_err_num != 0)
			{
                m_clear_err0();
			}

            EnterLock();
            m_check_position_mod();

            Int32 ret;
            if (m_custom_object)
            {
                ret = m_left;
            } else
            {
                switch (m_align_x)
                {
                    default:
                    case (Int32)GT_ALIGNMENT_X.GT_ALIGNMENT_X_CENTER:
                        ret = m_point.GetX() - (m_width / 2) + m_offset_x;
                        break;
                    case (Int32)GT_ALIGNMENT_X.GT_ALIGNMENT_X_LEFT:
                        ret = m_point.GetX() + m_offset_x;
                        break;
                    case (Int32)GT_ALIGNMENT_X.GT_ALIGNMENT_X_RIGHT:
                        ret = m_point.GetX() - m_width + m_offset_x;
                        break;
                }
            }
            ExitLock();

            return ret;
		}

        /// <summary>
        /// Example with the point at y=50, height 10 and offset -2: middle gives 50-5-2=43, top
        /// gives 48 and bottom gives 38. Unknown values use the middle formula.
        /// </summary>
        public Int32 GetTop ()
		{
            if (m_err_num != 0)
			{
                m_clear_err0();
			}

            EnterLock();
            m_check_position_mod();
            Int32 ret;
            if (m_custom_object)
            {
                ret = m_top;
            } else
            {
                switch (m_align_y)
                {
                    default:
                    case (Int32)GT_ALIGNMENT_Y.GT_ALIGNMENT_Y_MIDDLE:
                        ret = m_point.GetY() - (m_height / 2) + m_offset_y;
                        break;
                    case (Int32)GT_ALIGNMENT_Y.GT_ALIGNMENT_Y_TOP:
                        ret = m_point.GetY() + m_offset_y;
                        break;
                    case (Int32)GT_ALIGNMENT_Y.GT_ALIGNMENT_Y_BOTTOM:
                        ret = m_point.GetY() - m_height + m_offset_y;
                        break;
                }
            }
            ExitLock();

            return ret;
		}

        /// <summary>
        /// The stored value is used only while m_custom_object is true; it still drops the segment
        /// window and marks dirty on change.
        /// </summary>
        public void SetLeft (Int32 v)
		{
            if (m_err_num != 0)
			{
                m_clear_err0();
			}
            if (m_left != v)
			{
                SetDirty(true);

                m_left = v;

                EnterLock();
                if (m_seg_win != null && !Environment.HasShutdownStarted)
                {
                    if (m_seg_win.ReleaseObject() == 0) { m_seg_win.__dtor(); }
                    m_seg_win = null;
                }
                ExitLock();
            }
        }

        public void SetTop (Int32 v)
		{
            if (m_err_num != 0)
			{
                m_clear_err0();
			}
            if (m_top != v)
			{
                SetDirty(true);

                m_top = v;

                EnterLock();
                if (m_seg_win != null && !Environment.HasShutdownStarted)
                {
                    if (m_seg_win.ReleaseObject() == 0) { m_seg_win.__dtor(); }
                    m_seg_win = null;
                }
                ExitLock();
            }
        }

        /// <summary>
        /// Width is read after GetLeft has released the lock. In custom mode the result is m_left
        /// plus the width.
        /// </summary>
        public Int32 GetRight ()
		{
            return GetLeft() + m_width;
        }

        public Int32 GetBottom ()
		{
            return GetTop() + m_height;
        }

        /// <summary>
        /// Degrees are always stored as given. The object is marked dirty only when the negated
        /// Single radian value changes, so values that round to the same Single leave it clean.
        /// </summary>
        public void SetRotationDeg (Double v)
		{
            if (m_err_num != 0)
			{
                m_clear_err0();
			}
            m_rotation_deg = v;

            Single val = (Single)(v * -Module.DEGS_TO_RADS);
            if (val != m_rotation_rads)
			{
                m_rotation_rads = val;
                SetDirty(true);
            }
        }

        public Double GetRotationDeg ()
		{
            if (m_err_num != 0)
			{
                m_clear_err0();
			}
            return m_rotation_deg;
        }

        public Single GetRotationRads ()
		{
            if (m_err_num != 0)
			{
                m_clear_err0();
			}
            return m_rotation_rads;
        }

        /// <summary>
        /// A change marks the object dirty but leaves the cached segment window in place.
        /// </summary>
        public void SetZoom (Double v)
		{
            if (m_err_num != 0)
			{
                m_clear_err0();
			}
            if (v != m_zoom)
			{
                SetDirty(true);

                m_zoom = v;
            }
        }

        public Double GetZoom ()
		{
            if (m_err_num != 0)
			{
                m_clear_err0();
			}
            return m_zoom;
        }

        /// <summary>
        /// Defaults: center and middle alignment, zoom 1.0, no rotation, no map or position, and a
        /// new point, pen and brush, each a reference this object owns.
        /// </summary>
        private void m_init (Int32 type)
		{
            m_type = type;

            m_map = null;
            m_offset_x = 0;
            m_offset_y = 0;
            m_align_x = (Int32)GT_ALIGNMENT_X.GT_ALIGNMENT_X_CENTER;
            m_align_y = (Int32)GT_ALIGNMENT_Y.GT_ALIGNMENT_Y_MIDDLE;
            m_width = 0;
            m_height = 0;
            m_left = 0;
            m_top = 0;

            m_point = new gtPoint();
            m_pen = new gtPen();
            m_brush = new gtBrush();

            m_position = null;
            m_seg_win = null;

            m_zoom = 1.0;
            m_rotation_deg = 0.0;
            m_rotation_rads = 0;

            m_dirty = false;
            m_last_brush_mod_cnt = 0;
            m_last_pen_mod_cnt = 0;
            m_last_position_mod_count = 0;
            m_check_position_mod_called = false;

            m_custom_object = false;
            m_bAbortDraw = false;
            m_abortLock = new gtCriticalSection();
            m_positionLock = new gtCriticalSection();
        }

    }
	    }
