/*
 * Wraps a native map layer held as an integer handle, exposing its name, enabled flag, buffer mode
 * and transparent colour, and whether a draw object is on it. Layers are built only inside the
 * assembly from an existing handle. Each public member refuses to run after disposal, makes one
 * native call, and then checks the native error state through the Error object fetched in the
 * constructor, throwing if the call failed.
 */
using System;

using System.Security;
using System.Runtime.InteropServices;
using GpsToolsNET;

namespace GpsViewNET
{
    public class Layer
    {
        #region native library interfaces
        [DllImport("GpsLibCE", EntryPoint = "Layer_Delete")]
        static extern void Layer_Delete(int handle);

        [DllImport("GpsLibCE", EntryPoint = "Layer_GetErrHandle")]
        static extern int Layer_GetErrHandle(int handle);

        [DllImport("GpsLibCE", EntryPoint = "Layer_Clear")]
        static extern void Layer_Clear(int handle);


        [DllImport("GpsLibCE", EntryPoint = "Layer_GetName")]
        static extern void Layer_GetName(int handle, ref IntPtr v);

        [DllImport("GpsLibCE", EntryPoint = "Layer_GetEnabled")]
        static extern bool Layer_GetEnabled(int handle);

        [DllImport("GpsLibCE", EntryPoint = "Layer_SetEnabled")]
        static extern void Layer_SetEnabled(int handle, bool v);

        [DllImport("GpsLibCE", EntryPoint = "Layer_GetBufferMode")]
        static extern int Layer_GetBufferMode(int handle);

        [DllImport("GpsLibCE", EntryPoint = "Layer_SetBufferMode")]
        static extern void Layer_SetBufferMode(int handle, int v);

        [DllImport("GpsLibCE", EntryPoint = "Layer_IsObjectOnLayer")]
        static extern int Layer_IsObjectOnLayer(int handle, int object_handle);

        [DllImport("GpsLibCE", EntryPoint = "Layer_GetTransparentColor")]
        static extern void Layer_GetTransparentColor(int handle, ref Int16 r, ref Int16 g, ref Int16 b);

        [DllImport("GpsLibCE", EntryPoint = "Layer_SetTransparentColor")]
        static extern void Layer_SetTransparentColor(int handle, int r, int g, int b);
        #endregion

        private bool m_disposed = false;

        internal int m_handle;


        private Error m_error = null;

        /// <summary>
        /// The error handle is read from the layer handle at once, so every later member can report
        /// native failures.
        /// </summary>
        internal Layer(int handle)
        {
            m_handle = handle;
            m_error = new Error( Layer_GetErrHandle(m_handle));
        }


        ~Layer()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the explicit path drops the Error reference, since during finalization other
        /// managed objects may already be finalized. Layer_Delete runs on both paths, and
        /// m_disposed stops a second call from deleting again.
        /// </summary>
        protected void Dispose(bool disposing)
        {
            if (!m_disposed)
            {
                if (disposing)
                {
                    m_error = null;
                }

                Layer_Delete(m_handle);

                m_handle = 0;
            }

            m_disposed = true;
        }

        private void m_check_disposed()
        {
            if (m_disposed)
            {
                throw new ObjectDisposedException("Layer");
            }
        }

        public void Clear()
        {
            m_check_disposed();

            Layer_Clear(m_handle);

            m_check_err();
        }

        /// <summary>
        /// Any nonzero native result counts as true: 0 gives false, while 1 or -1 give true.
        /// </summary>
        public bool IsObjectOnLayer(IDrawObject objDrawObject)
        {
            m_check_disposed();

            int ret = Layer_IsObjectOnLayer(m_handle, Map.m_get_draw_object_handle(objDrawObject));

            m_check_err();

            return !(ret == 0);

        }

        #region properties
        public String Name
        {
            get
            {
                m_check_disposed();

                // Starts at zero; the native call fills in a BSTR pointer that Tools.BstrToString
                // turns into the string.
                IntPtr bstr_ptr = new IntPtr(0);

                Layer_GetName(m_handle, ref bstr_ptr);

                String ret = Tools.BstrToString(bstr_ptr);

                // The error check runs after the conversion, so a failed call is reported even if
                // a string was produced.
                m_check_err();

                return ret;
            }
        }

        public bool Enabled
        {
            set
            {
                m_check_disposed();

                Layer_SetEnabled(m_handle, value);

                m_check_err();
            }

            get
            {
                m_check_disposed();

                bool ret = Layer_GetEnabled(m_handle);

                m_check_err();

                return ret;

            }
        }



        public Color TransparentColor
        {
            get
            {
                Int16 r = 0, g = 0, b = 0;

                m_check_disposed();

                Layer_GetTransparentColor(m_handle, ref r, ref g, ref b);

                m_check_err();

                // Color is a struct, so its fields are assigned one by one here before it is
                // returned.
                Color c;

                c.Red = r;
                c.Green = g;
                c.Blue = b;

                return c;
            }

            set
            {
                m_check_disposed();

                // Components go to the native setter as int, though the getter receives them as
                // Int16.
                Layer_SetTransparentColor(m_handle, (int)value.Red, (int)value.Green, (int)value.Blue);

                m_check_err();
            }
        }



        public BufferMode BufferMode
        {

            set
            {
                m_check_disposed();

                Layer_SetBufferMode(m_handle, (int)value);

                m_check_err();
            }

            get
            {
                m_check_disposed();

                // The native int is cast to BufferMode with no range check.
                BufferMode ret = (BufferMode)Layer_GetBufferMode(m_handle);

                m_check_err();

                return ret;
            }
        }
        #endregion properties
        #region errors

        /// <summary>
        /// Called after each native call so that a nonzero error number is reported against that
        /// call.
        /// </summary>
        void m_check_err()
        {
            m_error.m_check_err();
        }

        #endregion errors
    }
}
