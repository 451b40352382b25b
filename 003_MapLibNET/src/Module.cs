using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Security;
using MapLibNET;

/// <summary>
/// Shared static helpers for the library: Win32 file and serial-port imports with thin wrappers,
/// native allocation and zlib entry points, math forwarders, and raw bitmap manipulation.
/// </summary>
internal class Module
{
    /// <summary>
    /// Handles travel as 32-bit ints through every import and wrapper here, so changing the width
    /// means changing them all together.
    /// </summary>
    [DllImport("kernel32", EntryPoint = "SetFilePointer", SetLastError = true)]
    public static extern unsafe int SetFilePointer(int hFile, int lDistanceToMove, int* lpDistanceToMoveHigh, int dwMoveMethod);

    [DllImport("kernel32", EntryPoint = "FlushFileBuffers", SetLastError = true)]
    public static extern int FlushFileBuffers(int handle);

    [DllImport("kernel32", EntryPoint = "DeleteFile", CharSet = CharSet.Auto, SetLastError = true)]
    public static extern bool DeleteFile(string FileName);

    /// <summary>
    /// SetLastError = true on each import lets GetLastError below read the Win32 error code through
    /// Marshal.
    /// </summary>
    [DllImport("kernel32", EntryPoint = "GetOverlappedResult", SetLastError = true)]
    public static unsafe extern bool GetOverlappedResultXP(int hFile, OVERLAPPED* lpOverlapped, uint* lpNumberOfBytesTransferred, uint bWait);

    [DllImport("kernel32", EntryPoint = "WaitCommEvent", SetLastError = true)]
    public static unsafe extern bool WaitCommEventXP(int hFile, uint* lpEvtMask, OVERLAPPED* lpOverlapped);

    [DllImport("kernel32", EntryPoint = "GetCommModemStatus", SetLastError = true)]
    public static unsafe extern bool GetCommModemStatusXP(int hFile, uint* lpModemStat);

    [DllImport("kernel32", EntryPoint = "SetCommMask", SetLastError = true)]
    public static extern bool SetCommMaskXP(int hFile, uint dwEvtMask);

    [DllImport("kernel32", EntryPoint = "SetupComm", SetLastError = true)]
    public static extern bool SetupCommXP(int hFile, uint dwInQueue, uint dwOutQueue);

    [DllImport("kernel32", EntryPoint = "CreateFile", CharSet = CharSet.Auto, SetLastError = true)]
    public static unsafe extern int CreateFileXP(string lpFileName, uint dwDesiredAccess, uint dwShareMode, void* securityAttrs, uint dwCreationDisposition, uint dwFlagsAndAttributes, int hTemplateFile);

    [DllImport("kernel32", EntryPoint = "PurgeComm", SetLastError = true)]
    public static extern bool PurgeCommXP(int hFile, int dwFlags);

    [DllImport("kernel32", EntryPoint = "EscapeCommFunction", SetLastError = true)]
    public static extern bool EscapeCommFunctionXP(int hFile, int dwFunc);

    [DllImport("kernel32", EntryPoint = "SetCommTimeouts", SetLastError = true)]
    public static unsafe extern bool SetCommTimeoutsXP(int hFile, COMMTIMEOUTS* lpCommTimeouts);

    [DllImport("kernel32", EntryPoint = "GetCommTimeouts", SetLastError = true)]
    public static unsafe extern bool GetCommTimeoutsXP(int hFile, COMMTIMEOUTS* lpCommTimeouts);

    [DllImport("kernel32", EntryPoint = "SetCommState", SetLastError = true)]
    public static unsafe extern bool SetCommStateXP(int hFile, DCB* lpDCB);

    [DllImport("kernel32", EntryPoint = "GetCommState", SetLastError = true)]
    public static unsafe extern bool GetCommStateXP(int fFile, DCB* lpDCB);

    [DllImport("kernel32", EntryPoint = "WriteFile", SetLastError = true)]
    public static unsafe extern int WriteFileXP(int handle, void* bytes, uint numBytesToWrite, uint* numBytesWritten, OVERLAPPED* overlapped);

    [DllImport("kernel32", EntryPoint = "ReadFile", SetLastError = true)]
    public static unsafe extern int ReadFileXP(int handle, void* bytes, uint numBytesToRead, uint* numBytesRead, OVERLAPPED* overlapped);

    [DllImport("kernel32", EntryPoint = "CloseHandle", SetLastError = true)]
    public static extern bool CloseHandleXP(int fFile);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void delete(void* pointer);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* @new(uint size);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int deflateEnd(z_stream_s* stream);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int deflate(z_stream_s* stream, int flush);

    /// <summary>
    /// deflateInit_ and inflateInit_ take the zlib version string and the stream struct size so the
    /// library can reject a mismatched z_stream layout.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int deflateInit_(z_stream_s* stream, int level, sbyte* version, int streamSize);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int inflateInit_(z_stream_s* stream, sbyte* version, int streamSize);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int inflate(z_stream_s* stream, int flush);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int inflateEnd(z_stream_s* stream);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int jo(void* p0, uint p1, void* p2);




    // Math functions


    public static double gt_cos(double a)
    {
        return System.Math.Cos(a);
    }
    public static double gt_sin(double a)
    {
        return System.Math.Sin(a);
    }
    public static double gt_pow(double a, double b)
    {
        return System.Math.Pow(a, b);
    }
    public static double gt_log(double a)
    {
        return System.Math.Log(a);
    }
    public static double gt_sqrt(double a)
    {
        return System.Math.Sqrt(a);
    }
    public static double gt_atan2(double a, double b)
    {
        return System.Math.Atan2(a, b);
    }
    public static double gt_exp(double a)
    {
        return System.Math.Exp(a);
    }
    public static double gt_atan(double a)
    {
        return System.Math.Atan(a);
    }
    public static double gt_tan(double a)
    {
        return System.Math.Tan(a);
    }
    public static double gt_asin(double a)
    {
        return System.Math.Asin(a);
    }


    /// <summary>
    /// Mirrors the image top to bottom in place by swapping row r with row height-1-r byte by byte.
    /// With height 5, rows 0↔4 and 1↔3 swap and the middle row 2 stays put, because the loop stops
    /// at height/2.
    /// </summary>
    public unsafe static void FlipVertical(gtBitmap pImage)
    {
        int col;
        int row = 0;
        if (0 < pImage.GetHeight() / 2)
        {
            // Starts at -1 so that Height + mirror addresses the last row; it drops by one as row
            // rises by one.
            int mirror = -1;
            do
            {
                col = 0;
                // Works on the stride in bytes, so it suits any bit depth, and row padding is
                // swapped along with the pixels.
                if (0 < pImage.GetWidthBytes())
                {
                    do
                    {
                        int topOffset = pImage.GetWidthBytes() * row + col;
                        int bottomOffset = (pImage.GetHeight() + mirror) * pImage.GetWidthBytes() + col;
                        byte* p1 = pImage.GetImage() + topOffset;
                        byte* p2 = pImage.GetImage() + bottomOffset;
                        byte tmp = *p1;
                        *p1 = *p2;
                        *p2 = tmp;
                        col = col + 1;
                    }
                    while (col < pImage.GetWidthBytes());
                }
				row = row + 1;
				mirror = mirror - 1;
            }
            while (row < pImage.GetHeight() / 2);
        }
    }


    /// <summary>
    /// Copies a width-by-height region at (x0, y0) into a new bitmap of the same bit depth. The
    /// region must lie inside the source; no bounds are checked.
    /// </summary>
    public unsafe static gtBitmap CropImage(gtBitmap srcImage, int x0, int y0, int width, int height)
    {
        int i;
        int col;
        gtBitmap image;
        rgb_color* palette;
        byte* pDst;
        byte* pDstPixel;
        byte* pixels;
        byte* rowStart;
        // Offset 14 of BITMAPINFOHEADER is biBitCount and offset 32 is biClrUsed.
        int numBitsPerPixel = *(ushort*)((byte*)srcImage.GetBitmapInfo() + 14);
        // Whole bytes per pixel: 24-bit gives 3, so x0 = 10 starts 30 bytes into the row. Below 8
        // bits this is 0 and x0 has no effect.
        int bytesPerPixel = numBitsPerPixel / 8;
        image = new gtBitmap();
        image.Create(width, height, numBitsPerPixel);
        int numColors = *(int*)((byte*)srcImage.GetBitmapInfo() + 32);
        // Three bytes per colour; the buffer is released right after SetPalette returns.
        palette = (rgb_color*)@new((uint)(numColors * 3));
        i = 0;
        if (0 < numColors)
        {
            pDst = (byte*)palette;
            do
            {
                // Palette entries follow the 40-byte header as 4-byte B,G,R,reserved quads; the
                // copy reorders each into an R,G,B triplet.
                byte* pSrc = (byte*)srcImage.GetBitmapInfo() + 40 + i * 4;
                *pDst = *(pSrc + 2);
                *(pDst + 1) = *(pSrc + 1);
                *(pDst + 2) = *pSrc;
                i = i + 1;
                pDst = pDst + 3;
            }
            while (i < numColors);
        }
        image.SetPalette(palette, numColors);
        if (palette != null)
        {
            delete(palette);
        }
        pixels = srcImage.GetImage();
        pDstPixel = image.GetImage();
        i = 0;
        if (0 < height)
        {
            int xOffset = bytesPerPixel * x0;
            do
            {
                int srcOffset = srcImage.GetWidthBytes() * (i + y0) + xOffset;
                col = 0;
                // Copies the destination stride, padding included, so that many bytes are read
                // from each source row.
                if (0 < image.GetWidthBytes())
                {
                    rowStart = pixels + srcOffset;
                    do
                    {
                        *pDstPixel = *(rowStart + col);
                        pDstPixel = pDstPixel + 1;
                        col = col + 1;
                    }
                    while (col < image.GetWidthBytes());
                }
                i = i + 1;
            }
            while (i < height);
        }
        return image;
    }

	/// <summary>
	/// Copies every BITMAPINFOHEADER field by fixed offset: 0 size, 4 width, 8 height, 12 planes,
	/// 14 bit count, 16 compression, 20 image size, 24 and 28 resolution, 32 colours used, 36
	/// colours important. The fields are distinct, so the order does not matter.
	/// </summary>
	public unsafe static void CopyBitmapInfoHeader(BITMAPINFOHEADER* lhs, BITMAPINFOHEADER* rhs)
	{
	    *(ushort*)((int)lhs + 14) = *(ushort*)((int)rhs + 14);
	    *(int*)((int)lhs + 36) = *(int*)((int)rhs + 36);
	    *(int*)((int)lhs + 32) = *(int*)((int)rhs + 32);
	    *(int*)((int)lhs + 16) = *(int*)((int)rhs + 16);
	    *(int*)((int)lhs + 8) = *(int*)((int)rhs + 8);
	    *(ushort*)((int)lhs + 12) = *(ushort*)((int)rhs + 12);
	    *(int*)(lhs) = *(int*)(rhs);
	    *(int*)((int)lhs + 20) = *(int*)((int)rhs + 20);
	    *(int*)((int)lhs + 4) = *(int*)((int)rhs + 4);
	    *(int*)((int)lhs + 24) = *(int*)((int)rhs + 24);
	    *(int*)((int)lhs + 28) = *(int*)((int)rhs + 28);
	}


	/// <summary>
	/// Converts an 8-bit paletted image to a new 24-bit bitmap. Any other depth, or an empty
	/// palette, returns null.
	/// </summary>
	public unsafe static gtBitmap ExpandPaletteTo24Bit(gtBitmap image)
	{
	    ushort num = *(ushort*)((int)image.GetBitmapInfo() + 14);
	    int colors = *(int*)((int)image.GetBitmapInfo() + 32);
	
	    gtBitmap image0;
	    gtBitmap result;
	
	    if (num == 8 && colors > 0)
	    {
	        RGBQUAD* palette = (RGBQUAD*)((int)image.GetBitmapInfo() + 40);
	
	        image0 = new gtBitmap(image.GetWidth(), image.GetHeight(), 24);
	        // Requires the 24-bit image size to be exactly three times the 8-bit one, since the
	        // loop below walks both buffers contiguously. If row padding makes them differ, the
	        // new bitmap is released and null is returned.
	        if (image.GetImageSize() * 3 != image0.GetImageSize()) {
		    if (image0 != null && !System.Environment.HasShutdownStarted && image0.ReleaseObject() == 0) {
			image0.__dtor();
		    }
		    result = null;
	        } else {
	            byte* src = image.GetImage();
	            byte* dst = image0.GetImage();
	            int row = 0;
	
	            if (0 < image.GetHeight())
	            {
	                do
	                {
	                    int col = 0;
	                    if (0 < image.GetWidth())
	                    {
	                        do
	                        {
	                            // Each index selects a 4-byte RGBQUAD; its first three bytes are
	                            // copied in stored order, so the output stays in B,G,R order.
	                            int index = *(src++);
	                            *(dst++) = *(byte*)(index * 4 + (int)palette);
	                            *(dst++) = *(byte*)(index * 4 + (int)palette + 1);
	                            *(dst++) = *(byte*)(index * 4 + (int)palette + 2);
	                            col = col + 1;
	                        }
	                        while (col < image.GetWidth());
	                    }
	                    row = row + 1;
	                }
	                while (row < image.GetHeight());
	            }
	            result = image0;
	        }
	
	        return result;
	    }
	
	    return null;
	}

	/// <summary>
	/// Zero and negatives give false; 8 gives 8 &amp; 7 = 0, true; 6 gives 6 &amp; 5 = 4, false.
	/// </summary>
	public static bool IsPowerOfTwo(int value)
	{
	    return value > 0 && ((value - 1) & value) == 0;
	}

    public static double gt_acos(double a)
    {
        return System.Math.Acos(a);
    }

	/// <summary>
	/// Circular shift by one bit: 0x81 becomes 0x03.
	/// </summary>
	public static byte RotateLeft(byte c)
	{
	    return (byte) ((c << 1) | (c >> 7));
	}


	/// <summary>
	/// Circular shift by one bit the other way: 0x03 becomes 0x81.
	/// </summary>
	public static byte RotateRight(byte c)
	{
	    return (byte) ((c << 7) | (c >> 1));
	}


	/// <summary>
	/// Byte-by-byte forward copy; a length of 0 copies nothing.
	/// </summary>
	public unsafe static void gt_memcpy(void* dest, void* src, int length)
	{
	    sbyte* pCopy = (sbyte*)dest;
	    uint i;
	    
	    if (length != 0)
	    {
		i = (uint)length;
		// Reading through pCopy + lpDiff keeps a single moving pointer for both buffers.
		long lpDiff = (byte *)src - (byte *)dest;
		do
		{
	            *pCopy = *(pCopy + lpDiff);
		    pCopy++;
		    --i;
		}
		while (i > 0);
	    }
	}


	public unsafe static void gt_memset(void* dest, sbyte value, int length)
	{
	}


	public static bool m_compact()
	{
	    return false;
	}


    /// <summary>
    /// Meaningful only right after a failed imported call, before any other platform call.
    /// </summary>
    public static int GetLastError()
    {
        return Marshal.GetLastWin32Error();
    }

    /// <summary>
    /// The wrappers below forward their arguments unchanged and keep the Win32 return convention,
    /// where false or 0 means failure.
    /// </summary>
    public static bool CloseHandle(int handle)
    {
        return CloseHandleXP(handle);
    }

    public static unsafe int ReadFile(int handle, void* bytes, uint numBytesToRead, uint* numBytesRead, OVERLAPPED* overlapped)
    {
        return ReadFileXP(handle, bytes, numBytesToRead, numBytesRead, overlapped);
    }

    public static unsafe int WriteFile(int handle, void* bytes, uint numBytesToWrite, uint* numBytesWritten, OVERLAPPED* overlapped)
    {
        return WriteFileXP(handle, bytes, numBytesToWrite, numBytesWritten, overlapped);
    }

	public static unsafe bool GetCommState(int handle, DCB* dcb)
	{
	    return GetCommStateXP(handle, dcb);
	}

	public static unsafe bool SetCommState(int handle, DCB* dcb)
	{
	    return SetCommStateXP(handle, dcb);
	}

	public static unsafe bool GetCommTimeouts(int handle, COMMTIMEOUTS* timeouts)
	{
	    return GetCommTimeoutsXP(handle, timeouts);
	}

	public static unsafe bool SetCommTimeouts(int handle, COMMTIMEOUTS* timeouts)
	{
	    return SetCommTimeoutsXP(handle, timeouts);
	}

	public static bool EscapeCommFunction(int handle, int i)
	{
	    return EscapeCommFunctionXP(handle, i);
	}

	public static bool PurgeComm(int handle, int i)
	{
	    return PurgeCommXP(handle, i);
	}

	public static unsafe int CreateFile(string lpFileName, uint dwDesiredAccess, uint dwShareMode, void* securityAttrs, uint dwCreationDisposition, uint dwFlagsAndAttributes, int hTemplateFile)
	{
	    return CreateFileXP(lpFileName, dwDesiredAccess, dwShareMode, securityAttrs, dwCreationDisposition, dwFlagsAndAttributes, hTemplateFile);
	}

	public static bool SetupComm(int hFile, uint dwInQueue, uint dwOutQueue)
	{
	    return SetupCommXP(hFile, dwInQueue, dwOutQueue);
	}

	public static bool SetCommMask(int hFile, uint dwEvtMask)
	{
	    return SetCommMaskXP(hFile, dwEvtMask);
	}

	public static unsafe bool GetCommModemStatus(int hFile, uint* lpModemStat)
	{
	    return GetCommModemStatusXP(hFile, lpModemStat);
	}

	/// <summary>
	/// On an overlapped handle this can return false while the wait is still pending;
	/// GetOverlappedResult then collects the outcome.
	/// </summary>
	public static unsafe bool WaitCommEvent(int hFile, uint* lpEvtMask, OVERLAPPED* lpOverlapped)
	{
	    return WaitCommEventXP(hFile, lpEvtMask, lpOverlapped);
	}

	public static unsafe bool GetOverlappedResult(int hFile, OVERLAPPED* lpOverlapped, uint* lpNumberOfBytesTransferred, uint bWait)
	{
	    return GetOverlappedResultXP(hFile, lpOverlapped, lpNumberOfBytesTransferred, bWait);
	}
}
