using System;
using System.Runtime.InteropServices;

namespace MapLibNET
{
    internal partial class gtBitmap : gtObject
    {
        private int m_width_bytes;
        private gt_trans_color m_trans_color;
        private unsafe sbyte* m_pDIB;
        private gtBrush m_background;
        public override unsafe void Close()
        {
            sbyte* dib;

            if (this.m_err_num != 0)
            {
                this.m_clear_err0();
            }
            dib = this.m_pDIB;
            if (dib != null)
            {
                Module1.delete(dib);
                this.m_pDIB = (sbyte*)(0);
            }
        }
        public gtBitmap ZoomRotate(int src_left, int src_top, int dest_width, int dest_height, float zoom, float rotation, int dest_depth)
        {
            return this.ZoomRotate((float)(src_left), (float)(src_top), dest_width, dest_height, zoom, rotation, dest_depth);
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
            pattern0 = ((blue << 8 | red) << 8 | green) << 8 | blue;
            pattern1 = ((green << 8 | blue) << 8 | red) << 8 | green;
            pattern2 = ((red << 8 | green) << 8 | blue) << 8 | red;
            color16 = (ushort)(red << 7 & 31744u | green << 2 & 992u | blue >> 3 & 31u);
            pattern16 = (uint)color16 << 16 | color16;
            switch (bitCount)
            {
                case 16:
                    count = this.m_width_bytes * height / 4;
                    while (count > 0)
                    {
                        *pixels = (int)(pattern16);
                        pixels++;
                        count--;
                    }
                    break;
                case 24:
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
                return (int)(*(int*)((byte*)(dib) + 4));
            else
                return 0;
        }
        public unsafe int GetHeight()
        {
            sbyte* dib;

            dib = this.m_pDIB;
            if (dib != null)
                return (int)(*(int*)((byte*)(dib) + 8));
            else
                return 0;
        }
        public int GetWidthBytes()
        {
            return this.m_width_bytes;
        }
        public void SetBackground(gtBrush v)
        {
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
        public unsafe void* GetDIB()
        {
            return (void*)(this.m_pDIB);
        }
        public unsafe BITMAPINFO* GetBitmapInfo()
        {
            return (BITMAPINFO*)(this.m_pDIB);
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
                return (byte*)(dib) + headerSize + paletteSize;
            }
            else
                return (byte*)(0);
        }
        public unsafe int GetPaletteSize()
        {
            sbyte* dib;

            dib = this.m_pDIB;
            if (dib == null)
                return 0;
            return *(int*)((byte*)(dib) + 32) << 2;
        }
        public unsafe int GetImageSize()
        {
            sbyte* dib;

            dib = this.m_pDIB;
            if (dib == null)
                return 0;
            return (int)(*(int*)((byte*)(dib) + 20));
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool IsInside(int x, int y)
        {
            BITMAPINFOHEADER* header;
            sbyte* dib = this.m_pDIB;

            if (dib == null)
                return false;
            header = (BITMAPINFOHEADER*)(dib);
            return 0 <= y && y < *(int*)((byte*)(header) + 8) && 0 <= x && x < *(int*)((byte*)(header) + 4);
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
            chunk.WriteHeader(file, 1346978640u, size);
            if (chunk != null && !(System.Environment.HasShutdownStarted) && chunk.ReleaseObject() == 0)
            {
                chunk.Destroy();
            }
            dib = this.m_pDIB;
            if (dib == null)
                size = 0;
            else
                size = *(int*)((byte*)(dib) + 32) << 2;
            file.Write((void*)((byte*)(dib) + 40), size);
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
            chunk.WriteHeader(file, 1346978628u, 0);
            if (compression == 0)
            {
                byte* image;

                dib = this.m_pDIB;
                if (dib == null)
                    size = 0;
                else
                    size = (int)(*(int*)((byte*)(dib) + 20));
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
                    size = (int)(*(int*)((byte*)(dib) + 20));
                size = (int)(compressor.Compress((void*)(this.GetImage()), size));
                m_copy_err(compressor);
                if (compressor != null && !(System.Environment.HasShutdownStarted) && compressor.ReleaseObject() == 0)
                {
                    compressor.pn();
                }
            }
            chunk.WriteSize(file, size);
            if (chunk != null && !(System.Environment.HasShutdownStarted) && chunk.ReleaseObject() == 0)
            {
                chunk.Destroy();
            }
        }
        public unsafe void SetPalette(rgb_color* rgb, int nColors)
        {
            if (rgb != null)
            {
                sbyte* dib = this.m_pDIB;
                if (dib != null)
                {
                    int paletteCount = *(int*)((byte*)(dib) + 32);
                    byte* entry = (byte*)(dib) + 40;
                    byte* source = (byte*)(rgb);
                    int count;

                    if (nColors < paletteCount)
                        count = nColors;
                    else
                        count = paletteCount;
                    while (count > 0)
                    {
                        entry[2] = source[0];
                        entry[1] = source[1];
                        entry[0] = source[2];
                        entry[3] = 0;
                        source += 3;
                        entry += 4;
                        count--;
                    }
                }
            }
        }
        public void Destroy()
        {
            System.GC.SuppressFinalize(this);
            this.Finalize();
        }
    }
}
