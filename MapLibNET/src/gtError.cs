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

        static gtError()
        {
            m_csChangeError = null;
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
        /// Replaces the error with err_num and a natively allocated copy of err_desc (null keeps no
        /// text); m_clear_err0 frees the copy.
        /// </summary>
        public unsafe void m_set_err(int err_num, sbyte* err_desc)
        {
            m_clear_err0();
            m_csChangeError.Lock();
            m_err_num = err_num;
            if (err_desc != null)
            {
                int len = 0;
                while (err_desc[len] != 0)
                {
                    len++;
                }
                sbyte* desc = (sbyte*)Module.@new((uint)(len + 1));
                Module.gt_memcpy(desc, err_desc, len + 1);
                m_err_desc = desc;
            }
            m_csChangeError.Unlock();
        }

        public void m_clear_err()
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
        }

        /// <summary>
        /// Takes over the error of another object (none when it is null) and returns its number, so
        /// callers test the result against 0.
        /// </summary>
        public unsafe int m_copy_err(gtError err)
        {
            if (err == null || err.GetErrNum() == 0)
            {
                m_clear_err();
                return 0;
            }
            m_set_err(err.GetErrNum(), err.GetErrDesc());
            return m_err_num;
        }

        /// <summary>
        /// Throws the error held here as "[number] text", the way the wrappers report a failed call.
        /// </summary>
        public unsafe void m_check_err()
        {
            if (m_err_num != 0)
            {
                string err_desc = (m_err_desc != null) ? new string(m_err_desc) : "";
                throw new System.Exception("[" + m_err_num.ToString() + "] " + err_desc);
            }
        }

        /// <summary>
        /// The shared lock is created lazily by the first instance.
        /// </summary>
        private unsafe void m_init()
        {
            if (m_csChangeError == null)
            {
                System.Threading.Interlocked.CompareExchange(ref m_csChangeError, new gtCriticalSection(), null);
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
