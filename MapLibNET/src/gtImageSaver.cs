/*
 * Writes bitmaps to files through image encoders, either passed in or looked up by extension in a
 * shared, reference-counted gtImageCodecManager. The path and extension overloads build the file,
 * string or encoder they need, then pass it on to Save(image, gtFile, encoder). That overload
 * copies the file's or the encoder's error into the saver. Each overload releases the objects it
 * created before returning. A failed encoder lookup skips the save entirely.
 */
using System.Security;

namespace MapLibNET
{
    internal partial class gtImageSaver : gtObject
    {
        /// <summary>
        /// Holds one reference to the manager. SetCodecManager swaps that reference, and
        /// GetCodecManager hands out an extra one.
        /// </summary>
        private gtImageCodecManager m_codecManager;

        public gtImageSaver(gtImageCodecManager codecManager)
        {
            bool constructed = false;
            try
            {
                // The saver shares the caller's manager and takes its own reference, so the caller
                // may release theirs.
                if (codecManager != null)
                {
                    codecManager.AddReference();
                }
                m_codecManager = codecManager;
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    __dtor();
                }
            }
        }

        /// <summary>
        /// Builds a private manager holding the built-in codecs, as the default gtImageLoader
        /// constructor does: the saver is its only owner.
        /// </summary>
        public gtImageSaver()
        {
            bool constructed = false;
            try
            {
                gtImageCodecManager codecManager = new gtImageCodecManager();
                if (codecManager != null)
                {
                    codecManager.AddReference();
                }
                m_codecManager = codecManager;
                // Drops the reference from new, leaving the one taken just above in the field.
                if (codecManager != null && !System.Environment.HasShutdownStarted && codecManager.ReleaseObject() == 0)
                {
                    codecManager.DestroyCodecManager();
                }
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    __dtor();
                }
            }
        }

        public unsafe void Save(gtBitmap image, sbyte* szPath, gtImageEncoder encoder)
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            // Every file this class saves to is opened for writing.
            gtFile file = new gtFile(szPath, InputOutput.omWrite);
            Save(image, file, encoder);
            if (file != null && !System.Environment.HasShutdownStarted && file.ReleaseObject() == 0)
            {
                file.__dtor();
            }
        }

        public void Save(gtBitmap image, gtString strPath, gtImageEncoder encoder)
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            gtFile file = new gtFile(strPath, InputOutput.omWrite);
            Save(image, file, encoder);
            if (file != null && !System.Environment.HasShutdownStarted && file.ReleaseObject() == 0)
            {
                file.__dtor();
            }
        }

        /// <summary>
        /// Writes image through encoder; a file that did not open gives its own error.
        /// </summary>
        public void Save(gtBitmap image, gtFile hFile, gtImageEncoder encoder)
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            if (m_copy_err(hFile) != 0)
            {
                return;
            }
            // Errors from the write land on the encoder and are copied to the saver afterwards.
            encoder.Save(hFile, image);
            m_copy_err(encoder);
        }

        /// <summary>
        /// Picks the encoder by the path's extension and saves only when the lookup left no error.
        /// </summary>
        public void Save(gtBitmap image, gtString strPath)
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            // For example, "out.bmp" is looked up as "*.bmp". If no encoder matches, the manager's
            // error 10011 is copied, and no file is opened or written.
            gtImageEncoder encoder = m_codecManager.GetEncoderByExtension(strPath);
            if (m_copy_err(m_codecManager) == 0)
            {
                Save(image, strPath, encoder);
            }
            // The encoder reference from the lookup is released whether or not the save ran.
            if (encoder != null && !System.Environment.HasShutdownStarted && encoder.ReleaseObject() == 0)
            {
                encoder.__dtor();
            }
        }

        public unsafe void Save(gtBitmap image, gtFile hFile, sbyte* @extension)
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            gtString strExtension = new gtString(@extension);
            gtImageEncoder encoder = m_codecManager.GetEncoderByExtension(strExtension);
            // The extension string is no longer needed once the lookup returns, because the
            // predicate built its own string from it.
            if (strExtension != null && !System.Environment.HasShutdownStarted && strExtension.ReleaseObject() == 0)
            {
                strExtension.__dtor();
            }
            if (m_copy_err(m_codecManager) == 0)
            {
                Save(image, hFile, encoder);
            }
            if (encoder != null && !System.Environment.HasShutdownStarted && encoder.ReleaseObject() == 0)
            {
                encoder.__dtor();
            }
        }

        public unsafe void Save(gtBitmap image, sbyte* szPath)
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            // The path is wrapped so the extension-based overload can choose the encoder.
            gtString strPath = new gtString(szPath);
            Save(image, strPath);
            if (strPath != null && !System.Environment.HasShutdownStarted && strPath.ReleaseObject() == 0)
            {
                strPath.__dtor();
            }
        }

        public gtString GetFilterString()
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            gtString filterString = m_codecManager.GetSaveFilterString();
            // Any error from building the string is copied to the saver.
            m_copy_err(m_codecManager);
            return filterString;
        }

        public gtImageCodecManager GetCodecManager()
        {
            gtImageCodecManager codecManager = m_codecManager;
            if (codecManager != null)
            {
                codecManager.AddReference();
            }
            // Returns the field with an extra reference that the caller owns.
            return m_codecManager;
        }

        public void SetCodecManager(gtImageCodecManager codecManager)
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            // The new reference is taken before the old one is released, which keeps a manager
            // alive when it is passed in while already held.
            if (codecManager != null)
            {
                codecManager.AddReference();
            }
            // During shutdown the old manager is not released, only replaced.
            if (m_codecManager != null && !System.Environment.HasShutdownStarted)
            {
                if (m_codecManager.ReleaseObject() == 0)
                {
                    gtImageCodecManager oldManager = m_codecManager;
                    if (oldManager != null)
                    {
                        oldManager.DestroyCodecManager();
                    }
                }
                m_codecManager = null;
            }
            m_codecManager = codecManager;
        }

        public void DestroyImageSaver()
        {
            System.GC.SuppressFinalize(this);
        }
    }
}
