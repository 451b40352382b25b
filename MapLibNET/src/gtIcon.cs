/*
 * Holds a map icon: name, guid and description strings, optional metadata, a bitmap, and a cached
 * zoomed-and-rotated copy of that bitmap, each held by reference count. Setters add a reference to
 * the new value before releasing the old one, and destroy the old object when its count reaches
 * zero; the release is skipped during process shutdown. Save writes an icon chunk, then the
 * metadata, then the bitmap's three picture chunks. LoadFromMapLib reads the chunk and metadata
 * back, keeps the file and position for a later bitmap read, and skips the picture chunks. Each
 * step copies the error of the object it used, and later steps run only while no error is set.
 */
using System;
using System.Data;

namespace MapLibNET
{
    partial class gtIcon : gtDrawObject
    {
        /// <summary>
        /// Passes type 1 to the base class. Setup runs in try so the base object is released if it
        /// throws.
        /// </summary>
        public gtIcon(gtString name) : base(1)
        {
            bool ctor_completed = false;
            try
            {
                // m_init runs first so every reference field is null before SetName looks at
                // m_name.
                m_init();
                SetName(name);
                ctor_completed = true;
            }
            finally
            {
                if (ctor_completed == false)
                    base.Dispose();
            }
        }
        /// <summary>
        /// Same guarded setup as the named constructor, leaving the name null.
        /// </summary>
        public gtIcon() : base(1)
        {
            bool ctor_completed = false;
            try
            {
                m_init();
                ctor_completed = true;
            }
            finally
            {
                if (ctor_completed == false)
                    base.Dispose();
            }
        }
        /// <summary>
        /// Adding the new reference before releasing the old one means passing the metadata already
        /// held does not destroy it: its count goes up by one and back down. Null clears the
        /// metadata.
        /// </summary>
        public void SetMetaData(gtMetaData metadata)
        {
            if (metadata != null)
                metadata.AddReference();
            // During process shutdown the old object is neither released nor nulled; the field is
            // simply overwritten below.
            if (m_metadata != null && System.Environment.HasShutdownStarted == false)
            {
                if (m_metadata.ReleaseObject() == 0)
                    m_metadata.__dtor();
                m_metadata = null;
            }
            m_metadata = metadata;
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
                    m_bitmap.__dtor();
                m_bitmap = null;
            }
            m_bitmap = bitmap;
            // A null bitmap leaves width and height at their previous values.
            if (bitmap != null)
            {
                SetWidth(bitmap.GetWidth());
                SetHeight(m_bitmap.GetHeight());
            }
        }

        /// <summary>
        /// Drops the reference to the file that LoadFromMapLib kept for reading the bitmap, and
        /// resets the saved read position to 0.
        /// </summary>
        void m_close()
        {
            if (m_file != null && System.Environment.HasShutdownStarted == false)
            {
                if (m_file.ReleaseObject() == 0)
                    m_file.__dtor();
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
                // When the state is not dirty nothing is rebuilt, so the alternate bitmap and size
                // from the last rebuild stay in place.
                if (GetDirty())
                {
                    double rad = GetRotationRads();
                    double sin_rad = System.Math.Sin(rad);
                    double cos_rad = System.Math.Cos(rad);
                    gtBitmap bitmap = m_bitmap;
                    // These products project the bitmap sides onto the rotated axes. Example: 10
                    // wide and 20 high at 30 degrees gives height_sin 10, height_cos about 17.32,
                    // width_sin 5 and width_cos about 8.66, so the box below is about 18.66 by
                    // 22.32 before zoom.
                    double height_sin = (double)bitmap.GetHeight() * sin_rad;
                    double height_cos = (double)bitmap.GetHeight() * cos_rad;
                    double width_sin = (double)bitmap.GetWidth() * sin_rad;
                    double width_cos = (double)bitmap.GetWidth() * cos_rad;
                    // xr_xsin and yr_xcos first hold the absolute width_sin and height_cos for the
                    // box size. They are then reused as the origin offsets.
                    double abs_height_sin, abs_width_cos, xr_xsin, yr_xcos;
                    if (width_sin < 0)
                        xr_xsin = -width_sin;
                    else
                        xr_xsin = width_sin;
                    if (height_cos < 0)
                        yr_xcos = -height_cos;
                    else
                        yr_xcos = height_cos;
                    if (height_sin < 0)
                        abs_height_sin = -height_sin;
                    else
                        abs_height_sin = height_sin;
                    if (width_cos < 0)
                        abs_width_cos = -width_cos;
                    else
                        abs_width_cos = width_cos;
                    // The rotated bounding box, scaled by zoom. Example: a 10 by 20 bitmap at 90
                    // degrees gives 20 by 10 before zoom.
                    double width = GetZoom() * (abs_width_cos + abs_height_sin);
                    double height = GetZoom() * (yr_xcos + xr_xsin);
                    // Each quadrant of the angle gives its own origin offset for the rotated
                    // image. The angle is reduced by the quadrant start before the offset is
                    // computed.
                    if (sin_rad >= 0 && cos_rad >= 0)
                    {
                        // First quadrant. Example: width 10 at 30 degrees gives width_sin 5, so
                        // the offsets are 2.5 and about -4.33, which the call below truncates to 2
                        // and -4.
                        xr_xsin = width_sin * sin_rad;
                        yr_xcos = -(width_sin * cos_rad);
                    }
                    else if (sin_rad >= 0 && cos_rad <= 0)
                    {
                        // Second quadrant: rad now counts from 90 degrees, and height_cos is
                        // negative here.
                        rad -= System.Math.PI / 2.0;
                        double cos_rc = System.Math.Cos(rad);
                        xr_xsin = m_bitmap.GetWidth() - cos_rc * height_cos;
                        yr_xcos = -(System.Math.Sin(rad) * height_cos);
                    }
                    else if (sin_rad <= 0 && cos_rad <= 0)
                    {
                        // Third quadrant: rad counts from 180 degrees, and width_sin is negative
                        // here.
                        rad -= System.Math.PI;
                        double sin_rc = System.Math.Sin(rad);
                        xr_xsin = m_bitmap.GetWidth() + sin_rc * width_sin;
                        double cos_rc = System.Math.Cos(rad);
                        yr_xcos = m_bitmap.GetHeight() - cos_rc * width_sin;
                    }
                    else
                    {
                        // Fourth quadrant: rad counts from 270 degrees. Sine is negative and
                        // height_cos positive here.
                        rad -= 3.0 * System.Math.PI / 2.0;
                        xr_xsin = -(System.Math.Cos(rad) * height_cos);
                        double sin_rc = System.Math.Sin(rad);
                        yr_xcos = m_bitmap.GetHeight() - sin_rc * height_cos;
                    }
                    // The previous copy is released first; otherwise its reference would be lost
                    // when the field is overwritten.
                    if (m_alt_bitmap != null && System.Environment.HasShutdownStarted == false)
                    {
                        if (m_alt_bitmap.ReleaseObject() == 0)
                            m_alt_bitmap.__dtor();
                        m_alt_bitmap = null;
                    }
                    // The offsets and the size are truncated to integers before being passed on.
                    m_alt_bitmap = m_bitmap.ZoomRotate((float)((int)xr_xsin), (float)((int)yr_xcos),
                                                       (int)width, (int)height, (float)GetZoom(), GetRotationRads(),
                                                       24);
                    // If the source bitmap reports an error, the partial result is discarded and
                    // the current size is kept.
                    if (m_copy_err(m_bitmap) == 0)
                    {
                        // The object size becomes the size the rotated bitmap reports, not the
                        // width and height computed above.
                        SetWidth(m_alt_bitmap.GetWidth());
                        SetHeight(m_alt_bitmap.GetHeight());
                    }
                    else
                    {
                        if (m_alt_bitmap != null && System.Environment.HasShutdownStarted == false)
                        {
                            if (m_alt_bitmap.ReleaseObject() == 0)
                                m_alt_bitmap.__dtor();
                            m_alt_bitmap = null;
                        }
                    }
                }
            }
            else
            {
                // This branch runs on every call, whatever the dirty flag says.
                if (m_alt_bitmap != null && System.Environment.HasShutdownStarted == false)
                {
                    if (m_alt_bitmap.ReleaseObject() == 0)
                        m_alt_bitmap.__dtor();
                    m_alt_bitmap = null;
                }
                if (m_bitmap != null)
                {
                    SetWidth(m_bitmap.GetWidth());
                    SetHeight(m_bitmap.GetHeight());
                }
            }
        }
        /// <summary>
        /// Sets the fields to null without releasing what they held. The constructors call it
        /// before any field is assigned.
        /// </summary>
        void m_init()
        {
            m_file = null;
            m_file_pos = 0;
            m_bitmap = null;
            m_name = null;
            m_guid = null;
            m_description = null;
            m_alt_bitmap = null;
            m_metadata = null;
        }
        /// <summary>
        /// The caller gets an added reference and must release it.
        /// </summary>
        public gtString GetName()
        {
            m_clear_err();
            if (m_name != null)
                m_name.AddReference();
            return m_name;
        }
        public void SetName(gtString name)
        {
            m_clear_err();
            if (name != null)
                name.AddReference();
            if (m_name != null && System.Environment.HasShutdownStarted == false)
            {
                if (m_name.ReleaseObject() == 0)
                    m_name.__dtor();
                m_name = null;
            }
            m_name = name;
        }
        /// <summary>
        /// An icon without a description gives an empty string. The caller owns one reference.
        /// </summary>
        public gtString GetDescription()
        {
            m_clear_err();
            // The empty string is a new object on each call, so the caller releases it just as it
            // would the stored description.
            if (m_description == null)
                return new gtString("");
            m_description.AddReference();
            return m_description;
        }
        /// <summary>
        /// Writes the icon chunk (header, name, guid, description), its metadata and its bitmap.
        /// </summary>
        public unsafe void Save(gtFile file)
        {
            m_clear_err();
            // Without a bitmap nothing is written, not even the icon chunk. The reference held in
            // bitmap is released at the end.
            gtBitmap bitmap = GetBitmap();
            if (bitmap == null)
                return;
            gtChunk chunk = new gtChunk();
            // The header records the raw bitmap size, not the zoomed or rotated object size.
            // Compression is always written as 0.
            m_header.width = bitmap.GetWidth();
            m_header.height = bitmap.GetHeight();
            m_header.offset_x = GetOffsetX();
            m_header.offset_y = GetOffsetY();
            m_header.compression = 0;
            chunk.WriteHeader(file, gtChunk.ID_ICON, 0);
            fixed (gt_icon_header* header = &m_header)
                file.Write((void*)header, sizeof(gt_icon_header));
            chunk.WriteString(file, m_name);
            chunk.WriteString(file, m_guid);
            chunk.WriteString(file, m_description);
            // Replaces the 0 size written with the header. It takes the bytes from the chunk start
            // to the current position, minus 8 for the uint id and int size that ReadHeader reads
            // back. Example: a start of 100 and Tell 160 give 52.
            chunk.WriteSize(file, file.Tell() - chunk.GetLastChunk() - 8);
            if (m_copy_err(chunk) == 0)
            {
                // Metadata is always written, creating an empty one if needed, because
                // LoadFromMapLib reads a metadata block after every icon chunk.
                if (m_metadata == null)
                    m_metadata = new gtMetaData();
                m_metadata.Save(file);
                if (m_copy_err(m_metadata) == 0)
                {
                    // PICH, PICP and PICD are the three chunks that LoadFromMapLib skips.
                    bitmap.SavePICH(file, m_header.compression);
                    bitmap.SavePICP(file);
                    bitmap.SavePICD(file, m_header.compression);
                    m_copy_err(bitmap);
                }
            }
            // The chunk and the bitmap reference are released whether or not an error occurred.
            if (System.Environment.HasShutdownStarted == false && chunk.ReleaseObject() == 0)
                chunk.__dtor();
            if (System.Environment.HasShutdownStarted == false && bitmap.ReleaseObject() == 0)
                bitmap.__dtor();
        }
        /// <summary>
        /// Reads what Save wrote. The bitmap stays in the file and GetBitmap reads it on first
        /// use; size and offsets come from the header.
        /// </summary>
        public unsafe void LoadFromMapLib(gtFile file)
        {
            uint id;
            int size;

            m_clear_err();
            gtChunk chunk = new gtChunk();
            chunk.ReadHeader(file, &id, &size);
            // A wrong id is flagged only when the header read itself succeeded. Either error skips
            // everything below.
            if (m_copy_err(chunk) == 0 && id != gtChunk.ID_ICON)
                m_set_err(10011, Module.ERRMSG_INVALID_MAPLIB);
            if (m_err_num == 0)
            {
                // Raw bytes go straight into m_header in the same layout Save wrote.
                fixed (gt_icon_header* header = &m_header)
                    file.Read((void*)header, sizeof(gt_icon_header));
                m_name = chunk.ReadString(file);
                m_guid = chunk.ReadString(file);
                m_description = chunk.ReadString(file);
                if (m_copy_err(chunk) == 0)
                {
                    m_metadata = new gtMetaData();
                    m_metadata.LoadFromMapLib(file);
                    m_copy_err(m_metadata);
                }
            }
            if (m_err_num == 0)
            {
                // The icon keeps the file for reading the bitmap later, so it takes its own
                // reference; m_close drops it.
                file.AddReference();
                m_file = file;
                // The position right after the metadata, where the PICH chunk begins.
                m_file_pos = file.Tell();
                SetWidth(m_header.width);
                SetHeight(m_header.height);
                SetOffsetX(m_header.offset_x);
                SetOffsetY(m_header.offset_y);
                // Skipping the three picture chunks leaves the file at whatever follows this icon.
                chunk.SkipChunks(file, 3);
                m_copy_err(chunk);
            }
            if (System.Environment.HasShutdownStarted == false && chunk.ReleaseObject() == 0)
                chunk.__dtor();
        }
    }
}
