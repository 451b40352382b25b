/*
 * A variant of the XOR service that stores each key byte rotated left by one bit and hands the key
 * back rotated right. XOR therefore uses the rotated bytes, while GetKey returns the key as it was
 * given.
 */
namespace MapLibNET
{
    using System;

    internal class gtXorCryptServiceV2 : gtXorCryptService
    {
        public override unsafe void SetKey(gtString strKey)
        {
            // base.SetKey takes its own reference to str, so releasing str below leaves the stored
            // key alive.
            gtString str = new gtString(strKey);
            sbyte* keyChars = str.CharString();
            int index = 0;
            if (index < str.Len())
            {
                do
                {
                    byte value = (byte)keyChars[index];
                    // Rotate left by one bit: 0x81 becomes 0x03.
                    keyChars[index] = (sbyte)((byte)(value << 1) | (byte)(value >> 7));
                    index++;
                }
                while (index < str.Len());
            }
            base.SetKey(str);
            if ((str != null) && !Environment.HasShutdownStarted && (str.ReleaseObject() == 0))
            {
                str.__dtor();
            }
        }

        public override unsafe gtString GetKey()
        {
            int index;
            gtString baseKey = base.GetKey();
            gtString str = new gtString(baseKey);
            sbyte* keyChars = str.CharString();
            index = 0;
            if (index < str.Len())
            {
                do
                {
                    byte value = (byte) keyChars[index];
                    // Rotate right by one bit undoes SetKey's rotation: 0x03 becomes 0x81. The
                    // base key's reference is released once it has been copied.
                    keyChars[index] = (sbyte)((byte)(value << 7) | (byte)(value >> 1));
                    index++;
                }
                while (index < str.Len());
            }
            if ((baseKey != null) && !Environment.HasShutdownStarted && (baseKey.ReleaseObject() == 0))
            {
                baseKey.__dtor();
            }
            return str;
        }

        public void __dtor()
        {
            GC.SuppressFinalize(this);
        }
    }
}
