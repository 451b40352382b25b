/*
 * Wraps a native icon data object with read-write offsets and background brush, and read-only
 * name, description and size. It is built only inside the assembly from a handle, keeps an Error
 * object for checks after each native call, and deletes the native object once on Dispose or
 * finalization. Each accessor checks for disposal first, then calls native code, then checks for
 * errors. The string properties receive a BSTR through a ref pointer and convert it with
 * Tools.BstrToString, which also frees it.
 */
namespace GpsViewNET
{
	using System;
	using System.Runtime.InteropServices;

	public class IconData
	{
		/// <summary>
		/// Guards against a second delete and against use after Dispose.
		/// </summary>
		private bool m_disposed = false;
		[DllImport("GpsLibCE")] private static extern void IconData_Delete(int handle);
		[DllImport("GpsLibCE")] private static extern int IconData_GetErrHandle(int handle);
		[DllImport("GpsLibCE")] private static extern int IconData_GetOffsetX(int handle);
		[DllImport("GpsLibCE")] private static extern void IconData_SetOffsetX(int handle, int v);
		[DllImport("GpsLibCE")] private static extern int IconData_GetOffsetY(int handle);
		[DllImport("GpsLibCE")] private static extern void IconData_SetOffsetY(int handle, int v);
		[DllImport("GpsLibCE")] private static extern void IconData_GetName(int handle, ref IntPtr v);
		[DllImport("GpsLibCE")] private static extern void IconData_GetDescription(int handle, ref IntPtr v);
		[DllImport("GpsLibCE")] private static extern int IconData_GetSize(int handle);
		[DllImport("GpsLibCE")] private static extern int IconData_GetBackground(int handle);
		[DllImport("GpsLibCE")] private static extern void IconData_SetBackground(int handle, int brush);

		/// <summary>
		/// Native handle, set to 0 after deletion.
		/// </summary>
		internal int m_handle;
		private Error m_error;

		internal IconData(int handle)
		{
			m_handle = handle;
			m_error = new Error(IconData_GetErrHandle(m_handle));
		}

		~IconData()
		{
			Dispose(false);
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected void Dispose(bool disposing)
		{
			if (!m_disposed)
			{
				if (disposing)
				{
					m_error = null;
				}

				// Runs on both the explicit and the finalizer path, but only the first time.
				IconData_Delete(m_handle);
				m_handle = 0;
			}
			m_disposed = true;
		}

		private void m_check_disposed()
		{
			if (m_disposed)
			{
				throw new ObjectDisposedException("IconData");
			}
		}

		public int OffsetX
		{
			get
			{
				m_check_disposed();
				int r = IconData_GetOffsetX(m_handle);
				m_check_err();
				return r;
			}
			set
			{
				m_check_disposed();
				IconData_SetOffsetX(m_handle, value);
				m_check_err();
			}
		}

		public int OffsetY
		{
			get
			{
				m_check_disposed();
				int r = IconData_GetOffsetY(m_handle);
				m_check_err();
				return r;
			}
			set
			{
				m_check_disposed();
				IconData_SetOffsetY(m_handle, value);
				m_check_err();
			}
		}

		public string Name
		{
			get
			{
				m_check_disposed();
				// Starts at zero. Tools.BstrToString turns a zero pointer into null.
				IntPtr native_bstr = new IntPtr(0);
				IconData_GetName(m_handle, ref native_bstr);
				// Converted and freed before the error check, so the string is released even if
				// the check throws.
				string r = Tools.BstrToString(native_bstr);
				m_check_err();
				return r;
			}
		}

		public string Description
		{
			get
			{
				m_check_disposed();
				IntPtr native_bstr = new IntPtr(0);
				IconData_GetDescription(m_handle, ref native_bstr);
				// Same order as Name: the BSTR is freed before the error check can throw.
				string r = Tools.BstrToString(native_bstr);
				m_check_err();
				return r;
			}
		}

		public Brush Background
		{
			get
			{
				m_check_disposed();
				int r = IconData_GetBackground(m_handle);
				m_check_err();
				// A zero handle reads as null. Any other value gets a new Brush wrapper on each
				// read.
				if (r != 0)
				{
					return new Brush(r);
				}
				return null;
			}
			set
			{
				m_check_disposed();
				// A null brush passes handle 0 and clears the background.
				IconData_SetBackground(m_handle, value != null ? value.m_handle : 0);
				m_check_err();
			}
		}

		public Point Size
		{
			get
			{
				m_check_disposed();
				// The size comes back as a native Point handle. Handle 0 yields null, and
				// otherwise a new Point wraps it.
				int r = IconData_GetSize(m_handle);
				m_check_err();
				if (r != 0)
				{
					return new Point(r);
				}
				return null;
			}
		}

		private void m_check_err()
		{
			m_error.m_check_err();
		}
	}
}
