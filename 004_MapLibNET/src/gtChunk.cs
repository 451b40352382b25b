using System;

namespace MapLibNET
{
    internal partial class gtChunk : gtObject
    {
        private int m_last_chunk;
        public gtChunk()
        {
            bool fin_called = false;
            try
            {
                this.m_last_chunk = 0;
                fin_called = true;
            }
            finally
            {
                if (!fin_called)
                    om();
            }
        }
        public unsafe void ReadHeaderStay(gtFile file, uint* p_chunk_id, int* p_chunk_size)
        {
            file.Read((void*)(p_chunk_id), 4);
            if (this.m_copy_err(file) == 0)
            {
                file.Read((void*)(p_chunk_size), 4);
                file.Seek(-8, 1);
                this.m_copy_err(file);
            }
        }
        public unsafe void ReadHeader(gtFile file, uint* p_chunk_id, int* p_chunk_size)
        {
            file.Read((void*)(p_chunk_id), 4);
            if (this.m_copy_err(file) == 0)
            {
                file.Read((void*)(p_chunk_size), 4);
                m_copy_err(file);
            }
        }
        public void Destroy()
        {
            System.GC.SuppressFinalize(this);
            this.Finalize();
        }
    }
}
