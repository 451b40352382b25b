/*
 * Declares what each concrete decoder supplies: loading a bitmap and reading image info from an
 * open file, plus a __dtor that only suppresses finalization.
 */
namespace MapLibNET
{
    using System;
    using System.Runtime.InteropServices;

    internal abstract partial class gtImageDecoder : gtObject
    {
        
        protected abstract gtBitmap _Load(gtFile hFile);

        protected abstract gtImageInfo _GetImageInfo(gtFile hFile);
        
        public gtImageDecoder()
        {
        }

        public void __dtor()
        {
            GC.SuppressFinalize(this);
        }
    }
}
