/*
 * Wraps a native text font with bold and italic flags, a colour carried as a Pen handle, a face
 * name and a double size. The public constructor creates a native font. The internal one adopts a
 * handle, as LabelTemplate.Font does on each read. Each accessor checks for disposal, calls native
 * code, then runs the Error check. The face name comes back as a BSTR that Tools.BstrToString
 * frees, and the size travels by reference in both directions.
 */
namespace GpsViewNET
{
	using System;
	using System.Runtime.InteropServices;
	using GpsToolsNET;

	public class TextFont : IDisposable
	{
		private bool m_disposed = false;
		[DllImport("GpsLibCE")] private static extern int TextFont_New();
		[DllImport("GpsLibCE")] private static extern void TextFont_Delete(int handle);
		[DllImport("GpsLibCE")] private static extern int TextFont_GetErrHandle(int handle);
		[DllImport("GpsLibCE")] private static extern bool TextFont_GetBold(int handle);
		[DllImport("GpsLibCE")] private static extern void TextFont_SetBold(int handle, bool v);
		[DllImport("GpsLibCE")] private static extern bool TextFont_GetItalic(int handle);
		[DllImport("GpsLibCE")] private static extern void TextFont_SetItalic(int handle, bool v);
		[DllImport("GpsLibCE")] private static extern int TextFont_GetColor(int handle);
		[DllImport("GpsLibCE")] private static extern void TextFont_SetColor(int handle, int v);
		[DllImport("GpsLibCE")] private static extern void TextFont_GetFace(int handle, ref IntPtr v);
		[DllImport("GpsLibCE", CharSet = CharSet.Unicode)] private static extern int TextFont_SetFace(int handle, string name);
		[DllImport("GpsLibCE")] private static extern void TextFont_GetSize(int handle, ref double v);
		[DllImport("GpsLibCE")] private static extern void TextFont_SetSize(int handle, ref double v);

		/// <summary>
		/// Native handle, set to 0 after deletion.
		/// </summary>
		internal int m_handle;
		private Error m_error;

		public TextFont()
		{
			try
			{
				m_handle = TextFont_New();
			}
			catch
			{
				// Without the library there is nothing for the finalizer to delete.
				GC.SuppressFinalize(this);
				throw;
			}
			// Reached only once creation has succeeded.
			m_error = new Error(TextFont_GetErrHandle(m_handle));
		}

		internal TextFont(int handle)
		{
			m_handle = handle;
			m_error = new Error(TextFont_GetErrHandle(m_handle));
		}

		~TextFont()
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
				TextFont_Delete(m_handle);
				m_handle = 0;
			}
			m_disposed = true;
		}

		private void m_check_disposed()
		{
			if (m_disposed)
			{
				throw new ObjectDisposedException("TextFont");
			}
		}

		public bool Bold
		{
			get
			{
				m_check_disposed();
				// Default bool marshalling treats any nonzero native BOOL as true.
				bool r = TextFont_GetBold(m_handle);
				m_check_err();
				return r;
			}
			set
			{
				m_check_disposed();
				TextFont_SetBold(m_handle, value);
				m_check_err();
			}
		}

		public bool Italic
		{
			get
			{
				m_check_disposed();
				bool r = TextFont_GetItalic(m_handle);
				m_check_err();
				return r;
			}
			set
			{
				m_check_disposed();
				TextFont_SetItalic(m_handle, value);
				m_check_err();
			}
		}

		/// <summary>
		/// The colour is read and written as a Pen handle. Zero reads as null, and a null value
		/// is passed as handle 0.
		/// </summary>
		public Pen Color
		{
			get
			{
				m_check_disposed();
				int r = TextFont_GetColor(m_handle);
				m_check_err();
				if (r == 0)
				{
					return null;
				}
				return new Pen(r);
			}
			set
			{
				m_check_disposed();
				// A null pen is sent as handle 0.
				TextFont_SetColor(m_handle, value != null ? value.m_handle : 0);
				m_check_err();
			}
		}

		public string Face
		{
			get
			{
				m_check_disposed();
				// Starts at zero, so a pointer that is never filled converts to null.
				IntPtr native_bstr = new IntPtr(0);
				TextFont_GetFace(m_handle, ref native_bstr);
				// Freed before the error check, so a check that throws does not leave the BSTR
				// allocated.
				string r = Tools.BstrToString(native_bstr);
				m_check_err();
				return r;
			}
			set
			{
				m_check_disposed();
				// The face name is sent as a UTF-16 string.
				TextFont_SetFace(m_handle, value);
				m_check_err();
			}
		}

		public double Size
		{
			get
			{
				double r = 0;
				m_check_disposed();
				// r starts at 0 and is filled through the reference.
				TextFont_GetSize(m_handle, ref r);
				m_check_err();
				return r;
			}
			set
			{
				m_check_disposed();
				// value is passed by reference, so native code reads this setter's copy. For
				// example, 10.5 is read from that local.
				TextFont_SetSize(m_handle, ref value);
				m_check_err();
			}
		}

		private void m_check_err()
		{
			m_error.m_check_err();
		}
	}
}
