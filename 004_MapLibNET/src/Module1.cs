using System;
using System.Configuration.Assemblies;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using MapLibNET;

internal class Module1
{
	/// <summary>
	/// Handles are passed as 32-bit ints throughout this module. When the move fails, GetLastError
	/// tells a real error apart from a valid low position.
	/// </summary>
	[DllImport("kernel32", EntryPoint = "SetFilePointer", SetLastError = true)]
	public unsafe static extern int SetFilePointer(int hFile, int lDistanceToMove, int* lpDistanceToMoveHigh, int dwMoveMethod);

	[DllImport("kernel32", EntryPoint = "FlushFileBuffers", SetLastError = true)]
	public unsafe static extern int FlushFileBuffers(int handle);

	[DllImport("kernel32", EntryPoint = "DeleteFile", CharSet = CharSet.Auto, SetLastError = true)]
	public static extern bool DeleteFile(string FileName);

	[DllImport("kernel32", EntryPoint = "GetOverlappedResult", SetLastError = true)]
	public unsafe static extern bool GetOverlappedResultXP(int hFile, OVERLAPPED* lpOverlapped, uint* lpNumberOfBytesTransferred, uint bWait);

	[DllImport("kernel32", EntryPoint = "WaitCommEvent", SetLastError = true)]
	public unsafe static extern bool WaitCommEventXP(int hFile, uint* lpEvtMask, OVERLAPPED* lpOverlapped);

	[DllImport("kernel32", EntryPoint = "GetCommModemStatus", SetLastError = true)]
	public unsafe static extern bool GetCommModemStatusXP(int hFile, uint* lpModemStat);

	[DllImport("kernel32", EntryPoint = "SetCommMask", SetLastError = true)]
	public static extern bool SetCommMaskXP(int hFile, uint dwEvtMask);

	[DllImport("kernel32", EntryPoint = "SetupComm", SetLastError = true)]
	public static extern bool SetupCommXP(int __unnamed000, uint dwInQueue, uint dwOutQueue);

	[DllImport("kernel32", EntryPoint = "CreateFile", CharSet = CharSet.Auto, SetLastError = true)]
	public unsafe static extern int CreateFileXP(string lpFileName, uint dwDesiredAccess, uint dwShareMode, void* securityAttrs, uint dwCreationDisposition, uint dwFlagsAndAttributes, int hTemplateFile);

	[DllImport("kernel32", EntryPoint = "PurgeComm", SetLastError = true)]
	public static extern bool PurgeCommXP(int p0, int p1);

	[DllImport("kernel32", EntryPoint = "EscapeCommFunction", SetLastError = true)]
	public static extern bool EscapeCommFunctionXP(int p0, int p1);

	[DllImport("kernel32", EntryPoint = "SetCommTimeouts", SetLastError = true)]
	public unsafe static extern bool SetCommTimeoutsXP(int p0, COMMTIMEOUTS* p1);

	[DllImport("kernel32", EntryPoint = "GetCommTimeouts", SetLastError = true)]
	public unsafe static extern bool GetCommTimeoutsXP(int p0, COMMTIMEOUTS* p1);

	[DllImport("kernel32", EntryPoint = "SetCommState", SetLastError = true)]
	public unsafe static extern bool SetCommStateXP(int p0, DCB* p1);

	[DllImport("kernel32", EntryPoint = "GetCommState", SetLastError = true)]
	public unsafe static extern bool GetCommStateXP(int p0, DCB* p1);

	[DllImport("kernel32", EntryPoint = "WriteFile", SetLastError = true)]
	public unsafe static extern int WriteFileXP(int handle, void* bytes, uint numBytesToWrite, uint* numBytesWritten, OVERLAPPED* overlapped);

	[DllImport("kernel32", EntryPoint = "ReadFile", SetLastError = true)]
	public unsafe static extern int ReadFileXP(int handle, void* bytes, uint numBytesToRead, uint* numBytesRead, OVERLAPPED* overlapped);

	[DllImport("kernel32", EntryPoint = "CloseHandle", SetLastError = true)]
	public static extern bool CloseHandleXP(int p0);

	/// <summary>
	/// Sleep and the msvcrt allocator are declared without the security check on every call. That
	/// lets them sit on tight loops cheaply.
	/// </summary>
	[DllImport("kernel32", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void Sleep(uint p0);

	[DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void delete(void* p0);

	[DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void* @new(uint p0);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int deflateEnd(z_stream_s* p0);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int deflate(z_stream_s* p0, int p1);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int deflateInit_(z_stream_s* p0, int p1, sbyte* p2, int p3);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int inflateEnd(z_stream_s* p0);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int inflate(z_stream_s* p0, int p1);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int inflateInit_(z_stream_s* p0, sbyte* p1, int p2);

	internal static void gt_trace_print()
	{
	}

	/// <summary>
	/// This copies forward one byte at a time. With overlapping buffers it is only correct when
	/// dest is at or before src. A length of 0 copies nothing.
	/// </summary>
	internal unsafe static void gt_memcpy(void* dest, void* src, int length)
	{
		sbyte* ptr = (sbyte*)dest;
		if (length != 0)
		{
			// Keeping the source as a fixed offset from dest means only one pointer has to be
			// advanced.
			long offset = (sbyte*)src - (sbyte*)dest;
			do
			{
				length--;
				*ptr = *(ptr + offset);
				ptr++;
			}
			while (length != 0);
		}
	}

	internal unsafe static void gt_memset(void* dest, sbyte value, int length)
	{
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool m_compact()
	{
		// This always reports that no compaction took place.
		return false;
	}

	/// <summary>
	/// This only reflects the imports declared with SetLastError = true. It must be read right
	/// after the failing call, before any other call can overwrite it.
	/// </summary>
	internal static int GetLastError()
	{
		return Marshal.GetLastWin32Error();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool CloseHandle(int handle)
	{
		return CloseHandleXP(handle);
	}

	internal unsafe static int ReadFile(int handle, void* bytes, uint numBytesToRead, uint* numBytesRead, OVERLAPPED* overlapped)
	{
		return ReadFileXP(handle, bytes, numBytesToRead, numBytesRead, overlapped);
	}

	internal unsafe static int WriteFile(int handle, void* bytes, uint numBytesToWrite, uint* numBytesWritten, OVERLAPPED* overlapped)
	{
		return WriteFileXP(handle, bytes, numBytesToWrite, numBytesWritten, overlapped);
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
	internal static bool EscapeCommFunction(int handle, int i)
	{
		return EscapeCommFunctionXP(handle, i);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool PurgeComm(int handle, int i)
	{
		return PurgeCommXP(handle, i);
	}

	internal unsafe static int CreateFile(string lpFileName, uint dwDesiredAccess, uint dwShareMode, void* securityAttrs, uint dwCreationDisposition, uint dwFlagsAndAttributes, int hTemplateFile)
	{
		return CreateFileXP(lpFileName, dwDesiredAccess, dwShareMode, securityAttrs, dwCreationDisposition, dwFlagsAndAttributes, hTemplateFile);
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
	internal unsafe static bool WaitCommEvent(int hFile, uint* lpEvtMask, OVERLAPPED* lpOverlapped)
	{
		return WaitCommEventXP(hFile, lpEvtMask, lpOverlapped);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool GetOverlappedResult(int hFile, OVERLAPPED* lpOverlapped, uint* lpNumberOfBytesTransferred, uint bWait)
	{
		return GetOverlappedResultXP(hFile, lpOverlapped, lpNumberOfBytesTransferred, bWait);
	}

	internal static double gt_cos(double a)
	{
		return Math.Cos(a);
	}

	internal static double gt_sin(double a)
	{
		return Math.Sin(a);
	}

	internal static double gt_pow(double a, double b)
	{
		return Math.Pow(a, b);
	}

	internal static double gt_log(double a)
	{
		return Math.Log(a);
	}

	internal static double gt_sqrt(double a)
	{
		return Math.Sqrt(a);
	}

	internal static double gt_atan2(double a, double b)
	{
		return Math.Atan2(a, b);
	}

	internal static double gt_exp(double a)
	{
		return Math.Exp(a);
	}

	internal static double gt_atan(double a)
	{
		return Math.Atan(a);
	}

	internal static double gt_tan(double a)
	{
		return Math.Tan(a);
	}

	internal static double gt_asin(double a)
	{
		return Math.Asin(a);
	}

	internal unsafe static void FlipVertical(gtBitmap pImage)
	{
		int row = 0;
		// Rows are swapped pairwise from the outside in. With height 5, rows 0 and 4 and rows 1
		// and 3 swap, and the middle row 2 stays in place.
		if (0 < pImage.GetHeight() / 2)
		{
			do
			{
				int col = 0;
				// Whole stride bytes are swapped, padding included, so this works for any bit
				// depth.
				if (0 < pImage.GetWidthBytes())
				{
					do
					{
						byte* top = pImage.GetImage() + (col + pImage.GetWidthBytes() * row);
						byte* bottom = pImage.GetImage() + (col + (pImage.GetHeight() - row - 1) * pImage.GetWidthBytes());
						byte temp = *top;
						*top = *bottom;
						*bottom = temp;
						col++;
					}
					while (col < pImage.GetWidthBytes());
				}
				row++;
			}
			while (row < pImage.GetHeight() / 2);
		}
	}

	internal unsafe static gtBitmap CropImage(gtBitmap srcImage, int x0, int y0, int width, int height)
	{
		// Offset 14 of the bitmap info header is the bit count and offset 32 is the used-colour
		// count. Only whole-byte pixel sizes give a meaningful bytesPerPixel.
		int bitCount = *(ushort*)((byte*)srcImage.GetBitmapInfo() + 14);
		int bytesPerPixel = bitCount / 8;
		gtBitmap result = new gtBitmap();
		result.Create(width, height, bitCount);
		int colorCount = *(int*)((byte*)srcImage.GetBitmapInfo() + 32);
		// Beyond 1431655765 entries, colorCount * 3 no longer fits in 32 bits, so a size of -1
		// (all bits set) is requested instead of a wrapped small size that would be overrun.
		rgb_color* palette = (rgb_color*)@new((uint)(((uint)colorCount <= 1431655765u) ? (colorCount * 3) : (-1)));
		int index = 0;
		if (0 < colorCount)
		{
			// Palette entries in the header start at offset 40 as 4-byte blue, green, red,
			// reserved groups. They are copied here reversed into 3-byte red, green, blue order.
			// The pointer starts at the third byte so the three writes can use -2, -1 and 0.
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
		// The temporary palette is freed right after SetPalette, so result must not keep this
		// pointer.
		if (palette != null)
		{
			delete(palette);
		}
		byte* image = srcImage.GetImage();
		byte* ptr = result.GetImage();
		int row = 0;
		if (0 < height)
		{
			int xOffset = bytesPerPixel * x0;
			do
			{
				// Each source row starts at its own stride, but the destination pointer just
				// advances. So result rows are packed back to back at result.GetWidthBytes() each.
				// For example, x0 = 3 at 24 bits starts 9 bytes into the source row.
				int rowOffset = srcImage.GetWidthBytes() * (row + y0) + xOffset;
				int col = 0;
				if (0 < result.GetWidthBytes())
				{
					byte* line = image + rowOffset;
					do
					{
						*ptr = *(line + col);
						ptr++;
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
	/// All eleven fields of the 40-byte header are copied one by one, so their order does not
	/// matter. Palette entries stored after the header are not copied.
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
		// Only 8-bit images with at least one used colour are converted. Every other input returns
		// null.
		if (*(ushort*)((byte*)image.GetBitmapInfo() + 14) == 8 && *(int*)((byte*)image.GetBitmapInfo() + 32) > 0)
		{
			RGBQUAD* palette = (RGBQUAD*)((byte*)image.GetBitmapInfo() + 40);
			gtBitmap result = new gtBitmap(image.GetWidth(), image.GetHeight(), 24);
			// The pixel loop below never skips row padding, so it is only correct when the 24-bit
			// buffer is exactly three times the 8-bit one. Any other size makes this return null.
			if (image.GetImageSize() * 3 != result.GetImageSize())
			{
				// On that failure the new bitmap is dropped. It is only finalised when shutdown
				// has not begun and its release count reaches zero.
				if (result != null && !Environment.HasShutdownStarted && result.ReleaseObject() == 0)
				{
					result.pg();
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
							// Each index byte expands to the palette's first three bytes in stored
							// order: blue, green, red. That is also the byte order of 24-bit
							// pixels, so no swap is needed.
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

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsPowerOfTwo(int value)
	{
		// Zero and negative values are rejected first. For 8, 7 & 8 is 0, so the result is true.
		// For 6, 5 & 6 is 4, so the result is false.
		return value > 0 && ((value - 1) & value) == 0;
	}

	internal static double gt_acos(double a)
	{
		return Math.Acos(a);
	}

	internal static byte RotateLeft(byte c)
	{
		// The top bit wraps into bit 0. For example, 0x81 becomes 0x03.
		return (byte)((c << 1) | (c >> 7));
	}

	internal static byte RotateRight(byte c)
	{
		// Bit 0 wraps into the top bit. For example, 0x03 becomes 0x81.
		return (byte)(((c << 7) & 0x80) | (c >> 1));
	}
}
