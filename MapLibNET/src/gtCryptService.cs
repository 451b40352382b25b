/*
 * Abstract contract for a keyed byte transform: each service holds its own key and encrypts or
 * decrypts a buffer in place, given the buffer's file offset.
 */
namespace MapLibNET
{
    using System;

    internal abstract class gtCryptService : gtObject
    {
        public abstract void SetKey(gtString strKey);
        public abstract gtString GetKey();

        public abstract unsafe void Encrypt(uint destinationOffset, void* data, int dataSize);
        public abstract unsafe void Decrypt(uint destinationOffset, void* data, int dataSize);

        public gtCryptService()
        {
        }

        public void __dtor()
        {
            GC.SuppressFinalize(this);
        }
    }
}
