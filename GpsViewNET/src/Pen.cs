/*
 * Wraps a native pen: the colour, width and style used to draw lines and borders. The public
 * constructor allocates a fresh native pen. Code in the assembly can also wrap an existing handle,
 * as the Line and MapShapeFile getters do. Every property checks disposal, makes one native call
 * and checks the native error state. Colour components and width travel as 16-bit values, and the
 * style as an int cast to PenStyle.
 */
using System;
using System.Security;
using System.Runtime.InteropServices;
using GpsToolsNET;

namespace GpsViewNET
{
    public class Pen : System.IDisposable
    {
        #region native library interfaces
        [DllImport("GpsLibCE", EntryPoint = "Pen_New")]
        static extern Int32 Pen_New();

        [DllImport("GpsLibCE", EntryPoint = "Pen_Delete")]
        static extern void Pen_Delete(int handle);

        [DllImport("GpsLibCE", EntryPoint = "Pen_GetErrHandle")]
        static extern int Pen_GetErrHandle(int handle);

        [DllImport("GpsLibCE", EntryPoint = "Pen_GetRed")]
        static extern short Pen_GetRed(int handle);

        [DllImport("GpsLibCE", EntryPoint = "Pen_SetRed")]
        static extern void Pen_SetRed(int handle, short v);

        [DllImport("GpsLibCE", EntryPoint = "Pen_GetGreen")]
        static extern short Pen_GetGreen(int handle);

        [DllImport("GpsLibCE", EntryPoint = "Pen_SetGreen")]
        static extern void Pen_SetGreen(int handle, short v);

        [DllImport("GpsLibCE", EntryPoint = "Pen_GetBlue")]
        static extern short Pen_GetBlue(int handle);

        [DllImport("GpsLibCE", EntryPoint = "Pen_SetBlue")]
        static extern void Pen_SetBlue(int handle, short v);

        [DllImport("GpsLibCE", EntryPoint = "Pen_GetWidth")]
        static extern short Pen_GetWidth(int handle);

        [DllImport("GpsLibCE", EntryPoint = "Pen_SetWidth")]
        static extern void Pen_SetWidth(int handle, short v);

        [DllImport("GpsLibCE", EntryPoint = "Pen_GetStyle")]
        static extern int Pen_GetStyle(int handle);

        [DllImport("GpsLibCE", EntryPoint = "Pen_SetStyle")]
        static extern void Pen_SetStyle(int handle, int v);

        #endregion
        private bool m_disposed = false;

        /// <summary>
        /// Native pen handle; read directly by Line and MapShapeFile when they pass a pen to native
        /// code, and 0 after disposal.
        /// </summary>
        internal int m_handle;


        private Error m_error = null;

        /// <summary>
        /// If Pen_New throws, the exception is passed on unchanged and the constructor never
        /// reaches the error-handle lookup.
        /// </summary>
        public Pen()
        {
            try
            {
                m_handle = Pen_New();
            }
            catch
            {
                // Without the library there is nothing for the finalizer to delete.
                GC.SuppressFinalize(this);
                throw;
            }

            // Reached only after Pen_New returned, so the error handle is fetched from the newly
            // allocated handle.
            m_error = new Error( Pen_GetErrHandle(m_handle));
        }

        /// <summary>
        /// Wraps a handle obtained elsewhere; this object then deletes it when disposed or
        /// finalized.
        /// </summary>
        internal Pen(int handle)
        {
            m_handle = handle;

            m_error = new Error( Pen_GetErrHandle(m_handle));
        }

        ~Pen()
        {
            Dispose(false);
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Virtual, unlike the other wrappers, so a derived pen can add its own cleanup and call
        /// this base. Both the explicit and the finalizer path delete the native pen. Only the
        /// explicit path clears m_error, since other managed objects may already be finalized.
        /// </summary>
        protected  virtual void Dispose(bool disposing)
        {
            if (!m_disposed)
            {
                if (disposing)
                {
                    m_error = null;
                }

                Pen_Delete(m_handle);
                m_handle = 0;
            }

            m_disposed = true;
        }

        private void m_check_disposed()
        {
            if (m_disposed)
            {
                throw new ObjectDisposedException("Pen");
            }
        }


        #region properties

        /// <summary>
        /// Colour components are Int16 on both sides and no range is checked here; whatever the
        /// native setter rejects surfaces through m_check_err.
        /// </summary>
        public Int16 Red
        {
            get
            {
                m_check_disposed();

                Int16 ret = Pen_GetRed(m_handle);

                m_check_err();

                return ret;
            }

            set
            {
                m_check_disposed();

                Pen_SetRed(m_handle, value);

                m_check_err();
            }
        }

        public Int16 Green
        {
            get
            {
                m_check_disposed();

                Int16 ret = Pen_GetGreen(m_handle);

                m_check_err();

                return ret;
            }

            set
            {
                m_check_disposed();

                Pen_SetGreen(m_handle, value);

                m_check_err();
            }
        }

        public Int16 Blue
        {
            get
            {
                m_check_disposed();

                Int16 ret = Pen_GetBlue(m_handle);

                m_check_err();

                return ret;
            }

            set
            {
                m_check_disposed();

                Pen_SetBlue(m_handle, value);

                m_check_err();
            }
        }

        public Int16 Width
        {
            get
            {
                m_check_disposed();

                Int16 ret = Pen_GetWidth(m_handle);

                m_check_err();

                return ret;
            }

            set
            {
                m_check_disposed();

                Pen_SetWidth(m_handle, value);

                m_check_err();
            }
        }

        public PenStyle Style
        {
            get
            {
                m_check_disposed();

                // The native style arrives as an int and is cast to PenStyle without validation.
                Int32 ret = Pen_GetStyle(m_handle);

                m_check_err();

                return (PenStyle)ret;
            }

            set
            {
                m_check_disposed();

                Pen_SetStyle(m_handle, (int)value);

                m_check_err();
            }
        }
        #endregion properties

        #region errors

        /// <summary>
        /// Throws if the native error number is nonzero after the last pen call.
        /// </summary>
        void m_check_err()
        {
            m_error.m_check_err();
        }

        #endregion errors
    }
}
