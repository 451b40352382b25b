/*
 * Wraps a native point with integer X and Y and read-only double-precision X and Y. The public
 * constructors create a native point, and the two-argument one then sets X and Y through the
 * property setters. The internal constructor adopts a handle returned by other wrappers, such as
 * IconData.Size. Each accessor checks for disposal, calls native code, then runs the Error check.
 * Dispose(bool) is virtual here, so a subclass can extend cleanup.
 */
namespace GpsViewNET
{
	using System;
	using System.Runtime.InteropServices;
	using GpsToolsNET;

	public class Point : IDisposable
	{
		private bool m_disposed = false;
		[DllImport("GpsLibCE")] private static extern int Point_New();
		[DllImport("GpsLibCE")] private static extern void Point_Delete(int handle);
		[DllImport("GpsLibCE")] private static extern int Point_GetErrHandle(int handle);
		[DllImport("GpsLibCE")] private static extern int Point_GetX(int handle);
		[DllImport("GpsLibCE")] private static extern void Point_SetX(int handle, int v);
		[DllImport("GpsLibCE")] private static extern int Point_GetY(int handle);
		[DllImport("GpsLibCE")] private static extern void Point_SetY(int handle, int v);
		[DllImport("GpsLibCE")] private static extern void Point_GetDoubleX(int handle, ref double v);
		[DllImport("GpsLibCE")] private static extern void Point_GetDoubleY(int handle, ref double v);

		/// <summary>
		/// Native handle, set to 0 after deletion.
		/// </summary>
		internal int m_handle;
		private Error m_error;

		public Point()
		{
			try
			{
				m_handle = Point_New();
			}
			catch
			{
				// Without the library there is nothing for the finalizer to delete.
				GC.SuppressFinalize(this);
				throw;
			}
			m_error = new Error(Point_GetErrHandle(m_handle));
		}

		public Point(int x, int y)
		{
			try
			{
				m_handle = Point_New();
			}
			catch
			{
				// Without the library there is nothing for the finalizer to delete.
				GC.SuppressFinalize(this);
				throw;
			}
			m_error = new Error(Point_GetErrHandle(m_handle));
			// Goes through the setters, so each coordinate gets its own disposal and error check.
			// If X's check throws, Y is never set.
			X = x;
			Y = y;
		}

		internal Point(int handle)
		{
			m_handle = handle;
			// Adopts the handle, which this wrapper then deletes on Dispose or finalization.
			m_error = new Error(Point_GetErrHandle(m_handle));
		}

		~Point()
		{
			Dispose(false);
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (!m_disposed)
			{
				if (disposing)
				{
					m_error = null;
				}

				// Runs at most once, on either the explicit or the finalizer path.
				Point_Delete(m_handle);
				m_handle = 0;
			}
			m_disposed = true;
		}

		private void m_check_disposed()
		{
			if (m_disposed)
			{
				throw new ObjectDisposedException("Point");
			}
		}

		public int X
		{
			get
			{
				m_check_disposed();
				int r = Point_GetX(m_handle);
				m_check_err();
				return r;
			}
			set
			{
				m_check_disposed();
				Point_SetX(m_handle, value);
				m_check_err();
			}
		}

		public int Y
		{
			get
			{
				m_check_disposed();
				int r = Point_GetY(m_handle);
				m_check_err();
				return r;
			}
			set
			{
				m_check_disposed();
				Point_SetY(m_handle, value);
				m_check_err();
			}
		}

		public double DoubleX
		{
			get
			{
				// r starts at 0 and the native call fills it through the reference.
				double r = 0;
				m_check_disposed();
				Point_GetDoubleX(m_handle, ref r);
				m_check_err();
				return r;
			}
		}

		/// <summary>
		/// Read-only, because no native setter exists for the double values.
		/// </summary>
		public double DoubleY
		{
			get
			{
				double r = 0;
				m_check_disposed();
				Point_GetDoubleY(m_handle, ref r);
				m_check_err();
				return r;
			}
		}

		private void m_check_err()
		{
			m_error.m_check_err();
		}
	}
}
