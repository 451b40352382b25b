using System;

namespace MapLibNET
{
    class gtMetaData : gtObject
    {
        gtLinkedList m_listMetaData;

        public gtMetaData()
        {
            bool bRet = false;
            try
            {
                m_clear_err();
                m_listMetaData = new gtLinkedList();
                bRet = true;
            }
            finally
            {
                if (bRet == false)
                    base.Dispose();
            }
        }
        /// <summary>
        /// Sums, per entry, the value size, the key length and two 4-byte fields. Example: key "ab"
        /// with a 5-byte value adds 15. Entries without a key add nothing.
        /// </summary>
        public int GetTotalMetaDataSize()
        {
            m_clear_err();
            int ret = 0;
            gtKeyValue key_value = (gtKeyValue)m_listMetaData.First();
            if (key_value != null)
            {
                do
                {
                    if (key_value != null)
                    {
                        gtString key = key_value.GetKey();
                        if (key != null)
                        {
                            ret += (key_value.GetValueSize() + 4 + 4);
                            ret += key.Len();
                            if (System.Environment.HasShutdownStarted == false && key.ReleaseObject() == 0)
                                key.Dispose();
                        }
                        if (System.Environment.HasShutdownStarted == false && key_value.ReleaseObject() == 0)
                            key_value.Dispose();
                    }
                    key_value = (gtKeyValue)m_listMetaData.Next();
                } while (key_value != null);
            }
            return ret;
        }
        /// <summary>
        /// Whatever reference GetByIndex holds passes on to the caller.
        /// </summary>
        public gtKeyValue GetMetaData(int index)
        {
            m_clear_err();
            gtObject object_in_list = m_listMetaData.GetByIndex(index);
            m_copy_err(m_listMetaData);
            return (gtKeyValue)object_in_list;
        }
        /// <summary>
        /// Linear scan. A match is returned with its reference still held, and the caller must
        /// release it. Each non-matching entry is released as the scan goes. Returns null when no
        /// entry matches.
        /// </summary>
        public gtKeyValue GetMetaData(gtString strName)
        {
            m_clear_err();
            gtKeyValue key_value = (gtKeyValue)m_listMetaData.First();
            if (key_value != null)
            {
                bool found = false;
                do
                {
                    if (key_value != null)
                    {
                        gtString key = key_value.GetKey();
                        if (key != null)
                        {
                            found = key.Compare(strName);
                            if (System.Environment.HasShutdownStarted == false && key.ReleaseObject() == 0)
                                key.Dispose();
                        }
                        if (found)
                            break;
                        if (System.Environment.HasShutdownStarted == false && key_value.ReleaseObject() == 0)
                            key_value.Dispose();
                    }
                    key_value = (gtKeyValue)m_listMetaData.Next();
                } while (key_value != null);
            }
            return key_value;
        }
        public int GetCount()
        {
            m_clear_err();
            int ret = m_listMetaData.Count();
            m_copy_err(m_listMetaData);
            return ret;
        }
        public unsafe void SetMetaData(gtString strName, sbyte *pBuffer, int iBufferSize)
        {
            m_clear_err();
            gtKeyValue key_value = GetMetaData(strName);
            // An existing entry is updated in place; otherwise a new entry is appended at the end
            // of the list.
            if (m_copy_err(key_value) == 0 && key_value != null)
            {
                key_value.SetValue(pBuffer, iBufferSize);
                if (System.Environment.HasShutdownStarted == false)
                {
                    if (key_value.ReleaseObject() == 0)
                        key_value.Dispose();
                    key_value = null;
                }
                m_copy_err(key_value);
            }
            else
            {
                key_value = new gtKeyValue(strName, pBuffer, iBufferSize);
                // The local reference is released after insertion, leaving ownership with the
                // list.
                m_listMetaData.Insert(key_value, -1, false);
                if (key_value != null && System.Environment.HasShutdownStarted == false)
                {
                    if (key_value.ReleaseObject() == 0)
                        key_value.Dispose();
                    key_value = null;
                }
                m_copy_err(m_listMetaData);
            }
            if (key_value != null && System.Environment.HasShutdownStarted == false && key_value.ReleaseObject() == 0)
                key_value.Dispose();
        }
        public bool Remove(gtString strName)
        {
            m_clear_err();
            bool ret = false;
            gtKeyValue key_value = GetMetaData(strName);
            if (m_copy_err(key_value) == 0)
            {
                if (key_value != null)
                    ret = m_listMetaData.Remove(key_value.GetHandle());
                m_copy_err(m_listMetaData);
            }
            if (key_value != null && System.Environment.HasShutdownStarted == false && key_value.ReleaseObject() == 0)
                key_value.Dispose();
            return ret;
        }

        /// <summary>
        /// Reads two 4-byte ints into the header. If the file reports an error, both are set to -1
        /// so callers can detect the failure.
        /// </summary>
        unsafe gt_meta_chunk_header *m_readHeader(gt_meta_chunk_header *pHeader, gtFile file)
        {
            m_clear_err();
            file.Read(pHeader, 4);
            int *pAfterHeader = (int*) (((sbyte*) pHeader) + sizeof(int));
            file.Read(pAfterHeader, 4);
            if (m_copy_err(file) != 0)
            {
                *pAfterHeader = -1;
                *(int*)pHeader = -1;
            }
            return pHeader;
        }
        public new void Dispose()
        {
            System.GC.SuppressFinalize(this);
            Finalize();
        }
    }
}
