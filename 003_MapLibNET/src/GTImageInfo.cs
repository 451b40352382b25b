namespace MapLibNET
{
    using System;

    internal class gtImageInfo : gtObject
    {
        private unsafe BITMAPINFOHEADER* m_header;
        private unsafe RGBQUAD* m_palette;

        public unsafe int Width() => 
            *(int*)((byte*)m_header + 4);

        public unsafe int Height() => 
            *(int*)((byte*)m_header + 8);

        public unsafe int Bpp() => 
            *(ushort*)((byte*)m_header + 14);

        public unsafe int GetByteWidth() => 
            (int)(((uint)((*(ushort*)((byte*)m_header + 14) * *(int*)((byte*)m_header + 4)) + 0x1f)) >> 3) & -4;

        public unsafe int GetTotalByteSize() => 
            *(int*)((byte*)m_header + 20);

        public unsafe void GetBitmapInfoHeader(BITMAPINFOHEADER* header)
        {
            if (header != null)
            {
                Module.jj(header, m_header);
            }
        }

        public unsafe void SetBitmapInfoHeader(BITMAPINFOHEADER* header)
        {
            if (header != null)
            {
                if (m_header != null)
                {
                    Module.delete(m_header);
                    m_header = null;
                }
                BITMAPINFOHEADER* newHeader = (BITMAPINFOHEADER*)Module.@new(40);
                m_header = newHeader;
                Module.jj(m_header, header);
            }
        }

        public unsafe int PaletteSize() => 
            (((*(int*)((byte*)m_header + 32) == 0) && (*(ushort*)((byte*)m_header + 14) <= 8)) ? (1 << *(ushort*)((byte*)m_header + 14)) : *(int*)((byte*)m_header + 32));

        public unsafe RGBQUAD* GetPalette() => 
            m_palette;

        public unsafe void SetPalette(RGBQUAD* palette)
        {
            if (m_palette != null)
            {
                Module.delete(m_palette);
                m_palette = null;
            }
            this.m_palette = palette;
        }

        public void __dtor()
        {
            GC.SuppressFinalize(this);
            base.Finalize();
        }
    }
}
