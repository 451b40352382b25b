/*
 * Declares native entry points for sleeping, msvcrt allocation and zlib streams, forwards
 * serial-port calls to their XP-suffixed counterparts, and works on device-independent bitmaps by
 * reading BITMAPINFOHEADER fields at fixed byte offsets. CropImage copies a pixel rectangle and
 * its palette into a new gtBitmap, and ConvertTo24Bit expands an 8-bit paletted image into 24-bit
 * pixels. Palette buffers taken from @new are handed back through delete once used.
 */
using System;
using System.Configuration.Assemblies;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using MapLibNET;

internal partial class Module
{

	[DllImport("kernel32", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void Sleep(uint dwMilliseconds);

	[DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void delete(void* block);

	[DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void* @new(uint byte_count);

	/// <summary>
	/// Standard zlib exports; each works on a caller-owned z_stream_s, and inflateInit_ also needs
	/// the library version string and the structure size.
	/// </summary>
	[DllImport("libz.so.1")]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int deflateEnd(z_stream_s* stream);

	[DllImport("libz.so.1")]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int deflate(z_stream_s* stream, int flush);

	[DllImport("libz.so.1")]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int inflateEnd(z_stream_s* stream);

	[DllImport("libz.so.1")]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int inflate(z_stream_s* stream, int flush);

	[DllImport("libz.so.1")]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int inflateInit_(z_stream_s* stream, sbyte* version, int streamSize);

	internal static void gt_trace_print()
	{
	}

	/// <summary>
	/// Always reports that no compaction took place.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool m_compact()
	{
		return false;
	}

	internal static int GetLastError()
	{
		return Marshal.GetLastWin32Error();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool GetCommState(int handle, DCB* dcb)
	{
		return GetCommStateXP(handle, dcb);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool SetCommState(int handle, DCB* dcb)
	{
		return SetCommStateXP(handle, dcb);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool GetCommTimeouts(int handle, COMMTIMEOUTS* timeouts)
	{
		return GetCommTimeoutsXP(handle, timeouts);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool SetCommTimeouts(int handle, COMMTIMEOUTS* timeouts)
	{
		return SetCommTimeoutsXP(handle, timeouts);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool EscapeCommFunction(int handle, int dwFunc)
	{
		return EscapeCommFunctionXP(handle, dwFunc);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool PurgeComm(int handle, int dwFlags)
	{
		return PurgeCommXP(handle, dwFlags);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool SetupComm(int hFile, uint dwInQueue, uint dwOutQueue)
	{
		return SetupCommXP(hFile, dwInQueue, dwOutQueue);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool SetCommMask(int hFile, uint dwEvtMask)
	{
		return SetCommMaskXP(hFile, dwEvtMask);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool GetCommModemStatus(int hFile, uint* lpModemStat)
	{
		return GetCommModemStatusXP(hFile, lpModemStat);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool GetOverlappedResult(int hFile, OVERLAPPED* lpOverlapped, uint* lpNumberOfBytesTransferred, uint bWait)
	{
		return GetOverlappedResultXP(hFile, lpOverlapped, lpNumberOfBytesTransferred, bWait);
	}

	internal unsafe static gtBitmap CropImage(gtBitmap srcImage, int x0, int y0, int width, int height)
	{
		// Offset 14 of BITMAPINFOHEADER is biBitCount; for depths below 8 the integer division
		// gives 0 bytes per pixel.
		int bitCount = *(ushort*)((byte*)srcImage.GetBitmapInfo() + 14);
		int bytesPerPixel = bitCount / 8;
		gtBitmap result = new gtBitmap();
		result.Create(width, height, bitCount);
		// Offset 32 is biClrUsed, the number of RGBQUAD entries that follow the 40-byte header.
		int colorCount = *(int*)((byte*)srcImage.GetBitmapInfo() + 32);
		// 1431655765 is the largest count whose times three still fits in a uint; larger or
		// negative counts request (uint)-1 bytes instead of a wrapped-around size.
		rgb_color* palette = (rgb_color*)@new((uint)(((uint)colorCount <= 1431655765u) ? (colorCount * 3) : (-1)));
		int index = 0;
		if (0 < colorCount)
		{
			// Each 4-byte RGBQUAD stores blue, green, red at offsets 0 to 2; they are written out
			// as red, green, blue into 3-byte rgb_color entries.
			byte* entry = (byte*)palette + 2;
			do
			{
				*(entry - 2) = *((byte*)srcImage.GetBitmapInfo() + index * 4 + 42);
				*(entry - 1) = *((byte*)srcImage.GetBitmapInfo() + index * 4 + 41);
				*entry = *((byte*)srcImage.GetBitmapInfo() + index * 4 + 40);
				index++;
				entry += 3;
			}
			while (index < colorCount);
		}
		result.SetPalette(palette, colorCount);
		if (palette != null)
		{
			// The buffer is freed right after SetPalette has been given it.
			delete(palette);
		}
		byte* image = srcImage.GetImage();
		byte* dest_ptr = result.GetImage();
		int row = 0;
		if (0 < height)
		{
			// Example: at 24 bits, bytesPerPixel is 3, so x0 = 10 starts each copied row 30 bytes
			// into the source row.
			int xOffset = bytesPerPixel * x0;
			do
			{
				// Rows are located by the source stride, so the rectangle must lie inside the
				// source image.
				int rowOffset = srcImage.GetWidthBytes() * (row + y0) + xOffset;
				int col = 0;
				// Each destination row is filled over its full stride, padding included, and
				// dest_ptr advances without gaps from row to row.
				if (0 < result.GetWidthBytes())
				{
					byte* line = image + rowOffset;
					do
					{
						*dest_ptr = *(line + col);
						dest_ptr++;
						col++;
					}
					while (col < result.GetWidthBytes());
				}
				row++;
			}
			while (row < height);
		}
		return result;
	}

	/// <summary>
	/// Copies all eleven header fields from rhs into lhs: biSize at 0, width 4, height 8, planes
	/// 12, bit count 14, compression 16, image size 20, the two resolutions at 24 and 28, colours
	/// used 32 and colours important 36.
	/// </summary>
	internal unsafe static void CopyBitmapInfoHeader(BITMAPINFOHEADER* lhs, BITMAPINFOHEADER* rhs)
	{
		*(ushort*)((byte*)lhs + 14) = *(ushort*)((byte*)rhs + 14);
		*(int*)((byte*)lhs + 36) = *(int*)((byte*)rhs + 36);
		*(int*)((byte*)lhs + 32) = *(int*)((byte*)rhs + 32);
		*(int*)((byte*)lhs + 16) = *(int*)((byte*)rhs + 16);
		*(int*)((byte*)lhs + 8) = *(int*)((byte*)rhs + 8);
		*(ushort*)((byte*)lhs + 12) = *(ushort*)((byte*)rhs + 12);
		*(int*)lhs = *(int*)rhs;
		*(int*)((byte*)lhs + 20) = *(int*)((byte*)rhs + 20);
		*(int*)((byte*)lhs + 4) = *(int*)((byte*)rhs + 4);
		*(int*)((byte*)lhs + 24) = *(int*)((byte*)rhs + 24);
		*(int*)((byte*)lhs + 28) = *(int*)((byte*)rhs + 28);
	}

	internal unsafe static gtBitmap ConvertTo24Bit(gtBitmap image)
	{
		// Only 8-bit images with a non-empty palette are converted; any other input returns null.
		if (*(ushort*)((byte*)image.GetBitmapInfo() + 14) == 8 && *(int*)((byte*)image.GetBitmapInfo() + 32) > 0)
		{
			RGBQUAD* palette = (RGBQUAD*)((byte*)image.GetBitmapInfo() + 40);
			gtBitmap result = new gtBitmap(image.GetWidth(), image.GetHeight(), 24);
			// The loop writes exactly three bytes per source pixel with no row padding, so the two
			// buffers must match in size exactly; otherwise the new bitmap is released and null is
			// returned.
			if (image.GetImageSize() * 3 != result.GetImageSize())
			{
				// The bitmap is destroyed only when its last reference has been released, and this
				// step is skipped during runtime shutdown.
				if (result != null && !Environment.HasShutdownStarted && result.ReleaseObject() == 0)
				{
					result.__dtor();
				}
				return null;
			}
			byte* source = image.GetImage();
			byte* target = result.GetImage();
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
							// The 8-bit value indexes the palette; bytes 0, 1 and 2 of the RGBQUAD
							// (blue, green, red) are copied in that order, which is the 24-bit DIB
							// pixel layout.
							int colorIndex = *source;
							source++;
							*target = *((byte*)palette + colorIndex * 4);
							target++;
							*target = *((byte*)palette + colorIndex * 4 + 1);
							target++;
							*target = *((byte*)palette + colorIndex * 4 + 2);
							target++;
							col++;
						}
						while (col < image.GetWidth());
					}
					row++;
				}
				while (row < image.GetHeight());
			}
			return result;
		}
		return null;
	}

}
