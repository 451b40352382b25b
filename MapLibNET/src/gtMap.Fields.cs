/*
 * Holds a map's state with its simple accessors: raw headers, the derived viewer scale
 * coefficients, cached bitmaps and segment windows, the file handle, metadata and background. Zoom
 * and rotation setters mark the scale and bitmap as changed and recompute the m_rot_* coefficients
 * through m_calc_zoom_rotation, which ToPoint then reads. Shared objects are reference counted. A
 * getter such as GetBackground adds a reference that the caller must release. An object whose
 * ReleaseObject leaves no reference is destroyed, except while the runtime is shutting down.
 * Several public methods first clear an error left by an earlier call.
 */
using System;
using System.Runtime.InteropServices;
namespace MapLibNET
{
    internal partial class gtMap:gtObject
    {
        public double m_rotation_buf;
        public double m_zoom_buf;
        public bool m_bScaled;
        /// <summary>
        /// Raw header written and read byte for byte by Save and LoadFromMapLib: map size and
        /// segment size, plus projection, scaled flag, compression, datum and grid, which Save
        /// refreshes before writing.
        /// </summary>
        public gt_map_header m_header;
        /// <summary>
        /// Polar scale (projection 2) in map pixels at zoom 1 without rotation, set by
        /// SetScalePolar.
        /// </summary>
        public gt_map_header_polar m_polar;
        /// <summary>
        /// Affine scale (projections 0 and 1) in map pixels at zoom 1 without rotation, set by
        /// SetScale.
        /// </summary>
        public gt_map_header_ex m_header_ex;
        public int m_projection;
        public gtString m_zone_str;
        /// <summary>
        /// -1 until GetZoneInt parses m_zone_str; m_set_zone puts it back to -1.
        /// </summary>
        public short m_zone_int;
        public gtString m_name;
        public gtBitmap m_bitmap;
        public gtBitmap m_maplib_bitmap;
        /// <summary>
        /// Cached segment windows, released whenever the bitmap is marked dirty or the background
        /// is replaced.
        /// </summary>
        public gtWindow m_last_viewer_seg;
        public gtWindow m_last_maplib_seg;
        public gtFile m_file;
        /// <summary>
        /// File offset of the bitmap chunks, where m_get_maplib_bitmap seeks before reading them.
        /// </summary>
        public int m_file_pos;
        public double m_zoom;
        public double m_rotation_rads;
        public bool m_zoom_changed;
        public bool m_rotation_changed;
        public bool m_scale_changed;
        /// <summary>
        /// Viewer-scale affine coefficients from m_calc_zoom_rotation: east = m_origo_e +
        /// m_rot_dedx*x + m_rot_dedy*y, and north likewise with the dn terms.
        /// </summary>
        public double m_rot_dedx;
        public double m_rot_dedy;
        public double m_rot_dndy;
        public double m_rot_dndx;
        public double m_origo_e;
        public double m_origo_n;
        /// <summary>
        /// Polar values from m_calc_zoom_rotation: pole pixel, pole northing, easting of angle
        /// zero, and the per-unit rates of angle and radius.
        /// </summary>
        public double m_rot_x0;
        public double m_rot_y0;
        public double m_rot_e0;
        public double m_rot_n0;
        public double m_rot_dvde;
        public double m_rot_drdn;
        public gtMetaData m_metadata;
        public gtBrush m_background;
        /// <summary>
        /// Background modification count recorded by SetBitmapDirty(false); GetBitmapDirty compares
        /// the brush's current count against it.
        /// </summary>
        public int m_last_background_mod_cnt;
        public bool m_bitmap_dirty;
        public gtPosition m_template;
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsBlankmap()
        {
            // Only LoadFromMapLib attaches a file and Close detaches it, so a map built through
            // SetBitmap stays blank.
            return null == (this.m_file);
        }
        public gtBrush GetBackground()
        {
            // The caller receives its own reference and must release it; a null background comes
            // back as null.
            if(null != (this.m_background))
            {
                this.m_background.AddReference();
            }
            return m_background;
        }
        public void SetZoom(double zoom)
        {
            if(0 != (this).m_err_num)
            {
                m_clear_err0();
            }
            // Zero is ignored because m_calc_zoom_rotation divides by the zoom.
            if(0d != zoom)
              {
                this.m_zoom = zoom;
                this.m_zoom_changed = true;
                this.m_scale_changed = true;
                this.m_bitmap_dirty = true;
                this.m_calc_zoom_rotation();
            }
        }
        public double GetZoom()
        {
            if(0 != (this).m_err_num)
            {
                m_clear_err0();
            }
            return this.m_zoom;
        }
        public void SetRotationRads(double rotation)
        {
            // Any angle is accepted; there is no range check as SetZoom has.
            this.m_rotation_rads = rotation;
            this.m_rotation_changed = true;
            this.m_scale_changed = true;
            this.m_bitmap_dirty = true;
            this.m_calc_zoom_rotation();
        }
        public double GetRotationRads()
        {
            return this.m_rotation_rads;
        }
        unsafe public void ToPoint(double geo_e, double geo_n, int* pix_x, int* pix_y)
        {
            if(0 != (this).m_err_num)
            {
                m_clear_err0();
            }
            double x, y;
            // The casts below truncate toward zero, so x 12.9 gives 12 and -0.7 gives 0.
            this.m_to_point(geo_e, geo_n, &x, &y);
            *pix_x = (int)x;
            *pix_y = (int)y;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetScaleDirty()
        {
            return this.m_scale_changed;
        }
        public void SetScaleDirty([MarshalAs(UnmanagedType.U1)] bool v)
        {
            this.m_scale_changed = v;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetScaled()
        {
            if(0 != (this).m_err_num)
            {
                m_clear_err0();
            }
            return this.m_bScaled;
        }
        public void SetScaled([MarshalAs(UnmanagedType.U1)] bool value)
        {
            if(0 != (this).m_err_num)
            {
                m_clear_err0();
            }
            this.m_bScaled = value;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetBitmapDirty()
        {
            // An edit to the brush after SetBitmapDirty(false) recorded its count marks the bitmap
            // dirty, which also drops the cached segments. m_background must be non-null here;
            // m_init creates one and SetBackground ignores null.
            if(!m_bitmap_dirty && m_last_background_mod_cnt != m_background.GetModifiedCount())
            {
                SetBitmapDirty(true);
            }
            return this.m_bitmap_dirty;
        }
        unsafe public short GetZoneInt()
        {
            // -1 means not yet parsed; a null zone string caches 0.
            if(-1 == this.m_zone_int)
            {
                int zone;
                if(null != (m_zone_str))
                {
                    zone = (int)(m_zone_str.ToShort());
                }
                else
                {
                    zone = 0;
                }
                this.m_zone_int = (short)zone;
            }
            return this.m_zone_int;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public bool SameSegment(int left1, int top1, int left2, int top2)
        {
            int ret;/*BOOL*/
            // Integer division by the segment size gives the segment index: with 256-pixel
            // segments, 10 and 255 share segment 0 and 256 starts segment 1. A segment size of
            // zero throws DivideByZeroException.
            if(left1 / this.GetSegWidth() == left2 / this.GetSegWidth() && top1 / this.GetSegHeight() == top2 / this.GetSegHeight())
              {
                ret = 1;
            }
            else
              {
                ret = 0;
            }
            return ret != 0;
        }
        unsafe public void GetMapBoundingBox(double* minX, double* minY, double* maxX, double* maxY)
        {
            gtWindow w;
            // MakeSegWin's clamping keeps this window equal to the whole map; the box reflects the
            // current zoom and rotation.
            w = this.MakeSegWin(0, 0, this.GetWidth(), this.GetHeight());
            this.GetViewerBoundingBox(w, minX, minY, maxX, maxY);
            if(null != (w) && !Environment.HasShutdownStarted)
            {
                if(0 == w.ReleaseObject())
                {
                    w.__dtor();
                }
            }
        }
        unsafe public gtString GetMetaDataString(gtString strName)
        {
            gtKeyValue k;
            gtString str_val = null;
            if(0 != (this).m_err_num)
            {
                m_clear_err0();
            }
            if(null == (this.m_metadata))
            {
                // An empty metadata object is created on demand so the lookup has a target.
                this.m_metadata = new gtMetaData();
            }
            k = m_metadata.GetMetaData(strName);
            if(null != (k))
            {
                if(null != (k.GetValue()))
                {
                    // The caller owns the new string; null comes back when the name is absent or
                    // has no value.
                    str_val = new gtString(k.GetValue(), k.GetValueSize());
                }
                if(null != (k) && !Environment.HasShutdownStarted)
                {
                    if(0 == k.ReleaseObject())
                    {
                        k.__dtor();
                    }
                }
            }
            return str_val;
        }
        public gtKeyValue GetMetaData(int index)
        {
            if(0 != (this).m_err_num)
            {
                m_clear_err0();
            }
            if(null == (this.m_metadata))
            {
                this.m_metadata = new gtMetaData();
            }
            // Index 0 asks the metadata for entry 1; no reference is added to the returned entry
            // here.
            return m_metadata.GetMetaData(index + 1);
        }
        unsafe public int GetMetaDataSize(gtString strName)
        {
            int ret = -1;
            gtKeyValue k;
            if(0 != (this).m_err_num)
            {
                m_clear_err0();
            }
            if(null == (this.m_metadata))
            {
                // Unlike the getters above, a missing metadata object is not created; -1 also
                // means the name was not found.
                return ret;
            }
            k = m_metadata.GetMetaData(strName);
            if(null != (k))
            {
                ret = k.GetValueSize();
                if(null != (k) && !Environment.HasShutdownStarted)
                {
                    if(0 == k.ReleaseObject())
                    {
                        k.__dtor();
                    }
                }
            }
            return ret;
        }
        unsafe public void SetMetaDataString(gtString strName, gtString strValue)
        {
            if(null == (this.m_metadata))
            {
                this.m_metadata = new gtMetaData();
            }
            // strValue must not be null.
            m_metadata.SetMetaData(strName, strValue.CharString(), strValue.Len());
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public bool RemoveMetaString(gtString strName)
        {
            bool ret = false;
            if(null != (this.m_metadata))
            {
                // False when the map has no metadata.
                ret = this.m_metadata.Remove(strName);
            }
            return ret;
        }
        public void Save(gtFile file)
        {
            // Writes without compression.
            Save(file, false);
        }
        public void __dtor()
        {
            // Only suppresses finalization; held objects are not released here.
            GC.SuppressFinalize(this);
        }
    }
}
