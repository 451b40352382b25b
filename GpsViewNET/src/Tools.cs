/*
 * Converts native BSTR pointers into managed strings and frees each one with SysFreeString, so
 * every pointer must be passed here exactly once.
 */
namespace GpsViewNET
{
	using System;
	using System.Runtime.InteropServices;

	internal class Tools
	{
		[DllImport("oleaut32.dll")] private static extern int SysFreeString(IntPtr bstr);

		internal Tools()
		{
		}

		internal static String BstrToString(IntPtr native_bstr)
		{
			// A zero pointer yields null. Otherwise the UTF-16 text up to its terminator is
			// copied.
			String str = native_bstr != IntPtr.Zero ? Marshal.PtrToStringUni(native_bstr) : null;
			if (native_bstr != IntPtr.Zero)
			{
				// Freed only after copying, so the returned string does not depend on native
				// memory.
				SysFreeString(native_bstr);
			}
			return str;
		}
	}
}
