using System;
using System.Runtime.InteropServices;
namespace MapLibNET
{
    internal partial class gtBitmap:gtObject
    {
        private int m_width_bytes;/*int*/
        private gt_trans_color m_trans_color;
        private unsafe sbyte* m_pDIB;
        private gtBrush m_background;
        unsafe public override void Close()
        {
            if(0 != (this).m_err_num)
            {
                m_clear_err0();
            }
            if(null != (m_pDIB))
            {
                Module.delete((void*)m_pDIB);
                m_pDIB = null;
            }
        }
        unsafe public gtBitmap ZoomRotate(int src_left /*int*/, int src_top /*int*/, int dest_width /*int*/, int dest_height /*int*/, float zoom /*float*/, float rotation /*float*/, int dest_depth /*int*/)
        {
            return this.ZoomRotate((float)src_left, (float)src_top, dest_width, dest_height, zoom, rotation, dest_depth);
        }
        unsafe public void Clear()
        {
            int* ptr_i;/*int**/
            int cnt;/*int*/
            uint rgb, g, b, rgb_mask, g_mask, b_mask, gi;
            ushort px;
            int depth = *(ushort*)((byte*)GetBitmapInfo() + 14);/*biBitCount*/
            ptr_i = (int*)(GetImage());
            g = (uint)(m_background.GetRed());
            gi = (uint)(m_background.GetGreen());
            b = (uint)(m_background.GetBlue());
            rgb_mask = b << 8 | g;
            rgb_mask = rgb_mask << 8 | gi;
            rgb_mask = rgb_mask << 8 | b;
            g_mask = gi << 8 | b;
            g_mask = g_mask << 8 | g;
            g_mask = g_mask << 8 | gi;
            b_mask = g << 8 | gi;
            b_mask = b_mask << 8 | b;
            b_mask = b_mask << 8 | g;
            px = (ushort)((g & 248U) << 5 | gi & 248U);
            px = (ushort)(px << 2 | b >> 3 & 31U);
            rgb = (uint)px << 16 | (uint)px;
            switch(depth)
              {
                case 16:
                    cnt = this.GetWidthBytes() * this.GetHeight() / 4;
                    while(cnt > 0)
                    {
                        *ptr_i = (int)rgb;
                        ptr_i++;
                        cnt--;
                    }
                    break;
                
                case 24:
                    cnt = this.GetWidthBytes() * this.GetHeight() / 12;
                    while(cnt > 0)
                    {
                        *ptr_i = (int)((int)(rgb_mask));
                        ptr_i++;
                        *ptr_i = (int)((int)(g_mask));
                        ptr_i++;
                        *ptr_i = (int)((int)(b_mask));
                        ptr_i++;
                        cnt--;
                    }
                    break;
                
                default:
                    cnt = this.GetWidthBytes() * this.GetHeight() / 4;
                    while(cnt > 0)
                    {
                        *ptr_i = (int)(-1);
                        ptr_i++;
                        cnt--;
                    }
                    break;
            }
        }
        unsafe public int GetWidth()
        {
            if(null != (m_pDIB))
            {
                return *(int*)((byte*)GetBitmapInfo() + 4);/*biWidth*/
            }
            return 0;
        }
        unsafe public int GetHeight()
        {
            if(null != (m_pDIB))
            {
                return *(int*)((byte*)GetBitmapInfo() + 8);/*biHeight*/
            }
            return 0;
        }
        public int GetWidthBytes()
        {
            return this.m_width_bytes;
        }
        public void SetBackground(gtBrush v)
        {
            if(null != (v))
            {
                v.AddReference();
                if(null != (m_background) && !Environment.HasShutdownStarted)
                {
                    if(0 == m_background.ReleaseObject())
                    {
                        m_background.__dtor();
                    }
                    m_background = null;
                }
                m_background = v;
            }
        }
        public gtBrush GetBackground()
        {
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
        unsafe public byte* GetImage()
        {
            if(null != (m_pDIB))
            {
                BITMAPINFO* bi;/*LPBITMAPINFO*/
                bi = GetBitmapInfo();
                return (byte*)m_pDIB + this.GetPaletteSize() + *(int*)bi;/*biSize*/
            }
            return null;
        }
        unsafe public int GetPaletteSize()
        {
            if(null == (m_pDIB))
            {
                return 0;
            }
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
            BITMAPINFOHEADER* bi;/*LPBITMAPINFOHEADER*/
            if(null == (m_pDIB))
            {
                return false;
            }
            bi = (BITMAPINFOHEADER*)(m_pDIB);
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
        unsafe public void SavePICP(gtFile file)
        {
            gtChunk chunk = null;/*gtChunk**/
            if(0 != (this).m_err_num)
            {
                m_clear_err0();
            }
            chunk = new gtChunk();
            chunk.WriteHeader(file, 1346978640U/*'PICP'*/, this.GetPaletteSize());
            if(null != (chunk) && !Environment.HasShutdownStarted)
            {
                if(0 == chunk.ReleaseObject())
                {
                    chunk.__dtor();
                }
            }
            file.Write((void*)((byte*)GetBitmapInfo() + 40), this.GetPaletteSize());
            this.m_copy_err(file);
        }
        unsafe public void SavePICD(gtFile file, int compression /*int*/)
        {
            gtCompress compress;/*gtCompress**/
            gtChunk chunk = null;/*gtChunk**/
            int full_size = (int)(0);/*int*/
            if(0 != (this).m_err_num)
            {
                m_clear_err0();
            }
            chunk = new gtChunk();
            chunk.WriteHeader(file, 1346978628U/*'PICD'*/, (int)(0));
            switch(compression)
              {
                case 0:/*uncompressed*/
                    full_size = this.GetImageSize();
                    file.Write((void*)(this.GetImage()), full_size);
                    this.m_copy_err(file);
                    break;
                
                case 1:/*compressed*/
                    compress = new gtCompress(file);
                    full_size = compress.Compress((void*)this.GetImage(), this.GetImageSize());
                    this.m_copy_err(compress);
                    if(null != (compress) && !Environment.HasShutdownStarted)
                    {
                        if(0 == compress.ReleaseObject())
                        {
                            compress.__dtor();
                        }
                    }
                    break;
            }
            chunk.WriteSize(file, full_size);
            if(null != (chunk) && !Environment.HasShutdownStarted)
            {
                if(0 == chunk.ReleaseObject())
                {
                    chunk.__dtor();
                }
            }
        }
        unsafe public void SetPalette(rgb_color* rgb, int nColors /*int*/)
        {
            byte* rgbq;/*RGBQUAD**/
            byte* r;/*rgb_color**/
            uint i;/*unsigned int*/
            int n /*int*/, size /*int*/;
            BITMAPINFO* bi;/*LPBITMAPINFO*/
            if(!(null != (rgb) && null != (m_pDIB)))
            {
                return;
            }
            bi = GetBitmapInfo();
            rgbq = (byte*)bi + 40;/*bmiColors*/
            size = *(int*)((byte*)bi + 32);/*biClrUsed*/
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
                rgbq[2] = r[0];/*rgbRed*/
                rgbq[1] = r[1];/*rgbGreen*/
                rgbq[0] = r[2];/*rgbBlue*/
                rgbq[3] = 0;/*rgbReserved*/
                r += 3;
                rgbq += 4;
            }
        }
        public void __dtor()
        {
            GC.SuppressFinalize(this);
            this.Finalize();
        }
    }
}
