/*
 * Keeps the bitmap in a single unmanaged DIB block and reads its 40-byte header by fixed byte
 * offsets: 4 width, 8 height, 14 bit count, 20 image size and 32 colour count. The accessors
 * return zero or false while no block is allocated. SetPalette writes colours straight into the
 * palette that follows the header.
 */
using System;
using System.Runtime.InteropServices;
namespace MapLibNET
{
    internal partial class gtBitmap:gtObject
    {
        /// <summary>
        /// Bytes per pixel row, rounded up by Create to a multiple of 4; pixel rows are stepped
        /// through with this stride.
        /// </summary>
        private int m_width_bytes;
        private gt_trans_color m_trans_color;
        /// <summary>
        /// One allocation holding the header, the palette and the pixel rows in that order; null
        /// while no bitmap exists.
        /// </summary>
        private unsafe sbyte* m_pDIB;
        /// <summary>
        /// Reference-counted brush whose colour Clear fills with.
        /// </summary>
        private gtBrush m_background;
        unsafe public gtBitmap ZoomRotate(int src_left, int src_top, int dest_width, int dest_height, float zoom, float rotation, int dest_depth)
        {
            return this.ZoomRotate((float)src_left, (float)src_top, dest_width, dest_height, zoom, rotation, dest_depth);
        }
        public int GetWidthBytes()
        {
            return this.m_width_bytes;
        }
        public gtBrush GetBackground()
        {
            // The caller gets an added reference and must release it; null is returned unchanged.
            if(null != (this.m_background))
            {
                this.m_background.AddReference();
            }
            return m_background;
        }
        unsafe public void* GetDIB()
        {
            return (void*)(m_pDIB);
        }
        unsafe public BITMAPINFO* GetBitmapInfo()
        {
            return (BITMAPINFO*)(m_pDIB);
        }
        unsafe public int GetPaletteSize()
        {
            if(null == (m_pDIB))
            {
                return 0;
            }
            // Four bytes per palette entry, so 256 colours give 1024.
            return *(int*)((byte*)m_pDIB + 32) << 2;/*biClrUsed * sizeof(RGBQUAD)*/
        }
        unsafe public int GetImageSize()
        {
            if(null == (this.m_pDIB))
            {
                return 0;
            }
            return *(int*)((byte*)m_pDIB + 20);/*biSizeImage*/
        }
        [return: MarshalAs(UnmanagedType.U1)]
        unsafe public bool IsInside(int x, int y)
        {
            int ret;/*BOOL*/
            BITMAPINFOHEADER* bi;
            if(null == (m_pDIB))
            {
                return false;
            }
            bi = (BITMAPINFOHEADER*)(m_pDIB);
            // Valid coordinates run from 0 to width - 1 and from 0 to height - 1.
            if(0 <= y && y < *(int*)((byte*)bi + 8) && 0 <= x && x < *(int*)((byte*)bi + 4))
              {
                ret = 1;
            }
            else
              {
                ret = 0;
            }
            return ret != 0;
        }
        unsafe public void SetPalette(rgb_color* rgb, int nColors)
        {
            byte* rgbq;/*RGBQUAD**/
            byte* r;/*rgb_color**/
            uint i;
            int n, size;
            BITMAPINFO* bi;
            if(!(null != (rgb) && null != (m_pDIB)))
            {
                return;
            }
            bi = GetBitmapInfo();
            rgbq = (byte*)bi + 40;/*bmiColors*/
            size = *(int*)((byte*)bi + 32);/*biClrUsed*/
            // Copies no more entries than the palette holds: 300 colours given for a 256-entry
            // palette copy 256.
            if(nColors < size)
              {
                n = nColors;
            }
            else
              {
                n = size;
            }
            r = (byte*)rgb;
            for(i = 0; i < n; i++)
            {
                // Input comes as red, green, blue; palette entries store blue, green, red, then a
                // zero byte.
                rgbq[2] = r[0];/*rgbRed*/
                rgbq[1] = r[1];/*rgbGreen*/
                rgbq[0] = r[2];/*rgbBlue*/
                rgbq[3] = 0;/*rgbReserved*/
                r += 3;
                rgbq += 4;
            }
        }
        /// <summary>
        /// Only stops finalization; the DIB memory is freed by Close.
        /// </summary>
        public void __dtor()
        {
            GC.SuppressFinalize(this);
        }
    }
}
