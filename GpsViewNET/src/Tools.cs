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

		/// <summary>
		/// Copies a native string and then frees it. A zero pointer gives null.
		/// </summary>
		internal static String BstrToString(IntPtr bz)
		{
			String str = bz != IntPtr.Zero ? Marshal.PtrToStringUni(bz) : null;
			if (bz != IntPtr.Zero)
			{
				SysFreeString(bz);
			}
			return str;
		}
	}
}
