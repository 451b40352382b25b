/*
 * Applies a repeating-key XOR keyed by absolute file offset, so any block can be processed on its
 * own once its starting offset is known. Encryption and decryption are the same operation, and the
 * service holds its own reference to the key string.
 */
namespace MapLibNET
{
    using System;

    internal partial class gtXorCryptService : gtCryptService
    {
        /// <summary>
        /// m_XorBuffer reads this on every call, so a key must be set before Encrypt or Decrypt.
        /// </summary>
        private gtString m_strKey;

        public override void SetKey(gtString strKey)
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            if (strKey != null)
            {
                // The new key is referenced before the old one is released, so setting the same
                // object again keeps it alive.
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
                // Returns a new reference, which the caller must release.
                m_strKey.AddReference();
            }
            return m_strKey;
        }

        public override unsafe void Encrypt(uint destinationOffset, void* data, int len)
        {
            this.m_XorBuffer(destinationOffset, data, len);
        }

        public override unsafe void Decrypt(uint destinationOffset, void* data, int len)
        {
            this.m_XorBuffer(destinationOffset, data, len);
        }

        /// <summary>
        /// Xors each byte with the key byte at its file offset (offset modulo the key length), so
        /// the same call encrypts and decrypts.
        /// </summary>
        private unsafe void m_XorBuffer(uint destinationOffset, void* data, int len)
        {
            sbyte* keyChars = m_strKey.CharString();
            uint keyLen = (uint)m_strKey.Len();
            byte* bytes = (byte*)data;
            for (int index = 0; index < len; index++)
            {
                // Example: with key "ab" and offset 5, the first byte uses key index 1 and the
                // next byte uses index 0.
                bytes[index] ^= (byte)keyChars[(destinationOffset + (uint)index) % keyLen];
            }
        }

        public void __dtor()
        {
            GC.SuppressFinalize(this);
        }
    }
}
