/*
 * Wraps a native label template that holds overlap and duplicate flags, a transparency switch, a
 * column index, and the background brush, border pen and text font used for labels. The public
 * parameterless constructor creates the native object, while a second public constructor adopts a
 * handle that already exists. Each accessor checks for disposal, calls the native function, then
 * runs the Error check. Brush, Pen and TextFont values cross the boundary as handles, with 0
 * standing for none. Disposal deletes the native template once and zeroes the handle.
 */
namespace GpsViewNET
{
	using System;
	using System.Runtime.InteropServices;
	using GpsToolsNET;

	public class LabelTemplate : IDisposable
	{
		/// <summary>
		/// Guards against a second delete and against use after Dispose.
		/// </summary>
		private bool m_disposed = false;
		[DllImport("GpsLibCE")] private static extern int LabelTemplate_New();
		[DllImport("GpsLibCE")] private static extern void LabelTemplate_Delete(int handle);
		[DllImport("GpsLibCE")] private static extern int LabelTemplate_GetErrHandle(int handle);
		[DllImport("GpsLibCE")] private static extern bool LabelTemplate_GetOverlapping(int handle);
		[DllImport("GpsLibCE")] private static extern void LabelTemplate_SetOverlapping(int handle, bool v);
		[DllImport("GpsLibCE")] private static extern bool LabelTemplate_GetDuplicates(int handle);
		[DllImport("GpsLibCE")] private static extern void LabelTemplate_SetDuplicates(int handle, bool v);
		[DllImport("GpsLibCE")] private static extern int LabelTemplate_GetTransparency(int handle);
		[DllImport("GpsLibCE")] private static extern void LabelTemplate_SetTransparency(int handle, int v);
		[DllImport("GpsLibCE")] private static extern int LabelTemplate_GetBackground(int handle);
		[DllImport("GpsLibCE")] private static extern void LabelTemplate_SetBackground(int handle, int v);
		[DllImport("GpsLibCE")] private static extern int LabelTemplate_GetBorder(int handle);
		[DllImport("GpsLibCE")] private static extern void LabelTemplate_SetBorder(int handle, int v);
		[DllImport("GpsLibCE")] private static extern int LabelTemplate_GetTextFont(int handle);
		[DllImport("GpsLibCE")] private static extern void LabelTemplate_SetTextFont(int handle, int v);
		[DllImport("GpsLibCE")] private static extern int LabelTemplate_GetColumnIndex(int handle);
		[DllImport("GpsLibCE")] private static extern void LabelTemplate_SetColumnIndex(int handle, int v);

		/// <summary>
		/// Native handle, set to 0 once deleted.
		/// </summary>
		internal int m_handle;
		private Error m_error;

		public LabelTemplate()
		{
			try
			{
				// This is the first native call, so a library that cannot be loaded surfaces here
				// as an exception such as DllNotFoundException.
				m_handle = LabelTemplate_New();
			}
			catch
			{
				// Any exception from loading or calling the library is replaced by a plain
				// Exception saying the library is missing. The original exception is not kept as
				// the inner exception. The finalizer is dropped, as there is nothing to delete.
				GC.SuppressFinalize(this);
				throw new Exception("GpsLibCE.dll is missing! Visit privitix.example/gpstools for instructions on how to install it.");
			}
			// Reached only after creation succeeded, so the error handle comes from a live object.
			m_error = new Error(LabelTemplate_GetErrHandle(m_handle));
		}

		/// <summary>
		/// Adopts a handle created elsewhere. This wrapper deletes it on Dispose or finalization.
		/// </summary>
		public LabelTemplate(int handle)
		{
			m_handle = handle;
			m_error = new Error(LabelTemplate_GetErrHandle(m_handle));
		}

		~LabelTemplate()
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

				// Runs at most once, on either the explicit or the finalizer path.
				LabelTemplate_Delete(m_handle);
				m_handle = 0;
			}
			m_disposed = true;
		}

		private void m_check_disposed()
		{
			if (m_disposed)
			{
				throw new ObjectDisposedException("LabelTemplate");
			}
		}

		public bool Duplicates
		{
			get
			{
				m_check_disposed();
				// The native BOOL is marshalled with the default rules, so any nonzero value reads
				// as true.
				bool r = LabelTemplate_GetDuplicates(m_handle);
				m_check_err();
				return r;
			}
			set
			{
				m_check_disposed();
				LabelTemplate_SetDuplicates(m_handle, value);
				m_check_err();
			}
		}

		public bool Overlapping
		{
			get
			{
				m_check_disposed();
				bool r = LabelTemplate_GetOverlapping(m_handle);
				m_check_err();
				return r;
			}
			set
			{
				m_check_disposed();
				LabelTemplate_SetOverlapping(m_handle, value);
				m_check_err();
			}
		}

		public bool Transparency
		{
			get
			{
				m_check_disposed();
				int r = LabelTemplate_GetTransparency(m_handle);
				m_check_err();
				// The native side holds an int. Any nonzero value reads as true, so 5 reads as
				// true and is written back as 1.
				return (0 != r);
			}
			set
			{
				m_check_disposed();
				// true is sent as 1 and false as 0.
				LabelTemplate_SetTransparency(m_handle, value ? 1 : 0);
				m_check_err();
			}
		}

		public int ColumnIndex
		{
			get
			{
				m_check_disposed();
				// Passed through unchanged, with no range check on the managed side.
				int r = LabelTemplate_GetColumnIndex(m_handle);
				m_check_err();
				return r;
			}
			set
			{
				m_check_disposed();
				LabelTemplate_SetColumnIndex(m_handle, value);
				m_check_err();
			}
		}

		/// <summary>
		/// A read-write property for the label background brush. Handle 0 maps to null in both
		/// directions.
		/// </summary>
		public Brush GetBackground
		{
			get
			{
				m_check_disposed();
				int r = LabelTemplate_GetBackground(m_handle);
				m_check_err();
				if (0 == r)
				{
					return null;
				}
				return new Brush(r);
			}
			set
			{
				m_check_disposed();
				LabelTemplate_SetBackground(m_handle, value != null ? value.m_handle : 0);
				m_check_err();
			}
		}

		public Pen Border
		{
			get
			{
				m_check_disposed();
				int r = LabelTemplate_GetBorder(m_handle);
				m_check_err();
				if (0 == r)
				{
					return null;
				}
				// Each read builds a new Pen around the returned handle.
				return new Pen(r);
			}
			set
			{
				m_check_disposed();
				LabelTemplate_SetBorder(m_handle, value != null ? value.m_handle : 0);
				m_check_err();
			}
		}

		public TextFont Font
		{
			get
			{
				m_check_disposed();
				int r = LabelTemplate_GetTextFont(m_handle);
				m_check_err();
				// Each read wraps the returned handle in a new TextFont, and disposing that
				// wrapper passes the handle to TextFont_Delete.
				if (r == 0)
				{
					return null;
				}
				return new TextFont(r);
			}
			set
			{
				m_check_disposed();
				// A null font is sent as handle 0.
				LabelTemplate_SetTextFont(m_handle, value != null ? value.m_handle : 0);
				m_check_err();
			}
		}

		private void m_check_err()
		{
			m_error.m_check_err();
		}
	}
}
