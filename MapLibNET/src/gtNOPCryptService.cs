/*
 * A crypt service whose Encrypt and Decrypt leave data unchanged; it only holds a key string by
 * reference count.
 */
using System;

namespace MapLibNET
{
    internal partial class gtNOPCryptService : gtCryptService
    {
        public gtNOPCryptService()
        {
            bool ctor_completed = false;
            try
            {
                if (m_err_num != 0)
                {
                    this.m_clear_err0();
                }
                this.m_strKey = null;
                ctor_completed = true;
            }
            finally
            {
                if (!ctor_completed)
                    __dtor();
            }
        }
        public override void SetKey(gtString strKey)
        {
            if (m_err_num != 0)
            {
                this.m_clear_err0();
            }
            // The new key gets its reference before the old one is released. If the same string is
            // passed again, this keeps its count from reaching zero and destroying it.
            if (strKey != null)
                strKey.AddReference();
            if (this.m_strKey != null && !(System.Environment.HasShutdownStarted))
            {
                gtString oldKey;
                if (this.m_strKey.ReleaseObject() == 0)
                {
                    oldKey = this.m_strKey;
                    if (oldKey != null)
                        oldKey.__dtor();
                }
                this.m_strKey = null;
            }
            this.m_strKey = strKey;
        }
        /// <summary>
        /// The offset, buffer and size are ignored, so bytes pass through as they are.
        /// </summary>
        public override unsafe void Encrypt(uint offset, void* buffer, int size)
        {
            // Empty function
        }
        public override unsafe void Decrypt(uint offset, void* buffer, int size)
        {
            // Empty function
        }
    }
}
