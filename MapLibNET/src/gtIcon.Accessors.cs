/*
 * A map icon built on the drawn-object base: its bitmap is read lazily from an opened file at a
 * stored offset, and its strings and key/value metadata are kept beside it. Background and
 * transparency calls force the bitmap to load and then act on the cached copy. The metadata store
 * is created on first use by the get and set calls, while count and remove report empty without
 * creating it.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace MapLibNET
{
    internal partial class gtIcon : gtDrawObject
    {
        private gtFile m_file;
        /// <summary>
        /// Byte offset, from the start of m_file, where this icon's bitmap data begins.
        /// </summary>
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
        /// Loads on the first call only. With no file it sets error 10015 and returns null. If
        /// loading fails, the bitmap's error is copied here and the partial bitmap is discarded, so
        /// a later call tries again. The caller receives an added reference.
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
                // The background is set to the bitmap's transparent brush, and the local brush
                // reference is then released.
                gtBrush brush = m_bitmap.GetTransparent();
                m_bitmap.SetBackground(brush);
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
        /// This hides the base method rather than overriding it, so only calls through a
        /// gtIcon-typed reference reach m_do_zoom_rotate after the base stores the angle.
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

        /// <summary>
        /// A null brush is ignored. GetBitmap is called only to force the load; its extra reference
        /// is dropped at once and the cached m_bitmap is used.
        /// </summary>
        public void SetBackground (gtBrush brush)
		{
            if (m_err_num != 0)
			{
                m_clear_err0();
			}
            if (brush != null)
            {
                gtBitmap bm = GetBitmap();
                if (bm != null && !Environment.HasShutdownStarted && bm.ReleaseObject() == 0) bm.__dtor();
                if (m_bitmap != null)
                {
                    m_bitmap.SetBackground(brush);
                    // A brush flagged transparent also becomes the transparent colour; otherwise
                    // transparency is cleared by passing null.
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

        /// <summary>
        /// Returns null when the bitmap can't be loaded. Otherwise it returns the transparent brush
        /// if the bitmap is transparent, or else the background brush, with the brush's transparent
        /// flag set to match.
        /// </summary>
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
                brush.SetTransparent(m_bitmap.IsTransparent());
            }
            return (brush);
        }

        /// <summary>
        /// Returns a new string built from the value and its stored size. The result is null when
        /// the name is missing or has no value, and the looked-up tag reference is released either
        /// way.
        /// </summary>
        public unsafe gtString GetMetaDataString (gtString strName)
		{
            if (m_err_num != 0)
			{
                m_clear_err0();
			}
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

            // The value is passed as raw characters with an explicit length.
            m_metadata.SetMetaData(strName, strValue.CharString(), strValue.Len());
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public Boolean RemoveMetaDataString (gtString strName)
		{
            // Returns false without creating a store when no metadata exists yet.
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

        /// <summary>
        /// Only suppresses finalization of this wrapper.
        /// </summary>
        public void __dtor()
        {
            GC.SuppressFinalize(this);
        }
    }
}
