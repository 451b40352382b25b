/*
 * Wraps a native refresh operation handle so callers can wait on it, release it, or poll whether
 * it has finished. Only IsComplete checks disposal and the native error state; Wait and Release
 * pass the handle straight to native code.
 */
using System;
using System.Security;
using System.Runtime.InteropServices;
using GpsToolsNET;

namespace GpsViewNET
{
    public class Refresh
    {
        #region native library interfaces

        [DllImport("GpsLibCE", EntryPoint = "Refresh_Wait")]
        static extern void Refresh_Wait(int handle);

        [DllImport("GpsLibCE", EntryPoint = "Refresh_Release")]
        static extern void Refresh_Release(int handle);

        [DllImport("GpsLibCE", EntryPoint = "Refresh_IsComplete")]
        static extern bool Refresh_IsComplete(int handle);

        [DllImport("GpsLibCE", EntryPoint = "Refresh_Delete")]
        static extern void Refresh_Delete(int handle);

        [DllImport("GpsLibCE", EntryPoint = "Refresh_GetErrHandle")]
        static extern int Refresh_GetErrHandle(int handle);

        #endregion

        private int m_handle;

        private bool m_disposed = false;

        private Error m_error = null;

        /// <summary>
        /// Public, so any caller holding a native refresh handle can wrap it; the error handle is
        /// read at once.
        /// </summary>
        public Refresh(int handle)
        {
            m_handle = handle;
            m_error = new Error( Refresh_GetErrHandle(m_handle));
        }


        /// <summary>
        /// Deletes the native refresh once, guarded by m_disposed, and drops the Error reference
        /// only on the explicit path.
        /// </summary>
        protected void Dispose(bool disposing)
        {
            if (!m_disposed)
            {
                if (disposing)
                {
                    m_error = null;
                }

                Refresh_Delete(m_handle);

                m_handle = 0;
            }

            m_disposed = true;
        }


        /// <summary>
        /// Calls the native wait on the handle with no disposal or error check.
        /// </summary>
        public void Wait()
        {
            Refresh_Wait(m_handle);
        }


        public void Release()
        {
            Refresh_Release(m_handle);
        }


        public bool IsComplete
        {
            get
            {
                m_check_disposed();

                bool ret = Refresh_IsComplete(m_handle);

                m_check_err();

                return ret;
            }
        }

        #region not public

        private void m_check_disposed()
        {
            if (m_disposed)
            {
                throw new ObjectDisposedException("Refresh");
            }
        }

        void m_check_err()
        {
            m_error.m_check_err();
        }

        #endregion not public
    }
}
