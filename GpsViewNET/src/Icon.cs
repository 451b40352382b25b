using System;
using GpsToolsNET;
using System.Runtime.InteropServices;

namespace GpsViewNET
{
    /// <summary>
    /// Icon .NET (NETCF) wrapper class
    /// </summary>
    public class Icon : IDisposable, IDrawObject
    {
        private bool m_disposed = false;
        internal int m_handle = 0;
        // error class:
        private Error m_error;

        /// <summary>
        /// The icon owns the native handle it is given and deletes it on Dispose or finalization,
        /// so one handle must not be wrapped by two instances.
        /// </summary>
        internal Icon(int handle)
        {
            m_handle = handle;
            // The error object is bound to this icon's native error handle once, here; every
            // accessor relies on it through m_check_err.
            m_error = new Error(Icon_GetErrHandle(m_handle));
        }

        // implementation dispose pattern:

        /// <summary>
        ///  The destructor of Icon.
        /// </summary>
        ~Icon()
        {
            // Runs only if Dispose was never called.
            Dispose(false);
        }

        /// <summary>
        /// Dispose the class instance. Releases all managed and unmanaged resources helt by the object.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // The handle is already deleted, so finalization would have nothing to release.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Release all the resources alocated to this class instance.
        /// </summary>
        protected void Dispose(bool disposing)
        {
            if (!this.m_disposed)
            {
                // Managed references are cleared only on an explicit Dispose; the finalizer path
                // touches nothing but the native handle.
                if (disposing)
                {
                    // subroutines store reference to this class, so erase the reference
                    m_error = null;

                }
                // Call here the Delete method
                Delete(this.m_handle);

                // Indicate that the instance has been disposed.
                m_handle = 0;
            }

            // Set outside the if, so a second Dispose or the finalizer after Dispose never calls
            // Delete again on the same handle.
            m_disposed = true;
        }

        /// <summary>
        /// Every member calls this before using m_handle, which is 0 after disposal, and before
        /// m_check_err, whose m_error may already be cleared.
        /// </summary>
        private void CheckDisposed()
        {
            if (this.m_disposed)
                throw new ObjectDisposedException("Icon");
        }

        /// <summary>
        ///	the Get('ObjectType')-method returns the object type. 
        ///	You normally won't bother to use this method. Each class has this method 
        ///	implemented with different type code. Here the reading is DOBJECT_ICON.
        /// </summary>
        public ObjectType ObjectType { get { return ObjectType.DOBJECT_ICON; } }

        /// <summary>
        /// Read or write the ID code of the object.
        /// </summary>
        public int ID 
        {
            get 
            {
                CheckDisposed();
                int v = Icon_GetID(m_handle); 
                m_check_err();
                return v;
            }
            set
            {
                CheckDisposed();
                Icon_SetID(m_handle,value);
                m_check_err();
            }
        }

        /// <summary>
        ///  Read or write the position of the Icon object  on the map. 
        /// </summary>
        public Position Position
        {
            get
            {
                CheckDisposed();
                int v = Icon_GetPosition(m_handle); 
                m_check_err();
                // A native handle of 0 means the icon has no position, reported as null.
                return  v==0? null:new Position(v);
            }
            set
            {
                CheckDisposed();
                // Null is written as handle 0, which clears the position and matches what the
                // getter reads back as null.
                Icon_SetPosition(m_handle, value==null? 0:value.Handle);
                m_check_err();
            }
        }

        /// <summary>
        /// Read the height of the image (in pixels).
        /// </summary>
        public int Height
        {
            get
            {
                CheckDisposed();
                int v = Icon_GetHeight(m_handle); 
                m_check_err();
                return v;
            }
        }
        /// <summary>
        /// Read the width of the image (in pixels).
        /// </summary>
        public int Width
        {
            get 
            {
                CheckDisposed();
                int v = Icon_GetWidth(m_handle); m_check_err();
                return v;
            }
        }
        /// <summary>
        /// Read or write the X-coordinate offset in pixels before drawing. 
        /// The default value is (0,0). Setting 'xOffset' equal to 25, image's left edge will have 25 pixels
        ///  smaller x-value on display area that it had exactly before drawing. 
        ///  This can be used to center the image. Defining xOffset 0, zero means that left edge remains at the x-position in preDraw-view.
        /// </summary>
        public int OffsetX
        {
            // With OffsetX equal to half of Width (for example 25 for a 50-pixel image), the image
            // is centred horizontally on its position.
            get
            {
                CheckDisposed();
                int v = Icon_GetOffsetX(m_handle); m_check_err();
                return v;
            }
            set
            {
                CheckDisposed();
                Icon_SetOffsetX(m_handle, value);
                m_check_err();
            }
        }
        /// <summary>
        /// Read or write the Y-coordinate offset in pixels on preDraw-view. 
        /// The default value is (0,0). Setting 'yOffset' equal to 25, image's top edge will have 25 pixels
        ///  smaller y-value on display area that it had exactly before drawing. 
        ///  This can be used to center the image. Defining yOffset zero means that upper edge is remains at the y-position in preDraw-view.     
        /// </summary>
        public int OffsetY
        {
            // With OffsetY equal to half of Height, the image is centred vertically on its
            // position.
            get 
            {
                CheckDisposed();
                int v=Icon_GetOffsetY(m_handle); m_check_err();
                return v;
            }
            set
            {
                CheckDisposed();
                Icon_SetOffsetY(m_handle, value);
                m_check_err();
            }
        }
        /// <summary>
        /// Read the name of the image file.
        /// </summary>
        public string Name 
        {
            get 
            {
                CheckDisposed();
                IntPtr v= new IntPtr(0);
                Icon_GetName(m_handle, ref v);
                // Tools.BstrToString receives whatever the native call wrote into v; v starts as a
                // null pointer.
                string name = Tools.BstrToString(v);
                m_check_err();
                return name;
            }
        }

        public double Zoom
        {
            get
            { 
                CheckDisposed();
                // The native call fills v by reference; it keeps 0 if nothing is written.
                double v=0;
                Icon_GetZoom(m_handle, ref v); m_check_err();
                return v;
            }
            set
            { 
                CheckDisposed();
                // Doubles cross to the native side by reference, not by value.
                Icon_SetZoom(m_handle, ref value);
                m_check_err();
            }
        }

        public double Rotation
        { 
            get
            {
                CheckDisposed();
                double v=0;
                Icon_GetRotation(m_handle, ref v);
                m_check_err();
                return v;
            }
            set
            {
                CheckDisposed();
                Icon_SetRotation(m_handle, ref value);
                m_check_err();
            }
        }

		/// <summary>
		///  This method will destroy the object. After this point in time, this class object, 
		///  with all its methodcalls, is invalid. The class instance should be deleted.
		/// </summary>
		[DllImportAttribute("GpsLibCE", EntryPoint = "Icon_Delete")]
		private static extern void Delete(int icon_handle);
		[DllImportAttribute("GpsLibCE", EntryPoint="Icon_GetErrHandle")]
		private static extern int Icon_GetErrHandle(int icon_handle);
		[DllImportAttribute("GpsLibCE", EntryPoint="Icon_GetID")]
		private static extern int Icon_GetID(int icon_handle);
		[DllImportAttribute("GpsLibCE", EntryPoint="Icon_SetID")]
		private static extern void Icon_SetID(int icon_handle, int prop_value);
		[DllImportAttribute("GpsLibCE", EntryPoint="Icon_GetPosition")]
		private static extern int Icon_GetPosition(int icon_handle);
		[DllImportAttribute("GpsLibCE", EntryPoint="Icon_SetPosition")]
		private static extern void Icon_SetPosition(int icon_handle, int prop_value);
		[DllImportAttribute("GpsLibCE", EntryPoint="Icon_GetHeight")]
		private static extern int Icon_GetHeight(int icon_handle);
		[DllImportAttribute("GpsLibCE", EntryPoint="Icon_GetWidth")]
		private static extern int Icon_GetWidth(int icon_handle);
		[DllImportAttribute("GpsLibCE", EntryPoint="Icon_GetOffsetX")]
		private static extern int Icon_GetOffsetX(int icon_handle);
		[DllImportAttribute("GpsLibCE", EntryPoint="Icon_SetOffsetX")]
		private static extern void Icon_SetOffsetX(int icon_handle, int prop_value);
		[DllImportAttribute("GpsLibCE", EntryPoint="Icon_GetOffsetY")]
		private static extern int Icon_GetOffsetY(int icon_handle);
		[DllImportAttribute("GpsLibCE", EntryPoint="Icon_SetOffsetY")]
		private static extern void Icon_SetOffsetY(int icon_handle, int prop_value);
		[DllImportAttribute("GpsLibCE", EntryPoint="Icon_GetName")]
		private static extern void Icon_GetName(int icon_handle, ref IntPtr prop_value);
		[DllImportAttribute("GpsLibCE", EntryPoint="Icon_GetZoom")]
		private static extern void Icon_GetZoom(int icon_handle, ref double prop_value);
		[DllImportAttribute("GpsLibCE", EntryPoint="Icon_SetZoom")]
		private static extern void Icon_SetZoom(int icon_handle, ref double prop_value);
		[DllImportAttribute("GpsLibCE", EntryPoint="Icon_GetRotation")]
		private static extern void Icon_GetRotation(int icon_handle, ref double prop_value);
		[DllImportAttribute("GpsLibCE", EntryPoint="Icon_SetRotation")]
		private static extern void Icon_SetRotation(int icon_handle, ref double prop_value);

			/// <summary>
			/// Simple helper method for checking last error
			/// </summary>
		private void m_check_err()
		{
			// Called after each native call, so an error raised by that call is checked before its
			// result is returned.
			m_error.m_check_err();
		}
    }
}
