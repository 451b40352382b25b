namespace MapLibNET
{
    using System;

    internal class gtDecompress : gtObject
    {
        private gtFile m_file;
        private z_stream_s m_stream;
        private unsafe byte* m_input_buf;
        private int m_input_size;

        public void __dtor()
        {
            GC.SuppressFinalize(this);
            base.Finalize();
        }
    }
}
