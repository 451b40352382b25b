namespace MapLibNET
{
    using System;

    internal partial class gtCompress : gtObject
    {
        private gtFile m_file;

        /// <summary>
        /// Deflates size bytes of data (zlib format) into the file at its current position and returns
        /// the number of bytes written there; a write error is taken from the file.
        /// </summary>
        public unsafe int Compress(void* data, int size)
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            z_stream_s stream = new z_stream_s();
            int rtn = Module.deflateInit_(&stream, -1, Module.ZLIB_VERSION, sizeof(z_stream_s));
            if (rtn != 0)
            {
                m_set_err(0x271c, Module.ERRMSG_OUT_OF_MEMORY);
                return 0;
            }
            byte* output = (byte*)Module.@new(0x4000);
            int written = 0;
            stream.next_in = (byte*)data;
            stream.avail_in = (uint)size;
            do
            {
                stream.next_out = output;
                stream.avail_out = 0x4000;
                rtn = Module.deflate(&stream, 4);   // Z_FINISH: Z_OK while output is left, then Z_STREAM_END
                written += m_file.Write(output, 0x4000 - (int)stream.avail_out);
            }
            while ((rtn == 0) && (m_copy_err(m_file) == 0));
            Module.deflateEnd(&stream);
            Module.delete(output);
            return written;
        }

        public void __dtor()
        {
            GC.SuppressFinalize(this);
        }
    }
}
