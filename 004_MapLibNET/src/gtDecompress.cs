using System;

namespace MapLibNET
{
    internal class gtDecompress : gtObject
    {
        private gtFile m_file;
        private z_stream_s m_stream;
        private unsafe byte* m_input_buf;
        private int m_input_size;
        public unsafe gtDecompress(gtFile input)
        {
            bool fin_called = false;
            try
            {
                this.m_file = input;
                this.m_input_buf = (byte*)(0);
                this.m_input_size = 0;
                fin_called = true;
            }
            finally
            {
                if (!fin_called)
                    om();
            }
        }
        public void Destroy()
        {
            System.GC.SuppressFinalize(this);
            this.Finalize();
        }
    }
}
