/*
 * Converts between geographic positions and viewer pixels for one map, and stores the map in a
 * chunked file and reads it back. SetScale fits an affine scale from two or three position/pixel
 * pairs, and SetScalePolar fits a polar scale from four. Both store the zoom-1 result in a header
 * and go through m_set_scaled, whose m_calc_zoom_rotation derives the viewer coefficients that
 * m_to_point and m_to_position use. Positions enter through m_to_map_coord, which converts them to
 * the datum and grid of m_template. LoadFromMapLib reads the parts that Save writes, in the same
 * order. It keeps the file and the offset of the bitmap chunks so that m_get_maplib_bitmap reads
 * the bitmap on first use. Each object setter adds a reference to the new object before releasing
 * the old one.
 */
using System;
using System.Runtime.InteropServices;

namespace MapLibNET
{
    internal partial class gtMap : gtObject
    {
        /// <summary>
        /// If m_init throws, the finally block releases the half-built map before the exception
        /// leaves.
        /// </summary>
        public gtMap()
        {
            bool ctor_completed = false;
            try
            {
                this.m_init();
                ctor_completed = true;
            }
            finally
            {
                if (!ctor_completed)
                    __dtor();
            }
        }
        /// <summary>
        /// As the default constructor, then takes a reference to Name of its own.
        /// </summary>
        public gtMap(gtString Name)
        {
            bool ctor_completed = false;
            try
            {
                this.m_init();
                this.SetName(Name);
                ctor_completed = true;
            }
            finally
            {
                if (!ctor_completed)
                    __dtor();
            }
        }
        public override void Close()
        {
            gtPosition oldTemplate;

            if (this.m_err_num != 0)
            {
                this.m_clear_err0();
            }
            // Drops the file reference taken in LoadFromMapLib and resets the bitmap offset, so
            // IsBlankmap then reports true. During runtime shutdown the releases are skipped and
            // the fields kept.
            if (this.m_file != null && !(System.Environment.HasShutdownStarted))
            {
                gtFile oldFile;

                if (this.m_file.ReleaseObject() == 0)
                {
                    oldFile = this.m_file;
                    if (oldFile != null)
                        oldFile.__dtor();
                }
                this.m_file = null;
            }
            this.m_file_pos = 0;
            // The template holding the map's datum and grid is released as well.
            if (this.m_template != null && !(System.Environment.HasShutdownStarted))
            {
                if (this.m_template.ReleaseObject() == 0)
                {
                    oldTemplate = this.m_template;
                    if (oldTemplate != null)
                        oldTemplate.__dtor();
                }
                this.m_template = null;
            }
        }
        /// <summary>
        /// Drops both bitmaps and both cached segment windows. A map read from a file rereads its
        /// bitmap from m_file_pos on next use, but a bitmap given through SetBitmap has no file to
        /// be reread from.
        /// </summary>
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
                        bitmap.__dtor();
                }
                this.m_bitmap = null;
            }
            if (this.m_maplib_bitmap != null && !(System.Environment.HasShutdownStarted))
            {
                if (this.m_maplib_bitmap.ReleaseObject() == 0)
                {
                    maplibBitmap = this.m_maplib_bitmap;
                    if (maplibBitmap != null)
                        maplibBitmap.__dtor();
                }
                this.m_maplib_bitmap = null;
            }
            if (this.m_last_viewer_seg != null && !(System.Environment.HasShutdownStarted))
            {
                if (this.m_last_viewer_seg.ReleaseObject() == 0)
                {
                    viewerSeg = this.m_last_viewer_seg;
                    if (viewerSeg != null)
                        viewerSeg.__dtor();
                }
                this.m_last_viewer_seg = null;
            }
            if (this.m_last_maplib_seg != null && !(System.Environment.HasShutdownStarted))
            {
                if (this.m_last_maplib_seg.ReleaseObject() == 0)
                {
                    maplibSeg = this.m_last_maplib_seg;
                    if (maplibSeg != null)
                        maplibSeg.__dtor();
                }
                this.m_last_maplib_seg = null;
            }
        }
        public void SetBackground(gtBrush v)
        {
            gtWindow maplibSeg, viewerSeg;

            // A null brush is ignored and the current one kept.
            if (v != null)
            {
                // The reference is added before the old brush is released, so passing the current
                // brush again cannot destroy it.
                v.AddReference();
                if (this.m_background != null && !(System.Environment.HasShutdownStarted))
                {
                    gtBrush oldBackground;

                    if (this.m_background.ReleaseObject() == 0)
                    {
                        oldBackground = this.m_background;
                        if (oldBackground != null)
                            oldBackground.__dtor();
                    }
                    this.m_background = null;
                }
                this.m_background = v;
                // Cached segments were drawn with the old brush and are dropped.
                if (this.m_last_viewer_seg != null && !(System.Environment.HasShutdownStarted))
                {
                    if (this.m_last_viewer_seg.ReleaseObject() == 0)
                    {
                        viewerSeg = this.m_last_viewer_seg;
                        if (viewerSeg != null)
                            viewerSeg.__dtor();
                    }
                    this.m_last_viewer_seg = null;
                }
                if (this.m_last_maplib_seg != null && !(System.Environment.HasShutdownStarted))
                {
                    if (this.m_last_maplib_seg.ReleaseObject() == 0)
                    {
                        maplibSeg = this.m_last_maplib_seg;
                        if (maplibSeg != null)
                            maplibSeg.__dtor();
                    }
                    this.m_last_maplib_seg = null;
                }
            }
        }
        public void SetBitmapDirty([MarshalAs(UnmanagedType.U1)] bool v)
        {
            gtWindow viewerSeg;
            gtWindow maplibSeg;
            // Clearing the flag records the background's modification count, so GetBitmapDirty
            // notices later brush edits.
            if (!(v))
            {
                this.m_bitmap_dirty = false;
                this.m_last_background_mod_cnt = this.m_background.GetModifiedCount();
            }
            else
            {
                // Setting the flag drops the cached segment windows so they are rebuilt.
                if (this.m_last_viewer_seg != null && !(System.Environment.HasShutdownStarted))
                {
                    if (this.m_last_viewer_seg.ReleaseObject() == 0)
                    {
                        viewerSeg = this.m_last_viewer_seg;
                        if (viewerSeg != null)
                            viewerSeg.__dtor();
                    }
                    this.m_last_viewer_seg = null;
                }
                if (this.m_last_maplib_seg != null && !(System.Environment.HasShutdownStarted))
                {
                    if (this.m_last_maplib_seg.ReleaseObject() == 0)
                    {
                        maplibSeg = this.m_last_maplib_seg;
                        if (maplibSeg != null)
                            maplibSeg.__dtor();
                    }
                    this.m_last_maplib_seg = null;
                }
                this.m_bitmap_dirty = true;
            }
        }
        public void SetMetaData(gtMetaData metadata)
        {
            // Reference first, then release, as in SetBackground; null clears the metadata.
            if (metadata != null)
                metadata.AddReference();
            if (this.m_metadata != null && !(System.Environment.HasShutdownStarted))
            {
                gtMetaData oldMetadata;
                if (this.m_metadata.ReleaseObject() == 0)
                {
                    oldMetadata = this.m_metadata;
                    if (oldMetadata != null)
                        oldMetadata.__dtor();
                }
                this.m_metadata = null;
            }
            this.m_metadata = metadata;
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
                    count = keyValue.GetValueSize();
                    target = pBuffer;
                    source = keyValue.GetValue();
                    // Without this check the do-while would run once with count 0 and keep going
                    // below zero; a zero size copies nothing but still counts as found.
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
                // The looked-up entry is owned here and released once copied.
                if (!(System.Environment.HasShutdownStarted) && keyValue.ReleaseObject() == 0)
                {
                    keyValue.__dtor();
                }
            }
            return found;
        }
        public int GetMetaDataCount()
        {
            int count;

            // Returns 0 without creating a metadata object.
            gtMetaData metadata = this.m_metadata;
            if (metadata != null)
                count = metadata.GetCount();
            else
                count = 0;
            return count;
        }
        /// <summary>
        /// Viewer pixel to east/north in the map's datum and grid, the inverse of m_to_point;
        /// projection values other than 0, 1 and 2 leave e and n unwritten.
        /// </summary>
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
                    // Pixel y is flipped to count upwards, matching the negated y in SetScalePolar
                    // and m_to_point.
                    y = -y;
                    dx = x - m_rot_x0;
                    absDx = (dx < 0.0) ? (-dx) : (dx);
                    dy = y - m_rot_y0;
                    absDy = (dy < 0.0) ? (-dy) : (dy);
                    // Within one pixel of the pole in both axes the angle has no meaning, so e
                    // becomes 0 and n the pole's northing.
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
                            angle = (dy < 0.0) ? -Module.M_PI2 : Module.M_PI2;
                        }
                        // Angle 0 lies at easting m_rot_e0, and each radian adds 1/m_rot_dvde.
                        east = angle / m_rot_dvde + m_rot_e0;
                        // The radius comes from the larger offset, so the division is by the
                        // larger of cos and sin, never one near zero. Example: with the pole at
                        // (100,-100), pixel (110,100) gives y -100, dx 10, dy 0, angle 0 and east
                        // m_rot_e0. With m_rot_drdn -5 and m_rot_n0 3, north is 10/1/-5 + 3 = 1.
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
        /// <summary>
        /// East/north in the map's datum and grid to a viewer pixel as doubles; projection values
        /// other than 0, 1 and 2 give (0, 0).
        /// </summary>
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
                case 0:
                case 1:
                    absDedx = (m_rot_dedx < 0.0) ? (-m_rot_dedx) : (m_rot_dedx);
                    absDedy = (m_rot_dedy < 0.0) ? (-m_rot_dedy) : (m_rot_dedy);
                    // Solves the two affine equations for x and y, dividing by the larger of
                    // |m_rot_dedx| and |m_rot_dedy|. The second divisor equals the determinant
                    // over that pivot, which SetScale keeps nonzero. Example: dedx 2, dedy 0, dndx
                    // 0, dndy -3 and origin (1000, 5000); e 1010 and n 4970 give offsetE 10, y =
                    // -30 / -3 = 10 and x = 10 / 2 = 5.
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
                    // Radius grows linearly with northing from m_rot_n0, and angle linearly with
                    // easting from m_rot_e0; y is negated back to pixel rows that grow downwards.
                    radius = (n - m_rot_n0) * m_rot_drdn;
                    angle = (e - m_rot_e0) * m_rot_dvde;
                    pointX = m_rot_x0 + System.Math.Cos(angle) * radius;
                    pointY = -(m_rot_y0 + System.Math.Sin(angle) * radius);
                    break;
            }
            *x = pointX;
            *y = pointY;
        }

        /// <summary>
        /// Defaults for a new, unscaled map: zoom 1, no rotation, 256-pixel segments, a fresh
        /// background brush, and m_zone_int -1 so GetZoneInt parses on first use.
        /// </summary>
        private void m_init()
        {
            this.m_name = null;
            this.m_zone_str = null;
            this.m_zone_int = -1;
            this.m_projection = 0;
            this.m_bScaled = false;
            this.m_zoom = 1.0;
            this.m_rotation_rads = 0.0;
            this.m_header.seg_width = 0x100;
            this.m_header.seg_height = 0x100;
            this.m_background = new gtBrush(0xff, 0xff, 0xff);
            // The map's datum and grid: scale positions are converted to them.
            this.m_template = new gtPosition(true);
        }
        public gtString GetName()
        {
            if (this.m_err_num != 0)
            {
                this.m_clear_err0();
            }
            // The caller receives its own reference to the name.
            if (this.m_name != null)
                this.m_name.AddReference();
            return this.m_name;
        }
        public void SetName(gtString name)
        {
            // Reference before release, so setting the current name again keeps it alive.
            if (name != null)
                name.AddReference();
            if (this.m_name != null && !(System.Environment.HasShutdownStarted))
            {
                if (this.m_name.ReleaseObject() == 0)
                    this.m_name.__dtor();
                this.m_name = null;
            }
            this.m_name = name;
        }
        public int GetWidth()
        {
            return this.m_header.width;
        }
        public int GetHeight()
        {
            return this.m_header.height;
        }
        public gtPoint GetSize()
        {
            if (this.m_err_num != 0)
            {
                this.m_clear_err0();
            }
            // A new point owned by the caller.
            return new gtPoint(this.GetWidth(), this.GetHeight());
        }
        public int GetSegWidth()
        {
            return this.m_header.seg_width;
        }
        public int GetSegHeight()
        {
            return this.m_header.seg_height;
        }
        /// <summary>
        /// The window of whole segments that covers the given pixel rectangle.
        /// </summary>
        public gtWindow MakeSegWin(int left, int top, int width, int height)
        {
            // Left and top round down to a segment boundary, right and bottom round up. With
            // 256-pixel segments on a 600-pixel-wide map, left 300 width 100 gives 256 to 512.
            // Left 500 width 100 gives 256 to 768, clamped to 600, width 344. Division truncates
            // toward zero, so negative input is not rounded down. The caller owns the returned
            // window.
            int seg_w = this.GetSegWidth();
            int seg_h = this.GetSegHeight();
            int seg_left = (left / seg_w) * seg_w;
            int seg_top = (top / seg_h) * seg_h;
            int seg_right = ((left + width + seg_w - 1) / seg_w) * seg_w;
            int seg_bottom = ((top + height + seg_h - 1) / seg_h) * seg_h;
            // The last segments end with the map.
            if (seg_right > this.GetWidth())
                seg_right = this.GetWidth();
            if (seg_bottom > this.GetHeight())
                seg_bottom = this.GetHeight();
            return new gtWindow(seg_left, seg_top, seg_right - seg_left, seg_bottom - seg_top);
        }
        /// <summary>
        /// The bitmap and the segment size of a new map. The map keeps its own reference.
        /// </summary>
        public void SetBitmap(gtBitmap bitmap, int seg_width, int seg_height)
        {
            // bitmap must not be null, since its width and height become the map's size. The
            // segment sizes are taken as given; zero makes SameSegment and MakeSegWin divide by
            // zero. No file is attached, so Save writes this bitmap.
            if (bitmap != null)
                bitmap.AddReference();
            if (this.m_maplib_bitmap != null && !(System.Environment.HasShutdownStarted))
            {
                if (this.m_maplib_bitmap.ReleaseObject() == 0)
                    this.m_maplib_bitmap.__dtor();
                this.m_maplib_bitmap = null;
            }
            this.m_maplib_bitmap = bitmap;
            this.m_header.width = bitmap.GetWidth();
            this.m_header.height = bitmap.GetHeight();
            this.m_header.seg_width = seg_width;
            this.m_header.seg_height = seg_height;
            this.m_bitmap_dirty = true;
        }
        /// <summary>
        /// East and north of a position in the map's datum and grid: longitude and latitude in
        /// radians when the map has no grid.
        /// </summary>
        private unsafe void m_to_map_coord(gtPosition pos, double* e, double* n)
        {
            // A copy is converted, so the caller's position keeps its own datum and grid.
            gtPosition position = pos.Copy();
            position.MakeSameDatum(this.m_template);
            position.MakeSameGrid(this.m_template);
            if (this.m_template.GetGrid() == 0)
            {
                *e = position.GetLongitudeRads();
                *n = position.GetLatitudeRads();
            }
            else
            {
                *e = position.GetEasting();
                *n = position.GetNorthing();
            }
            // Conversion errors move to this map; callers test m_err_num before using e and n.
            this.m_copy_err(position);
            if (!(System.Environment.HasShutdownStarted) && position.ReleaseObject() == 0)
                position.__dtor();
        }
        /// <summary>
        /// Scale from two pairs (no rotation: east follows x, north follows y) or three pairs (any
        /// affine mapping). Pairs that cannot define a scale set the invalid argument error.
        /// </summary>
        public unsafe void SetScale(gtPosition position1, gtPoint point1, gtPosition position2, gtPoint point2, gtPosition position3, gtPoint point3)
        {
            double e1, n1, e2 = 0.0, n2 = 0.0, e3 = 0.0, n3 = 0.0;
            double x1, y1, x2, y2, x3, y3, det;
            gt_map_header_ex ex;

            if (this.m_err_num != 0)
            {
                this.m_clear_err0();
            }
            // Position 3 and point 3 may be null; the third pair is used only when both are given.
            if (position1 == null || point1 == null || position2 == null || point2 == null)
            {
                m_set_err(10003, Module.ERRMSG_INVALID_ARGUMENT);
                return;
            }
            this.m_to_map_coord(position1, &e1, &n1);
            if (this.m_err_num == 0)
                this.m_to_map_coord(position2, &e2, &n2);
            if (this.m_err_num == 0 && position3 != null && point3 != null)
                this.m_to_map_coord(position3, &e3, &n3);
            // Any conversion failure stops here with the map's error already set.
            if (this.m_err_num != 0)
                return;
            x1 = point1.GetDoubleX(); y1 = point1.GetDoubleY();
            x2 = point2.GetDoubleX(); y2 = point2.GetDoubleY();
            if (position3 == null || point3 == null)
            {
                // Two pairs fix east along x and north along y only, so they must differ in both x
                // and y. Example: pixel (0,0) at east 1000 north 5000 and (100,200) at 1200, 4400
                // give dedx 200/100 = 2 and dndy -600/200 = -3.
                if (x2 == x1 || y2 == y1)
                {
                    m_set_err(10003, Module.ERRMSG_INVALID_ARGUMENT);
                    return;
                }
                ex.dedx = (e2 - e1) / (x2 - x1);
                ex.dedy = 0.0;
                ex.dndx = 0.0;
                ex.dndy = (n2 - n1) / (y2 - y1);
            }
            else
            {
                x3 = point3.GetDoubleX(); y3 = point3.GetDoubleY();
                // Three pairs: Cramer's rule on the differences from pair 1; det is zero when the
                // three pixels lie on one line.
                det = (x2 - x1) * (y3 - y1) - (x3 - x1) * (y2 - y1);
                if (det == 0.0)
                {
                    m_set_err(10003, Module.ERRMSG_INVALID_ARGUMENT);
                    return;
                }
                ex.dedx = ((e2 - e1) * (y3 - y1) - (e3 - e1) * (y2 - y1)) / det;
                ex.dedy = ((x2 - x1) * (e3 - e1) - (x3 - x1) * (e2 - e1)) / det;
                ex.dndx = ((n2 - n1) * (y3 - y1) - (n3 - n1) * (y2 - y1)) / det;
                ex.dndy = ((x2 - x1) * (n3 - n1) - (x3 - x1) * (n2 - n1)) / det;
            }
            // Equal positions give a scale no pixel can be found back from.
            if (ex.dedx * ex.dndy - ex.dedy * ex.dndx == 0.0)
            {
                m_set_err(10003, Module.ERRMSG_INVALID_ARGUMENT);
                return;
            }
            // The origin is the east/north of pixel (0,0), found back from pair 1: in the example
            // above origo_e 1000 and origo_n 5000.
            ex.origo_e = e1 - ex.dedx * x1 - ex.dedy * y1;
            ex.origo_n = n1 - ex.dndx * x1 - ex.dndy * y1;
            // The points count as map pixels at zoom 1 without rotation; m_calc_zoom_rotation then
            // applies the current zoom and rotation.
            this.m_header_ex = ex;
            this.m_set_scaled(1);
        }
        /// <summary>
        /// Polar scale: pairs 1 and 2 lie on one meridian, pairs 3 and 4 on one parallel. The
        /// pole lies on the meridian line, at the point whose distance to point 3 is the radius
        /// that the meridian's pixels give the latitude of the parallel.
        /// </summary>
        public unsafe void SetScalePolar(gtPosition position1, gtPoint point1, gtPosition position2, gtPoint point2, gtPosition position3, gtPoint point3, gtPosition position4, gtPoint point4)
        {
            double e1, n1, e2, n2, e3, n3, e4, n4;
            double x1, y1, x2, y2, x3, y3, x4, y4, dx, dy, len, c, wx, wy, det, t, r1, r2, a3, a4;
            gt_map_header_polar polar;

            if (this.m_err_num != 0)
            {
                this.m_clear_err0();
            }
            if (position1 == null || point1 == null || position2 == null || point2 == null || position3 == null || point3 == null || position4 == null || point4 == null)
            {
                m_set_err(10003, Module.ERRMSG_INVALID_ARGUMENT);
                return;
            }
            // Errors are tested once, after all four conversions.
            this.m_to_map_coord(position1, &e1, &n1);
            this.m_to_map_coord(position2, &e2, &n2);
            this.m_to_map_coord(position3, &e3, &n3);
            this.m_to_map_coord(position4, &e4, &n4);
            if (this.m_err_num != 0)
                return;
            // Pixel y grows downwards; the polar formulas count it upwards.
            x1 = point1.GetDoubleX(); y1 = -point1.GetDoubleY();
            x2 = point2.GetDoubleX(); y2 = -point2.GetDoubleY();
            x3 = point3.GetDoubleX(); y3 = -point3.GetDoubleY();
            x4 = point4.GetDoubleX(); y4 = -point4.GetDoubleY();
            // The pole is p1 + t * u (u the unit vector from point 1 to point 2): the radius
            // along the meridian is linear in the northing, which puts the parallel of point 3
            // at radius c - t; |p1 + t * u - p3| = |c - t| is linear in t.
            dx = x2 - x1; dy = y2 - y1;
            len = System.Math.Sqrt(dx * dx + dy * dy);
            wx = x1 - x3; wy = y1 - y3;
            c = (n1 != n2) ? (n3 - n1) / (n2 - n1) * len : 0.0;
            det = (len != 0.0) ? (wx * dx + wy * dy) / len + c : 0.0;
            // Rejects coincident points 1 and 2, equal northings on the meridian, equal eastings
            // on the parallel, and a zero denominator for t.
            if (det == 0.0 || n1 == n2 || e3 == e4)
            {
                m_set_err(10003, Module.ERRMSG_INVALID_ARGUMENT);
                return;
            }
            // Example: points 1, 2 and 3 at (0,10), (0,20) and (15,0) after the flip, with
            // northings 10, 20 and 15. That gives len 10, c 5, w (-15,10), det 10 + 5 = 15 and t =
            // (25 - 325) / 30 / 10 = -1, so the pole is (0,0).
            t = (c * c - wx * wx - wy * wy) / (2.0 * det) / len;
            polar.x0 = x1 + t * dx;
            polar.y0 = y1 + t * dy;
            // The radii of points 1 and 2 give the radius per unit of northing: in the example r1
            // 10, r2 20, drdn 1, and pole northing n0 = 10 - 10 = 0.
            r1 = System.Math.Sqrt((x1 - polar.x0) * (x1 - polar.x0) + (y1 - polar.y0) * (y1 - polar.y0));
            r2 = System.Math.Sqrt((x2 - polar.x0) * (x2 - polar.x0) + (y2 - polar.y0) * (y2 - polar.y0));
            a3 = System.Math.Atan2(y3 - polar.y0, x3 - polar.x0);
            a4 = System.Math.Atan2(y4 - polar.y0, x4 - polar.x0);
            // Keeps a4 within pi of a3 so the angle from point 3 to point 4 takes the shorter way;
            // a3 3.0 and a4 -3.0 become 3.0 and about 3.28.
            if (a4 - a3 > System.Math.PI) a4 -= 2.0 * System.Math.PI;
            if (a3 - a4 > System.Math.PI) a4 += 2.0 * System.Math.PI;
            polar.drdn = (r2 - r1) / (n2 - n1);
            polar.n0 = n1 - r1 / polar.drdn;
            polar.dvde = (a4 - a3) / (e4 - e3);
            // Angle 0 lies at easting e0, and each unit of easting turns dvde radians.
            polar.e0 = e3 - a3 / polar.dvde;
            // A zero rate would make the inverse in m_to_position divide by zero.
            if (polar.drdn == 0.0 || polar.dvde == 0.0)
            {
                m_set_err(10003, Module.ERRMSG_INVALID_ARGUMENT);
                return;
            }
            this.m_polar = polar;
            // Only m_polar changes; m_header_ex keeps its earlier values.
            this.m_set_scaled(2);
        }
        /// <summary>
        /// Switches to the given projection, marks scale and bitmap as changed, and derives the
        /// viewer coefficients.
        /// </summary>
        private void m_set_scaled(int projection)
        {
            gtString zone = this.m_template.GetZoneStr();
            this.m_projection = projection;
            this.m_bScaled = true;
            this.m_scale_changed = true;
            this.m_bitmap_dirty = true;
            // The template's zone string is stored for GetZoneInt and Save; m_set_zone takes its
            // own reference, so the one this method got is released after it.
            this.m_set_zone(zone);
            if (zone != null && !(System.Environment.HasShutdownStarted) && zone.ReleaseObject() == 0)
                zone.__dtor();
            this.m_calc_zoom_rotation();
        }
        private void m_set_zone(gtString zone)
        {
            if (zone != null)
                zone.AddReference();
            if (this.m_zone_str != null && !(System.Environment.HasShutdownStarted))
            {
                if (this.m_zone_str.ReleaseObject() == 0)
                    this.m_zone_str.__dtor();
                this.m_zone_str = null;
            }
            this.m_zone_str = zone;
            // Makes GetZoneInt parse the new string.
            this.m_zone_int = -1;
        }
        /// <summary>
        /// Turns the saved scale (map pixels, zoom 1, no rotation) into the viewer's: a viewer
        /// pixel is the map pixel zoomed and turned by the rotation about the map's origin.
        /// </summary>
        private void m_calc_zoom_rotation()
        {
            // The map pixel of viewer pixel (X, Y) is ((cos*X + sin*Y)/zoom, (-sin*X +
            // cos*Y)/zoom). The affine coefficients are therefore the saved ones times that
            // matrix, and the origin at pixel (0,0) stays unchanged. Example: zoom 2 with rotation
            // 0 halves dedx, and viewer pixel 10 lands on map pixel 5.
            double cos_r = System.Math.Cos(this.m_rotation_rads) / this.m_zoom;
            double sin_r = System.Math.Sin(this.m_rotation_rads) / this.m_zoom;

            this.m_rot_dedx = this.m_header_ex.dedx * cos_r - this.m_header_ex.dedy * sin_r;
            this.m_rot_dedy = this.m_header_ex.dedx * sin_r + this.m_header_ex.dedy * cos_r;
            this.m_rot_dndx = this.m_header_ex.dndx * cos_r - this.m_header_ex.dndy * sin_r;
            this.m_rot_dndy = this.m_header_ex.dndx * sin_r + this.m_header_ex.dndy * cos_r;
            this.m_origo_e = this.m_header_ex.origo_e;
            this.m_origo_n = this.m_header_ex.origo_n;
            cos_r = System.Math.Cos(this.m_rotation_rads) * this.m_zoom;
            sin_r = System.Math.Sin(this.m_rotation_rads) * this.m_zoom;
            // The pole pixel is turned and zoomed in the viewer's direction, and the radius per
            // northing grows with the zoom.
            this.m_rot_x0 = this.m_polar.x0 * cos_r + this.m_polar.y0 * sin_r;
            this.m_rot_y0 = this.m_polar.y0 * cos_r - this.m_polar.x0 * sin_r;
            this.m_rot_drdn = this.m_polar.drdn * this.m_zoom;
            this.m_rot_dvde = this.m_polar.dvde;
            this.m_rot_n0 = this.m_polar.n0;
            // Rotation shifts the angle origin by rotation/dvde in easting. With dvde 0, as in the
            // zero-filled m_polar before any polar scale, e0 is left unshifted so there is no
            // division by zero.
            this.m_rot_e0 = (this.m_polar.dvde != 0.0) ? this.m_polar.e0 + this.m_rotation_rads / this.m_polar.dvde : this.m_polar.e0;
        }
        /// <summary>
        /// The viewer pixel of a position, or null while the map has no scale.
        /// </summary>
        public unsafe gtPoint ToPoint(gtPosition position)
        {
            double e, n, x, y;

            if (this.m_err_num != 0)
            {
                this.m_clear_err0();
            }
            // Returns null for an unscaled map, a null position, or a failed conversion; unlike
            // the pointer overload the result keeps fractions, and the caller owns it.
            if (!this.m_bScaled || position == null)
                return null;
            this.m_to_map_coord(position, &e, &n);
            if (this.m_err_num != 0)
                return null;
            this.m_to_point(e, n, &x, &y);
            return new gtPoint(x, y);
        }
        /// <summary>
        /// The east/north box of the window's corners, in the map's datum and grid.
        /// </summary>
        public unsafe void GetViewerBoundingBox(gtWindow window, double* minX, double* minY, double* maxX, double* maxY)
        {
            double e, n;

            // Bit 0 of corner picks right over left and bit 1 bottom over top, so the loop visits
            // all four corners. Corner 0 initializes every output, so their incoming values do not
            // matter. minX and maxX receive eastings, minY and maxY northings. For projections 0
            // and 1 the mapping is affine, so the corners bound the whole window.
            for (int corner = 0; corner < 4; corner++)
            {
                int x = ((corner & 1) != 0) ? window.GetRight() : window.GetLeft();
                int y = ((corner & 2) != 0) ? window.GetBottom() : window.GetTop();
                this.m_to_position(x, y, &e, &n);
                if (corner == 0 || e < *minX) *minX = e;
                if (corner == 0 || e > *maxX) *maxX = e;
                if (corner == 0 || n < *minY) *minY = n;
                if (corner == 0 || n > *maxY) *maxY = n;
            }
        }
        /// <summary>
        /// The map's bitmap as the package holds it, read from the opened file on first use. The
        /// caller owns one reference.
        /// </summary>
        private unsafe gtBitmap m_get_maplib_bitmap()
        {
            if (this.m_maplib_bitmap == null)
            {
                // A map with neither a loaded nor a set bitmap reports not opened and returns
                // null.
                if (this.m_file == null)
                {
                    m_set_err(10015, Module.ERRMSG_MAPLIB_NOT_OPENED);
                    return null;
                }
                // m_file_pos is the offset that LoadFromMapLib recorded after the metadata, where
                // the bitmap chunks start.
                this.m_file.Seek(this.m_file_pos, 0);
                this.m_maplib_bitmap = new gtBitmap();
                this.m_maplib_bitmap.LoadFromMapLib(this.m_file);
                // A failed read is released and the field cleared, so the next call tries again.
                if (this.m_copy_err(this.m_maplib_bitmap) != 0)
                {
                    if (!(System.Environment.HasShutdownStarted) && this.m_maplib_bitmap.ReleaseObject() == 0)
                        this.m_maplib_bitmap.__dtor();
                    this.m_maplib_bitmap = null;
                    return null;
                }
            }
            // The extra reference belongs to the caller; the map keeps its own.
            this.m_maplib_bitmap.AddReference();
            return this.m_maplib_bitmap;
        }
        /// <summary>
        /// Writes the map chunk (headers, name, zone), its metadata and its bitmap, compressed
        /// when compress is set.
        /// </summary>
        public unsafe void Save(gtFile file, [MarshalAs(UnmanagedType.U1)] bool compress)
        {
            if (this.m_err_num != 0)
            {
                this.m_clear_err0();
            }
            // Without a bitmap nothing is written, and the error from m_get_maplib_bitmap stays
            // set.
            gtBitmap bitmap = this.m_get_maplib_bitmap();
            if (bitmap == null)
                return;
            gtChunk chunk = new gtChunk();
            // Header fields are refreshed from the live state first, so the bytes on disk match
            // it.
            this.m_header.projection = this.m_projection;
            this.m_header.scaled = this.m_bScaled ? 1 : 0;
            this.m_header.compression = compress ? 1 : 0;
            this.m_header.datum = this.m_template.GetDatum();
            this.m_header.grid = this.m_template.GetGrid();
            // The chunk size goes out as 0 and WriteSize patches it once the name and zone are
            // written.
            chunk.WriteHeader(file, gtChunk.ID_MAP, 0);
            // The three header structs go out as raw bytes of their sizeof, so their layout is the
            // file format; LoadFromMapLib reads them back the same way.
            fixed (gt_map_header* header = &this.m_header)
                file.Write((void*)header, sizeof(gt_map_header));
            fixed (gt_map_header_ex* header_ex = &this.m_header_ex)
                file.Write((void*)header_ex, sizeof(gt_map_header_ex));
            fixed (gt_map_header_polar* polar = &this.m_polar)
                file.Write((void*)polar, sizeof(gt_map_header_polar));
            chunk.WriteString(file, this.m_name);
            chunk.WriteString(file, this.m_zone_str);
            chunk.WriteSize(file, file.Tell() - chunk.GetLastChunk() - 8);
            // Each stage runs only when the previous one left no error: first the metadata (an
            // empty object if none), then the bitmap's PICH, PICP and PICD parts.
            if (this.m_copy_err(chunk) == 0)
            {
                if (this.m_metadata == null)
                    this.m_metadata = new gtMetaData();
                this.m_metadata.Save(file);
                if (this.m_copy_err(this.m_metadata) == 0)
                {
                    bitmap.SavePICH(file, this.m_header.compression);
                    bitmap.SavePICP(file);
                    bitmap.SavePICD(file, this.m_header.compression);
                    this.m_copy_err(bitmap);
                }
            }
            // The chunk and the bitmap reference from m_get_maplib_bitmap are released on every
            // path.
            if (!(System.Environment.HasShutdownStarted) && chunk.ReleaseObject() == 0)
                chunk.__dtor();
            if (!(System.Environment.HasShutdownStarted) && bitmap.ReleaseObject() == 0)
                bitmap.__dtor();
        }
        /// <summary>
        /// Reads what Save wrote. The bitmap stays in the file (the map keeps a reference to it)
        /// and is read when it is needed.
        /// </summary>
        public unsafe void LoadFromMapLib(gtFile file)
        {
            uint id;
            int size;

            if (this.m_err_num != 0)
            {
                this.m_clear_err0();
            }
            gtChunk chunk = new gtChunk();
            chunk.ReadHeader(file, &id, &size);
            // A chunk read error is copied, and a readable chunk of another kind sets the
            // invalid-file error; either way the later steps are skipped.
            if (this.m_copy_err(chunk) == 0 && id != gtChunk.ID_MAP)
                m_set_err(10011, Module.ERRMSG_INVALID_MAPLIB);
            if (this.m_err_num == 0)
            {
                // Raw header bytes, read in the order Save wrote them.
                fixed (gt_map_header* header = &this.m_header)
                    file.Read((void*)header, sizeof(gt_map_header));
                fixed (gt_map_header_ex* header_ex = &this.m_header_ex)
                    file.Read((void*)header_ex, sizeof(gt_map_header_ex));
                fixed (gt_map_header_polar* polar = &this.m_polar)
                    file.Read((void*)polar, sizeof(gt_map_header_polar));
                gtString name = chunk.ReadString(file);
                // SetName and m_set_zone take their own references, so the ones from ReadString
                // are released below.
                this.SetName(name);
                gtString zone = chunk.ReadString(file);
                this.m_set_zone(zone);
                if (this.m_copy_err(chunk) == 0)
                {
                    this.m_projection = this.m_header.projection;
                    this.m_bScaled = this.m_header.scaled != 0;
                    this.m_template.SetDatum(this.m_header.datum);
                    // Grid and zone reach the template only when the file has a grid; otherwise
                    // positions convert to longitude and latitude.
                    if (this.m_header.grid != 0)
                    {
                        this.m_template.SetGrid(this.m_header.grid);
                        this.m_template.SetZoneStr(zone);
                    }
                    this.m_copy_err(this.m_template);
                }
                if (name != null && !(System.Environment.HasShutdownStarted) && name.ReleaseObject() == 0)
                    name.__dtor();
                if (zone != null && !(System.Environment.HasShutdownStarted) && zone.ReleaseObject() == 0)
                    zone.__dtor();
            }
            if (this.m_err_num == 0)
            {
                // The read metadata replaces the map's only when it read without error.
                gtMetaData metadata = new gtMetaData();
                metadata.LoadFromMapLib(file);
                if (this.m_copy_err(metadata) == 0)
                    this.SetMetaData(metadata);
                if (!(System.Environment.HasShutdownStarted) && metadata.ReleaseObject() == 0)
                    metadata.__dtor();
            }
            if (this.m_err_num == 0)
            {
                // The map keeps its own file reference and the offset where the bitmap chunks
                // start; m_get_maplib_bitmap reads the bitmap later.
                file.AddReference();
                this.m_file = file;
                this.m_file_pos = file.Tell();
                // Skips three chunks, the bitmap parts Save writes, so the file is left after this
                // map.
                chunk.SkipChunks(file, 3);
                this.m_copy_err(chunk);
                // The loaded zoom-1 scale is combined with the map's current zoom and rotation.
                this.m_calc_zoom_rotation();
            }
            if (!(System.Environment.HasShutdownStarted) && chunk.ReleaseObject() == 0)
                chunk.__dtor();
        }
    }
}
