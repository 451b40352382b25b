/*
 * Reads and writes files that may start with a 4-byte algorithm header followed by XOR-encrypted
 * content. SetKey only stores a key; the key takes effect at the next Open. Open then writes or
 * reads the header and creates the matching crypt service. The inherited Read and Write call back
 * into this class through Encrypt and Decrypt, passing the file offset of each block. Without a
 * key, or when a read header is not recognized, the file's bytes pass through unchanged.
 */
namespace MapLibNET
{
    using System;

    internal partial class gtAutoCryptFile : gtEncryptedFile
    {
        /// <summary>
        /// Encrypt and Decrypt only act while this is non-null, so calling SetKey(null) on an open
        /// file stops encryption for all later reads and writes.
        /// </summary>
        private gtString m_strKey;
        private EncryptionAlgorithm m_algorithm;
        private gtCryptService m_service;

        public gtAutoCryptFile()
        {
            m_strKey = null;
            m_algorithm = EncryptionAlgorithm.None;
            m_service = null;
        }

        /// <summary>
        /// The key for the files opened after this call; null opens them as plain files.
        /// </summary>
        public override void SetKey(gtString strKey)
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            gtString oldKey = m_strKey;
            if (strKey != null)
            {
                // The new key gets its reference before the old one is released, so passing the
                // key already held does not destroy it.
                strKey.AddReference();
            }
            m_strKey = strKey;
            if ((oldKey != null) && !Environment.HasShutdownStarted && (oldKey.ReleaseObject() == 0))
            {
                oldKey.__dtor();
            }
        }

        /// <summary>
        /// With a key, a file written starts with the number of its EncryptionAlgorithm (4 bytes, as
        /// they are) and is encrypted with Xor_v2 after it. A file read is decrypted by the algorithm
        /// its first 4 bytes name; when they name none (a file written without a key) it is read as it
        /// stands from its start.
        /// </summary>
        public override unsafe void Open(gtString FilePath, short mode)
        {
            // The previous service is dropped first, so the header Write or Read below reaches
            // Encrypt and Decrypt with no service and those 4 bytes stay unencrypted.
            m_release_service();
            m_algorithm = EncryptionAlgorithm.None;
            base.Open(FilePath, mode);
            if ((m_err_num != 0) || (m_strKey == null))
            {
                return;
            }
            // Writing always uses Xor_v2. Content after the header is keyed by its file offset, so
            // the first content byte uses offset 4.
            int algorithm = (int)EncryptionAlgorithm.Xor_v2;
            if (mode == InputOutput.omWrite)
            {
                Write(&algorithm, 4);
            }
            else if ((Read(&algorithm, 4) != 4) || ((algorithm != (int)EncryptionAlgorithm.Xor) && (algorithm != (int)EncryptionAlgorithm.Xor_v2)))
            {
                algorithm = (int)EncryptionAlgorithm.None;
                // Going back to offset 0 lets a headerless file be read whole; such a file then
                // gets gtNOPCryptService.
                Seek(0, 0);
            }
            m_algorithm = (EncryptionAlgorithm)algorithm;
            switch (m_algorithm)
            {
                case EncryptionAlgorithm.Xor:
                    m_service = new gtXorCryptService();
                    break;

                case EncryptionAlgorithm.Xor_v2:
                    m_service = new gtXorCryptServiceV2();
                    break;

                default:
                    m_service = new gtNOPCryptService();
                    break;
            }
            m_service.SetKey(m_strKey);
        }

        public override gtString GetKey()
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            gtString strKey = null;
            if (m_strKey != null)
            {
                // The caller receives a new reference and must release it. The service branch is
                // reached when the key was cleared after Open; for Xor_v2 it yields the key
                // rotated back.
                m_strKey.AddReference();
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
            // Nothing happens before Open has created a service or after the key was cleared; any
            // service error is copied onto this file.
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

        private void m_release_service()
        {
            // Skipped during runtime shutdown, in which case the field keeps its value.
            if ((m_service != null) && !Environment.HasShutdownStarted)
            {
                if (m_service.ReleaseObject() == 0)
                {
                    m_service.__dtor();
                }
                m_service = null;
            }
        }

        public void __dtor()
        {
            GC.SuppressFinalize(this);
            SetKey(null);
            m_release_service();
            base.__dtor();
        }

        public enum EncryptionAlgorithm
        {
            None = 0,
            Xor = 1,
            Xor_v2 = 2
        }
    }
}
