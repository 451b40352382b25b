using System;
using System.Data;

namespace MapLibNET
{
    partial class gtIcon : gtDrawObject
    {
        gtFile m_file;
        int m_file_pos;
        gt_icon_header m_header;
        gtBitmap m_bitmap;
        gtString m_name;
        gtString m_guid;
        gtString m_description;
        gtBitmap m_alt_bitmap;
        gtMetaData m_metadata;

        /// <summary>
        /// Passes type 1 to the base class. Setup runs in try so the base object is released if it
        /// throws.
        /// </summary>
        public gtIcon(gtString name) : base(1)
        {
            bool bRet = false;
            try
            {
                m_init();
                SetName(name);
                bRet = true;
            }
            finally
            {
                if (bRet == false)
                    base.Dispose();
            }
        }
        public gtIcon() : base(1)
        {
            bool bRet = false;
            try
            {
                m_init();
                bRet = true;
            }
            finally
            {
                if (bRet == false)
                    base.Dispose();
            }
        }
        public override void Close()
        {
            m_clear_err();
            m_close();
        }
        public void SetMetaData(gtMetaData metadata)
        {
            if (metadata != null)
                metadata.AddReference();
            if (m_metadata != null && System.Environment.HasShutdownStarted == false)
            {
                if (m_metadata.ReleaseObject() == 0)
                    m_metadata.Dispose();
                m_metadata = null;
            }
            m_metadata = metadata;
        }
        public void SetDescription(gtString string_v)
        {
            m_clear_err();
            if (string_v != null)
                string_v.AddReference();
            if (m_description != null && System.Environment.HasShutdownStarted == false)
            {
                if (m_description.ReleaseObject() == 0)
                    m_description.Dispose();
                m_description = null;
            }
            m_description = string_v;
        }
        public gtPoint GetSize()
        {
            return (new gtPoint(GetWidth(), GetHeight()));
        }
        /// <summary>
        /// Hides the base method rather than overriding it, so calls made through a gtDrawObject
        /// reference skip the bitmap rebuild.
        /// </summary>
        public void SetRotationDeg(double v)
        {
            m_clear_err();
            base.SetRotationDeg(v);
            m_do_zoom_rotate();
        }
        public void SetBackground(gtBrush v)
        {
            m_clear_err();
            if (v != null)
            {
                // GetBitmap returns an added reference, which is released at once; only m_bitmap
                // is used afterwards.
                gtBitmap bitmap = GetBitmap();
                if (bitmap != null && System.Environment.HasShutdownStarted == false && bitmap.ReleaseObject() == 0)
                    bitmap.Dispose();
                if (m_bitmap != null)
                {
                    m_bitmap.SetBackground(v);
                    if (v.GetTransparent())
                        m_bitmap.SetTransparent(v);
                    else
                        m_bitmap.SetTransparent(null);
                }
            }
        }
        public gtBrush GetBackground()
        {
            m_clear_err();
            gtBrush ret = null;
            gtBitmap bitmap = GetBitmap();
            if (bitmap != null && System.Environment.HasShutdownStarted == false && bitmap.ReleaseObject() == 0)
                bitmap.Dispose();
            if (m_bitmap != null)
            {
                // The returned brush comes from the transparent color when one is set, and from
                // the background otherwise. Its transparent flag is then set to match the bitmap.
                if (m_bitmap.IsTransparent())
                    ret = m_bitmap.GetTransparent();
                else
                    ret = m_bitmap.GetBackground();
                ret.SetTransparent(m_bitmap.IsTransparent());
            }
            return ret;
        }
        /// <summary>
        /// Creates an empty metadata set on demand. A found entry's value is copied into a new
        /// string and the entry's reference is released. Returns null when the name is missing or
        /// has no value.
        /// </summary>
        public unsafe gtString GetMetaDataString(gtString strName)
        {
            m_clear_err();
            if (m_metadata == null)
                m_metadata = new gtMetaData();
            gtString string_v = null;
            gtKeyValue key_value = m_metadata.GetMetaData(strName);
            if (key_value != null)
            {
                if (key_value.GetValue() != null)
                    string_v = new gtString(key_value.GetValue(), key_value.GetValueSize());
                if (System.Environment.HasShutdownStarted == false && key_value.ReleaseObject() == 0)
                    key_value.Dispose();
            }
            return string_v;
        }
        public unsafe void SetMetaDataString(gtString strName, gtString strValue)
        {
            if (m_metadata == null)
                m_metadata = new gtMetaData();
            // Stores the raw characters of the value with its length, replacing any existing entry
            // that has the same name.
            m_metadata.SetMetaData(strName, strValue.CharString(), strValue.Len());
        }
        public bool RemoveMetaDataString(gtString strName)
        {
            bool ret = false;
            if (m_metadata != null)
                ret = m_metadata.Remove(strName);
            return ret;
        }
        public int GetMetaDataCount()
        {
            int ret = 0;
            if (m_metadata != null)
                ret = m_metadata.GetCount();
            return ret;
        }
        public gtKeyValue GetMetaData(int index)
        {
            m_clear_err();
            if (m_metadata == null)
                m_metadata = new gtMetaData();
            return (m_metadata.GetMetaData(index));
        }
        /// <summary>
        /// The new bitmap is referenced before the old one is released. The object size is then
        /// reset to the raw bitmap size, with no zoom or rotation applied.
        /// </summary>
        public void SetBitmap(gtBitmap bitmap)
        {
            m_clear_err();
            if (bitmap != null)
                bitmap.AddReference();
            if (m_bitmap != null && System.Environment.HasShutdownStarted == false)
            {
                if (m_bitmap.ReleaseObject() == 0)
                    m_bitmap.Dispose();
                m_bitmap = null;
            }
            m_bitmap = bitmap;
            SetWidth(bitmap.GetWidth());
            SetHeight(m_bitmap.GetHeight());
        }

        void m_close()
        {
            if (m_file != null && System.Environment.HasShutdownStarted == false)
            {
                if (m_file.ReleaseObject() == 0)
                    m_file.Dispose();
                m_file = null;
            }
            m_file_pos = 0;
        }
        /// <summary>
        /// When zoomed or rotated and dirty, rebuilds m_alt_bitmap and sets the object size to it.
        /// Otherwise drops the alternate bitmap and restores the raw bitmap size.
        /// </summary>
        void m_do_zoom_rotate()
        {
            if (IsZoomedRotated() && m_bitmap != null)
            {
                if (GetDirty())
                {
                    double rad = GetRotationRads();
                    double sin_rad = (double)System.Math.Sin(rad);
                    double cos_rad = (double)System.Math.Cos(rad);
                    gtBitmap bitmap = m_bitmap;
                    double bitmap_ysin = (double)bitmap.GetHeight() * sin_rad;
                    double bitmap_xcos = (double)bitmap.GetHeight() * cos_rad;
                    double bitmap_xsin = (double)bitmap.GetWidth() * sin_rad;
                    double bitmap_ycos = (double)bitmap.GetWidth() * cos_rad;
                    double xr_ysin, yr_ycos, xr_xsin, yr_xcos;
                    if (bitmap_xsin < 0)
                        xr_xsin = -bitmap_xsin;
                    else
                        xr_xsin = bitmap_xsin;
                    if (bitmap_xcos < 0)
                        yr_xcos = -bitmap_xcos;
                    else
                        yr_xcos = bitmap_xcos;
                    if (bitmap_ysin < 0)
                        xr_ysin = -bitmap_ysin;
                    else
                        xr_ysin = bitmap_ysin;
                    if (bitmap_ycos < 0)
                        yr_ycos = -bitmap_ycos;
                    else
                        yr_ycos = bitmap_ycos;
                    // The rotated bounding box, scaled by zoom. Example: a 10 by 20 bitmap at 90
                    // degrees gives 20 by 10 before zoom.
                    double width = GetZoom() * (yr_xcos + xr_xsin);
                    double height = GetZoom() * (yr_ycos + xr_ysin);
                    // Each quadrant of the angle gives its own origin offset for the rotated
                    // image. The angle is reduced by the quadrant start before the offset is
                    // computed.
                    if (sin_rad >= 0 && cos_rad >= 0)
                    {
                        xr_xsin = bitmap_xsin * sin_rad;
                        yr_xcos = -(bitmap_xsin * cos_rad);
                    }
                    else if (sin_rad >= 0 && cos_rad <= 0)
                    {
                        rad -= System.Math.PI / 2.0;
                        double cos_rc = (double)System.Math.Cos(rad);
                        xr_xsin = m_bitmap.GetWidth() - cos_rc * bitmap_xcos;
                        yr_xcos = -((double)System.Math.Sin(rad) * bitmap_xcos);
                    }
                    else if (sin_rad <= 0 && cos_rad <= 0)
                    {
                        rad -= System.Math.PI;
                        double sin_rc = (double)System.Math.Sin(rad);
                        xr_xsin = m_bitmap.GetWidth() + sin_rc * bitmap_xsin;
                        double cos_rc = (double)System.Math.Cos(rad);
                        yr_xcos = m_bitmap.GetHeight() - cos_rc * bitmap_xsin;
                    }
                    else
                    {
                        rad -= 3.0 * System.Math.PI / 2.0;
                        xr_xsin = -((double)System.Math.Cos(rad) * bitmap_xcos);
                        double sin_rc = (double)System.Math.Sin(rad);
                        yr_xcos = m_bitmap.GetHeight() - sin_rc * bitmap_xcos;
                    }
                    if (m_alt_bitmap != null && System.Environment.HasShutdownStarted == false)
                    {
                        if (m_alt_bitmap.ReleaseObject() == 0)
                            m_alt_bitmap.Dispose();
                        m_alt_bitmap = null;
                    }
                    // The offsets and the size are truncated to integers before being passed on.
                    m_alt_bitmap = m_bitmap.ZoomRotate((float)((int)xr_xsin), (float)((int)yr_xcos),
                                                       (int)width, (int)height, (float)GetZoom(), (float)GetRotationRads(),
                                                       24);
                    // If the source bitmap reports an error, the partial result is discarded and
                    // the current size is kept.
                    if (m_copy_err(m_bitmap) == 0)
                    {
                        SetWidth(m_alt_bitmap.GetWidth());
                        SetHeight(m_alt_bitmap.GetHeight());
                    }
                    else
                    {
                        if (m_alt_bitmap != null && System.Environment.HasShutdownStarted == false)
                        {
                            if (m_alt_bitmap.ReleaseObject() == 0)
                                m_alt_bitmap.Dispose();
                            m_alt_bitmap = null;
                        }
                    }
                }
            }
            else
            {
                if (m_alt_bitmap != null && System.Environment.HasShutdownStarted == false)
                {
                    if (m_alt_bitmap.ReleaseObject() == 0)
                        m_alt_bitmap.Dispose();
                    m_alt_bitmap = null;
                }
                if (m_bitmap != null)
                {
                    SetWidth(m_bitmap.GetWidth());
                    SetHeight(m_bitmap.GetHeight());
                }
            }
        }
        public new void Dispose()
        {
            System.GC.SuppressFinalize(this);
            Finalize();
        }
    }
}
