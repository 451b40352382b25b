/*
 * Requires each encoder to describe its codec, and gives it a __dtor that only suppresses
 * finalization.
 */
namespace MapLibNET
{
    using System;

    internal abstract partial class gtImageEncoder : gtObject
    {
        public abstract gtCodecInfo GetCodecInfo();

        public gtImageEncoder()
        {
        }

        public void __dtor()
        {
            GC.SuppressFinalize(this);
        }
    }
}
