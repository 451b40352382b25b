/*
 * Holds pointers to a native bitmap info header and a palette. It copies the header into a
 * caller's buffer and does nothing when that buffer is null.
 */
namespace MapLibNET
{
    using System;

    internal partial class gtImageInfo : gtObject
    {
        private unsafe BITMAPINFOHEADER* m_header;
        private unsafe RGBQUAD* m_palette;

        public unsafe void GetBitmapInfoHeader(BITMAPINFOHEADER* header)
        {
            if (header != null)
            {
                Module.CopyBitmapInfoHeader(header, m_header);
            }
        }

        public void __dtor()
        {
            GC.SuppressFinalize(this);
        }
    }
}
