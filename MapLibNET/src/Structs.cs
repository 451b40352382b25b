using System;
using System.Runtime.InteropServices;

namespace MapLibNET
{
    /// <summary>
    /// Win32 bitmap header, 40 bytes; the code also reads it by byte offset.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct BITMAPINFOHEADER
    {
        public uint biSize;
        public int biWidth;
        public int biHeight;
        public ushort biPlanes;
        public ushort biBitCount;
        public uint biCompression;
        public uint biSizeImage;
        public int biXPelsPerMeter;
        public int biYPelsPerMeter;
        public uint biClrUsed;
        public uint biClrImportant;
    }

    /// <summary>
    /// One palette entry as stored after the header: blue, green, red, reserved.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct RGBQUAD
    {
        public byte rgbBlue;
        public byte rgbGreen;
        public byte rgbRed;
        public byte rgbReserved;
    }

    /// <summary>
    /// Header followed by the palette, which runs on past the one entry declared here.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct BITMAPINFO
    {
        public BITMAPINFOHEADER bmiHeader;
        public RGBQUAD bmiColors;
    }

    /// <summary>
    /// Palette colour as the library passes it: three bytes, red, green, blue.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct rgb_color
    {
        public byte r;
        public byte g;
        public byte b;
    }

    /// <summary>
    /// zlib's z_stream as built for 64-bit Linux: pointers and uLong are 8 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal unsafe struct z_stream_s
    {
        public byte* next_in;
        public uint avail_in;
        public ulong total_in;
        public byte* next_out;
        public uint avail_out;
        public ulong total_out;
        public sbyte* msg;
        public void* state;
        public void* zalloc;
        public void* zfree;
        public void* opaque;
        public int data_type;
        public ulong adler;
        public ulong reserved;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct OVERLAPPED
    {
        public UIntPtr Internal;
        public UIntPtr InternalHigh;
        public uint Offset;
        public uint OffsetHigh;
        public IntPtr hEvent;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct DCB
    {
        public uint DCBlength;
        public uint BaudRate;
        public uint fFlags;
        public ushort wReserved;
        public ushort XonLim;
        public ushort XoffLim;
        public byte ByteSize;
        public byte Parity;
        public byte StopBits;
        public sbyte XonChar;
        public sbyte XoffChar;
        public sbyte ErrorChar;
        public sbyte EofChar;
        public sbyte EvtChar;
        public ushort wReserved1;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct COMMTIMEOUTS
    {
        public uint ReadIntervalTimeout;
        public uint ReadTotalTimeoutMultiplier;
        public uint ReadTotalTimeoutConstant;
        public uint WriteTotalTimeoutMultiplier;
        public uint WriteTotalTimeoutConstant;
    }

    /// <summary>
    /// Horizontal alignment of a draw object on its point.
    /// </summary>
    internal enum GT_ALIGNMENT_X
    {
        GT_ALIGNMENT_X_CENTER = 0,
        GT_ALIGNMENT_X_LEFT = 1,
        GT_ALIGNMENT_X_RIGHT = 2
    }

    /// <summary>
    /// Vertical alignment of a draw object on its point.
    /// </summary>
    internal enum GT_ALIGNMENT_Y
    {
        GT_ALIGNMENT_Y_MIDDLE = 0,
        GT_ALIGNMENT_Y_TOP = 3,
        GT_ALIGNMENT_Y_BOTTOM = 4
    }
}
