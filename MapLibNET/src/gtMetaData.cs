/*
 * Keeps named metadata entries as gtKeyValue objects in a linked list, and writes them to and
 * reads them from a file chunk tagged gtChunk.ID_META. GetMetaData and Save both walk the list
 * through its First and Next calls. References are counted by hand: objects taken from the list or
 * created here are released when no longer needed, and __dtor runs when the count reaches zero,
 * but not once process shutdown has begun. Errors pass between objects through m_copy_err, and
 * work stops once m_err_num is set.
 */
using System;

namespace MapLibNET
{
    partial class gtMetaData : gtObject
    {
        public gtMetaData()
        {
            // If anything before the flag is set throws, the finally block runs __dtor so a
            // half-built object is torn down; on success the flag skips it.
            bool ctor_completed = false;
            try
            {
                m_clear_err();
                m_listMetaData = new gtLinkedList();
                ctor_completed = true;
            }
            finally
            {
                if (ctor_completed == false)
                    __dtor();
            }
        }
        /// <summary>
        /// Linear scan. A match is returned with its reference still held, and the caller must
        /// release it. Each non-matching entry is released as the scan goes. Returns null when no
        /// entry matches.
        /// </summary>
        public gtKeyValue GetMetaData(gtString strName)
        {
            m_clear_err();
            // First returns null for an empty list, and that null is returned as is.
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
                            // The key from GetKey is released on every pass, match or not, so on a
                            // match only the entry's reference is still held.
                            if (System.Environment.HasShutdownStarted == false && key.ReleaseObject() == 0)
                                key.__dtor();
                        }
                        // Breaking before the release below keeps the matched entry's reference
                        // for the caller; if no entry matches, the loop ends with key_value null.
                        if (found)
                            break;
                        if (System.Environment.HasShutdownStarted == false && key_value.ReleaseObject() == 0)
                            key_value.__dtor();
                    }
                    key_value = (gtKeyValue)m_listMetaData.Next();
                } while (key_value != null);
            }
            return key_value;
        }
        public bool Remove(gtString strName)
        {
            m_clear_err();
            bool ret = false;
            gtKeyValue key_value = GetMetaData(strName);
            // A nonzero result means the lookup recorded an error, and the list is left untouched.
            if (m_copy_err(key_value) == 0)
            {
                if (key_value != null)
                    ret = m_listMetaData.Remove(key_value.GetHandle());
                m_copy_err(m_listMetaData);
            }
            // Drops the reference GetMetaData kept on the match, after the removal from the list.
            if (key_value != null && System.Environment.HasShutdownStarted == false && key_value.ReleaseObject() == 0)
                key_value.__dtor();
            return ret;
        }

        /// <summary>
        /// Reads two 4-byte ints into the header. If the file reports an error, both are set to -1
        /// so callers can detect the failure.
        /// </summary>
        unsafe gt_meta_chunk_header *m_readHeader(gt_meta_chunk_header *pHeader, gtFile file)
        {
            m_clear_err();
            // The first 4 bytes go to the start of the struct; the second read targets value_size
            // by its address.
            file.Read(pHeader, 4);
            int *pValueSize = &pHeader->value_size;
            file.Read(pValueSize, 4);
            if (m_copy_err(file) != 0)
            {
                *pValueSize = -1;
                pHeader->key_size = -1;
            }
            return pHeader;
        }
        /// <summary>
        /// Writes the metadata chunk: per entry a gt_meta_chunk_header, the key bytes and the
        /// value bytes, as GetTotalMetaDataSize counts them.
        /// </summary>
        public unsafe void Save(gtFile file)
        {
            m_clear_err();
            gtChunk chunk = new gtChunk();
            // The chunk size is computed before any entry is written, so it has to agree with what
            // the loop below writes.
            chunk.WriteHeader(file, gtChunk.ID_META, GetTotalMetaDataSize());
            m_copy_err(chunk);
            gtKeyValue key_value = (gtKeyValue)m_listMetaData.First();
            while (key_value != null)
            {
                gtString key = key_value.GetKey();
                // Once an error is recorded, later entries are not written but are still released,
                // so references stay balanced to the end of the walk.
                if (key != null && m_err_num == 0)
                {
                    gt_meta_chunk_header header;
                    header.key_size = key.Len();
                    header.value_size = key_value.GetValueSize();
                    // Record layout is header, then key_size key bytes, then value_size value
                    // bytes; LoadFromMapLib reads records back in this order.
                    file.Write((void*)&header, sizeof(gt_meta_chunk_header));
                    file.Write((void*)key.CharString(), header.key_size);
                    file.Write((void*)key_value.GetValue(), header.value_size);
                    m_copy_err(file);
                }
                if (key != null && System.Environment.HasShutdownStarted == false && key.ReleaseObject() == 0)
                    key.__dtor();
                if (System.Environment.HasShutdownStarted == false && key_value.ReleaseObject() == 0)
                    key_value.__dtor();
                key_value = (gtKeyValue)m_listMetaData.Next();
            }
            if (System.Environment.HasShutdownStarted == false && chunk.ReleaseObject() == 0)
                chunk.__dtor();
        }
        /// <summary>
        /// Reads the metadata chunk Save wrote and adds its entries.
        /// </summary>
        public unsafe void LoadFromMapLib(gtFile file)
        {
            uint id;
            int size;
            gt_meta_chunk_header header;

            m_clear_err();
            gtChunk chunk = new gtChunk();
            chunk.ReadHeader(file, &id, &size);
            // A wrong chunk id sets error 10011, so the loop below never runs.
            if (m_copy_err(chunk) == 0 && id != gtChunk.ID_META)
                m_set_err(10011, Module.ERRMSG_INVALID_MAPLIB);
            // size is the remaining payload byte count from the chunk header; each pass consumes
            // one record.
            while (m_err_num == 0 && size > 0)
            {
                m_readHeader(&header, file);
                if (m_err_num != 0)
                    break;
                // One allocation holds the key and value back to back; the read does not fill the
                // extra byte.
                sbyte* buf = (sbyte*)Module.@new((uint)(header.key_size + header.value_size + 1));
                file.Read((void*)buf, header.key_size + header.value_size);
                if (m_copy_err(file) == 0)
                {
                    gtString key = new gtString(buf, header.key_size);
                    // The value starts right after the key bytes in the same buffer.
                    SetMetaData(key, buf + header.key_size, header.value_size);
                    if (System.Environment.HasShutdownStarted == false && key.ReleaseObject() == 0)
                        key.__dtor();
                }
                // The buffer is freed both after SetMetaData and when the read failed.
                Module.delete((void*)buf);
                // Each record counts as 8 header bytes plus its key and value; a 4-byte key with a
                // 10-byte value lowers size by 22. After a failed read m_err_num is set, so the
                // loop stops at its next check.
                size -= 8 + header.key_size + header.value_size;
            }
            if (System.Environment.HasShutdownStarted == false && chunk.ReleaseObject() == 0)
                chunk.__dtor();
        }
    }
}
