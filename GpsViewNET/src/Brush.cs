/*
 * Wraps a native brush from the GpsLibCE library, which is reached only through an integer handle
 * passed to P/Invoke entry points. Each property accessor first rejects a disposed wrapper, then
 * calls the matching native getter or setter, and then hands error checking to the Error wrapper
 * built from the brush's native error handle. The handle is either created by Brush_New or adopted
 * through the internal constructor. In both cases Brush_Delete releases it from Dispose or from
 * the finalizer.
 */
using System;
using System.Runtime.InteropServices;

namespace GpsViewNET {

	public class Brush : IDisposable {
		private bool m_disposed;
		/// <summary>
		/// Native handle that other wrappers in the assembly read to pass this brush into their own
		/// native setters; it is 0 after disposal.
		/// </summary>
		internal int m_handle;

		private Error m_error;

		[DllImport ("GpsLibCE", EntryPoint = "Brush_New")] 
		private static extern int Brush_New();
		[DllImport ("GpsLibCE", EntryPoint = "Brush_Delete")]
		private static extern void Brush_Delete(int handle);
		[DllImport ("GpsLibCE", EntryPoint = "Brush_GetErrHandle")] 
		private static extern int Brush_GetErrHandle(int handle);

		[DllImport ("GpsLibCE", EntryPoint = "Brush_GetRed")] 
		private static extern short Brush_GetRed(int handle);
		[DllImport ("GpsLibCE", EntryPoint = "Brush_SetRed")] 
		private static extern void Brush_SetRed(int handle, short v);

		[DllImport ("GpsLibCE", EntryPoint = "Brush_GetGreen")] 
		private static extern short Brush_GetGreen(int handle);
		[DllImport ("GpsLibCE", EntryPoint = "Brush_SetGreen")] 
		private static extern void Brush_SetGreen(int handle, short v);

		[DllImport ("GpsLibCE", EntryPoint = "Brush_GetBlue")] 
		private static extern short Brush_GetBlue(int handle);
		[DllImport ("GpsLibCE", EntryPoint = "Brush_SetBlue")] 
		private static extern void Brush_SetBlue(int handle, short v);

		[DllImport ("GpsLibCE", EntryPoint = "Brush_GetTransparent")] 
		private static extern bool Brush_GetTransparent(int handle);
		[DllImport ("GpsLibCE", EntryPoint = "Brush_SetTransparent")] 
		private static extern void Brush_SetTransparent(int handle, bool v);

		[DllImport ("GpsLibCE", EntryPoint = "Brush_GetStyle")] 
		private static extern int Brush_GetStyle(int handle);
		[DllImport ("GpsLibCE", EntryPoint = "Brush_SetStyle")] 
		private static extern void Brush_SetStyle(int handle, int v);

		public Brush() {
			try {
				m_handle = Brush_New();
			} catch {
				// Without the library there is nothing for the finalizer to delete.
				GC.SuppressFinalize(this);
				throw;
			}
			m_error = new Error(Brush_GetErrHandle(m_handle));
		}
		/// <summary>
		/// Adopts a brush handle obtained elsewhere, such as from a shape or rectangle getter, and
		/// binds its Error wrapper the same way the public constructor does.
		/// </summary>
		internal Brush(int handle) {
			m_handle = handle;
			m_error = new Error(Brush_GetErrHandle(m_handle));
		}
	
		~Brush() {
			Dispose(false);
		}

		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// An explicit Dispose also drops the managed Error reference, but the native delete runs
		/// on both paths. Because the flag is set afterwards, a second call skips the delete.
		/// </summary>
		protected void Dispose (bool disposing) {
			if (!m_disposed) {
				if (disposing) {
					m_error = null;
				}
				Brush_Delete (m_handle); m_handle = 0;
			}
			m_disposed = true;
		}
		/// <summary>
		/// Runs first in every accessor, which also keeps m_error from being used after Dispose has
		/// set it to null.
		/// </summary>
		private void m_check_disposed() {
			if (m_disposed) {
				throw new ObjectDisposedException("Brush");
			}
		}
		/// <summary>
		/// Colour channel as a short, passed to and from the native brush with no range check in
		/// this wrapper.
		/// </summary>
		public short Red {
			get {
				m_check_disposed();
				short ret_value = Brush_GetRed (m_handle);
				this.m_check_err();
				return ret_value;
			}
			set {
				m_check_disposed();
 				Brush_SetRed (m_handle, value);
				this.m_check_err();
			}
		}
		public short Green {
			get {
				m_check_disposed();
				short ret_value = Brush_GetGreen (m_handle);
				this.m_check_err();
				return ret_value;
			}
			set {
				m_check_disposed();
 				Brush_SetGreen (m_handle, value);
				this.m_check_err();
			}
		}
		public short Blue {
			get {
				m_check_disposed();
				short ret_value = Brush_GetBlue (m_handle);
				this.m_check_err();
				return ret_value;
			}
			set {
				m_check_disposed();
 				Brush_SetBlue (m_handle, value);
				this.m_check_err();
			}
		}
		public bool Transparent {
			get {
				m_check_disposed();
				bool ret_value = Brush_GetTransparent (m_handle);
				this.m_check_err();
				return ret_value;
			}
			set {
				m_check_disposed();
 				Brush_SetTransparent (m_handle, value);
				this.m_check_err();
			}
		}
		public BrushStyle Style {
			get {
				m_check_disposed();
				int ret_value = Brush_GetStyle (m_handle);
				this.m_check_err();
				// The cast does not validate, so a code with no BrushStyle member still comes back
				// as that integer value.
				return (BrushStyle)ret_value;
			}
			set {
				m_check_disposed();
 				Brush_SetStyle (m_handle, (int)value);
				this.m_check_err();
			}
		}

		// error related methods.
		private void m_check_err() {
			m_error.m_check_err();
		}

	}
}
