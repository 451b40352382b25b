/*
 * GetKey returns the stored key with one added reference, so the caller owns it and must release
 * it. It returns null when no key is set.
 */
namespace MapLibNET
{
    using System;

    internal partial class gtNOPCryptService : gtCryptService
    {
        private gtString m_strKey;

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

        public void __dtor()
        {
            GC.SuppressFinalize(this);
        }
    }
}
