using System;

namespace MapLibNET
{
    partial class gtDrawObject : gtObject
    {
        protected gtMap m_map;
        protected gtPen m_pen;
        protected gtBrush m_brush;
        int m_type;
        int m_offset_x;
        int m_offset_y;
        int m_align_x;
        int m_align_y;
        int m_width;
        int m_height;
        int m_left;
        int m_top;
        gtPoint m_point;
        gtPosition m_position;
        gtWindow m_seg_win;
        double m_zoom;
        double m_rotation_deg;
        float m_rotation_rads;
        int m_last_pen_mod_cnt;
        int m_last_brush_mod_cnt;
        int m_last_position_mod_count;
        bool m_check_position_mod_called;
        bool m_custom_object;
        protected bool m_dirty;
        protected bool m_bAbortDraw;
        gtCriticalSection m_abortLock;
        gtCriticalSection m_positionLock;

        /// <summary>
        /// Runs m_init inside try so that a throw during field setup releases the base object in
        /// finally; bRet is set only after m_init returns.
        /// </summary>
        public gtDrawObject(int type)
        {
            bool bRet = false;
            try
            {
                m_init(type);
                bRet = true;
            }
            finally
            {
                if (bRet == false)
                    base.Dispose();
            }
        }
        public int GetType()
        {
            return (m_type);
        }
        public virtual void MapRescaled()
        {
            m_clear_err();
            SetPosition(m_position);
        }
        /// <summary>
        /// Rebinds the object to a map position. The old screen point is read first so the object
        /// is flagged dirty only when the projected point actually moves. Does nothing when no map
        /// is set.
        /// </summary>
        public virtual void SetPosition(gtPosition position)
        {
            m_clear_err();
            EnterLock();
            if (m_map != null)
            {
                int x = m_point.GetX();
                int y = m_point.GetY();
                // The cached segment window depends on the screen point, so it is dropped here and
                // rebuilt lazily by GetSegWin.
                if (m_seg_win != null && System.Environment.HasShutdownStarted == false)
                {
                    if (m_seg_win.ReleaseObject() == 0)
                        m_seg_win.Dispose();
                    m_seg_win = null;
                }
                gtPoint point = m_map.ToPoint(position);
                // If the map cannot project the position, the previous point is kept, so the dirty
                // test below compares against the unchanged point.
                if (point != null)
                {

                    if (m_point != null && System.Environment.HasShutdownStarted == false)
                    {
                        if (m_point.ReleaseObject() == 0)
                            m_point.Dispose();
                        m_point = null;
                    }
                    m_point = point;
                }
                if (x != m_point.GetX() || y != m_point.GetY())
                    m_dirty = true;
                // The new position is referenced before the old one is released, so passing the
                // same position object again cannot drop its count to zero in between.
                if (position != null)
                    position.AddReference();
                if (m_position != null && System.Environment.HasShutdownStarted == false)
                {
                    if (m_position.ReleaseObject() == 0)
                        m_position.Dispose();
                    m_position = null;
                }
                m_position = position;
                // Resetting to 0 makes the next m_check_position_mod see any nonzero modified
                // count as a change and re-project once.
                m_last_position_mod_count = 0;
            }
            ExitLock();
        }
        public virtual void ThreadSetPosition(gtPosition position)
        {
            m_clear_err();
            SetPosition(position);
        }
        /// <summary>
        /// The caller receives an added reference and owns its release; null is returned when no
        /// position is set.
        /// </summary>
        public gtPosition GetPosition()
        {
            m_clear_err();
            if (m_position != null)
                m_position.AddReference();
            return (m_position);
        }
        public void SetPoint(int x, int y)
        {
            m_clear_err();
            EnterLock();
            // Moves the existing point object in place. Unlike SetPoint(gtPoint), the cached
            // segment window is not cleared here.
            if (m_point.GetX() != x || m_point.GetY() != y)
            {
                m_dirty = true;
                m_point.SetX(x);
                m_point.SetY(y);
            }
            ExitLock();
        }
        public void SetPoint(gtPoint point)
        {
            m_clear_err();
            EnterLock();
            if (point != null)
            {
                // Coordinates are captured before the swap so the dirty test compares the old
                // point with the new one.
                int x = m_point.GetX();
                int y = m_point.GetY();
                // Reference taken before the old point is released, so passing the current point
                // object keeps it alive.
                point.AddReference();
                if (m_point != null && System.Environment.HasShutdownStarted == false)
                {
                    if (m_point.ReleaseObject() == 0)
                        m_point.Dispose();
                    m_point = null;
                }
                m_point = point;
                if (m_seg_win != null && System.Environment.HasShutdownStarted == false)
                {
                    if (m_seg_win.ReleaseObject() == 0)
                        m_seg_win.Dispose();
                    m_seg_win = null;
                }
                if (x != m_point.GetX() || y != m_point.GetY())
                    m_dirty = true;
            }
            ExitLock();
        }
        /// <summary>
        /// Bounding boxes are tested with inclusive edges, so boxes that only touch share a border
        /// and count as overlapping. Example: left 0 width 10 and left 10 width 5 overlap.
        /// </summary>
        public virtual bool Overlaps(gtDrawObject draw_object)
        {
            m_clear_err();
            bool ret;
            if (GetLeft() <= (draw_object.GetLeft() + draw_object.m_width) &&
                draw_object.GetLeft() <= (GetLeft() + m_width) &&
                GetTop() <= (draw_object.GetTop() + draw_object.m_height) &&
                draw_object.GetTop() <= (GetTop() + m_height))
                ret = true;
            else
                ret = false;
            return (ret);
        }
        /// <summary>
        /// Edges are inclusive: with left 0 and width 10, both x = 0 and x = 10 are inside.
        /// </summary>
        public virtual bool IsInside(gtPoint point)
        {
            m_clear_err();
            bool ret;
            if (GetLeft() <= point.GetX() &&
                point.GetX() <= (GetLeft() + m_width) &&
                GetTop() <= point.GetY() &&
                point.GetY() <= (GetTop() + m_height))
                ret = true;
            else
                ret = false;
            return (ret);
        }
        public virtual bool OverlapsSegWin(gtWindow seg_win)
        {
            m_clear_err();
            bool ret;
            if (m_map == null)
            {
                ret = false;
            }
            else
            {
                gtWindow my_seg_win = GetSegWin();
                // GetSegWin returns an added reference, which is released just after the test.
                ret = my_seg_win.Overlaps(seg_win);
                if (my_seg_win != null && System.Environment.HasShutdownStarted == false && my_seg_win.ReleaseObject() == 0)
                    my_seg_win.Dispose();
            }
            return (ret);
        }
        /// <summary>
        /// Marked dirty even if the same map is passed again. The new map is referenced before the
        /// old one is released, so reassigning the same map keeps it alive.
        /// </summary>
        public void SetMap(gtMap map)
        {
            m_clear_err();
            m_dirty = true;
            if (map != null)
                map.AddReference();
            if (m_map != null && System.Environment.HasShutdownStarted == false)
            {
                if (m_map.ReleaseObject() == 0)
                    m_map.Dispose();
                m_map = null;
            }
            m_map = map;
        }
        public gtMap GetMap()
        {
            m_clear_err();
            if (m_map != null)
                m_map.AddReference();
            return (m_map);
        }
        public bool HasPosition()
        {
            int ret;
            if (m_position != null)
                ret = 1;
            else
                ret = 0;
            return (ret != 0);
        }
        public void SetCustomObject(bool v)
        {
            m_custom_object = v;
        }
        public virtual void UpdateBoundingArea(gtWindow seg_win)
        {
        }
        public gtPen GetPen()
        {
            m_clear_err();
            if (m_pen != null)
                m_pen.AddReference();
            return m_pen;
        }
        public gtBrush GetBrush()
        {
            m_clear_err();
            if (m_brush != null)
                m_brush.AddReference();
            return m_brush;
        }
        public int GetOffsetX()
        {
            return m_offset_x;
        }
        public int GetOffsetY()
        {
            return m_offset_y;
        }
        public void SetOffsetX(int v)
        {
            m_clear_err();
            if (m_offset_x != v)
            {
                m_dirty = true;
                m_offset_x = v;
                EnterLock();
                if (m_seg_win != null && System.Environment.HasShutdownStarted == false)
                {
                    if (m_seg_win.ReleaseObject() == 0)
                        m_seg_win.Dispose();
                    m_seg_win = null;
                }
                ExitLock();
            }
        }
        public void SetOffsetY(int v)
        {
            m_clear_err();
            if (m_offset_y != v)
            {
                m_dirty = true;
                m_offset_y = v;
                EnterLock();
                if (m_seg_win != null && System.Environment.HasShutdownStarted == false)
                {
                    if (m_seg_win.ReleaseObject() == 0)
                        m_seg_win.Dispose();
                    m_seg_win = null;
                }
                ExitLock();
            }
        }
        public int GetAlignX()
        {
            return m_align_x;
        }
        public int GetAlignY()
        {
            return m_align_y;
        }
        public int GetWidth()
        {
            return (m_width);
        }
        public int GetHeight()
        {
            return (m_height);
        }
        public void SetWidth(int v)
        {
            m_clear_err();
            if (m_width != v)
            {
                m_dirty = true;
                m_width = v;
                EnterLock();
                if (m_seg_win != null && System.Environment.HasShutdownStarted == false)
                {
                    if (m_seg_win.ReleaseObject() == 0)
                        m_seg_win.Dispose();
                    m_seg_win = null;
                }
                ExitLock();
            }
        }
        public void SetHeight(int v)
        {
            m_clear_err();
            if (m_height != v)
            {
                m_dirty = true;
                m_height = v;
                EnterLock();
                if (m_seg_win != null && System.Environment.HasShutdownStarted == false)
                {
                    if (m_seg_win.ReleaseObject() == 0)
                        m_seg_win.Dispose();
                    m_seg_win = null;
                }
                ExitLock();
            }
        }
        /// <summary>
        /// Both accessors tolerate a null lock so they can run during teardown; the flag lets a
        /// draw in progress be stopped from another thread.
        /// </summary>
        public virtual void SetAbortDraw(bool v)
        {
            if (m_abortLock != null)
                m_abortLock.Lock();
            m_bAbortDraw = v;
            if (m_abortLock != null)
                m_abortLock.Unlock();
        }
        public virtual bool GetAbortDraw()
        {
            bool ret;
            if (m_abortLock != null)
                m_abortLock.Lock();
            ret = m_bAbortDraw;
            if (m_abortLock != null)
                m_abortLock.Unlock();
            return (ret);
        }
        /// <summary>
        /// When not already dirty, external changes are detected by comparing pen, brush and
        /// position modification counters with the values stored at the last clean point.
        /// </summary>
        public virtual bool GetDirty()
        {
            if (m_dirty == false)
            {
                if (m_pen.GetModifiedCount() != m_last_pen_mod_cnt)
                    m_dirty = true;
                if (m_brush.GetModifiedCount() != m_last_brush_mod_cnt)
                    m_dirty = true;
                m_check_position_mod();
            }
            return (m_dirty);
        }
        /// <summary>
        /// Clearing the flag snapshots the pen and brush counters, so later edits to them make
        /// GetDirty report true again.
        /// </summary>
        public void SetDirty(bool v)
        {
            if (!v)
            {
                m_last_pen_mod_cnt = m_pen.GetModifiedCount();
                m_last_brush_mod_cnt = m_brush.GetModifiedCount();
            }
            m_dirty = v;
        }
        /// <summary>
        /// Custom objects use the explicit m_left. Otherwise x comes from the point, alignment and
        /// offset: 0 or unknown centers, 1 puts the left edge on the point, 2 puts the right edge
        /// on it. Example: x 100, width 20, offset 0 gives 90, 100 and 80.
        /// </summary>
        public int GetLeft()
        {
            int ret;
            m_clear_err();
            EnterLock();
            // Refreshes the point first if the position object was changed elsewhere.
            m_check_position_mod();
            if (m_custom_object)
                ret = m_left;
            else
                switch (m_align_x)
                {
                    default:
                    case 0:
                        // Integer division: with an odd width such as 21, half is 10, so the box
                        // sits one pixel right of center.
                        ret = m_point.GetX() - m_width / 2 + m_offset_x;
                        break;
                    case 1:
                        ret = m_point.GetX() + m_offset_x;
                        break;
                    case 2:
                        ret = m_point.GetX() - m_width + m_offset_x;
                        break;
                }
            ExitLock();
            return (ret);
        }
        /// <summary>
        /// Vertical alignment uses its own values: 0 or unknown centers, 3 puts the top on the
        /// point, 4 puts the bottom on it. The values 1 and 2 fall back to centering here.
        /// </summary>
        public int GetTop()
        {
            int ret;
            m_clear_err();
            EnterLock();
            m_check_position_mod();
            if (m_custom_object)
                ret = m_top;
            else
                switch (m_align_y)
                {
                    default:
                    case 0:
                        ret = m_point.GetY() - m_height / 2 + m_offset_y;
                        break;
                    case 3:
                        ret = m_point.GetY() + m_offset_y;
                        break;
                    case 4:
                        ret = m_point.GetY() - m_height + m_offset_y;
                        break;
                }
            ExitLock();
            return (ret);
        }
        public void SetLeft(int v)
        {
            m_clear_err();
            if (m_left != v)
            {
                m_dirty = true;
                m_left = v;
                EnterLock();
                if (m_seg_win != null && System.Environment.HasShutdownStarted == false)
                {
                    if (m_seg_win.ReleaseObject() == 0)
                        m_seg_win.Dispose();
                    m_seg_win = null;
                }
                ExitLock();
            }
        }
        public void SetTop(int v)
        {
            m_clear_err();
            if (m_top != v)
            {
                m_dirty = true;
                m_top = v;
                EnterLock();
                if (m_seg_win != null && System.Environment.HasShutdownStarted == false)
                {
                    if (m_seg_win.ReleaseObject() == 0)
                        m_seg_win.Dispose();
                    m_seg_win = null;
                }
                ExitLock();
            }
        }
        public int GetRight()
        {
            return (GetLeft() + m_width);
        }
        public int GetBottom()
        {
            return (GetTop() + m_height);
        }
        public bool IsZoomedRotated()
        {
            int ret;
            // Exact comparisons: any zoom other than 1.0 or any nonzero angle, however small,
            // counts as transformed.
            if (m_zoom == 1.0 && m_rotation_rads == 0.0)
                ret = 0;
            else
                ret = 1;
            return (ret != 0);
        }
        public void SetRotationDeg(double v)
        {
            m_clear_err();
            m_rotation_deg = v;
            // Stored negated in radians as a float. Example: 90 degrees gives about -1.5708. Dirty
            // is set only when the float value changes, so tiny changes that round away do not
            // trigger a redraw.
            float rad = (float)(v * -System.Math.PI / 180.0);
            if (rad != m_rotation_rads)
            {
                m_rotation_rads = rad;
                m_dirty = true;
            }
        }
        public double GetRotationDeg()
        {
            m_clear_err();
            return (m_rotation_deg);
        }
        public float GetRotationRads()
        {
            m_clear_err();
            return (m_rotation_rads);
        }
        public void SetZoom(double v)
        {
            m_clear_err();
            if (v != m_zoom)
            {
                m_dirty = true;
                m_zoom = v;
            }
        }
        public double GetZoom()
        {
            m_clear_err();
            return (m_zoom);
        }
        /// <summary>
        /// Builds the segment window lazily from the current box and caches it until position, size
        /// or offset changes. The caller receives an added reference. It stays null while no map is
        /// set.
        /// </summary>
        public gtWindow GetSegWin()
        {
            m_clear_err();
            gtWindow ret;
            EnterLock();
            if (m_map != null)
                if (m_seg_win == null)
                {
                    int left = GetLeft();
                    int top = GetTop();
                    int width = m_width;
                    int height = m_height;
                    m_seg_win = m_map.MakeSegWin(left, top, width, height);
                }
            ExitLock();
            ret = m_seg_win;
            if (ret != null)
                ret.AddReference();
            return (ret);
        }
        void m_init(int type)
        {
            m_type = type;
            m_map = null;
            m_offset_x = 0;
            m_offset_y = 0;
            m_align_x = 0;
            m_align_y = 0;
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
            m_rotation_rads = 0.0F;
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
        /// <summary>
        /// The re-entry flag stops recursion: ThreadSetPosition reaches GetLeft and GetTop through
        /// SetPosition, and those call back here.
        /// </summary>
        protected virtual void m_check_position_mod()
        {
            if (m_check_position_mod_called == false)
            {
                m_check_position_mod_called = true;
                gtPosition position = m_position;
                if (position != null)
                {
                    int new_mod_count = position.GetModifiedCount();
                    if (new_mod_count != m_last_position_mod_count)
                    {
                        // SetPosition clears the stored count to 0, so the new count is saved
                        // after the call, not before it.
                        ThreadSetPosition(position);
                        m_last_position_mod_count = new_mod_count;
                    }
                }
                m_check_position_mod_called = false;
            }
        }
        /// <summary>
        /// Suppresses the finalizer and runs the finalization cleanup once, synchronously.
        /// </summary>
        public new void Dispose()
        {
            System.GC.SuppressFinalize(this);
            Finalize();
        }
    }
}
