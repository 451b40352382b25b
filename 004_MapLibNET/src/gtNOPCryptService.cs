using System;

namespace MapLibNET
{
    internal class gtNOPCryptService : gtCryptService
    {
        private gtString m_strKey;
        public gtNOPCryptService()
        {
            bool fin_called = false;
            try
            {
                if (m_err_num != 0)
                {
                    this.m_clear_err0();
                }
                this.m_strKey = null;
                fin_called = true;
            }
            finally
            {
                if (!fin_called)
                    pc();
            }
        }
        public override void SetKey(gtString strKey)
        {
            if (m_err_num != 0)
            {
                this.m_clear_err0();
            }
            if (strKey != null)
                strKey.AddReference();
            if (this.m_strKey != null && !(System.Environment.HasShutdownStarted))
            {
                gtString oldKey;
                if (this.m_strKey.ReleaseObject() == 0)
                {
                    oldKey = this.m_strKey;
                    if (oldKey != null)
                        oldKey.ow();
                }
                this.m_strKey = null;
            }
            this.m_strKey = strKey;
        }
        public override gtString GetKey()
        {
            gtString key;
            if (m_err_num != 0)
            {
                this.m_clear_err0();
            }
            key = this.m_strKey;
            if (key != null)
                key.AddReference();
            return this.m_strKey;
        }
        public override unsafe void Encrypt(uint offset, void* buffer, int size)
        {
            // Empty function
        }
        public override unsafe void Decrypt(uint offset, void* buffer, int size)
        {
            // Empty function
        }
        public void Destroy()
        {
            System.GC.SuppressFinalize(this);
            this.Finalize();
        }
    }
}
