using System;
using System.Runtime.InteropServices;
namespace MapLibNET
{
    internal partial class gtMap:gtObject
    {
        public double m_rotation_buf;
        public double m_zoom_buf;
        public bool m_bScaled;/*BOOL*/
        public gt_map_header m_header;
        public gt_map_header_polar m_polar;
        public gt_map_header_ex m_header_ex;
        public int m_projection;/*int*/
        public gtString m_zone_str;
        public short m_zone_int;
        public gtString m_name;
        public gtBitmap m_bitmap;
        public gtBitmap m_maplib_bitmap;
        public gtWindow m_last_viewer_seg;
        public gtWindow m_last_maplib_seg;
        public gtFile m_file;
        public int m_file_pos;/*int*/
        public double m_zoom;
        public double m_rotation_rads;
        public bool m_zoom_changed;
        public bool m_rotation_changed;
        public bool m_scale_changed;
        public double m_rot_dedx;
        public double m_rot_dedy;
        public double m_rot_dndy;
        public double m_rot_dndx;
        public double m_origo_e;
        public double m_origo_n;
        public double m_rot_x0;
        public double m_rot_y0;
        public double m_rot_e0;
        public double m_rot_n0;
        public double m_rot_dvde;
        public double m_rot_drdn;
        public gtMetaData m_metadata;
        public gtBrush m_background;
        public int m_last_background_mod_cnt;
        public bool m_bitmap_dirty;/*BOOL*/
        public gtPosition m_template;
        unsafe public override void Close()
        {
            if(0 != (this).m_err_num)
            {
                m_clear_err0();
            }
            if(null != (this.m_file) && !Environment.HasShutdownStarted)
            {
                if(0 == m_file.ReleaseObject())
                {
                    m_file.__dtor();
                }
                this.m_file = null;
            }
            this.m_file_pos = 0;
            if(null != (this.m_template) && !Environment.HasShutdownStarted)
            {
                if(0 == m_template.ReleaseObject())
                {
                    m_template.__dtor();
                }
                this.m_template = null;
            }
        }
        public void FreeCachedResources()
        {
            if(null != (m_bitmap) && !Environment.HasShutdownStarted)
            {
                if(0 == m_bitmap.ReleaseObject())
                {
                    m_bitmap.__dtor();
                }
                m_bitmap = null;
            }
            if(null != (m_maplib_bitmap) && !Environment.HasShutdownStarted)
            {
                if(0 == m_maplib_bitmap.ReleaseObject())
                {
                    m_maplib_bitmap.__dtor();
                }
                m_maplib_bitmap = null;
            }
            if(null != (m_last_viewer_seg) && !Environment.HasShutdownStarted)
            {
                if(0 == m_last_viewer_seg.ReleaseObject())
                {
                    m_last_viewer_seg.__dtor();
                }
                m_last_viewer_seg = null;
            }
            if(null != (m_last_maplib_seg) && !Environment.HasShutdownStarted)
            {
                if(0 == m_last_maplib_seg.ReleaseObject())
                {
                    m_last_maplib_seg.__dtor();
                }
                m_last_maplib_seg = null;
            }
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsBlankmap()
        {
            return null == (this.m_file);
        }
        public void SetBackground(gtBrush v)
        {
            if(null != (v))
            {
                v.AddReference();
                if(null != (m_background) && !Environment.HasShutdownStarted)
                {
                    if(0 == m_background.ReleaseObject())
                    {
                        m_background.__dtor();
                    }
                    m_background = null;
                }
                this.m_background = v;
                if(null != (m_last_viewer_seg) && !Environment.HasShutdownStarted)
                {
                    if(0 == m_last_viewer_seg.ReleaseObject())
                    {
                        m_last_viewer_seg.__dtor();
                    }
                    m_last_viewer_seg = null;
                }
                if(null != (m_last_maplib_seg) && !Environment.HasShutdownStarted)
                {
                    if(0 == m_last_maplib_seg.ReleaseObject())
                    {
                        m_last_maplib_seg.__dtor();
                    }
                    m_last_maplib_seg = null;
                }
            }
        }
        public gtBrush GetBackground()
        {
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
        unsafe public void ToPoint(double geo_e, double geo_n, int* pix_x /*int**/, int* pix_y /*int**/)
        {
            if(0 != (this).m_err_num)
            {
                m_clear_err0();
            }
            this.m_to_point(geo_e, geo_n, pix_x, pix_y);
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
            if((false)==(m_bitmap_dirty) &&(m_last_background_mod_cnt)!=(m_background.GetModifiedCount()))
            {
                SetBitmapDirty((bool)(true));
            }
            return this.m_bitmap_dirty;
        }
        public void SetBitmapDirty([MarshalAs(UnmanagedType.U1)] bool v)
        {
            if(!v)
              {
                this.m_bitmap_dirty = false;
                this.m_last_background_mod_cnt = m_background.GetModifiedCount();
            }
            else
              {
                if(null != (this.m_last_viewer_seg) && !Environment.HasShutdownStarted)
                {
                    if(0 == m_last_viewer_seg.ReleaseObject())
                    {
                        m_last_viewer_seg.__dtor();
                    }
                    this.m_last_viewer_seg = null;
                }
                if(null != (this.m_last_maplib_seg) && !Environment.HasShutdownStarted)
                {
                    if(0 == m_last_maplib_seg.ReleaseObject())
                    {
                        m_last_maplib_seg.__dtor();
                    }
                    this.m_last_maplib_seg = null;
                }
                this.m_bitmap_dirty = true;
            }
        }
        unsafe public short GetZoneInt()
        {
            if(-1 == this.m_zone_int)
            {
                int zone;
                if(null != (m_zone_str))
                {
                    zone = (int)(m_zone_str.ToShort());
                }
                else
                {
                    zone = (int)(0);
                }
                this.m_zone_int = (short)zone;
            }
            return this.m_zone_int;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public bool SameSegment(int left1 /*int*/, int top1 /*int*/, int left2 /*int*/, int top2 /*int*/)
        {
            int ret;/*BOOL*/
            if((int)(left1 / this.GetSegWidth()) == (int)(left2 / this.GetSegWidth()) && (int)(top1 / this.GetSegHeight()) == (int)(top2 / this.GetSegHeight()))
              {
                ret = 1;
            }
            else
              {
                ret = 0;
            }
            return ret != 0;
        }
        unsafe public void GetMapBoundingBox(double* minX /*double**/, double* minY /*double**/, double* maxX /*double**/, double* maxY /*double**/)
        {
            gtWindow w;/*gtWindow**/
            w = this.MakeSegWin((int)(0), (int)(0), this.GetWidth(), this.GetHeight());
            this.GetViewerBoundingBox(w, minX, minY, maxX, maxY);
            if(null != (w) && !Environment.HasShutdownStarted)
            {
                if(0 == w.ReleaseObject())
                {
                    w.__dtor();
                }
            }
        }
        public void SetMetaData(gtMetaData metadata)
        {
            if(null != (metadata))
            {
                metadata.AddReference();
            }
            if(null != (m_metadata) && !Environment.HasShutdownStarted)
            {
                if(0 == m_metadata.ReleaseObject())
                {
                    m_metadata.__dtor();
                }
                m_metadata = null;
            }
            this.m_metadata = metadata;
        }
        unsafe public gtString GetMetaDataString(gtString strName)
        {
            gtKeyValue k;/*gtKeyValue**/
            gtString str_val = null;
            if(0 != (this).m_err_num)
            {
                m_clear_err0();
            }
            if(null == (this.m_metadata))
            {
                this.m_metadata = new gtMetaData();
            }
            k = m_metadata.GetMetaData(strName);
            if(null != (k))
            {
                if(null != (k.GetValue()))
                {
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
        [return: MarshalAs(UnmanagedType.U1)]
        unsafe public bool GetMetaData(gtString strName, sbyte* pBuffer)
        {
            gtKeyValue k;/*gtKeyValue**/
            bool ret = false;/*BOOL*/
            if(0 != (this).m_err_num)
            {
                m_clear_err0();
            }
            if(null == (this.m_metadata))
            {
                this.m_metadata = new gtMetaData();
            }
            k = m_metadata.GetMetaData(strName);
            if(null != (k))
            {
                if(null != (k.GetValue()))
                {
                    Module.gt_memcpy((void*)pBuffer, (void*)k.GetValue(), k.GetValueSize());
                    ret = true;
                }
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
        public gtKeyValue GetMetaData(int index /*int*/)
        {
            if(0 != (this).m_err_num)
            {
                m_clear_err0();
            }
            if(null == (this.m_metadata))
            {
                this.m_metadata = new gtMetaData();
            }
            return m_metadata.GetMetaData((int)(index + 1));
        }
        public int GetMetaDataCount()
        {
            if(null != (m_metadata))
            {
                return m_metadata.GetCount();
            }
            return 0;
        }
        unsafe public int GetMetaDataSize(gtString strName)
        {
            int ret = -1;/*int*/
            gtKeyValue k;/*gtKeyValue**/
            if(0 != (this).m_err_num)
            {
                m_clear_err0();
            }
            if(null == (this.m_metadata))
            {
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
            m_metadata.SetMetaData(strName, strValue.CharString(), strValue.Len());
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public bool RemoveMetaString(gtString strName)
        {
            bool ret = false;/*BOOL*/
            if(null != (this.m_metadata))
            {
                ret = this.m_metadata.Remove(strName);
            }
            return ret;
        }
        public void Save(gtFile file)
        {
            Save(file, false);
        }
        unsafe public void m_to_position(double x, double y, double* e /*double**/, double* n /*double**/)
        {
            double angle, lx, ly, vx, vy;/*double*/
            switch(this.m_projection)
              {
                case 0:
                case 1:
                    *e = this.m_rot_dedx * x + this.m_rot_dedy * y + this.m_origo_e;
                    *n = this.m_rot_dndx * x + this.m_rot_dndy * y + this.m_origo_n;
                    break;
                
                case 2:
                    y = -y;
                    lx = (double)(Math.Abs(x - this.m_rot_x0));
                    ly = (double)(Math.Abs(y - this.m_rot_y0));
                    if(lx < 1d && ly < 1d)
                      {
                        *e = 0d;
                        *n = this.m_rot_n0;
                        break;
                    }
                    if(x - this.m_rot_x0 != 0d)
                      {
                        angle = Math.Atan2(y - this.m_rot_y0, x - this.m_rot_x0);
                    }
                    else if(y - this.m_rot_y0 < 0d)
                      {
                        angle = 3d * Math.PI / 2d;
                    }
                    else
                      {
                        angle = Math.PI / 2d;
                    }
                    angle = angle / this.m_rot_dvde + this.m_rot_e0;
                    if(lx > ly)
                      {
                        vx = (angle - this.m_rot_e0) * this.m_rot_dvde;
                        *n = ((x - this.m_rot_x0) / Math.Cos(vx)/ this.m_rot_drdn) + this.m_rot_n0;
                    }
                    else
                      {
                        vy = (angle - this.m_rot_e0) * this.m_rot_dvde;
                        *n = (y - this.m_rot_y0) / Math.Sin(vy)/ this.m_rot_drdn + this.m_rot_n0;
                    }
                    *e = angle;
                    break;
            }
        }
        unsafe public void m_to_point(double e, double n, double* x /*double**/, double* y /*double**/)
        {
            double vy = 0d;
            double vx = 0d;
            double d1;/*double*/
            double d2;/*double*/
            double d;
            double dn;
            switch(this.m_projection)
              {
                case 1:
                    d1 = Math.Abs(this.m_rot_dedx);
                    d2 = Math.Abs(this.m_rot_dedy);
                    if(d1 > d2)
                      {
                        vy = (n - this.m_origo_n - ((e - this.m_origo_e) / this.m_rot_dedx * this.m_rot_dndx)) / (this.m_rot_dndy - (this.m_rot_dndx / this.m_rot_dedx * this.m_rot_dedy));
                        vx = (e - this.m_origo_e - (this.m_rot_dedy * vy)) / this.m_rot_dedx;
                    }
                    else
                      {
                        vx = (n - this.m_origo_n - ((e - this.m_origo_e) / this.m_rot_dedy *  this.m_rot_dndy)) / (this.m_rot_dndx - ( this.m_rot_dndy / this.m_rot_dedy * this.m_rot_dedx));
                        vy = (e - this.m_origo_e - (this.m_rot_dedx * vx)) / this.m_rot_dedy;
                    }
                    break;
                
                case 2:
                    dn = (n - this.m_rot_n0) * this.m_rot_drdn;
                    d = (e - this.m_rot_e0) * this.m_rot_dvde;
                    vx = Math.Cos(d) * dn + this.m_rot_x0;
                    vy = -((Math.Sin(d) * dn) + this.m_rot_y0);
                    break;
            }
            *x = vx;
            *y = vy;
        }
        public void __dtor()
        {
            GC.SuppressFinalize(this);
            this.Finalize();
        }
    }
}
