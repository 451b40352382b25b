using System;
using System.Runtime.InteropServices;

namespace MapLibNET
{
    internal partial class gtMap : gtObject
    {
        public double m_rotation_buf;
        public double m_zoom_buf;
        public gt_map_header m_header;
        public gt_map_header_polar m_polar;
        public int m_projection;
        public gtWindow m_last_viewer_seg;
        private bool m_bScaled;

        private gt_map_header_ex m_header_ex;
        private gtString m_zone_str;
        private short m_zone_int;
        private gtString m_name;
        private gtBitmap m_bitmap;
        private gtBitmap m_maplib_bitmap;
        private gtWindow m_last_maplib_seg;
        private gtFile m_file;
        private int m_file_pos;
        private double m_zoom;
        private double m_rotation_rads;
        private bool m_zoom_changed;
        private bool m_rotation_changed;
        private bool m_scale_changed;
        private double m_rot_dedx;
        private double m_rot_dedy;
        private double m_rot_dndy;
        private double m_rot_dndx;
        private double m_origo_e;
        private double m_origo_n;
        private double m_rot_x0;
        private double m_rot_y0;
        private double m_rot_e0;
        private double m_rot_n0;
        private double m_rot_dvde;
        private double m_rot_drdn;
        private gtMetaData m_metadata;
        private gtBrush m_background;
        private int m_last_background_mod_cnt;
        private bool m_bitmap_dirty;
        private gtPosition m_template;
        public gtMap()
        {
            bool fin_called = false;
            try
            {
                this.m_init();
                fin_called = true;
            }
            finally
            {
                if (!fin_called)
                    om();
            }
        }
        public gtMap(gtString Name)
        {
            bool fin_called = false;
            try
            {
                this.m_init();
                this.SetName(Name);
                fin_called = true;
            }
            finally
            {
                if (!fin_called)
                    om();
            }
        }
        public override void Close()
        {
            gtPosition oldTemplate;

            if (this.m_err_num != 0)
            {
                this.m_clear_err0();
            }
            if (this.m_file != null && !(System.Environment.HasShutdownStarted))
            {
                gtFile oldFile;

                if (this.m_file.ReleaseObject() == 0)
                {
                    oldFile = this.m_file;
                    if (oldFile != null)
                        oldFile.oz();
                }
                this.m_file = null;
            }
            this.m_file_pos = 0;
            if (this.m_template != null && !(System.Environment.HasShutdownStarted))
            {
                if (this.m_template.ReleaseObject() == 0)
                {
                    oldTemplate = this.m_template;
                    if (oldTemplate != null)
                        oldTemplate.os();
                }
                this.m_template = null;
            }
        }
        public void FreeCachedResources()
        {
            gtWindow maplibSeg;
            gtWindow viewerSeg;
            gtBitmap maplibBitmap;

            if (this.m_bitmap != null && !(System.Environment.HasShutdownStarted))
            {
                gtBitmap bitmap;

                if (this.m_bitmap.ReleaseObject() == 0)
                {
                    bitmap = this.m_bitmap;
                    if (bitmap != null)
                        bitmap.Destroy();
                }
                this.m_bitmap = null;
            }
            if (this.m_maplib_bitmap != null && !(System.Environment.HasShutdownStarted))
            {
                if (this.m_maplib_bitmap.ReleaseObject() == 0)
                {
                    maplibBitmap = this.m_maplib_bitmap;
                    if (maplibBitmap != null)
                        maplibBitmap.Destroy();
                }
                this.m_maplib_bitmap = null;
            }
            if (this.m_last_viewer_seg != null && !(System.Environment.HasShutdownStarted))
            {
                if (this.m_last_viewer_seg.ReleaseObject() == 0)
                {
                    viewerSeg = this.m_last_viewer_seg;
                    if (viewerSeg != null)
                        viewerSeg.Destroy();
                }
                this.m_last_viewer_seg = null;
            }
            if (this.m_last_maplib_seg != null && !(System.Environment.HasShutdownStarted))
            {
                if (this.m_last_maplib_seg.ReleaseObject() == 0)
                {
                    maplibSeg = this.m_last_maplib_seg;
                    if (maplibSeg != null)
                        maplibSeg.Destroy();
                }
                this.m_last_maplib_seg = null;
            }
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsBlankmap()
        {
            return m_file == null;
        }
        public void SetBackground(gtBrush v)
        {
            gtWindow maplibSeg, viewerSeg;

            if (v != null)
            {
                v.AddReference();
                if (this.m_background != null && !(System.Environment.HasShutdownStarted))
                {
                    gtBrush oldBackground;

                    if (this.m_background.ReleaseObject() == 0)
                    {
                        oldBackground = this.m_background;
                        if (oldBackground != null)
                            oldBackground.pm();
                    }
                    this.m_background = null;
                }
                this.m_background = v;
                if (this.m_last_viewer_seg != null && !(System.Environment.HasShutdownStarted))
                {
                    if (this.m_last_viewer_seg.ReleaseObject() == 0)
                    {
                        viewerSeg = this.m_last_viewer_seg;
                        if (viewerSeg != null)
                            viewerSeg.Destroy();
                    }
                    this.m_last_viewer_seg = null;
                }
                if (this.m_last_maplib_seg != null && !(System.Environment.HasShutdownStarted))
                {
                    if (this.m_last_maplib_seg.ReleaseObject() == 0)
                    {
                        maplibSeg = this.m_last_maplib_seg;
                        if (maplibSeg != null)
                            maplibSeg.Destroy();
                    }
                    this.m_last_maplib_seg = null;
                }
            }
        }
        public gtBrush GetBackground()
        {
            gtBrush background;

            background = this.m_background;
            if (background != null)
                background.AddReference();
            return this.m_background;
        }
        public void SetZoom(double zoom)
        {
            if (m_err_num != 0)
            {
                this.m_clear_err0();
            }
            if (zoom != 0.0)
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
            if (m_err_num != 0)
            {
                this.m_clear_err0();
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
            if (this.m_err_num != 0)
            {
                this.m_clear_err0();
            }
            return this.m_bScaled;
        }
        public void SetScaled([MarshalAs(UnmanagedType.U1)] bool value)
        {
            if (this.m_err_num != 0)
            {
                this.m_clear_err0();
            }
            this.m_bScaled = value;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetBitmapDirty()
        {
            if (!this.m_bitmap_dirty && this.m_last_background_mod_cnt != this.m_background.GetModifiedCount())
            {
                this.SetBitmapDirty(true);
            }
            return this.m_bitmap_dirty;
        }
        public void SetBitmapDirty([MarshalAs(UnmanagedType.U1)] bool v)
        {
            gtWindow viewerSeg;
            gtWindow maplibSeg;
            if (!(v))
            {
                this.m_bitmap_dirty = false;
                this.m_last_background_mod_cnt = (int)(this.m_background.GetModifiedCount());
            }
            else
            {
                if (this.m_last_viewer_seg != null && !(System.Environment.HasShutdownStarted))
                {
                    if (this.m_last_viewer_seg.ReleaseObject() == 0)
                    {
                        viewerSeg = this.m_last_viewer_seg;
                        if (viewerSeg != null)
                            viewerSeg.Destroy();
                    }
                    this.m_last_viewer_seg = null;
                }
                if (this.m_last_maplib_seg != null && !(System.Environment.HasShutdownStarted))
                {
                    if (this.m_last_maplib_seg.ReleaseObject() == 0)
                    {
                        maplibSeg = this.m_last_maplib_seg;
                        if (maplibSeg != null)
                            maplibSeg.Destroy();
                    }
                    this.m_last_maplib_seg = null;
                }
                this.m_bitmap_dirty = true;
            }
        }
        public short GetZoneInt()
        {
            short zone;
            gtString zoneString;

            if (this.m_zone_int == -1)
            {
                zoneString = this.m_zone_str;
                if (zoneString != null)
                    zone = (short)(zoneString.ToInt());
                else
                    zone = 0;
                this.m_zone_int = zone;
            }
            return this.m_zone_int;
        }
        public void SetMetaData(gtMetaData metadata)
        {
            if (metadata != null)
                metadata.AddReference();
            if (this.m_metadata != null && !(System.Environment.HasShutdownStarted))
            {
                gtMetaData oldMetadata;
                if (this.m_metadata.ReleaseObject() == 0)
                {
                    oldMetadata = this.m_metadata;
                    if (oldMetadata != null)
                        oldMetadata.qc();
                }
                this.m_metadata = null;
            }
            this.m_metadata = metadata;
        }
        public unsafe gtString GetMetaDataString(gtString strName)
        {
            gtKeyValue keyValue;
            gtString value = null;

            if (m_err_num != 0)
            {
                this.m_clear_err0();
            }
            if (this.m_metadata == null)
                this.m_metadata = new gtMetaData();
            keyValue = this.m_metadata.GetMetaData(strName);
            if (keyValue != null)
            {
                if (keyValue.GetValue() != null)
                    value = new gtString(keyValue.GetValue(), keyValue.GetValueSize());
                if (!(System.Environment.HasShutdownStarted) && keyValue.ReleaseObject() == 0)
                {
                    keyValue.qd();
                }
            }
            return value;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool GetMetaData(gtString strName, sbyte* pBuffer)
        {
            gtKeyValue keyValue;
            int count;
            sbyte* source;
            sbyte* target;
            bool found = false;

            if (this.m_err_num != 0)
            {
                this.m_clear_err0();
            }
            if (this.m_metadata == null)
                this.m_metadata = new gtMetaData();
            keyValue = this.m_metadata.GetMetaData(strName);
            if (keyValue != null)
            {
                if (keyValue.GetValue() != null)
                {
                    count = (int)(keyValue.GetValueSize());
                    target = pBuffer;
                    source = keyValue.GetValue();
                    if (count != 0)
                    {
                        do
                        {
                            count = count - 1;
                            *target = *source;
                            target = target + 1;
                            source = source + 1;
                        } while (count != 0);
                    }
                    found = true;
                }
                if (!(System.Environment.HasShutdownStarted) && keyValue.ReleaseObject() == 0)
                {
                    keyValue.qd();
                }
            }
            return found;
        }
        public gtKeyValue GetMetaData(int index)
        {
            if (m_err_num != 0)
            {
                this.m_clear_err0();
            }
            if (this.m_metadata == null)
                this.m_metadata = new gtMetaData();
            return this.m_metadata.GetMetaData(index + 1);
        }
        public int GetMetaDataCount()
        {
            int count;

            gtMetaData metadata = this.m_metadata;
            if (metadata != null)
                count = metadata.GetCount();
            else
                count = 0;
            return count;
        }
        public int GetMetaDataSize(gtString strName)
        {
            gtKeyValue keyValue;
            int size = -1;

            if (this.m_err_num != 0)
            {
                this.m_clear_err0();
            }
            if (this.m_metadata == null)
                this.m_metadata = new gtMetaData();
            keyValue = this.m_metadata.GetMetaData(strName);
            if (keyValue != null)
            {
                size = (int)(keyValue.GetValueSize());
                if (!(System.Environment.HasShutdownStarted) && keyValue.ReleaseObject() == 0)
                {
                    keyValue.qd();
                }
            }
            return size;
        }
        public unsafe void SetMetaDataString(gtString strName, gtString strValue)
        {
            if (this.m_metadata == null)
                this.m_metadata = new gtMetaData();
            this.m_metadata.SetMetaData(strName, strValue.CharString(), strValue.Len());
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public bool RemoveMetaString(gtString strName)
        {
            gtMetaData metadata;
            bool removed = false;

            metadata = this.m_metadata;
            if (metadata != null)
                removed = metadata.Remove(strName);
            return removed;
        }
        public void Save(gtFile file)
        {
            this.Save(file, false);
        }
        unsafe private void m_to_position(double x, double y, double* e, double* n)
        {
            double dx;
            double dy;
            double absDx;
            double absDy;
            double angle;
            double east;

            switch (m_projection)
            {
                case 0:
                case 1:
                    *e = m_rot_dedx * x + m_origo_e + m_rot_dedy * y;
                    *n = m_rot_dndx * x + m_origo_n + m_rot_dndy * y;
                    break;
                case 2:
                    y = -y;
                    dx = x - m_rot_x0;
                    absDx = (dx < 0.0) ? (-dx) : (dx);
                    dy = y - m_rot_y0;
                    absDy = (dy < 0.0) ? (-dy) : (dy);
                    if (absDx < 1.0 && absDy < 1.0)
                    {
                        *e = 0.0;
                        *n = m_rot_n0;
                    }
                    else
                    {
                        if (dx != 0.0)
                        {
                            angle = System.Math.Atan2(dy, dx);
                        }
                        else
                        {
                            angle = (dy < 0.0) ? 4.71238898038469 : 1.5707963267948966;
                        }
                        east = angle / m_rot_dvde + m_rot_e0;
                        if (absDx > absDy)
                        {
                            *n = (x - m_rot_x0) / System.Math.Cos((east - m_rot_e0) * m_rot_dvde) / m_rot_drdn + m_rot_n0;
                        }
                        else
                        {
                            *n = (y - m_rot_y0) / System.Math.Sin((east - m_rot_e0) * m_rot_dvde) / m_rot_drdn + m_rot_n0;
                        }
                        *e = east;
                    }
                    break;
            }
        }
        unsafe private void m_to_point(double e, double n, double* x, double* y)
        {
            double offsetE;
            double pointY;
            double pointX = 0.0;
            double absDedx;
            double absDedy;
            double radius;
            double angle;
            pointY = 0.0;
            switch (m_projection)
            {
                case 1:
                    absDedx = (m_rot_dedx < 0.0) ? (-m_rot_dedx) : (m_rot_dedx);
                    absDedy = (m_rot_dedy < 0.0) ? (-m_rot_dedy) : (m_rot_dedy);
                    if (absDedx > absDedy)
                    {
                        offsetE = e - m_origo_e;
                        pointY = (n - m_origo_n - m_rot_dndx * offsetE / m_rot_dedx) / (m_rot_dndy - m_rot_dndx * m_rot_dedy / m_rot_dedx);
                        pointX = (offsetE - m_rot_dedy * pointY) / m_rot_dedx;
                    }
                    else
                    {
                        offsetE = e - m_origo_e;
                        pointX = (n - m_origo_n - m_rot_dndy * offsetE / m_rot_dedy) / (m_rot_dndx - m_rot_dndy * m_rot_dedx / m_rot_dedy);
                        pointY = (offsetE - m_rot_dedx * pointX) / m_rot_dedy;
                    }
                    break;
                case 2:
                    radius = (n - m_rot_n0) * m_rot_drdn;
                    angle = (e - m_rot_e0) * m_rot_dvde;
                    pointX = m_rot_x0 + System.Math.Cos(angle) * radius;
                    pointY = -(m_rot_y0 + System.Math.Sin(angle) * radius);
                    break;
            }
            *x = pointX;
            *y = pointY;
        }
        public void Destroy()
        {
            System.GC.SuppressFinalize(this);
            this.Finalize();
        }
    }
}
