using System;
using System.IO;
using System.Runtime.InteropServices;

namespace MapLibNET
{
    /// <summary>
    /// An icon whose bitmap is read lazily from a map library file at m_file_pos. A rotated or
    /// zoomed copy is kept in m_alt_bitmap.
    /// </summary>
    internal class gtIcon : gtDrawObject
    {
        private gtFile m_file;
        private Int32 m_file_pos;

        private gt_icon_header m_header;

        private gtBitmap m_bitmap;

        private gtString m_name;
        private gtString m_guid;
        private gtString m_description;

        private gtBitmap m_alt_bitmap;
        private gtMetaData m_metadata;

        public override void Close()
		{
            if (m_err_num != 0)
			{
                m_clear_err0();
			}
            m_close();
        }

        /// <summary>
        /// Loads the bitmap on first use and uses its transparent colour as the background. If the
        /// load fails, the error is copied onto this icon and null is returned. The caller owns one
        /// reference to the result.
        /// </summary>
        public unsafe gtBitmap GetBitmap()
		{
            if (m_bitmap == null)
            {
                if (m_file == null)
                {
                    m_set_err(10015, Module.ERRMSG_MAPLIB_NOT_OPENED);
                    return null;
                }
                m_file.Seek(m_file_pos, (Int32)SeekOrigin.Begin);
                m_bitmap = new gtBitmap();
                m_bitmap.LoadFromMapLib(m_file);
                gtBrush brush = m_bitmap.GetTransparent();
                m_bitmap.SetBackground(brush);
                // Releases the reference GetTransparent returned.
                if (brush != null && !Environment.HasShutdownStarted && brush.ReleaseObject() == 0) brush.__dtor();
                if (m_copy_err(m_bitmap) != 0)
                {
                    if (m_bitmap != null && !Environment.HasShutdownStarted)
                    {
                        if (m_bitmap.ReleaseObject() == 0) { m_bitmap.__dtor(); }
                        m_bitmap = null;
                    }
                }
            }
            if (m_bitmap != null) { m_bitmap.AddReference(); }
            return m_bitmap;
        }

        public void SetMetaData (gtMetaData metadata)
		{
            if (metadata != null) { metadata.AddReference(); }
            if (m_metadata != null && !Environment.HasShutdownStarted)
            {
                if (m_metadata.ReleaseObject() == 0) { m_metadata.__dtor(); }
                m_metadata = null;
            }
            m_metadata = metadata;
        }

        public void SetDescription (gtString v)
		{
            if (m_err_num != 0)
			{
                m_clear_err0();
			}
            if (v != null) { v.AddReference(); }
            if (m_description != null && !Environment.HasShutdownStarted)
            {
                if (m_description.ReleaseObject() == 0) { m_description.__dtor(); }
                m_description = null;
            }
            m_description = v;
        }

        public gtPoint GetSize ()
		{
            return new gtPoint(GetWidth(), GetHeight());
        }

        /// <summary>
        /// Hides the base method so that changing the rotation also rebuilds the rotated bitmap and
        /// updates the size.
        /// </summary>
        public new void SetRotationDeg (Double v)
		{
            if (m_err_num != 0)
			{
                m_clear_err0();
			}
            base.SetRotationDeg(v);
            m_do_zoom_rotate();
        }

        public void SetBackground (gtBrush brush)
		{
            if (m_err_num != 0)
			{
                m_clear_err0();
			}
            if (brush != null)
            {
                // Called only to force the lazy load. The returned reference is dropped at once,
                // and m_bitmap is used from here on.
                gtBitmap bm = GetBitmap();
                if (bm != null && !Environment.HasShutdownStarted && bm.ReleaseObject() == 0) bm.__dtor();
                if (m_bitmap != null)
                {
                    m_bitmap.SetBackground(brush);
                    if (brush.GetTransparent())
                    {
                        m_bitmap.SetTransparent(brush);
                    }
                    else
                    {
                        m_bitmap.SetTransparent(null);
                    }
                }
            }
        }

        public gtBrush GetBackground ()
		{
            if (m_err_num != 0)
			{
                m_clear_err0();
			}
            gtBitmap bm = GetBitmap();
            if (bm != null && !Environment.HasShutdownStarted && bm.ReleaseObject() == 0) bm.__dtor();

            gtBrush brush = null;
            if (m_bitmap != null)
            {
                if (m_bitmap.IsTransparent())
                {
                    brush = m_bitmap.GetTransparent();
                }
                else
                {
                    brush = m_bitmap.GetBackground();
                }
                // The flag on the returned brush tells the caller which of the two colours it got.
                brush.SetTransparent(m_bitmap.IsTransparent());
            }
            return (brush);
        }

        public unsafe gtString GetMetaDataString (gtString strName)
		{
            if (m_err_num != 0)
			{
                m_clear_err0();
			}
            // Created on demand, so a lookup on an icon without metadata returns null instead of
            // failing.
            if (m_metadata == null)
            {
              m_metadata = new gtMetaData();
            }
            gtKeyValue tag;
            gtString retString = null;

            tag = m_metadata.GetMetaData(strName);
            if (tag != null)
			{
                if (tag.GetValue() != null)
				{
                    // Copies the value, so the tag reference can be released straight after.
                    retString = new gtString(tag.GetValue(), tag.GetValueSize());
				}
                if (!Environment.HasShutdownStarted && tag.ReleaseObject() == 0) tag.__dtor();
            }

            return retString;
        }

        public unsafe void SetMetaDataString (gtString strName, gtString strValue)
		{
            if (m_metadata == null)
            {
                m_metadata = new gtMetaData();
            }

            m_metadata.SetMetaData(strName, strValue.CharString(), strValue.Len());
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public Boolean RemoveMetaDataString (gtString strName)
		{
            Boolean bRemove = false;
            if (m_metadata != null)
            {
                bRemove = m_metadata.Remove(strName);
            }
            return bRemove;
        }

        public Int32 GetMetaDataCount ()
		{
            Int32 cnt = 0;
            if (m_metadata != null)
            {
                cnt = m_metadata.GetCount();
            }

            return cnt;
        }

        public gtKeyValue GetMetaData (Int32 index)
		{
            if (m_err_num != 0)
			{
                m_clear_err0();
			}
            if (m_metadata == null)
            {
                m_metadata = new gtMetaData();
            }

            return m_metadata.GetMetaData(index);
        }

        public void SetBitmap (gtBitmap bitmap)
		{
            if (m_err_num != 0)
			{
                m_clear_err0();
			}
            if (bitmap != null) { bitmap.AddReference(); }
            if (m_bitmap != null && !Environment.HasShutdownStarted)
            {
                if (m_bitmap.ReleaseObject() == 0) { m_bitmap.__dtor(); }
                m_bitmap = null;
            }
            m_bitmap = bitmap;

            // Width and height follow the bitmap. A null bitmap is not accepted here.
            SetWidth(m_bitmap.GetWidth());
            SetHeight(m_bitmap.GetHeight());
        }

        private void m_close()
		{
            if (m_file != null && !Environment.HasShutdownStarted)
            {
                if (m_file.ReleaseObject() == 0) { m_file.__dtor(); }
                m_file = null;
            }
            m_file_pos = 0;
        }

        private void m_do_zoom_rotate ()
		{
            // Recomputes only when the object is dirty. Otherwise the cached m_alt_bitmap stays in
            // use. An icon that is no longer zoomed or rotated goes back to the source size.
            if (IsZoomedRotated() && m_bitmap != null)
			{
                if (GetDirty())
				{
                    Double sin_rot = System.Math.Sin(GetRotationRads());
                    Double cos_rot = System.Math.Cos(GetRotationRads());
                    Double hsin = m_bitmap.GetHeight()*sin_rot;
                    Double hcos = m_bitmap.GetHeight()*cos_rot;
                    Double wsin = m_bitmap.GetWidth()*sin_rot;
                    Double wcos = m_bitmap.GetWidth()*cos_rot;
                    // Bounding box of the rotated rectangle. Example: a 10x20 bitmap turned 90
                    // degrees at zoom 1 gives a width of 10 and a height of 20.
                    Double temp_width = GetZoom()*((System.Math.Abs(hcos) + System.Math.Abs(wsin)));
                    Double temp_height = GetZoom()*((System.Math.Abs(hsin) + System.Math.Abs(wcos)));

                    Double cx, cy;
                    // The branch picks the quadrant of the angle, and cx/cy give the offset of the
                    // rotated origin for that quadrant.
                    if (sin_rot >= 0 && cos_rot >= 0)
					{
                        cx = wsin*sin_rot;
                        cy = -(wsin*cos_rot);
					}
                    else if (sin_rot >= 0 && cos_rot <= 0)
					{
                        Double angle = (GetRotationRads ()) - (90.0*0.01745329251994329500);
                        Double cos_angle = System.Math.Cos(angle);
                        cx = m_bitmap.GetWidth() - cos_angle*hcos;
                        cy = -(System.Math.Sin(angle)*hcos);
					}
                    else if (sin_rot <= 0 && cos_rot <= 0)
					{
                        Double angle = (GetRotationRads ()) - (180.0*0.01745329251994329500);
                        Double sin_angle = System.Math.Sin(angle);
                        cx = m_bitmap.GetWidth() + sin_angle*wsin;
                        Double cos_angle = System.Math.Cos(angle);
                        cy = m_bitmap.GetHeight() - cos_angle*wsin;
					}
                    else
					{
                        Double angle = (GetRotationRads()) - (270.0*0.01745329251994329500);
                        cx = -(System.Math.Cos(angle)*hcos);
                        Double sin_angle = System.Math.Sin(angle);
                        cy = m_bitmap.GetHeight() - sin_angle*hcos;
					}

                    if (m_alt_bitmap != null && !Environment.HasShutdownStarted)
                    {
                        if (m_alt_bitmap.ReleaseObject() == 0) { m_alt_bitmap.__dtor(); }
                        m_alt_bitmap = null;
                    }

                    m_alt_bitmap = m_bitmap.ZoomRotate((Int32)cx, (Int32)cy, (Int32)temp_width, (Int32)temp_height, (Single)GetZoom(), GetRotationRads(), 24);
                    // On failure the partial result is discarded and the size is left unchanged.
                    if (m_copy_err(m_bitmap) != 0)
                    {
                        if (m_alt_bitmap != null && !Environment.HasShutdownStarted)
                        {
                            if (m_alt_bitmap.ReleaseObject() == 0) { m_alt_bitmap.__dtor(); }
                            m_alt_bitmap = null;
                        }
                    }
                    else
                    {
                        SetWidth(m_alt_bitmap.GetWidth());
                        SetHeight(m_alt_bitmap.GetHeight());
                    }
				}
			}
            else
			{
                if (m_alt_bitmap != null && !Environment.HasShutdownStarted)
                {
                    if (m_alt_bitmap.ReleaseObject() == 0) { m_alt_bitmap.__dtor(); }
                    m_alt_bitmap = null;
                }

                if (m_bitmap != null)
                {
                    SetWidth(m_bitmap.GetWidth());
                    SetHeight(m_bitmap.GetHeight());
                }
			}
        }

        public void __dtor()
        {
            GC.SuppressFinalize(this);
            Finalize();
        }
    }
}
