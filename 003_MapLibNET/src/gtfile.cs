namespace MapLibNET
{
    using System;
    using System.Runtime.InteropServices;

    internal partial class gtFile : gtObject
    {
        protected int m_hFile;

        private int m_iBufferSize;

        private unsafe sbyte* m_buffer;

        private int m_iBufferInx;

        private int m_iBufferFillCount;

        private int m_iBufferStartinFile;

        private bool m_bValidDataInBuffer;

        public unsafe void SetBuffer(int size)
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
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
                    sbyte* numPtr = (sbyte*)Module.@new((uint)size);
                    m_buffer = numPtr;
                    if (m_buffer == null)
                    {
                        m_iBufferSize = 0;
                        m_set_err(0x271c, Module.ERRMSG_OUT_OF_MEMORY);
                    }
                }
                m_bValidDataInBuffer = false;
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
            if (m_bValidDataInBuffer)
            {
                if ((type == 0) && ((pos >= m_iBufferStartinFile) && (pos < (m_iBufferFillCount + m_iBufferStartinFile))))
                {
                    m_iBufferInx = pos - m_iBufferStartinFile;
                    return (m_iBufferInx + m_iBufferStartinFile);
                }
                if ((type == 1) && (((pos >= 0) && (pos < (m_iBufferFillCount - m_iBufferInx))) || ((pos <= 0) && (pos >= -m_iBufferInx))))
                {
                    m_iBufferInx += pos;
                    return (m_iBufferInx + m_iBufferStartinFile);
                }
                if (((type == 2) && (m_iBufferFillCount != m_iBufferSize)) && ((pos >= 0) && (pos <= m_iBufferFillCount)))
                {
                    m_iBufferInx = m_iBufferFillCount - pos;
                    return (m_iBufferInx + m_iBufferStartinFile);
                }
                m_file_direct();
            }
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
                if (m_iBufferFillCount != m_iBufferSize)
                {
                    return (m_iBufferInx >= m_iBufferFillCount);
                }
                if (m_iBufferInx < m_iBufferFillCount)
                {
                    return false;
                }
                m_file_direct();
            }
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

        public static gtString GetFileFolder(gtString strFilePath)
        {
            gtString str = new gtString(System.IO.Path.GetDirectoryName(strFilePath.NETGetString()));
            return str;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public static bool Exists(gtString strFilePath)
        {
            bool flag = false;
            gtFile file = new gtFile();
            if (file != null)
            {
                file.Open(strFilePath, 1);
                if (file.GetErrNum() == 0)
                {
                    flag = true;
                }
                if (!Environment.HasShutdownStarted && (file.ReleaseObject() == 0))
                {
                    file.__dtor();
                }
            }
            return flag;
        }

        public static gtString GetFileExtension(gtString strFilePath)
        {
            return GetFileExtension(strFilePath, false);
        }

        public static gtString GetTempFileName()
        {
            gtString str = new gtString(System.IO.Path.GetTempFileName());
            return str;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public static bool Rename(gtString strSrcPath, gtString strDstPath)
        {
            bool flag = true;
            try
            {
                System.IO.File.Move(strSrcPath.NETGetString(), strDstPath.NETGetString());
            }
            catch (Exception)
            {
                flag = false;
            }
            return flag;
        }

        protected unsafe void m_file_direct()
        {
            if (m_bValidDataInBuffer)
            {
                Module.SetFilePointer(m_hFile, m_iBufferInx + m_iBufferStartinFile, (int*)null, 0);
                m_bValidDataInBuffer = false;
            }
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
            GC.SuppressFinalize(this);
            this.Finalize();
        }
    }
}
