using System;

namespace MapLibNET
{
    internal partial class gtDecompress : gtObject
    {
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
                    __dtor();
            }
        }
    }
}
