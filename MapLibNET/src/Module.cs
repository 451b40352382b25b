/*
 * Collects the process-wide helpers the map library code calls: kernel32 file and serial-port
 * imports with thin wrappers, a zlib entry point, math wrappers over System.Math, raw bitmap and
 * byte helpers, native error texts and angle constants. The bitmap helpers work directly on the
 * byte buffer returned by gtBitmap.GetImage, with GetWidthBytes as the row stride when flipping.
 * The error texts are ANSI strings handed to gtError.m_set_err, which copies them into its own
 * allocation. Handles travel as 32-bit int throughout, the same type the CreateFile import
 * returns.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Security;
using MapLibNET;

internal partial class Module
{
    /// <summary>
    /// Under Win32 rules the low 32 bits of the move go in lDistanceToMove, and the high 32 bits
    /// are read from and written back through lpDistanceToMoveHigh when that pointer is not null;
    /// the return value is the low part of the new position.
    /// </summary>
    [DllImport("kernel32", EntryPoint = "SetFilePointer", SetLastError = true)]
    public static extern unsafe int SetFilePointer(int hFile, int lDistanceToMove, int* lpDistanceToMoveHigh, int dwMoveMethod);

    [DllImport("kernel32", EntryPoint = "FlushFileBuffers", SetLastError = true)]
    public static extern int FlushFileBuffers(int handle);

    /// <summary>
    /// CharSet.Auto lets the marshaller pick the wide-character entry point on Unicode platforms
    /// and marshal FileName to match; CreateFileXP below works the same way.
    /// </summary>
    [DllImport("kernel32", EntryPoint = "DeleteFile", CharSet = CharSet.Auto, SetLastError = true)]
    public static extern bool DeleteFile(string FileName);

    /// <summary>
    /// SetLastError = true on each import lets GetLastError read the Win32 error code through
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
    public static unsafe extern bool GetCommStateXP(int hFile, DCB* lpDCB);

    /// <summary>
    /// With a null overlapped pointer the call blocks until the write ends and numBytesWritten
    /// receives the count; a nonzero result means success. ReadFileXP follows the same pattern for
    /// reads.
    /// </summary>
    [DllImport("kernel32", EntryPoint = "WriteFile", SetLastError = true)]
    public static unsafe extern int WriteFileXP(int handle, void* bytes, uint numBytesToWrite, uint* numBytesWritten, OVERLAPPED* overlapped);

    [DllImport("kernel32", EntryPoint = "ReadFile", SetLastError = true)]
    public static unsafe extern int ReadFileXP(int handle, void* bytes, uint numBytesToRead, uint* numBytesRead, OVERLAPPED* overlapped);

    [DllImport("kernel32", EntryPoint = "CloseHandle", SetLastError = true)]
    public static extern bool CloseHandleXP(int hFile);

    /// <summary>
    /// deflateInit_ and inflateInit_ take the zlib version string and the stream struct size so the
    /// library can reject a mismatched z_stream layout. zlib accepts the stream of any caller built
    /// for a 1.x version.
    /// </summary>
    public static readonly unsafe sbyte* ZLIB_VERSION = (sbyte*)Marshal.StringToHGlobalAnsi("1.2.13");
    /// <summary>
    /// The library is loaded by this file name, so the import resolves only where libz.so.1 can be
    /// found by the native loader.
    /// </summary>
    [DllImport("libz.so.1")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int deflateInit_(z_stream_s* stream, int level, sbyte* version, int streamSize);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int jo(void* p0, uint p1, void* p2);




    // Math functions


    public static double gt_cos(double a)
    {
        // The gt_ math functions forward straight to System.Math, so NaN and infinity follow its
        // rules, e.g. gt_sqrt(-1) gives NaN and gt_log(0) gives negative infinity, with no
        // exception.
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
        // Inputs outside [-1, 1] give NaN; gt_acos below behaves the same way.
        return System.Math.Asin(a);
    }


    /// <summary>
    /// Mirrors the image top to bottom in place by swapping each byte of row r with the same column
    /// of row height-1-r; GetWidthBytes is used as both the row length and the row stride.
    /// </summary>
    public unsafe static void FlipVertical(gtBitmap pImage)
    {
        int col;
        int row = 0;
        // Only the top half is walked, since each swap fixes two rows; with height 5 the limit is
        // 2, so rows 0 and 4 and then rows 1 and 3 swap, and middle row 2 stays put.
        if (0 < pImage.GetHeight() / 2)
        {
            // mirror tracks the row that pairs with row, as height + mirror: row 0 pairs with
            // height-1, and each step lowers mirror by one while row rises by one.
            int mirror = -1;
            do
            {
                col = 0;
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
	/// Builds a new 24-bit bitmap from an 8-bit palette image by replacing each index byte with
	/// three colour bytes from the palette; any other input gives null, and the caller owns the
	/// returned bitmap.
	/// </summary>
	public unsafe static gtBitmap ExpandPaletteTo24Bit(gtBitmap image)
	{
	    // These are fixed BITMAPINFOHEADER offsets: the bit count at 14 and the used-colour count
	    // at 32, with the palette starting right after the 40-byte header.
	    ushort bit_count = *(ushort*)((int)image.GetBitmapInfo() + 14);
	    int colors = *(int*)((int)image.GetBitmapInfo() + 32);
	
	    gtBitmap expanded;
	    gtBitmap result;
	
	    if (bit_count == 8 && colors > 0)
	    {
	        RGBQUAD* palette = (RGBQUAD*)((int)image.GetBitmapInfo() + 40);
	
	        expanded = new gtBitmap(image.GetWidth(), image.GetHeight(), 24);
	        // The copy loop walks both buffers straight through, writing three bytes for every
	        // source byte with no per-row skip, so it only runs when the 24-bit image is exactly
	        // three times the size of the source.
	        if (image.GetImageSize() * 3 != expanded.GetImageSize()) {
		    // On a size mismatch the new bitmap is released, and it is destroyed only if its count
		    // reaches 0 and the runtime is not shutting down.
		    if (expanded != null && !System.Environment.HasShutdownStarted && expanded.ReleaseObject() == 0) {
			expanded.__dtor();
		    }
		    result = null;
	        } else {
	            byte* src = image.GetImage();
	            byte* dst = expanded.GetImage();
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
	                            // Each palette entry is an RGBQUAD of 4 bytes, so index 5 reads
	                            // bytes 20 to 22, which are blue, green and red in that order; the
	                            // reserved fourth byte is dropped, leaving DIB-style BGR pixels.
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
	            result = expanded;
	        }
	
	        return result;
	    }
	
	    return null;
	}

	/// <summary>
	/// Subtracting 1 clears the lowest set bit, so the AND is 0 only when a single bit is set: 8
	/// gives 7 &amp; 8 = 0, which is true, while 6 gives 5 &amp; 6 = 4, which is false; 0 and
	/// negatives fail the first test.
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
	/// Bit 7 moves into bit 0: 0x81 shifts left to 0x102, ORed with 0x01 gives 0x103, and the byte
	/// cast leaves 0x03.
	/// </summary>
	public static byte RotateLeft(byte c)
	{
	    return (byte) ((c << 1) | (c >> 7));
	}


	/// <summary>
	/// Bit 0 moves into bit 7: 0x03 gives 0x180 | 0x01 = 0x181, which the byte cast turns into
	/// 0x81, the reverse of RotateLeft.
	/// </summary>
	public static byte RotateRight(byte c)
	{
	    return (byte) ((c << 7) | (c >> 1));
	}


	/// <summary>
	/// Copies length bytes from front to back one byte at a time; a length of 0 copies nothing.
	/// </summary>
	public unsafe static void gt_memcpy(void* dest, void* src, int length)
	{
	    sbyte* pCopy = (sbyte*)dest;
	    uint i;
	    
	    if (length != 0)
	    {
		i = (uint)length;
		// src is reached as a fixed offset from the moving dest pointer, so a single pointer
		// advances through both ranges.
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



    /// <summary>
    /// These wrappers only forward to the matching XP imports, so their return values and their
    /// last-error codes are those of the imports.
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

	public static unsafe int CreateFile(string lpFileName, uint dwDesiredAccess, uint dwShareMode, void* securityAttrs, uint dwCreationDisposition, uint dwFlagsAndAttributes, int hTemplateFile)
	{
	    return CreateFileXP(lpFileName, dwDesiredAccess, dwShareMode, securityAttrs, dwCreationDisposition, dwFlagsAndAttributes, hTemplateFile);
	}

	public static unsafe bool WaitCommEvent(int hFile, uint* lpEvtMask, OVERLAPPED* lpOverlapped)
	{
	    return WaitCommEventXP(hFile, lpEvtMask, lpOverlapped);
	}


    /// <summary>
    /// The one process-wide handle counter: gtHandle.CreateNewHandle and the gtObject
    /// constructors both draw from it.
    /// </summary>
    public static int handle_counter;

    // Error texts passed to m_set_err; each stays allocated for the life of the process.
    public static readonly unsafe sbyte* ERRMSG_FILE_ERROR = (sbyte*)Marshal.StringToHGlobalAnsi("File error");
    public static readonly unsafe sbyte* ERRMSG_INVALID_ARGUMENT = (sbyte*)Marshal.StringToHGlobalAnsi("Invalid argument");
    public static readonly unsafe sbyte* ERRMSG_INVALID_IMAGE_FORMAT = (sbyte*)Marshal.StringToHGlobalAnsi("Invalid image format");
    public static readonly unsafe sbyte* ERRMSG_INVALID_MAPLIB = (sbyte*)Marshal.StringToHGlobalAnsi("Invalid map library file or wrong key");
    public static readonly unsafe sbyte* ERRMSG_MAPLIB_NOT_OPENED = (sbyte*)Marshal.StringToHGlobalAnsi("Map library not opened");
    public static readonly unsafe sbyte* ERRMSG_OUT_OF_MEMORY = (sbyte*)Marshal.StringToHGlobalAnsi("Out of memory");
    public static readonly unsafe sbyte* ERRMSG_PARAMETER_NO_VALID_OBJECT = (sbyte*)Marshal.StringToHGlobalAnsi("Parameter is no valid object");
    public static readonly unsafe sbyte* ERRMSG_UNKNOWN_DATUM = (sbyte*)Marshal.StringToHGlobalAnsi("Unknown datum");
    public static readonly unsafe sbyte* ERRMSG_DEGREES_BETWEEN_0_AND_90 = (sbyte*)Marshal.StringToHGlobalAnsi("Degrees must be between 0 and 90");
    public static readonly unsafe sbyte* ERRMSG_INVALID_LATITUDE = (sbyte*)Marshal.StringToHGlobalAnsi("Invalid latitude");
    public static readonly unsafe sbyte* ERRMSG_INVALID_ZONE = (sbyte*)Marshal.StringToHGlobalAnsi("Invalid zone");
    public static readonly unsafe sbyte* ERRMSG_UNKNOWN_GRID = (sbyte*)Marshal.StringToHGlobalAnsi("Unknown grid");
    public static readonly unsafe sbyte* ERRMSG_NO_VALID_LICENSE = (sbyte*)Marshal.StringToHGlobalAnsi("No valid license key");

    // Angle constants.
    public const double M_PI = System.Math.PI;
    public const double M_PI2 = System.Math.PI / 2.0;
    public const double M_PI4 = System.Math.PI / 4.0;
    public const double M_180_PI = 180.0 / System.Math.PI;
    public const double PI = System.Math.PI;
    public const double PI_2 = System.Math.PI / 2.0;
    public const double TWO_PI = System.Math.PI * 2.0;
    public const double DEGS_TO_RADS = System.Math.PI / 180.0;
    public const double RADS_TO_DEGS = 180.0 / System.Math.PI;
    /// <summary>
    /// One arc minute is pi / 10800 rad, about 2.909e-4; SECS_TO_RADS is 60 times smaller still.
    /// </summary>
    public const double MINS_TO_RADS = System.Math.PI / (180.0 * 60.0);
    public const double SECS_TO_RADS = System.Math.PI / (180.0 * 3600.0);
}
