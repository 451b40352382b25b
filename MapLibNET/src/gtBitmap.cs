/*
 * Builds, fills, transforms and stores a device-independent bitmap kept as one unmanaged block.
 * Create lays out the header, the palette and bottom-up rows, and Close frees the block, so Create
 * first calls Close. Clear paints the rows from the background brush, and ZoomRotate samples this
 * bitmap into a new bitmap written three bytes per pixel. SavePICH, SavePICP and SavePICD write
 * the header, palette and pixel chunks in that order. LoadFromMapLib reads them back in the same
 * order and stops at the first error.
 */
using System;
using System.Runtime.InteropServices;

namespace MapLibNET
{
    internal partial class gtBitmap : gtObject
    {
        public unsafe gtBitmap()
        {
            // No DIB exists until Create is called; the background starts as a white brush.
            this.m_pDIB = (sbyte*)(0);
            this.m_width_bytes = 0;
            this.m_background = new gtBrush(255, 255, 255);
            this.m_trans_color.transparent = false;
        }
        public gtBitmap(int width, int height, int depth) : this()
        {
            this.Create(width, height, depth);
        }
        /// <summary>
        /// Makes a new DIB of width x height pixels at depth bits: the 40-byte BITMAPINFOHEADER, a
        /// palette of 1 &lt;&lt; depth entries up to 8 bits, then the rows, bottom row first, each
        /// padded to 4 bytes. Everything starts zeroed.
        /// </summary>
        public unsafe void Create(int width, int height, int depth)
        {
            sbyte* dib;
            byte* p;
            int colors;
            int widthBytes;
            int size;

            // Frees any earlier block, so a second Create does not keep the old memory and a
            // failed one leaves m_pDIB null.
            this.Close();
            // Rows are padded to whole 32-bit words: width 10 at 8 bits gives (80 + 31) >> 3 = 13,
            // masked down to 12 bytes.
            widthBytes = (width * depth + 31) >> 3 & ~3;
            // Only depths up to 8 carry a palette; depth 8 gives 256 entries, which take 1024
            // bytes.
            colors = depth <= 8 ? 1 << depth : 0;
            // For 10 x 3 pixels at 8 bits: 40 + 1024 + 36 = 1100 bytes.
            size = 40 + (colors << 2) + widthBytes * height;
            dib = (sbyte*)(Module.@new((uint)(size)));
            if (dib == null)
            {
                // On allocation failure the error is recorded and the bitmap stays empty.
                this.m_set_err(0x271c, Module.ERRMSG_OUT_OF_MEMORY);
                return;
            }
            // Zeroing makes every header field, palette entry and pixel not written below start at
            // 0.
            for (p = (byte*)(dib); p < (byte*)(dib) + size; p++)
                *p = 0;
            *(int*)(dib) = 40;
            *(int*)((byte*)(dib) + 4) = width;
            *(int*)((byte*)(dib) + 8) = height;
            *(ushort*)((byte*)(dib) + 12) = 1;
            *(ushort*)((byte*)(dib) + 14) = (ushort)(depth);
            *(int*)((byte*)(dib) + 20) = widthBytes * height;
            *(int*)((byte*)(dib) + 32) = colors;
            // The header writes above set the size to 40, the planes to 1 and biClrUsed to the
            // full palette length. The row stride is kept here for Clear, ZoomRotate and the
            // accessors.
            this.m_width_bytes = widthBytes;
            this.m_pDIB = dib;
        }
        public override unsafe void Close()
        {
            sbyte* dib;

            // Close also resets any pending error before it releases memory.
            if (this.m_err_num != 0)
            {
                this.m_clear_err0();
            }
            dib = this.m_pDIB;
            if (dib != null)
            {
                Module.delete(dib);
                this.m_pDIB = (sbyte*)(0);
            }
        }
        public unsafe void Clear()
        {
            sbyte* dib = this.m_pDIB;
            int* pixels;
            int bitCount;
            int height;
            int count;
            gtBrush background;
            uint red;
            uint green;
            uint blue;
            uint pattern0;
            uint pattern1;
            uint pattern2;
            ushort color16;
            uint pattern16;

            if (dib != null)
            {
                // Pixels start after the palette and after the header, whose size is read from its
                // own first field.
                int paletteSize = *(int*)((byte*)(dib) + 32) << 2;
                BITMAPINFO* info = (BITMAPINFO*)(dib);
                pixels = (int*)((byte*)(dib) + paletteSize + *(int*)(info));
                bitCount = *(ushort*)((byte*)(dib) + 14);
                height = *(int*)((byte*)(dib) + 8);
            }
            else
            {
                pixels = (int*)(0);
                bitCount = 0;
                height = 0;
            }
            background = this.m_background;
            red = (uint)(background.GetRed());
            green = (uint)(background.GetGreen());
            blue = (uint)(background.GetBlue());
            // Three words cover four 24-bit pixels stored blue, green, red. In little-endian
            // memory, pattern0 holds B G R B, pattern1 holds G R B G and pattern2 holds R B G R.
            pattern0 = ((blue << 8 | red) << 8 | green) << 8 | blue;
            pattern1 = ((green << 8 | blue) << 8 | red) << 8 | green;
            pattern2 = ((red << 8 | green) << 8 | blue) << 8 | red;
            // Packs the top five bits of each channel into 5-5-5 form: white gives 0x7FFF, and
            // pattern16 holds two such pixels.
            color16 = (ushort)(red << 7 & 31744u | green << 2 & 992u | blue >> 3 & 31u);
            pattern16 = (uint)color16 << 16 | color16;
            switch (bitCount)
            {
                case 16:
                    // Counts are in 32-bit words over the padded rows: 16 bytes per row and 3 rows
                    // give 12 words.
                    count = this.m_width_bytes * height / 4;
                    while (count > 0)
                    {
                        *pixels = (int)(pattern16);
                        pixels++;
                        count--;
                    }
                    break;
                case 24:
                    // Each pass writes 12 bytes; rows of 32 bytes and a height of 3 give 8 passes.
                    count = this.m_width_bytes * height / 12;
                    while (count > 0)
                    {
                        *pixels = (int)(pattern0);
                        pixels++;
                        *pixels = (int)(pattern1);
                        pixels++;
                        *pixels = (int)(pattern2);
                        pixels++;
                        count--;
                    }
                    break;
                // Other depths set every byte to 0xFF; with no DIB the height is 0, so nothing is
                // written.
                default:
                    count = this.m_width_bytes * height / 4;
                    while (count > 0)
                    {
                        *pixels = -1;
                        pixels++;
                        count--;
                    }
                    break;
            }
        }
        public unsafe int GetWidth()
        {
            sbyte* dib;

            dib = this.m_pDIB;
            if (dib != null)
                return *(int*)((byte*)(dib) + 4);
            else
                return 0;
        }
        public unsafe int GetHeight()
        {
            sbyte* dib;

            dib = this.m_pDIB;
            if (dib != null)
                return *(int*)((byte*)(dib) + 8);
            else
                return 0;
        }
        public void SetBackground(gtBrush v)
        {
            if (v != null)
            {
                // The new brush gains a reference before the old one is released, so passing the
                // current background back in cannot drop its count to zero and destroy it.
                v.AddReference();
                // Releasing is skipped while the process shuts down; a count that reaches zero
                // runs the old brush's __dtor.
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
            }
        }
        public unsafe byte* GetImage()
        {
            sbyte* dib;
            int headerSize;
            int paletteSize;

            dib = this.m_pDIB;
            if (dib != null)
            {
                paletteSize = *(int*)((byte*)(dib) + 32) << 2;
                headerSize = *(int*)(dib);
                // Pixel rows begin after the header, by its own stated size, and after the
                // palette.
                return (byte*)(dib) + headerSize + paletteSize;
            }
            else
                return (byte*)(0);
        }
        public unsafe void SavePICP(gtFile file)
        {
            if (m_err_num != 0)
            {
                this.m_clear_err0();
            }
            gtChunk chunk = new gtChunk();
            sbyte* dib;
            int size;

            dib = this.m_pDIB;
            if (dib == null)
                size = 0;
            else
                size = *(int*)((byte*)(dib) + 32) << 2;
            // The PICP size is biClrUsed times four, which is the palette's length in bytes; the
            // palette bytes themselves follow from offset 40.
            chunk.WriteHeader(file, gtChunk.ID_PICP, size);
            if (chunk != null && !(System.Environment.HasShutdownStarted) && chunk.ReleaseObject() == 0)
            {
                chunk.__dtor();
            }
            dib = this.m_pDIB;
            if (dib == null)
                size = 0;
            else
                size = *(int*)((byte*)(dib) + 32) << 2;
            file.Write((void*)((byte*)(dib) + 40), size);
            // Any write failure in the file becomes this bitmap's error.
            m_copy_err(file);
        }
        public unsafe void SavePICD(gtFile file, int compression)
        {
            if (m_err_num != 0)
            {
                this.m_clear_err0();
            }
            sbyte* dib;
            gtCompress compressor;
            int size;
            gtChunk chunk = new gtChunk();

            size = 0;
            // The size is written as 0 and patched by WriteSize once the data is out, because the
            // compressed length is known only afterwards.
            chunk.WriteHeader(file, gtChunk.ID_PICD, 0);
            // Compression 0 writes biSizeImage raw bytes and 1 compresses them; any other value
            // writes no data and a size of 0.
            if (compression == 0)
            {
                byte* image;

                dib = this.m_pDIB;
                if (dib == null)
                    size = 0;
                else
                    size = *(int*)((byte*)(dib) + 20);
                if (dib != null)
                    image = (byte*)(dib) + *(int*)(dib) + (*(int*)((byte*)(dib) + 32) << 2);
                else
                    image = (byte*)(0);
                file.Write((void*)(image), size);
                m_copy_err(file);
            }
            else if (compression == 1)
            {
                compressor = new gtCompress(file);
                dib = this.m_pDIB;
                if (dib == null)
                    size = 0;
                else
                    size = *(int*)((byte*)(dib) + 20);
                // Size now becomes the number of bytes the compressor produced, which WriteSize
                // records.
                size = compressor.Compress((void*)(this.GetImage()), size);
                m_copy_err(compressor);
                if (compressor != null && !(System.Environment.HasShutdownStarted) && compressor.ReleaseObject() == 0)
                {
                    compressor.__dtor();
                }
            }
            chunk.WriteSize(file, size);
            if (chunk != null && !(System.Environment.HasShutdownStarted) && chunk.ReleaseObject() == 0)
            {
                chunk.__dtor();
            }
        }
        /// <summary>
        /// Writes the PICH chunk: the BITMAPINFOHEADER and the compression SavePICD uses, so
        /// LoadFromMapLib can rebuild the bitmap before its PICP and PICD chunks.
        /// </summary>
        public unsafe void SavePICH(gtFile file, int compression)
        {
            if (m_err_num != 0)
            {
                this.m_clear_err0();
            }
            gtChunk chunk = new gtChunk();
            // 44 bytes: the 40-byte header followed by the 4-byte compression value.
            chunk.WriteHeader(file, gtChunk.ID_PICH, 44);
            file.Write((void*)(this.m_pDIB), 40);
            file.Write((void*)(&compression), 4);
            m_copy_err(file);
            if (!(System.Environment.HasShutdownStarted) && chunk.ReleaseObject() == 0)
            {
                chunk.__dtor();
            }
        }
        /// <summary>
        /// Reads the PICH, PICP and PICD chunks SavePICH, SavePICP and SavePICD wrote at the
        /// file's position, inflating the bits when they were saved compressed.
        /// </summary>
        public unsafe void LoadFromMapLib(gtFile file)
        {
            BITMAPINFOHEADER header;
            uint id = 0;
            int size = 0;
            int compression = 0;

            if (m_err_num != 0)
            {
                this.m_clear_err0();
            }
            gtChunk chunk = new gtChunk();
            chunk.ReadHeader(file, &id, &size);
            // Each stage runs only while no error is recorded, so the first failure, or a chunk
            // out of order, stops the load.
            if (m_copy_err(chunk) == 0 && id != gtChunk.ID_PICH)
                m_set_err(10011, Module.ERRMSG_INVALID_MAPLIB);
            if (m_err_num == 0)
            {
                file.Read((void*)(&header), 40);
                file.Read((void*)(&compression), 4);
                if (m_copy_err(file) == 0)
                {
                    // Create sets biClrUsed to 1 << depth; the saved colour count then replaces
                    // it, so the palette read and the image offset follow the saved palette.
                    this.Create(header.biWidth, header.biHeight, header.biBitCount);
                    *(int*)((byte*)(this.m_pDIB) + 32) = (int)header.biClrUsed;
                    chunk.ReadHeader(file, &id, &size);
                    if (m_copy_err(chunk) == 0 && id != gtChunk.ID_PICP)
                        m_set_err(10011, Module.ERRMSG_INVALID_MAPLIB);
                }
            }
            if (m_err_num == 0)
            {
                // Here size is the PICP chunk's length, and those bytes are read into the palette
                // at offset 40.
                file.Read((void*)((byte*)(this.m_pDIB) + 40), size);
                chunk.ReadHeader(file, &id, &size);
                if (m_copy_err(chunk) == 0 && id != gtChunk.ID_PICD)
                    m_set_err(10011, Module.ERRMSG_INVALID_MAPLIB);
            }
            if (m_err_num == 0)
            {
                // Uses the compression value from PICH: 0 reads the PICD bytes raw, and any other
                // value inflates into the image area sized by biSizeImage.
                if (compression == 0)
                {
                    file.Read((void*)(this.GetImage()), size);
                    m_copy_err(file);
                }
                else
                {
                    gtDecompress decompressor = new gtDecompress(file);
                    decompressor.Decompress((void*)(this.GetImage()), this.GetImageSize());
                    m_copy_err(decompressor);
                    if (!(System.Environment.HasShutdownStarted) && decompressor.ReleaseObject() == 0)
                    {
                        decompressor.__dtor();
                    }
                }
            }
            // The chunk reader is released on every path, including after errors.
            if (!(System.Environment.HasShutdownStarted) && chunk.ReleaseObject() == 0)
            {
                chunk.__dtor();
            }
        }
        /// <summary>
        /// A new dest_width x dest_height bitmap of dest_depth bits (the callers ask for 24) showing
        /// this one zoomed and turned by rotation radians: destination pixel (x, y), counted from
        /// the top left, shows source point (src_left, src_top) + (x cos - y sin, x sin + y cos) /
        /// zoom. Pixels that fall outside the source keep the background colour.
        /// </summary>
        public unsafe gtBitmap ZoomRotate(float src_left, float src_top, int dest_width, int dest_height, float zoom, float rotation, int dest_depth)
        {
            gtBitmap dest;
            byte* palette;
            byte* image;
            byte* row;
            byte* pixel;
            double cos_zoom;
            double sin_zoom;
            int x, y, sx, sy, index;
            int width = this.GetWidth();
            int height = this.GetHeight();
            // The bit count at offset 14 decides between a direct 24-bit copy and a palette
            // lookup.
            int depth = *(ushort*)((byte*)(this.m_pDIB) + 14);

            if (this.m_err_num != 0)
            {
                this.m_clear_err0();
            }
            dest = new gtBitmap(dest_width, dest_height, dest_depth);
            // If the destination cannot be created, it is returned empty and the error is copied
            // to this bitmap.
            if (this.m_copy_err(dest) != 0)
            {
                return dest;
            }
            dest.SetBackground(this.m_background);
            // Pixels that map outside the source keep this background fill.
            dest.Clear();
            palette = (byte*)(this.m_pDIB) + 40;
            image = this.GetImage();
            // Dividing by zoom turns destination steps into source steps. With rotation 0 and zoom
            // 2, cos_zoom is 0.5, so destination (4, 6) reads source (src_left + 2, src_top + 3).
            cos_zoom = Math.Cos(rotation) / zoom;
            sin_zoom = Math.Sin(rotation) / zoom;
            for (y = 0; y < dest_height; y++)
            {
                // Both bitmaps keep their bottom row first.
                pixel = dest.GetImage() + (dest_height - 1 - y) * dest.GetWidthBytes();
                // The destination is written three bytes per pixel.
                for (x = 0; x < dest_width; x++, pixel += 3)
                {
                    // Floor rather than a plain cast sends a point such as -0.5 to -1, outside the
                    // source, instead of onto column or row 0.
                    sx = (int)(Math.Floor(src_left + x * cos_zoom - y * sin_zoom));
                    sy = (int)(Math.Floor(src_top + x * sin_zoom + y * cos_zoom));
                    if (sx < 0 || sx >= width || sy < 0 || sy >= height)
                        continue;
                    // Source row sy is counted from the top, so it lies height - 1 - sy rows into
                    // the bottom-up data.
                    row = image + (height - 1 - sy) * this.m_width_bytes;
                    if (depth == 24)
                    {
                        pixel[0] = row[sx * 3];
                        pixel[1] = row[sx * 3 + 1];
                        pixel[2] = row[sx * 3 + 2];
                    }
                    else
                    {
                        // Takes depth bits from the byte holding pixel sx, high bits first. At
                        // depth 4, sx 3 starts at bit 12 in byte 1 with a shift of 8 - 4 - 4 = 0,
                        // so the low nibble is the index.
                        index = (row[(sx * depth) >> 3] >> (8 - depth - ((sx * depth) & 7))) & ((1 << depth) - 1);
                        // Palette entries are stored blue, green, red, which matches the
                        // destination's byte order.
                        pixel[0] = palette[index * 4];
                        pixel[1] = palette[index * 4 + 1];
                        pixel[2] = palette[index * 4 + 2];
                    }
                }
            }
            return dest;
        }
        /// <summary>
        /// A new brush of the transparent colour, for the caller to release; null when none is set.
        /// </summary>
        public gtBrush GetTransparent()
        {
            // The returned brush is newly made, so the caller owns it.
            if (!this.m_trans_color.transparent)
                return null;
            return new gtBrush(this.m_trans_color.red, this.m_trans_color.green, this.m_trans_color.blue);
        }
        /// <summary>
        /// Takes the colour of v as the transparent colour; null sets none.
        /// </summary>
        public void SetTransparent(gtBrush v)
        {
            if (v != null)
            {
                this.m_trans_color.red = (byte)(v.GetRed());
                this.m_trans_color.green = (byte)(v.GetGreen());
                this.m_trans_color.blue = (byte)(v.GetBlue());
            }
            // A null brush only clears the flag; the stored colour is left as it was.
            this.m_trans_color.transparent = v != null;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsTransparent()
        {
            return this.m_trans_color.transparent;
        }
    }
}
