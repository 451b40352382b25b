/*
 * Wraps a native rectangle draw object through an integer handle adopted from elsewhere in the
 * assembly. Scalar properties pass integers straight through. Position, brush and pen properties
 * exchange handles: a zero handle reads as null, and for brush and pen a null value writes handle
 * zero. Every accessor except ObjectType rejects a disposed wrapper first and, after the native
 * call, hands error checking to the Error object built from the rectangle's error handle. Dispose
 * or the finalizer deletes the native rectangle once.
 */
using System;
using System.Runtime.InteropServices;

namespace GpsViewNET {
	public class Rectangle : IDisposable, IDrawObject {
		private bool m_disposed;
		/// <summary>
		/// Native handle, read by other wrappers in the assembly; it is set to 0 once the rectangle
		/// is deleted.
		/// </summary>
		internal int m_handle;
		
		private Error m_error;

		[DllImport ("GpsLibCE", EntryPoint = "Rectangle_Delete")]
		private static extern void Rectangle_Delete(int handle);
		[DllImport ("GpsLibCE", EntryPoint = "Rectangle_GetErrHandle")] 
		private static extern int Rectangle_GetErrHandle(int handle);

		[DllImport ("GpsLibCE", EntryPoint = "Rectangle_GetID")] 
		private static extern int Rectangle_GetID(int handle);
		[DllImport ("GpsLibCE", EntryPoint = "Rectangle_SetID")] 
		private static extern void Rectangle_SetID(int handle, int v);

		[DllImport ("GpsLibCE", EntryPoint = "Rectangle_GetPosition")] 
		private static extern int Rectangle_GetPosition(int handle);
		[DllImport ("GpsLibCE", EntryPoint = "Rectangle_SetPosition")] 
		private static extern void Rectangle_SetPosition(int handle, int v);

		[DllImport ("GpsLibCE", EntryPoint = "Rectangle_GetHeight")] 
		private static extern int Rectangle_GetHeight(int handle);
		[DllImport ("GpsLibCE", EntryPoint = "Rectangle_SetHeight")] 
		private static extern void Rectangle_SetHeight(int handle, int v);

		[DllImport ("GpsLibCE", EntryPoint = "Rectangle_GetWidth")] 
		private static extern int Rectangle_GetWidth(int handle);
		[DllImport ("GpsLibCE", EntryPoint = "Rectangle_SetWidth")] 
		private static extern void Rectangle_SetWidth(int handle, int v);

		[DllImport ("GpsLibCE", EntryPoint = "Rectangle_GetOffsetX")] 
		private static extern int Rectangle_GetOffsetX(int handle);
		[DllImport ("GpsLibCE", EntryPoint = "Rectangle_SetOffsetX")] 
		private static extern void Rectangle_SetOffsetX(int handle, int v);

		[DllImport ("GpsLibCE", EntryPoint = "Rectangle_GetOffsetY")] 
		private static extern int Rectangle_GetOffsetY(int handle);
		[DllImport ("GpsLibCE", EntryPoint = "Rectangle_SetOffsetY")] 
		private static extern void Rectangle_SetOffsetY(int handle, int v);

		[DllImport ("GpsLibCE", EntryPoint = "Rectangle_GetPosition1")] 
		private static extern int Rectangle_GetPosition1(int handle);
		[DllImport ("GpsLibCE", EntryPoint = "Rectangle_SetPosition1")] 
		private static extern void Rectangle_SetPosition1(int handle, int v);

		[DllImport ("GpsLibCE", EntryPoint = "Rectangle_GetPosition2")] 
		private static extern int Rectangle_GetPosition2(int handle);
		[DllImport ("GpsLibCE", EntryPoint = "Rectangle_SetPosition2")] 
		private static extern void Rectangle_SetPosition2(int handle, int v);

		[DllImport ("GpsLibCE", EntryPoint = "Rectangle_GetBrush")] 
		private static extern int Rectangle_GetBrush(int handle);
		[DllImport ("GpsLibCE", EntryPoint = "Rectangle_SetBrush")] 
		private static extern void Rectangle_SetBrush(int handle, int v);

		[DllImport ("GpsLibCE", EntryPoint = "Rectangle_GetPen")] 
		private static extern int Rectangle_GetPen(int handle);
		[DllImport ("GpsLibCE", EntryPoint = "Rectangle_SetPen")] 
		private static extern void Rectangle_SetPen(int handle, int v);

		/// <summary>
		/// Adopts a native handle created elsewhere and binds the Error wrapper once, here.
		/// </summary>
		internal Rectangle(int handle) {
			m_handle = handle;
			m_error = new Error(Rectangle_GetErrHandle(m_handle));
		}

		~Rectangle() {
			Dispose(false);
		}

		/// <summary>
		/// Reports DOBJECT_RECTANGLE without a disposal check. MapShape sends this value as the
		/// type code when a rectangle becomes a node object or node template.
		/// </summary>
		public ObjectType ObjectType {
			get { return GpsViewNET.ObjectType.DOBJECT_RECTANGLE; }
		}

		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Virtual here, so a subclass can extend cleanup. An override has to call this base
		/// version, or the native rectangle is never deleted.
		/// </summary>
		protected virtual void Dispose (bool disposing) {
			if (!m_disposed) {
				if (disposing) {
					m_error = null;
				}
				Rectangle_Delete(m_handle); m_handle = 0;
			}
			m_disposed = true;
		}

		private void m_check_disposed() {
			if (m_disposed) {
				throw new ObjectDisposedException("Rectangle");
			}
		}

		public int ID {
			get {
				m_check_disposed();
				int ret_value = Rectangle_GetID (m_handle);
				this.m_check_err();
				return ret_value;
			}
			set {
				m_check_disposed();
 				Rectangle_SetID (m_handle, value);
				this.m_check_err();
			}
		}

		/// <summary>
		/// Zero from the native side means no position and becomes null; any other value is wrapped
		/// in a new Position on each read.
		/// </summary>
		public GpsToolsNET.Position Position {
			get {
				m_check_disposed();
				int ret_value = Rectangle_GetPosition (m_handle);
				this.m_check_err();
				if (ret_value == 0) {
					return null;
				} else {
					return new GpsToolsNET.Position(ret_value);
				}
			}
			set {
				m_check_disposed();
				Rectangle_SetPosition (m_handle, value.Handle);
				this.m_check_err();
			}
		}

		/// <summary>
		/// Passed through unchanged. No sign or range check happens in this wrapper, so a negative
		/// height reaches the native call as is.
		/// </summary>
		public int Height {
			get {
				m_check_disposed();
				int ret_value = Rectangle_GetHeight (m_handle);
				this.m_check_err();
				return ret_value;
			}
			set {
				m_check_disposed();
 				Rectangle_SetHeight (m_handle, value);
				this.m_check_err();
			}
		}

		public int Width {
			get {
				m_check_disposed();
				int ret_value = Rectangle_GetWidth (m_handle);
				this.m_check_err();
				return ret_value;
			}
			set {
				m_check_disposed();
 				Rectangle_SetWidth (m_handle, value);
				this.m_check_err();
			}
		}

		public int OffsetX {
			get {
				m_check_disposed();
				int ret_value = Rectangle_GetOffsetX (m_handle);
				this.m_check_err();
				return ret_value;
			}
			set {
				m_check_disposed();
 				Rectangle_SetOffsetX (m_handle, value);
				this.m_check_err();
			}
		}

		public int OffsetY {
			get {
				m_check_disposed();
				int ret_value = Rectangle_GetOffsetY (m_handle);
				this.m_check_err();
				return ret_value;
			}
			set {
				m_check_disposed();
 				Rectangle_SetOffsetY (m_handle, value);
				this.m_check_err();
			}
		}

		/// <summary>
		/// Second of the extra positions beside Position. Each is read and written through its own
		/// native entry point, and the wrapper does not relate them to Height or Width.
		/// </summary>
		public GpsToolsNET.Position Position1 {
			get {
				m_check_disposed();
				int ret_value = Rectangle_GetPosition1 (m_handle);
				this.m_check_err();
				if (ret_value == 0) {
					return null;
				} else {
					return new GpsToolsNET.Position(ret_value);
				}
			}
			set {
				m_check_disposed();
				Rectangle_SetPosition1 (m_handle, value.Handle);
				this.m_check_err();
			}
		}

		public GpsToolsNET.Position Position2 {
			get {
				m_check_disposed();
				int ret_value = Rectangle_GetPosition2 (m_handle);
				this.m_check_err();
				if (ret_value == 0) {
					return null;
				} else {
					return new GpsToolsNET.Position(ret_value);
				}
			}
			set {
				m_check_disposed();
				Rectangle_SetPosition2 (m_handle, value.Handle);
				this.m_check_err();
			}
		}

		public Brush Brush {
			get {
				m_check_disposed();
				int ret_value = Rectangle_GetBrush (m_handle);
				this.m_check_err();
				if (ret_value == 0) {
					return null;
				} else {
					return new Brush(ret_value);
				}
			}
			set {
				m_check_disposed();
 				// A null value passes handle 0 and clears the brush.
 				Rectangle_SetBrush (m_handle, value != null ? value.m_handle : 0);
				this.m_check_err();
			}
		}

		/// <summary>
		/// Same handle rules as Brush: zero reads as null, and a null value writes handle 0.
		/// </summary>
		public Pen Pen {
			get {
				m_check_disposed();
				int ret_value = Rectangle_GetPen (m_handle);
				this.m_check_err();
				if (ret_value == 0) {
					return null;
				} else {
					return new Pen(ret_value);
				}
			}
			set {
				m_check_disposed();
 				Rectangle_SetPen (m_handle, value != null ? value.m_handle : 0);
				this.m_check_err();
			}
		}

		// error related methods.
		private void m_check_err() {
			// Called only after m_check_disposed, so m_error, which Dispose clears, is still set.
			m_error.m_check_err();
		}
	}
}
