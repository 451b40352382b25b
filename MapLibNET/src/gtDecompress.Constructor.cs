/*
 * Binds a decompressor to a file and leaves the input buffer empty, since Decompress allocates and
 * frees its own buffer on each call.
 */
using System;

namespace MapLibNET
{
    internal partial class gtDecompress : gtObject
    {
        public unsafe gtDecompress(gtFile input)
        {
            bool ctor_completed = false;
            try
            {
                this.m_file = input;
                this.m_input_buf = (byte*)(0);
                this.m_input_size = 0;
                ctor_completed = true;
            }
            finally
            {
                // A throw before setup finishes reaches __dtor, which suppresses finalization of
                // the partly built object.
                if (!ctor_completed)
                    __dtor();
            }
        }
    }
}
