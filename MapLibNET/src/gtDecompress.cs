namespace MapLibNET
{
    using System;

    internal partial class gtDecompress : gtObject
    {
        private gtFile m_file;
        private z_stream_s m_stream;
        private unsafe byte* m_input_buf;
        private int m_input_size;

        /// <summary>
        /// Inflates the zlib data at the file's current position into data (room for size bytes) and
        /// returns the number of bytes given out. The file is left just after the compressed data;
        /// data that ends early, does not inflate or does not fit sets the file error.
        /// </summary>
        public unsafe int Decompress(void* data, int size)
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            int rtn;
            int outCount;
            m_input_size = 0x1000;
            m_input_buf = (byte*)Module.@new((uint)m_input_size);
            fixed (z_stream_s* stream = &m_stream)
            {
                *stream = new z_stream_s();
                rtn = Module.inflateInit_(stream, Module.ZLIB_VERSION, sizeof(z_stream_s));
                stream->next_out = (byte*)data;
                stream->avail_out = (uint)size;
                // Z_OK (0) until Z_STREAM_END (1), which comes after zlib's check value has been read.
                while (rtn == 0)
                {
                    if (stream->avail_in == 0)
                    {
                        stream->next_in = m_input_buf;
                        stream->avail_in = (uint)m_file.Read(m_input_buf, m_input_size);
                        if (stream->avail_in == 0)
                        {
                            break;
                        }
                    }
                    rtn = Module.inflate(stream, 0);
                }
                // What was read beyond the compressed data goes back to the file.
                m_file.Seek(-(int)stream->avail_in, 1);
                outCount = size - (int)stream->avail_out;
                Module.inflateEnd(stream);
            }
            Module.delete(m_input_buf);
            m_input_buf = null;
            if (rtn != 1)
            {
                m_set_err(0x271a, Module.ERRMSG_FILE_ERROR);
            }
            return outCount;
        }

        public void __dtor()
        {
            GC.SuppressFinalize(this);
        }
    }
}
