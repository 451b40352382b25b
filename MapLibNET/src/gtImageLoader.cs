/*
 * Loads bitmaps, reads image info and tests whether files are images, choosing a decoder through a
 * shared gtImageCodecManager when the caller gives none. Path overloads open a temporary gtFile
 * and pass it on, and rectangle overloads wrap their coordinates in a temporary gtWindow, so every
 * load ends in Load(gtFile, gtWindow, gtImageDecoder) and every info query in
 * GetImageInfo(gtFile). Public calls clear this object's error first, and errors from the manager
 * and the decoder are copied in with m_copy_err so callers read them here. Objects created or
 * found during a call are released before it returns, and any whose count falls to zero is
 * destroyed.
 */
using System.Runtime.InteropServices;
using System.Security;

namespace MapLibNET
{
    internal partial class gtImageLoader : gtObject
    {
        /// <summary>
        /// Must be non-null before any load without a decoder, any info query or any filter call,
        /// since those dereference it.
        /// </summary>
        private gtImageCodecManager m_codecManager;

        /// <summary>
        /// Shares the given manager by taking a reference; a null manager is stored as it is.
        /// </summary>
        public gtImageLoader(gtImageCodecManager codecManager)
        {
            bool constructed = false;
            try
            {
                if (codecManager != null)
                {
                    codecManager.AddReference();
                }
                m_codecManager = codecManager;
                constructed = true;
            }
            finally
            {
                // constructed is set last, so __dtor runs only when the try body threw.
                if (!constructed)
                {
                    __dtor();
                }
            }
        }

        /// <summary>
        /// Builds a private manager holding the built-in codecs.
        /// </summary>
        public gtImageLoader()
        {
            bool constructed = false;
            try
            {
                gtImageCodecManager codecManager = new gtImageCodecManager();
                if (codecManager != null)
                {
                    // The reference is added before the creation reference is dropped, so the
                    // count never reaches zero and the manager survives with this loader as its
                    // only owner.
                    codecManager.AddReference();
                }
                m_codecManager = codecManager;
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

        /// <summary>
        /// The path overloads open a temporary file, pass it to the file overload and release it,
        /// so the returned bitmap must not depend on the file staying open.
        /// </summary>
        public unsafe gtBitmap Load(sbyte* szPath, gtWindow window, gtImageDecoder decoder)
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            gtFile file = new gtFile(szPath);
            // A file that failed to open is still passed on; when no decoder is given, the
            // manager's search sees the file error and this loader returns null with that error.
            gtBitmap bitmap = Load(file, window, decoder);
            // Released only after the load has returned, since the decoder reads from the file;
            // during runtime shutdown it is left to finalization.
            if (file != null && !System.Environment.HasShutdownStarted && file.ReleaseObject() == 0)
            {
                file.__dtor();
            }
            return bitmap;
        }

        public gtBitmap Load(gtString strPath, gtWindow window, gtImageDecoder decoder)
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            gtFile file = new gtFile(strPath);
            gtBitmap bitmap = Load(file, window, decoder);
            if (file != null && !System.Environment.HasShutdownStarted && file.ReleaseObject() == 0)
            {
                file.__dtor();
            }
            return bitmap;
        }

        /// <summary>
        /// The rectangle is wrapped in a temporary window that is released after the load, so the
        /// window must not outlive this call.
        /// </summary>
        public unsafe gtBitmap Load(sbyte* szPath, int x0, int y0, int width, int height)
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            gtWindow window = new gtWindow(x0, y0, width, height);
            gtBitmap bitmap = Load(szPath, window);
            // Released whether or not the load succeeded.
            if (window != null && !System.Environment.HasShutdownStarted && window.ReleaseObject() == 0)
            {
                window.__dtor();
            }
            return bitmap;
        }

        public unsafe gtBitmap Load(sbyte* szPath, gtWindow window)
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            gtFile file = new gtFile(szPath);
            gtBitmap bitmap = Load(file, window);
            if (file != null && !System.Environment.HasShutdownStarted && file.ReleaseObject() == 0)
            {
                file.__dtor();
            }
            return bitmap;
        }

        /// <summary>
        /// Loads through decoder, or through the first registered decoder that accepts the file
        /// (one that can load a part when a window is given) when decoder is null. The window asks
        /// for that part of the image only.
        /// </summary>
        public gtBitmap Load(gtFile hFile, gtWindow window, gtImageDecoder decoder)
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            // A caller's decoder gets an extra reference so that the single release at the end
            // balances both paths; a decoder found by the manager already comes with a reference
            // for this caller.
            if (decoder != null)
            {
                decoder.AddReference();
            }
            else
            {
                if (window != null)
                {
                    // Only decoders whose codec info reports partial loading are considered, and
                    // each must still accept the file. With decoder A (no partial support)
                    // registered before B (partial support), a windowed load of a file both accept
                    // uses B, while a plain load uses A.
                    gtMatchPartial predicate = new gtMatchPartial();
                    decoder = m_codecManager.FindDecoder(hFile, predicate);
                    // The manager does not keep the predicate, so it is released as soon as the
                    // search ends.
                    if (!System.Environment.HasShutdownStarted && predicate.ReleaseObject() == 0)
                    {
                        predicate.DestroyMatchPartial();
                    }
                }
                else
                {
                    // Without a window every registered decoder is tried in registration order,
                    // and the first to accept the file wins.
                    decoder = m_codecManager.FindDecoder(hFile);
                }
                // A non-zero error means the file did not open or no decoder accepted it; decoder
                // is then null and holds no reference, so returning here leaves nothing to
                // release.
                if (m_copy_err(m_codecManager) != 0)
                {
                    return null;
                }
            }
            // With a window the decoder is asked for that region only; otherwise it decodes the
            // whole image.
            gtBitmap bitmap = (window != null) ? decoder.Load(hFile, window) : decoder.Load(hFile);
            // The bitmap is returned as it is, alongside whatever error the decoder left, so
            // callers check both.
            m_copy_err(decoder);
            // Balances the reference taken above or handed back by the manager.
            if (!System.Environment.HasShutdownStarted && decoder.ReleaseObject() == 0)
            {
                decoder.__dtor();
            }
            return bitmap;
        }

        /// <summary>
        /// Shorthand overloads: a null window means the whole image and a null decoder means a
        /// search.
        /// </summary>
        public gtBitmap Load(gtFile hFile, gtWindow window)
        {
            return Load(hFile, window, null);
        }

        public gtBitmap Load(gtFile hFile, gtImageDecoder decoder)
        {
            return Load(hFile, null, decoder);
        }

        public gtBitmap Load(gtFile hFile)
        {
            return Load(hFile, null, null);
        }

        /// <summary>
        /// Size, depth and palette of the image in the file, from the first decoder that accepts
        /// it; null with error 10011 when none does.
        /// </summary>
        public gtImageInfo GetImageInfo(gtFile hFile)
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            // Searches with match-all, so a decoder that cannot load partially still qualifies
            // here.
            gtImageDecoder decoder = m_codecManager.FindDecoder(hFile);
            if (m_copy_err(m_codecManager) != 0)
            {
                return null;
            }
            // The info comes from the decoder that accepted the file; copying its error makes a
            // failed read visible on this loader.
            gtImageInfo info = decoder.GetImageInfo(hFile);
            m_copy_err(decoder);
            if (!System.Environment.HasShutdownStarted && decoder.ReleaseObject() == 0)
            {
                decoder.__dtor();
            }
            return info;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsImage(gtFile hFile)
        {
            // Relies on GetImageInfo returning null on a failed search; an unopened file or one no
            // decoder accepts gives false, with the manager's error copied onto this loader.
            gtImageInfo info = GetImageInfo(hFile);
            bool isImage = info != null;
            // Only the presence of the info matters, so it is released straight away.
            if (info != null && !System.Environment.HasShutdownStarted && info.ReleaseObject() == 0)
            {
                info.__dtor();
            }
            return isImage;
        }

        /// <summary>
        /// For example, Load(path, 10, 20, 100, 50) builds a window from those four values and goes
        /// through the windowed path, so only a decoder that can load partially is used.
        /// </summary>
        public gtBitmap Load(gtString strPath, int x0, int y0, int width, int height)
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            gtWindow window = new gtWindow(x0, y0, width, height);
            gtBitmap bitmap = Load(strPath, window);
            if (window != null && !System.Environment.HasShutdownStarted && window.ReleaseObject() == 0)
            {
                window.__dtor();
            }
            return bitmap;
        }

        public gtBitmap Load(gtString strPath, gtWindow window)
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            gtFile file = new gtFile(strPath);
            gtBitmap bitmap = Load(file, window);
            if (file != null && !System.Environment.HasShutdownStarted && file.ReleaseObject() == 0)
            {
                file.__dtor();
            }
            return bitmap;
        }

        public gtBitmap Load(gtFile hFile, int x0, int y0, int width, int height)
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            // The window is handed to Load(gtFile, gtWindow), which searches for a partial-capable
            // decoder.
            gtWindow window = new gtWindow(x0, y0, width, height);
            gtBitmap bitmap = Load(hFile, window);
            if (window != null && !System.Environment.HasShutdownStarted && window.ReleaseObject() == 0)
            {
                window.__dtor();
            }
            return bitmap;
        }

        public unsafe gtBitmap Load(sbyte* szPath, gtImageDecoder decoder)
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            // With a decoder given, no search is made and the outcome rests on that decoder alone.
            gtFile file = new gtFile(szPath);
            gtBitmap bitmap = Load(file, decoder);
            if (file != null && !System.Environment.HasShutdownStarted && file.ReleaseObject() == 0)
            {
                file.__dtor();
            }
            return bitmap;
        }

        public gtBitmap Load(gtString strPath, gtImageDecoder decoder)
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            gtFile file = new gtFile(strPath);
            gtBitmap bitmap = Load(file, decoder);
            if (file != null && !System.Environment.HasShutdownStarted && file.ReleaseObject() == 0)
            {
                file.__dtor();
            }
            return bitmap;
        }

        public unsafe gtBitmap Load(sbyte* szPath)
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            // No window and no decoder: the first registered decoder that accepts the file is
            // used.
            gtFile file = new gtFile(szPath);
            gtBitmap bitmap = Load(file);
            if (file != null && !System.Environment.HasShutdownStarted && file.ReleaseObject() == 0)
            {
                file.__dtor();
            }
            return bitmap;
        }

        public gtBitmap Load(gtString strPath)
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            gtFile file = new gtFile(strPath);
            gtBitmap bitmap = Load(file);
            if (file != null && !System.Environment.HasShutdownStarted && file.ReleaseObject() == 0)
            {
                file.__dtor();
            }
            return bitmap;
        }

        public unsafe gtImageInfo GetImageInfo(sbyte* szPath)
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            gtFile file = new gtFile(szPath);
            // The info is returned after the temporary file is released, so it must not depend on
            // that file staying open.
            gtImageInfo info = GetImageInfo(file);
            if (file != null && !System.Environment.HasShutdownStarted && file.ReleaseObject() == 0)
            {
                file.__dtor();
            }
            return info;
        }

        public gtImageInfo GetImageInfo(gtString strPath)
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            gtFile file = new gtFile(strPath);
            gtImageInfo info = GetImageInfo(file);
            if (file != null && !System.Environment.HasShutdownStarted && file.ReleaseObject() == 0)
            {
                file.__dtor();
            }
            return info;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool IsImage(sbyte* szPath)
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            gtFile file = new gtFile(szPath);
            // A path that does not open yields false, because the search inside GetImageInfo fails
            // on the file error.
            bool isImage = IsImage(file);
            if (file != null && !System.Environment.HasShutdownStarted && file.ReleaseObject() == 0)
            {
                file.__dtor();
            }
            return isImage;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsImage(gtString strPath)
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            gtFile file = new gtFile(strPath);
            bool isImage = IsImage(file);
            if (file != null && !System.Environment.HasShutdownStarted && file.ReleaseObject() == 0)
            {
                file.__dtor();
            }
            return isImage;
        }

        /// <summary>
        /// Filter for open dialogs, with an "all files" entry added.
        /// </summary>
        public gtString GetFilterString()
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            // The manager builds the string from its current decoders, so codecs registered later
            // appear in later calls.
            gtString filterString = m_codecManager.GetLoadFilterString(true);
            // Copies the manager's error state into this loader so that callers see failures
            // through this object.
            m_copy_err(m_codecManager);
            return filterString;
        }

        public gtString GetFilterString([MarshalAs(UnmanagedType.U1)] bool appendAllFiles)
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            // With appendAllFiles false and no decoders registered, the result is an empty string.
            gtString filterString = m_codecManager.GetLoadFilterString(appendAllFiles);
            m_copy_err(m_codecManager);
            return filterString;
        }

        /// <summary>
        /// The caller gets an added reference and must release it.
        /// </summary>
        public gtImageCodecManager GetCodecManager()
        {
            gtImageCodecManager codecManager = m_codecManager;
            if (codecManager != null)
            {
                codecManager.AddReference();
            }
            // Returns the same object that was just referenced, so the caller holds one reference
            // to release; a null manager stays null.
            return m_codecManager;
        }

        /// <summary>
        /// The new manager gets its reference before the old one is released, so passing the
        /// current manager again cannot destroy it.
        /// </summary>
        public void SetCodecManager(gtImageCodecManager codecManager)
        {
            if (codecManager != null)
            {
                codecManager.AddReference();
            }
            // During runtime shutdown the old manager is not released and is left to finalization.
            if (m_codecManager != null && !System.Environment.HasShutdownStarted)
            {
                // Destroyed only when this loader held the last reference; otherwise other holders
                // such as a gtImageIO or a gtImageSaver keep it alive.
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
            // A null argument is accepted and leaves the loader without a manager until one is set
            // again.
            m_codecManager = codecManager;
        }

        public void DestroyImageLoader()
        {
            // Only tells the garbage collector not to finalize this object.
            System.GC.SuppressFinalize(this);
        }
    }
}
