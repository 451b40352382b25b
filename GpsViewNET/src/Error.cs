/*
 * Turns the native library's per-object error state into managed exceptions. Each wrapper fetches
 * an error handle for its native object and wraps it here. It then calls m_check_err after its
 * native calls, and a nonzero error number becomes an Exception carrying that number and the
 * native description.
 */
using System;

using System.Security;
using System.Runtime.InteropServices;

namespace GpsViewNET
{
    internal class Error
    {
        #region native library interfaces
        [DllImport("GpsLibCE", EntryPoint = "Error_ErrNum")]
        static extern Int16 Error_ErrNum(int handle);

        [DllImport("GpsLibCE", EntryPoint = "Error_ErrDesc")]
        static extern Int16 Error_ErrDesc(int handle, ref IntPtr msg);


        [DllImport("oleaut32.dll", EntryPoint = "SysFreeString")]
        static extern int SysFreeString(IntPtr bstr);

        #endregion

        private int m_error_handle;

        internal Error(int handle)
        {
            m_error_handle = handle;
        }


        internal void m_check_err()
        {
            Int16 err_num = Error_ErrNum(m_error_handle);

            if (0 != err_num)
            {
                IntPtr bstr_ptr = new IntPtr(0);

                Error_ErrDesc(m_error_handle, ref bstr_ptr);

                String err_desc = GpsViewNET.Tools.BstrToString(bstr_ptr);

                // An error number of 3 with description "bad" gives the message "[3] bad".
                throw new Exception("[" + err_num.ToString() + "] " + err_desc);
            }
        }
    }
}
