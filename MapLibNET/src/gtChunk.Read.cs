/*
 * Reads a chunk header, a 4-byte id and then a 4-byte size, from the file. The size is read only
 * when reading the id left no error, which m_copy_err takes from the file.
 */
namespace MapLibNET
{
    using System;

    internal partial class gtChunk : gtObject
    {
        private int m_last_chunk;

        public unsafe void ReadHeaderStay(gtFile file, uint* p_chunk_id, int* p_chunk_size)
        {
            file.Read(p_chunk_id, 4);
            if (m_copy_err(file) == 0)
            {
                file.Read(p_chunk_size, 4);
                // Steps back over both fields, so the next read starts at this same header again.
                file.Seek(-8, 1);
                m_copy_err(file);
            }
        }

        public unsafe void ReadHeader(gtFile file, uint* p_chunk_id, int* p_chunk_size)
        {
            file.Read(p_chunk_id, 4);
            if (m_copy_err(file) == 0)
            {
                file.Read(p_chunk_size, 4);
                m_copy_err(file);
            }
        }

        public void __dtor()
        {
            GC.SuppressFinalize(this);
        }
    }
}
