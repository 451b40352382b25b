namespace MapLibNET
{
    using System;

    internal partial class gtAutoCryptFile : gtEncryptedFile
    {
        private gtString m_strKey;
        private EncryptionAlgorithm m_algorithm;
        private gtCryptService m_service;

        public override gtString GetKey()
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            gtString strKey = null;
            if (m_strKey != null)
            {
                if (m_strKey != null)
                {
                    m_strKey.AddReference();
                }
                strKey = m_strKey;
            }
            else if (m_service != null)
            {
                strKey = m_service.GetKey();
            }
            return strKey;
        }

        public EncryptionAlgorithm GetEncryption()
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            return m_algorithm;
        }

        protected override unsafe void Encrypt(uint fileOffset, void* data, int dataSize)
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            if ((m_service != null) && (m_strKey != null))
            {
                m_service.Encrypt(fileOffset, data, dataSize);
                m_copy_err(m_service);
            }
        }

        protected override unsafe void Decrypt(uint fileOffset, void* data, int dataSize)
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            if ((m_service != null) && (m_strKey != null))
            {
                m_service.Decrypt(fileOffset, data, dataSize);
                m_copy_err(m_service);
            }
        }

        public void __dtor()
        {
            GC.SuppressFinalize(this);
            Finalize();
        }

        public enum EncryptionAlgorithm
        {
            None = 0,
            Xor = 1,
            Xor_v2 = 2
        }
    }
}
