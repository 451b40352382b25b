/*
 * Wraps a native ellipse draw object, held as an integer handle, and exposes its ID, position,
 * size, offsets, brush and pen as properties that forward to native getters and setters. Instances
 * can only be built inside the assembly from an existing handle. The constructor fetches the
 * object's error handle once and wraps it in an Error. Each accessor except ObjectType first
 * rejects use after Dispose, then makes the native call, then runs the error check. Dispose or the
 * finalizer deletes the native object once and zeroes the handle.
 */
namespace GpsViewNET
{
	using System;
	using System.Runtime.InteropServices;
	using GpsToolsNET;

	/// <summary>
	/// ObjectType, required by IDrawObject, is a constant here rather than a native call.
	/// </summary>
	public class Ellipse : IDrawObject, IDisposable
	{
		/// <summary>
		/// Set once Dispose has run, so the native object is not deleted twice and later use is
		/// refused.
		/// </summary>
		private bool m_disposed = false;
		[DllImport("GpsLibCE")] private static extern void Ellipse_Delete(int handle);
		[DllImport("GpsLibCE")] private static extern int Ellipse_GetErrHandle(int handle);
		[DllImport("GpsLibCE")] private static extern int Ellipse_GetID(int handle);
		[DllImport("GpsLibCE")] private static extern void Ellipse_SetID(int handle, int v);
		[DllImport("GpsLibCE")] private static extern int Ellipse_GetPosition(int handle);
		[DllImport("GpsLibCE")] private static extern void Ellipse_SetPosition(int handle, int v);
		[DllImport("GpsLibCE")] private static extern int Ellipse_GetHeight(int handle);
		[DllImport("GpsLibCE")] private static extern void Ellipse_SetHeight(int handle, int v);
		[DllImport("GpsLibCE")] private static extern int Ellipse_GetWidth(int handle);
		[DllImport("GpsLibCE")] private static extern void Ellipse_SetWidth(int handle, int v);
		[DllImport("GpsLibCE")] private static extern int Ellipse_GetOffsetX(int handle);
		[DllImport("GpsLibCE")] private static extern void Ellipse_SetOffsetX(int handle, int v);
		[DllImport("GpsLibCE")] private static extern int Ellipse_GetOffsetY(int handle);
		[DllImport("GpsLibCE")] private static extern void Ellipse_SetOffsetY(int handle, int v);
		[DllImport("GpsLibCE")] private static extern int Ellipse_GetBrush(int handle);
		[DllImport("GpsLibCE")] private static extern void Ellipse_SetBrush(int handle, int v);
		[DllImport("GpsLibCE")] private static extern int Ellipse_GetPen(int handle);
		[DllImport("GpsLibCE")] private static extern void Ellipse_SetPen(int handle, int v);

		/// <summary>
		/// Handle of the native ellipse, set to 0 once the object has been deleted.
		/// </summary>
		internal int m_handle;
		private Error m_error;

		internal Ellipse(int handle)
		{
			m_handle = handle;
			// The error handle is fetched once and kept for the object's lifetime, and every later
			// check uses it.
			m_error = new Error(Ellipse_GetErrHandle(m_handle));
		}

		~Ellipse()
		{
			// On the finalizer path, only the native object is deleted and managed fields are left
			// untouched.
			Dispose(false);
		}

		public void Dispose()
		{
			Dispose(true);
			// The native object is already gone after Dispose(true), so the finalizer's work is
			// not needed.
			GC.SuppressFinalize(this);
		}

		protected void Dispose(bool disposing)
		{
			// A second Dispose skips the delete, so the native delete sees each handle at most
			// once.
			if (!m_disposed)
			{
				if (disposing)
				{
					// Dropped only on the explicit path. After this, accessors throw in
					// m_check_disposed before they could reach m_error.
					m_error = null;
				}

				Ellipse_Delete(m_handle);
				m_handle = 0;
			}
			m_disposed = true;
		}

		private void m_check_disposed()
		{
			if (m_disposed)
			{
				throw new ObjectDisposedException("Ellipse");
			}
		}

		/// <summary>
		/// Returns a fixed tag without touching the handle, so it still works after Dispose.
		/// </summary>
		public ObjectType ObjectType
		{
			get
			{
				return ObjectType.DOBJECT_ELLIPSE;
			}
		}

		public int ID
		{
			get
			{
				m_check_disposed();
				int r = Ellipse_GetID(m_handle);
				m_check_err();
				return r;
			}
			set
			{
				m_check_disposed();
				Ellipse_SetID(m_handle, value);
				m_check_err();
			}
		}

		public Position Position
		{
			get
			{
				m_check_disposed();
				int r = Ellipse_GetPosition(m_handle);
				m_check_err();
				// Handle 0 means no position and reads as null. Any other value gets a fresh
				// Position wrapper on each read.
				if (r == 0)
				{
					return null;
				}
				return new Position(r);
			}
			set
			{
				m_check_disposed();
				Ellipse_SetPosition(m_handle, value.Handle);
				m_check_err();
			}
		}

		public int Height
		{
			get
			{
				m_check_disposed();
				int r = Ellipse_GetHeight(m_handle);
				m_check_err();
				return r;
			}
			set
			{
				m_check_disposed();
				Ellipse_SetHeight(m_handle, value);
				m_check_err();
			}
		}

		public int Width
		{
			get
			{
				m_check_disposed();
				int r = Ellipse_GetWidth(m_handle);
				m_check_err();
				return r;
			}
			set
			{
				m_check_disposed();
				Ellipse_SetWidth(m_handle, value);
				m_check_err();
			}
		}

		public int OffsetX
		{
			get
			{
				m_check_disposed();
				int r = Ellipse_GetOffsetX(m_handle);
				m_check_err();
				return r;
			}
			set
			{
				m_check_disposed();
				Ellipse_SetOffsetX(m_handle, value);
				m_check_err();
			}
		}

		public int OffsetY
		{
			get
			{
				m_check_disposed();
				int r = Ellipse_GetOffsetY(m_handle);
				m_check_err();
				return r;
			}
			set
			{
				m_check_disposed();
				Ellipse_SetOffsetY(m_handle, value);
				m_check_err();
			}
		}

		public Brush Brush
		{
			get
			{
				m_check_disposed();
				int r = Ellipse_GetBrush(m_handle);
				m_check_err();
				// As with Position, handle 0 reads as null, and each read builds a new Brush.
				if (0 == r)
				{
					return null;
				}
				return new Brush(r);
			}
			set
			{
				m_check_disposed();
				// A null brush is sent as handle 0.
				Ellipse_SetBrush(m_handle, value != null ? value.m_handle : 0);
				m_check_err();
			}
		}

		public Pen Pen
		{
			get
			{
				m_check_disposed();
				int r = Ellipse_GetPen(m_handle);
				m_check_err();
				if (0 == r)
				{
					return null;
				}
				return new Pen(r);
			}
			set
			{
				m_check_disposed();
				// A null pen is sent as handle 0, in the same way as Brush.
				Ellipse_SetPen(m_handle, value != null ? value.m_handle : 0);
				m_check_err();
			}
		}

		/// <summary>
		/// Hands the check to the Error wrapper built in the constructor. Accessors call it right
		/// after the native call and before returning a value.
		/// </summary>
		private void m_check_err()
		{
			m_error.m_check_err();
		}
	}
}
