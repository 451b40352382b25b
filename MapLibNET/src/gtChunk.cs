using System;

namespace MapLibNET
{
    internal partial class gtChunk : gtObject
    {
        // Chunk ids of the package ('PICP' and 'PICD' are the bitmap's palette and bits).
        public const uint ID_MAPLIB = 0x4D4C4942;   // 'MLIB' package header: map and icon counts
        public const uint ID_MAP = 0x4D415048;      // 'MAPH' map headers, name, zone
        public const uint ID_ICON = 0x49434F4E;     // 'ICON' icon header, name, guid, description
        public const uint ID_META = 0x4D455441;     // 'META' metadata entries
        public const uint ID_PICH = 0x50494348;     // 'PICH' bitmap info header and compression
        public const uint ID_PICP = 0x50494350;
        public const uint ID_PICD = 0x50494344;
        public const uint ID_END = 0x4D454E44;      // 'MEND' end of the package
        public gtChunk()
        {
            bool ctor_completed = false;
            try
            {
                this.m_last_chunk = 0;
                ctor_completed = true;
            }
            finally
            {
                if (!ctor_completed)
                    __dtor();
            }
        }
        /// <summary>
        /// Writes the 4-byte id and the 4-byte payload size and remembers where the header starts,
        /// so WriteSize can patch the size once the payload is written.
        /// </summary>
        public unsafe void WriteHeader(gtFile file, uint chunk_id, int chunk_size)
        {
            this.m_last_chunk = file.Tell();
            if (this.m_copy_err(file) == 0)
            {
                file.Write((void*)(&chunk_id), 4);
                if (this.m_copy_err(file) == 0)
                {
                    file.Write((void*)(&chunk_size), 4);
                    this.m_copy_err(file);
                }
            }
        }
        public void WriteHeader(gtFile file, int chunk_id, int chunk_size)
        {
            this.WriteHeader(file, (uint)chunk_id, chunk_size);
        }
        /// <summary>
        /// Patches the size of the last header written and returns to the end of the payload.
        /// </summary>
        public unsafe void WriteSize(gtFile file, int chunk_size)
        {
            int end = file.Tell();
            file.Seek(this.m_last_chunk + 4, 0);
            if (this.m_copy_err(file) == 0)
            {
                file.Write((void*)(&chunk_size), 4);
                file.Seek(end, 0);
                this.m_copy_err(file);
            }
        }
        public int GetLastChunk()
        {
            return this.m_last_chunk;
        }
        /// <summary>
        /// A string as its 4-byte length and its bytes; a null string is written as length 0.
        /// </summary>
        public unsafe void WriteString(gtFile file, gtString str)
        {
            int len = (str != null) ? str.Len() : 0;
            file.Write((void*)(&len), 4);
            if (len > 0)
                file.Write(str);
            this.m_copy_err(file);
        }
        public unsafe gtString ReadString(gtFile file)
        {
            int len = 0;
            gtString str = null;
            file.Read((void*)(&len), 4);
            if (this.m_copy_err(file) == 0)
            {
                sbyte* buf = (sbyte*)Module.@new((uint)(len + 1));
                file.Read((void*)buf, len);
                if (this.m_copy_err(file) == 0)
                    str = new gtString(buf, len);
                Module.delete((void*)buf);
            }
            return str;
        }
        /// <summary>
        /// Moves past the next count chunks (header and payload).
        /// </summary>
        public unsafe void SkipChunks(gtFile file, int count)
        {
            uint id;
            int size;
            for (; count > 0 && this.m_err_num == 0; count--)
            {
                this.ReadHeader(file, &id, &size);
                if (this.m_err_num == 0)
                {
                    file.Seek(size, 1);
                    this.m_copy_err(file);
                }
            }
        }
    }
}
