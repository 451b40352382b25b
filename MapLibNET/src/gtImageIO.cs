/*
 * Forwards image loading, info queries, image checks and saving to one gtImageLoader and one
 * gtImageSaver that share a single gtImageCodecManager, which this object also holds. Load,
 * GetImageInfo, IsImage and the load filter go to the loader; Save and the save filter go to the
 * saver. Both constructors and SetCodecManager keep all three holders on the same manager, each
 * with its own reference. The loader and saver are created in the constructors and this class
 * never reassigns them, so every forwarding call uses them without checks.
 */
using System.Runtime.InteropServices;
using System.Security;

namespace MapLibNET
{
    /// <summary>
    /// Joins one loader and one saver over a shared codec manager, so registering a codec affects
    /// both loading and saving.
    /// </summary>
    internal class gtImageIO : gtObject
    {
        /// <summary>
        /// Held under this object's own reference; GetCodecManager hands out another and
        /// SetCodecManager swaps it.
        /// </summary>
        private gtImageCodecManager m_codecManager;
        private gtImageLoader m_ImageLoader;
        private gtImageSaver m_ImageSaver;

        public gtImageIO(gtImageCodecManager codecManager)
        {
            bool constructed = false;
            try
            {
                // This field takes its own reference, as the loader and the saver do, since
                // SetCodecManager releases one for it.
                if (codecManager != null)
                {
                    codecManager.AddReference();
                }
                m_codecManager = codecManager;
                // The loader and saver each add their own reference, so a manager passed in ends
                // up with three references more than the caller gave.
                m_ImageLoader = new gtImageLoader(codecManager);
                m_ImageSaver = new gtImageSaver(codecManager);
                constructed = true;
            }
            finally
            {
                // constructed is set only after the last step, so any exception in the try body
                // reaches __dtor here before it propagates.
                if (!constructed)
                {
                    __dtor();
                }
            }
        }

        public gtImageIO()
        {
            bool constructed = false;
            try
            {
                // The manager's creation reference is not released here.
                gtImageCodecManager codecManager = new gtImageCodecManager();
                m_codecManager = codecManager;
                m_ImageLoader = new gtImageLoader(codecManager);
                // m_codecManager is the same object as codecManager here, so the loader and saver
                // share the manager just built.
                m_ImageSaver = new gtImageSaver(m_codecManager);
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
        /// Every Load, GetImageInfo and IsImage call goes to the loader, and every Save goes to the
        /// saver.
        /// </summary>
        public unsafe gtBitmap Load(sbyte* szPath, gtWindow window, gtImageDecoder decoder)
        {
            // Like every forwarder below, this leaves errors on the loader or saver; this class
            // copies none back, so m_err_num here does not reflect a failed load or save.
            return m_ImageLoader.Load(szPath, window, decoder);
        }

        public gtBitmap Load(gtString strPath, gtWindow window, gtImageDecoder decoder)
        {
            return m_ImageLoader.Load(strPath, window, decoder);
        }

        public gtBitmap Load(gtFile hFile, gtWindow window, gtImageDecoder decoder)
        {
            return m_ImageLoader.Load(hFile, window, decoder);
        }

        /// <summary>
        /// The four integers become a temporary window inside the loader, so only decoders that can
        /// load partially are tried.
        /// </summary>
        public unsafe gtBitmap Load(sbyte* szPath, int x0, int y0, int width, int height)
        {
            return m_ImageLoader.Load(szPath, x0, y0, width, height);
        }

        public unsafe gtBitmap Load(sbyte* szPath, gtWindow window)
        {
            return m_ImageLoader.Load(szPath, window);
        }

        public gtBitmap Load(gtString strPath, int x0, int y0, int width, int height)
        {
            return m_ImageLoader.Load(strPath, x0, y0, width, height);
        }

        public gtBitmap Load(gtString strPath, gtWindow window)
        {
            return m_ImageLoader.Load(strPath, window);
        }

        public gtBitmap Load(gtFile hFile, int x0, int y0, int width, int height)
        {
            return m_ImageLoader.Load(hFile, x0, y0, width, height);
        }

        public gtBitmap Load(gtFile hFile, gtWindow window)
        {
            return m_ImageLoader.Load(hFile, window);
        }

        public unsafe gtBitmap Load(sbyte* szPath, gtImageDecoder decoder)
        {
            return m_ImageLoader.Load(szPath, decoder);
        }

        public gtBitmap Load(gtString strPath, gtImageDecoder decoder)
        {
            return m_ImageLoader.Load(strPath, decoder);
        }

        public gtBitmap Load(gtFile hFile, gtImageDecoder decoder)
        {
            return m_ImageLoader.Load(hFile, decoder);
        }

        public unsafe gtBitmap Load(sbyte* szPath)
        {
            return m_ImageLoader.Load(szPath);
        }

        public gtBitmap Load(gtString strPath)
        {
            return m_ImageLoader.Load(strPath);
        }

        public gtBitmap Load(gtFile hFile)
        {
            return m_ImageLoader.Load(hFile);
        }

        /// <summary>
        /// With an explicit encoder no lookup is made; the saver opens the path for writing.
        /// </summary>
        public unsafe void Save(gtBitmap image, sbyte* szPath, gtImageEncoder encoder)
        {
            m_ImageSaver.Save(image, szPath, encoder);
        }

        public void Save(gtBitmap image, gtString strPath, gtImageEncoder encoder)
        {
            m_ImageSaver.Save(image, strPath, encoder);
        }

        public void Save(gtBitmap image, gtFile hFile, gtImageEncoder encoder)
        {
            m_ImageSaver.Save(image, hFile, encoder);
        }

        /// <summary>
        /// Without an encoder the saver picks one from the path's extension and saves only when
        /// that lookup left no error.
        /// </summary>
        public unsafe void Save(gtBitmap image, sbyte* szPath)
        {
            m_ImageSaver.Save(image, szPath);
        }

        public void Save(gtBitmap image, gtString strPath)
        {
            m_ImageSaver.Save(image, strPath);
        }

        /// <summary>
        /// The extension selects the encoder, while the already opened file receives the data.
        /// </summary>
        public unsafe void Save(gtBitmap image, gtFile hFile, sbyte* @extension)
        {
            m_ImageSaver.Save(image, hFile, @extension);
        }

        public unsafe gtImageInfo GetImageInfo(sbyte* szPath)
        {
            return m_ImageLoader.GetImageInfo(szPath);
        }

        public gtImageInfo GetImageInfo(gtString strPath)
        {
            return m_ImageLoader.GetImageInfo(strPath);
        }

        public gtImageInfo GetImageInfo(gtFile hFile)
        {
            return m_ImageLoader.GetImageInfo(hFile);
        }

        /// <summary>
        /// True when the loader can read image info from the path, that is, when some registered
        /// decoder accepts the file.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool IsImage(sbyte* szPath)
        {
            return m_ImageLoader.IsImage(szPath);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsImage(gtString strPath)
        {
            return m_ImageLoader.IsImage(strPath);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsImage(gtFile hFile)
        {
            return m_ImageLoader.IsImage(hFile);
        }

        /// <summary>
        /// Appends the All files entry, as GetLoadFilterString(true) does.
        /// </summary>
        public gtString GetLoadFilterString()
        {
            return m_ImageLoader.GetFilterString(true);
        }

        public gtString GetLoadFilterString([MarshalAs(UnmanagedType.U1)] bool appendAllFiles)
        {
            return m_ImageLoader.GetFilterString(appendAllFiles);
        }

        /// <summary>
        /// Built from the encoders, with no All files entry.
        /// </summary>
        public gtString GetSaveFilterString()
        {
            return m_ImageSaver.GetFilterString();
        }

        public gtImageCodecManager GetCodecManager()
        {
            gtImageCodecManager codecManager = m_codecManager;
            if (codecManager != null)
            {
                codecManager.AddReference();
            }
            // The caller receives an added reference and must release it; a null manager is
            // returned as null.
            return m_codecManager;
        }

        /// <summary>
        /// Changes the manager for this object, the loader and the saver, so all three keep using
        /// the same one.
        /// </summary>
        public void SetCodecManager(gtImageCodecManager codecManager)
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            // Referencing the new manager before releasing the old one keeps it alive when the
            // current manager is passed again.
            if (codecManager != null)
            {
                codecManager.AddReference();
            }
            if (m_codecManager != null && !System.Environment.HasShutdownStarted)
            {
                // Destroyed only when no other holder, such as the loader or the saver, still
                // references it.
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
            // Only after the manager is stored are the loader and the saver pointed at it.
            m_codecManager = codecManager;
            // Each of these takes its own reference and releases its old one, so the old manager
            // is destroyed only after all three holders have let go of it.
            m_ImageLoader.SetCodecManager(codecManager);
            m_ImageSaver.SetCodecManager(m_codecManager);
        }

        public void DestroyImageIO()
        {
            // Only tells the garbage collector not to finalize this object.
            System.GC.SuppressFinalize(this);
        }
    }
}
