/*
 * Pairs a reference-counted key string with a private heap copy of a byte value. The constructor
 * and SetValue both allocate iValueSize bytes with Module.new and copy them in, so the caller's
 * buffer can be freed afterwards. GetKey hands out the key with a reference added, and GetValue
 * returns the buffer itself.
 */
using System.Security;

namespace MapLibNET
{
    internal partial class gtKeyValue : gtObject
    {
        public unsafe gtKeyValue(gtString strKey, sbyte* pValue, int iValueSize)
        {
            bool constructed = false;
            try
            {
                if (m_err_num != 0)
                {
                    m_clear_err0();
                }
                if (strKey != null)
                {
                    strKey.AddReference();
                }
                m_strKey = strKey;
                // A size of zero allocates an empty buffer and copies nothing.
                m_pValue = (sbyte*)Module.@new((uint)iValueSize);
                for (int index = 0; index < iValueSize; index++)
                {
                    m_pValue[index] = pValue[index];
                }
                m_iValueSize = iValueSize;
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    __dtor();
                }
            }
        }

        public gtString GetKey()
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            gtString key = m_strKey;
            if (key != null)
            {
                key.AddReference();
            }
            return m_strKey;
        }

        public unsafe sbyte* GetValue()
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            // No copy is made: the pointer stays valid only until the next SetValue frees it.
            return m_pValue;
        }

        public unsafe void SetValue(sbyte* pValue, int iValueSize)
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            if (m_pValue != null)
            {
                Module.delete((void*)m_pValue);
                // Cleared so the field does not point at freed memory while the new buffer is
                // allocated.
                m_pValue = null;
            }
            m_pValue = (sbyte*)Module.@new((uint)iValueSize);
            for (int index = 0; index < iValueSize; index++)
            {
                m_pValue[index] = pValue[index];
            }
            m_iValueSize = iValueSize;
        }
    }
}
