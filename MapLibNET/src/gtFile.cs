/*
 * Wraps a Win32 file handle with a read-ahead buffer. Reads fill the buffer in blocks from the
 * operating system's file pointer, while Tell, Seek, Eof and Bof answer from the buffer whenever
 * the logical position lies inside it. Write, and any seek outside the buffer, must see the real
 * position. They first call m_file_direct, which moves the operating system pointer to the logical
 * position and invalidates the buffer. Line reading is built on Read and Seek, and the static
 * helpers wrap System.IO path and file functions.
 */
namespace MapLibNET
{
    using System;
    using System.Runtime.InteropServices;

    internal partial class gtFile : gtObject
    {
        /// <summary>
        /// Zero means no file is open; Close and IsOpened rely on this.
        /// </summary>
        protected int m_hFile;

        private int m_iBufferSize;

        /// <summary>
        /// When null, Read goes straight to ReadFile; this happens after SetBuffer(0) or a failed
        /// allocation.
        /// </summary>
        private unsafe sbyte* m_buffer;

        /// <summary>
        /// Logical read position inside the buffer; the position callers see is
        /// m_iBufferStartinFile plus this.
        /// </summary>
        private int m_iBufferInx;

        /// <summary>
        /// Bytes returned by the last fill; a value below m_iBufferSize means that fill reached the
        /// end of the file.
        /// </summary>
        private int m_iBufferFillCount;

        /// <summary>
        /// While the buffer is valid, the operating system pointer sits at this plus
        /// m_iBufferFillCount, which is ahead of what callers have consumed.
        /// </summary>
        private int m_iBufferStartinFile;

        /// <summary>
        /// When false, the operating system pointer is the logical position and the other buffer
        /// fields are ignored.
        /// </summary>
        private bool m_bValidDataInBuffer;

        public gtFile()
        {
            m_init();
        }

        public gtFile(gtString FilePath)
        {
            m_init();
            Open(FilePath, InputOutput.omRead);
        }

        public unsafe gtFile(sbyte* FilePath)
        {
            m_init();
            Open(FilePath, InputOutput.omRead);
        }

        public gtFile(gtString FilePath, short mode)
        {
            m_init();
            Open(FilePath, mode);
        }

        public unsafe gtFile(sbyte* FilePath, short mode)
        {
            m_init();
            Open(FilePath, mode);
        }

        public unsafe void SetBuffer(int size)
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            // An unchanged size keeps the buffer and its data; any change frees the buffer and
            // marks its contents invalid.
            if (size != m_iBufferSize)
            {
                if (m_buffer != null)
                {
                    Module.delete(m_buffer);
                    m_buffer = null;
                }
                m_iBufferSize = size;
                if (size > 0)
                {
                    m_buffer = (sbyte*)Module.@new((uint)size);
                    if (m_buffer == null)
                    {
                        // With the size back at 0 and no buffer, Read falls back to unbuffered
                        // ReadFile.
                        m_iBufferSize = 0;
                        m_set_err(0x271c, Module.ERRMSG_OUT_OF_MEMORY);
                    }
                }
                m_bValidDataInBuffer = false;
            }
        }

        /// <summary>
        /// Mode 1 opens an existing file for reading, mode 2 creates or empties one for writing
        /// (InputOutput.omRead / omWrite). Reads go through a buffer of 4096 bytes.
        /// </summary>
        public virtual unsafe void Open(gtString FilePath, short mode)
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            // Closing first releases any handle this object already holds, so one instance can be
            // reopened.
            Close();
            uint access;
            uint disposition;
            switch (mode)
            {
                case InputOutput.omRead:
                    access = 0x80000000;    // GENERIC_READ
                    disposition = 3;        // OPEN_EXISTING
                    break;

                case InputOutput.omWrite:
                    access = 0x40000000;    // GENERIC_WRITE
                    disposition = 2;        // CREATE_ALWAYS
                    break;

                default:
                    m_set_err(0x271a, Module.ERRMSG_FILE_ERROR);
                    return;
            }
            // Share mode 1 lets other handles read the file while it is open, and 0x80 requests
            // normal attributes. A null path is treated like a failed CreateFile, whose failure
            // value is -1.
            int hFile = (FilePath != null) ? Module.CreateFile(FilePath.NETGetString(), access, 1, null, disposition, 0x80, 0) : -1;
            if (hFile == -1)
            {
                m_set_err(0x271a, Module.ERRMSG_FILE_ERROR);
                return;
            }
            m_hFile = hFile;
            // Close has already invalidated the buffer, so reopening with the same size reuses the
            // allocation without stale data.
            SetBuffer(0x1000);
        }

        public void Open(gtString path, gtString file, short mode)
        {
            // m_join returns null for a null file, which makes Open fail with the file error.
            gtString filePath = m_join(path, file);
            Open(filePath, mode);
            if ((filePath != null) && !Environment.HasShutdownStarted && (filePath.ReleaseObject() == 0))
            {
                filePath.__dtor();
            }
        }

        public unsafe void Open(sbyte* FilePath, short mode)
        {
            gtString currentPath = (FilePath != null) ? new gtString(FilePath) : null;
            Open(currentPath, mode);
            if ((currentPath != null) && !Environment.HasShutdownStarted && (currentPath.ReleaseObject() == 0))
            {
                currentPath.__dtor();
            }
        }

        public unsafe void Open(gtString path, sbyte* file_name, short mode)
        {
            gtString str = (file_name != null) ? new gtString(file_name) : null;
            Open(path, str, mode);
            if ((str != null) && !Environment.HasShutdownStarted && (str.ReleaseObject() == 0))
            {
                str.__dtor();
            }
        }

        public override void Close()
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            if (m_hFile != 0)
            {
                Module.CloseHandle(m_hFile);
                m_hFile = 0;
            }
            m_bValidDataInBuffer = false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsOpened() => 
            m_hFile != 0;

        public unsafe int ReadLine(sbyte* pcharBuf, int iBufLength)
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            int lineLength = 0;
            if ((pcharBuf != null) && ((iBufLength > 0) && !Eof()))
            {
                // Reads a whole chunk ahead, counts the bytes up to and including the first line
                // feed, then seeks back so only the line is consumed. For "ab\ncd" and a 256-byte
                // buffer, readCount is 5, lineLength is 3 and the position ends 3 past startPos.
                // Without a line feed, the whole read is consumed.
                int startPos = Tell();
                int readCount = Read(pcharBuf, iBufLength);
                int index = 0;
                if (index < readCount)
                {
                    do
                    {
                        lineLength++;
                        if (pcharBuf[index] == 10)
                        {
                            break;
                        }
                        index++;
                    }
                    while (index < readCount);
                }
                Seek(startPos + lineLength, 0);
            }
            return lineLength;
        }

        public gtString ReadLine() => 
            ReadLine(false);

        /// <summary>
        /// Reads up to and including the next line feed; the line ends are dropped unless
        /// bKeepNewLine. Returns null at the end of the file.
        /// </summary>
        public unsafe gtString ReadLine([MarshalAs(UnmanagedType.U1)] bool bKeepNewLine)
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            if (Eof())
            {
                return null;
            }
            System.Text.StringBuilder line = new System.Text.StringBuilder();
            sbyte* part = stackalloc sbyte[256];
            int count;
            // Chunks are joined while a chunk filled all 256 bytes and did not end in a line feed.
            // For example, a 600-byte line including its line feed is read as 256, 256 and 88
            // bytes.
            do
            {
                count = ReadLine(part, 256);
                line.Append(new string(part, 0, count));
            }
            while ((count == 256) && (part[255] != 10));
            string text = line.ToString();
            // TrimEnd removes every trailing CR and LF, so a line ending in CRLF loses both.
            return new gtString(bKeepNewLine ? text : text.TrimEnd('\r', '\n'));
        }

        public virtual unsafe int Read(void* data, int size)
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            uint readCount = 0;
            // Without a buffer, the result is whatever ReadFile returned, and a failure is only
            // flagged in m_err_num.
            if (m_buffer == null)
            {
                if (Module.ReadFile(m_hFile, data, (uint)size, &readCount, null) == 0)
                {
                    m_set_err(0x271a, Module.ERRMSG_FILE_ERROR);
                }
                return (int)readCount;
            }
            int copied = 0;
            while (copied < size)
            {
                // Refills only when the buffer is invalid or fully consumed.
                if (!m_bValidDataInBuffer || (m_iBufferInx >= m_iBufferFillCount))
                {
                    // A fill shorter than the buffer reached the end of the file.
                    if (m_bValidDataInBuffer && (m_iBufferFillCount != m_iBufferSize))
                    {
                        break;
                    }
                    // The new block starts where the operating system pointer is: right after the
                    // previous fill when the buffer was valid, otherwise at the pointer's current
                    // position.
                    int startPos = m_bValidDataInBuffer ? (m_iBufferStartinFile + m_iBufferFillCount) : Module.SetFilePointer(m_hFile, 0, (int*)null, 1);
                    if (Module.ReadFile(m_hFile, m_buffer, (uint)m_iBufferSize, &readCount, null) == 0)
                    {
                        // Invalidates the buffer so the pointer matches the last consumed position
                        // before the error is reported.
                        m_file_direct();
                        m_set_err(0x271a, Module.ERRMSG_FILE_ERROR);
                        break;
                    }
                    m_iBufferStartinFile = startPos;
                    m_iBufferFillCount = (int)readCount;
                    m_iBufferInx = 0;
                    m_bValidDataInBuffer = true;
                    // A zero-byte fill means the end of the file. The buffer stays valid with a
                    // count of 0, so the next call stops at the short-fill test.
                    if (readCount == 0)
                    {
                        break;
                    }
                }
                // Copies as much as the caller still needs and the buffer still holds. With
                // 4096-byte fills and a 5000-byte file, a 5000-byte request copies 4096 bytes and
                // then 904.
                int count = Math.Min(size - copied, m_iBufferFillCount - m_iBufferInx);
                Module.gt_memcpy((sbyte*)data + copied, m_buffer + m_iBufferInx, count);
                m_iBufferInx += count;
                copied += count;
            }
            return copied;
        }

        public virtual unsafe int Write(void* data, int size)
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            // Moves the pointer to the logical read position first, so the write lands where
            // callers expect rather than after the read-ahead block.
            m_file_direct();
            uint writeCount = 0;
            // A short write counts as an error, though the returned count still reports what was
            // written.
            if ((Module.WriteFile(m_hFile, data, (uint)size, &writeCount, null) == 0) || (writeCount != (uint)size))
            {
                m_set_err(0x271a, Module.ERRMSG_FILE_ERROR);
            }
            return (int)writeCount;
        }

        public unsafe int Write(gtString strData) => 
            ((strData != null) ? Write(strData.CharString(), strData.Len()) : 0);

        public void Flush()
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            Module.FlushFileBuffers(m_hFile);
        }

        public unsafe int Seek(int pos, short type)
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            // Seeks that stay inside the valid buffer only move m_iBufferInx and report the
            // logical position without touching the file.
            if (m_bValidDataInBuffer)
            {
                if ((type == 0) && ((pos >= m_iBufferStartinFile) && (pos < (m_iBufferFillCount + m_iBufferStartinFile))))
                {
                    m_iBufferInx = pos - m_iBufferStartinFile;
                    return (m_iBufferInx + m_iBufferStartinFile);
                }
                // A forward relative move must stay below the end of the buffered data; landing
                // exactly on that end falls through to the file pointer.
                if ((type == 1) && (((pos >= 0) && (pos < (m_iBufferFillCount - m_iBufferInx))) || ((pos <= 0) && (pos >= -m_iBufferInx))))
                {
                    m_iBufferInx += pos;
                    return (m_iBufferInx + m_iBufferStartinFile);
                }
                // Relative-to-end seeks are answered from the buffer only when the last fill was
                // short, since only then does the buffer end at the file's end.
                if (((type == 2) && (m_iBufferFillCount != m_iBufferSize)) && ((pos >= 0) && (pos <= m_iBufferFillCount)))
                {
                    m_iBufferInx = m_iBufferFillCount - pos;
                    return (m_iBufferInx + m_iBufferStartinFile);
                }
                // Otherwise the pointer is first moved to the logical position, so relative seeks
                // below count from what the caller has consumed.
                m_file_direct();
            }
            // Only the three Win32 origins 0, 1 and 2 (begin, current, end) are accepted; any
            // other value is an error with result -1.
            switch (type)
            {
                case 0:
                    type = 0;
                    break;

                case 1:
                    type = 1;
                    break;

                case 2:
                    type = 2;
                    break;

                default:
                    m_set_err(0x271a, Module.ERRMSG_FILE_ERROR);
                    return -1;
            }
            // With no high-part pointer, positions are limited to 32 bits and -1 signals failure.
            int newPos = Module.SetFilePointer(m_hFile, pos, (int*)null, type);
            if (newPos == -1)
            {
                m_set_err(0x271a, Module.ERRMSG_FILE_ERROR);
            }
            return newPos;
        }

        public unsafe int Tell()
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            // With valid buffered data, the logical position is computed without a system call.
            if (m_bValidDataInBuffer)
            {
                return (m_iBufferInx + m_iBufferStartinFile);
            }
            int pos = Module.SetFilePointer(m_hFile, 0, (int*)null, 1);
            if (pos == -1)
            {
                m_set_err(0x271a, Module.ERRMSG_FILE_ERROR);
            }
            return pos;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool Eof()
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            if (m_bValidDataInBuffer)
            {
                // A short fill holds the file's end, so the end is reached exactly when the index
                // passes the buffered data.
                if (m_iBufferFillCount != m_iBufferSize)
                {
                    return (m_iBufferInx >= m_iBufferFillCount);
                }
                if (m_iBufferInx < m_iBufferFillCount)
                {
                    return false;
                }
                // A full buffer that has been consumed may be followed by more data, so the
                // pointer is synced and the file size is checked.
                m_file_direct();
            }
            // Finds the end by seeking there, then restores the position, so the pointer ends up
            // where it started.
            int currentPos = Module.SetFilePointer(m_hFile, 0, (int*)null, 1);
            int endPos = Module.SetFilePointer(m_hFile, 0, (int*)null, 2);
            Module.SetFilePointer(m_hFile, currentPos, (int*)null, 0);
            return (currentPos >= endPos);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool Bof()
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            // The start counts as reached when the logical position is 0 or less.
            return (!m_bValidDataInBuffer ? (Module.SetFilePointer(m_hFile, 0, (int*)null, 1) <= 0) : ((m_iBufferStartinFile + m_iBufferInx) <= 0));
        }

        public unsafe void Delete(gtString path, sbyte* file)
        {
            gtString str = new gtString(file);
            Delete(path, str);
            if ((str != null) && !Environment.HasShutdownStarted && (str.ReleaseObject() == 0))
            {
                str.__dtor();
            }
        }

        public unsafe void Delete(sbyte* file_path)
        {
            gtString str = (file_path != null) ? new gtString(file_path) : null;
            Delete(str);
            if ((str != null) && !Environment.HasShutdownStarted && (str.ReleaseObject() == 0))
            {
                str.__dtor();
            }
        }

        public void CreateShortcut(gtString strShortcut, gtString strTarget, gtString strArguments, gtString strDescription)
        {
        }

        public unsafe void Delete(gtString file_path)
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            // A null path is reported as the same file error as a failed deletion.
            if ((file_path == null) || !Module.DeleteFile(file_path.NETGetString()))
            {
                m_set_err(0x271a, Module.ERRMSG_FILE_ERROR);
            }
        }

        public void Delete(gtString path, gtString file)
        {
            gtString filePath = m_join(path, file);
            Delete(filePath);
            if ((filePath != null) && !Environment.HasShutdownStarted && (filePath.ReleaseObject() == 0))
            {
                filePath.__dtor();
            }
        }

        public static gtString GetFileFolder(gtString strFilePath)
        {
            return new gtString(System.IO.Path.GetDirectoryName(strFilePath.NETGetString()));
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public static bool Exists(gtString strFilePath)
        {
            // Any failure to open for reading makes this return false, not only a missing file;
            // denied access or another handle's sharing are examples.
            bool file_exists = false;
            gtFile file = new gtFile();
            if (file != null)
            {
                file.Open(strFilePath, InputOutput.omRead);
                if (file.GetErrNum() == 0)
                {
                    file_exists = true;
                }
                if (!Environment.HasShutdownStarted && (file.ReleaseObject() == 0))
                {
                    file.__dtor();
                }
            }
            return file_exists;
        }

        public static gtString GetFileExtension(gtString strFilePath)
        {
            return GetFileExtension(strFilePath, false);
        }

        public static gtString GetFileExtension(gtString strFilePath, [MarshalAs(UnmanagedType.U1)] bool bWithDot)
        {
            string extension = System.IO.Path.GetExtension(strFilePath.NETGetString());
            // Path.GetExtension returns the dot, as in ".txt", which is dropped to give "txt"
            // unless bWithDot; a path without an extension gives an empty string either way.
            return new gtString((bWithDot || (extension.Length == 0)) ? extension : extension.Substring(1));
        }

        public static gtString GetTempFileName()
        {
            // Path.GetTempFileName creates an empty file on disk and returns its full path.
            return new gtString(System.IO.Path.GetTempFileName());
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public static bool Rename(gtString strSrcPath, gtString strDstPath)
        {
            bool file_moved = true;
            try
            {
                // File.Move throws when the destination already exists or the source is missing;
                // every exception becomes false.
                System.IO.File.Move(strSrcPath.NETGetString(), strDstPath.NETGetString());
            }
            catch (Exception)
            {
                file_moved = false;
            }
            return file_moved;
        }

        /// <summary>
        /// Makes the operating system pointer equal the logical position, so unbuffered calls see
        /// what callers have consumed. It also drops the buffer so the next read refills from
        /// there.
        /// </summary>
        protected unsafe void m_file_direct()
        {
            if (m_bValidDataInBuffer)
            {
                Module.SetFilePointer(m_hFile, m_iBufferInx + m_iBufferStartinFile, (int*)null, 0);
                m_bValidDataInBuffer = false;
            }
        }

        private static gtString m_join(gtString path, gtString file)
        {
            if (file == null)
            {
                return null;
            }
            // Path.Combine returns file alone when file is already rooted; a null path also leaves
            // file as given.
            return new gtString((path != null) ? System.IO.Path.Combine(path.NETGetString(), file.NETGetString()) : file.NETGetString());
        }

        private unsafe void m_init()
        {
            m_hFile = 0;
            m_iBufferSize = 0;
            m_buffer = null;
            m_iBufferInx = 0;
            m_iBufferFillCount = 0;
            m_iBufferStartinFile = 0;
            m_bValidDataInBuffer = false;
        }

        public void __dtor()
        {
            // Closes the handle, then SetBuffer(0) frees the buffer memory.
            GC.SuppressFinalize(this);
            Close();
            SetBuffer(0);
        }
    }

    /// <summary>
    /// The modes of gtFile.Open.
    /// </summary>
    internal static class InputOutput
    {
        public const short omRead = 1;
        public const short omWrite = 2;
    }
}
