namespace MapLibNET
{
    using System;

    internal abstract class gtEncryptedFile : gtFile
    {
        public abstract void SetKey(gtString strKey);
        public abstract gtString GetKey();

        protected abstract unsafe void Encrypt(uint fileOffset, void* data, int len);
        protected abstract unsafe void Decrypt(uint fileOffset, void* data, int len);

        public gtEncryptedFile()
        {
        }

        public void __dtor()
        {
            GC.SuppressFinalize(this);
            base.Finalize();
        }
    }
}
