namespace MapLibNET
{
    using System;

    internal class gtNOPCryptService : gtCryptService
    {
        private gtString m_strKey;

        public override void SetKey(gtString strKey)
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            if (strKey != null)
            {
                strKey.AddReference();
            }
            if ((m_strKey != null) && !Environment.HasShutdownStarted)
            {
                if (m_strKey.ReleaseObject() == 0)
                {
                    m_strKey.__dtor();
                }
                m_strKey = null;
            }
            this.m_strKey = strKey;
        }

        public override gtString GetKey()
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            if (m_strKey != null)
            {
                m_strKey.AddReference();
            }
            return m_strKey;
        }

        public override unsafe void Encrypt(uint destinationOffset, void* data, int dataSize)
        {
        }

        public override unsafe void Decrypt(uint destinationOffset, void* data, int dataSize)
        {
        }

        public void __dtor()
        {
            GC.SuppressFinalize(this);
            base.Finalize();
        }
    }
}
