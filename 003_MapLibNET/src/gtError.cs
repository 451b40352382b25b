namespace MapLibNET
{
    internal partial class gtError
    {
        /// <summary>
        /// Zero means no error; the description is natively allocated and is freed only in
        /// m_clear_err0.
        /// </summary>
        protected int m_err_num;
        protected unsafe sbyte* m_err_desc;
        private static gtCriticalSection m_csChangeError;

        static gtError()
        {
            m_csChangeError = null;
        }

        public gtError()
        {
            m_init();
        }

        public unsafe gtError(int err_num, sbyte* err_desc)
        {
            m_init();
            m_set_err(err_num, err_desc);
        }

        public int GetErrNum()
        {
            return m_err_num;
        }

        public unsafe sbyte* GetErrDesc()
        {
            return m_err_desc;
        }

        /// <summary>
        /// The unlocked test skips the lock in the common case; the recheck under the lock stops
        /// two threads from freeing the same description.
        /// </summary>
        protected unsafe void m_clear_err0()
        {
            m_err_num = 0;
            if (m_err_desc != null)
            {
                m_csChangeError.Lock();
                if (m_err_desc != null)
                {
                    Module.delete(m_err_desc);
                    m_err_desc = null;
                }
                m_csChangeError.Unlock();
            }
        }

        /// <summary>
        /// The shared lock is created lazily by the first instance.
        /// </summary>
        private unsafe void m_init()
        {
            if (m_csChangeError == null)
            {
                m_csChangeError = new gtCriticalSection();
            }
            m_err_desc = null;
            m_err_num = 0;
        }

        public void __dtor()
        {
            System.GC.SuppressFinalize(this);
        }
    }
}
