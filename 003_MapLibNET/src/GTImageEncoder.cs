namespace MapLibNET
{
    using System;

    internal abstract class gtImageEncoder : gtObject
    {
        public abstract gtCodecInfo GetCodecInfo();

        protected abstract void _Save(gtFile hFile, gtBitmap image);

        public gtImageEncoder()
        {
        }

        public void __dtor()
        {
            GC.SuppressFinalize(this);
            base.Finalize();
        }
    }
}
