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

        /// <summary>
        /// Decrypts what was read, by the file offset it was read from; nothing when the read failed.
        /// </summary>
        public override unsafe int Read(void* data, int len)
        {
            int fileOffset = Tell();
            int readCount = base.Read(data, len);
            if (m_err_num == 0)
            {
                Decrypt((uint)fileOffset, data, readCount);
            }
            return readCount;
        }

        /// <summary>
        /// Writes an encrypted copy of the data; the caller's data stays as it is.
        /// </summary>
        public override unsafe int Write(void* data, int len)
        {
            int fileOffset = Tell();
            sbyte* copy = (sbyte*)Module.@new((uint)len);
            Module.gt_memcpy(copy, data, len);
            Encrypt((uint)fileOffset, copy, len);
            int writeCount = base.Write(copy, len);
            Module.delete(copy);
            return writeCount;
        }

        public void __dtor()
        {
            GC.SuppressFinalize(this);
            base.__dtor();
        }
    }
}
