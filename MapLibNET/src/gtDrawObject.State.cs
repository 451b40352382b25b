/*
 * Holds the state logic of a drawable object: inclusive bounding-box tests against another object
 * or a point, attachment to a reference-counted map, a lock-guarded abort flag, and dirty
 * tracking. Dirty tracking compares the pen, brush and position modification counters against
 * snapshots. SetDirty(false) takes the pen and brush snapshots that later GetDirty calls compare
 * against. GetSegWin builds a segment window from the map on first use, under the object's lock,
 * and caches it.
 */
using System;

namespace MapLibNET
{
    partial class gtDrawObject : gtObject
    {

        /// <summary>
        /// Runs m_init inside try so that a throw during field setup releases the base object in
        /// finally; ctor_completed is set only after m_init returns.
        /// </summary>
        public gtDrawObject(int type)
        {
            bool ctor_completed = false;
            try
            {
                m_init(type);
                ctor_completed = true;
            }
            finally
            {
                if (ctor_completed == false)
                    base.Dispose();
            }
        }
        public virtual bool Overlaps(gtDrawObject draw_object)
        {
            m_clear_err();
            bool ret;
            // Edges are inclusive, so boxes that only touch count as overlapping: left 0 width 10
            // against left 10 passes because 10 <= 0 + 10.
            if (GetLeft() <= (draw_object.GetLeft() + draw_object.m_width) &&
                draw_object.GetLeft() <= (GetLeft() + m_width) &&
                GetTop() <= (draw_object.GetTop() + draw_object.m_height) &&
                draw_object.GetTop() <= (GetTop() + m_height))
                ret = true;
            else
                ret = false;
            return (ret);
        }
        public virtual bool IsInside(gtPoint point)
        {
            m_clear_err();
            bool ret;
            // A point on the right or bottom edge, such as x equal to left plus width, counts as
            // inside.
            if (GetLeft() <= point.GetX() &&
                point.GetX() <= (GetLeft() + m_width) &&
                GetTop() <= point.GetY() &&
                point.GetY() <= (GetTop() + m_height))
                ret = true;
            else
                ret = false;
            return (ret);
        }
        public void SetMap(gtMap map)
        {
            m_clear_err();
            m_dirty = true;
            // The new map gains its reference before the old one is released. So passing the
            // current map again never drops its count to zero in between.
            if (map != null)
                map.AddReference();
            // Once process shutdown has started, the old map is not released and is simply
            // overwritten.
            if (m_map != null && System.Environment.HasShutdownStarted == false)
            {
                // The old map is disposed only when releasing it leaves a count of zero.
                if (m_map.ReleaseObject() == 0)
                    m_map.Dispose();
                m_map = null;
            }
            m_map = map;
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
        public virtual void SetAbortDraw(bool v)
        {
            // The lock is optional; with no m_abortLock the flag is written and read without
            // guarding.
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
        public virtual bool GetDirty()
        {
            // A dirty object stays dirty until SetDirty(false), so the counter checks run only
            // while the flag is clear.
            if (m_dirty == false)
            {
                if (m_pen.GetModifiedCount() != m_last_pen_mod_cnt)
                    m_dirty = true;
                if (m_brush.GetModifiedCount() != m_last_brush_mod_cnt)
                    m_dirty = true;
                // Position changes are not compared here but handed to m_check_position_mod.
                m_check_position_mod();
            }
            return (m_dirty);
        }
        public void SetDirty(bool v)
        {
            if (!v)
            {
                // These snapshots let later GetDirty calls see only pen or brush changes made
                // after this point.
                m_last_pen_mod_cnt = m_pen.GetModifiedCount();
                m_last_brush_mod_cnt = m_brush.GetModifiedCount();
            }
            m_dirty = v;
        }
        public bool IsZoomedRotated()
        {
            int ret;
            // Exact comparison: only zoom exactly 1.0 with rotation exactly 0.0 counts as neither
            // zoomed nor rotated.
            if (m_zoom == 1.0 && m_rotation_rads == 0.0)
                ret = 0;
            else
                ret = 1;
            return (ret != 0);
        }
        public gtWindow GetSegWin()
        {
            m_clear_err();
            gtWindow ret;
            EnterLock();
            // The window is made once and cached; without a map and without a cached window the
            // result is null.
            if (m_map != null)
                if (m_seg_win == null)
                {
                    int left = GetLeft();
                    int top = GetTop();
                    int width = m_width;
                    int height = m_height;
                    m_seg_win = m_map.MakeSegWin(left, top, width, height);
                }
            ret = m_seg_win;
            // The returned window carries an added reference for the caller.
            if (ret != null)
                ret.AddReference();
            ExitLock();
            return (ret);
        }
        protected virtual void m_check_position_mod()
        {
            // Re-entry guard: a nested call reached while this one runs does nothing.
            if (m_check_position_mod_called == false)
            {
                m_check_position_mod_called = true;
                // A local copy keeps the counter read and ThreadSetPosition on the same position
                // object.
                gtPosition position = m_position;
                if (position != null)
                {
                    int new_mod_count = position.GetModifiedCount();
                    if (new_mod_count != m_last_position_mod_count)
                    {
                        ThreadSetPosition(position);
                        // The counter is stored only after ThreadSetPosition has run.
                        m_last_position_mod_count = new_mod_count;
                    }
                }
                m_check_position_mod_called = false;
            }
        }
        /// <summary>
        /// Suppresses the finalizer.
        /// </summary>
        public new void Dispose()
        {
            // Because this hides the base Dispose with new, base.Dispose is not called on this
            // path.
            System.GC.SuppressFinalize(this);
        }
    }
}
