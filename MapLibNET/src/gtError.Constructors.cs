/*
 * Creates error objects with no error, or with a given code and description set through m_set_err,
 * and clears an error again. Both constructors make sure the shared lock exists before any clear
 * can need it.
 */
using System;

namespace MapLibNET
{
    partial class gtError
    {
        /// <summary>
        /// One lock shared by every error object, created lazily by the first constructor; of two
        /// racing first constructions, only one stores its lock.
        /// </summary>
        private static gtCriticalSection m_csChangeError = null;

        public unsafe gtError() 
        {
            if (m_csChangeError == null)
            {
                System.Threading.Interlocked.CompareExchange(ref m_csChangeError, new gtCriticalSection(), null);
            }
            m_err_desc = (null);
            m_err_num = 0;
        }

        public unsafe gtError(int err_num, sbyte* err_desc)
        {
            if (m_csChangeError == null)
            {
                System.Threading.Interlocked.CompareExchange(ref m_csChangeError, new gtCriticalSection(), null);
            }
            m_err_desc = (null);
            m_err_num = 0;
            // The fields are reset first, so m_set_err starts from no description.
            this.m_set_err ( err_num, err_desc);
        }

        protected unsafe void m_clear_err0() 
        {
            // The code is zeroed outside the lock. Only freeing the description is guarded.
            m_err_num = (0);

            if (m_err_desc != null)
            {
                m_csChangeError.Lock();

                sbyte* tmp = m_err_desc;
                // The pointer is read again after Lock, because another thread may have freed and
                // nulled it after the first test.
                if (tmp != null)
                {
                    Module.delete(tmp);
                    m_err_desc = (null);
                }

                m_csChangeError.Unlock();
            }
        }

    }
}
