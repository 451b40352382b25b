/*
 * Keeps two reference-counted codec lists, one of decoders and one of encoders, and answers
 * lookups against them. Each lookup builds a gtCodecPredicate and passes it to m_find. m_find
 * walks a list in registration order and returns the first codec the predicate accepts, or, when a
 * file is given, the first accepted codec that can also load that file. The returned codec keeps a
 * reference the caller must release. The predicates, codec infos and strings made along the way
 * are released before each method returns. m_filter_string walks a list the same way to build the
 * pipe-separated description and extension text.
 */
using System.Security;

namespace MapLibNET
{
    internal partial class gtImageCodecManager : gtObject
    {
        /// <summary>
        /// Decoders in registration order. m_find and m_filter_string walk this list with First and
        /// Next, so an earlier entry wins any lookup.
        /// </summary>
        private gtLinkedList m_listDecoders;
        /// <summary>
        /// Encoders, searched and listed the same way as the decoders.
        /// </summary>
        private gtLinkedList m_listEncoders;

        public gtImageCodecManager()
        {
            // If any step below throws, the finally block runs __dtor on the partly built manager.
            bool constructed = false;
            try
            {
                m_listDecoders = new gtLinkedList();
                m_listEncoders = new gtLinkedList();
                // The GIF decoder is added before the BMP one, so a predicate that accepts both
                // returns the GIF decoder.
                gtPartialGifDecoder gifDecoder = new gtPartialGifDecoder();
                AddDecoder(gifDecoder);
                // AddDecoder has the list take its own reference, so dropping the one from new
                // leaves the list holding the codec. The BMP decoder and encoder below follow the
                // same pattern.
                if (gifDecoder != null && !System.Environment.HasShutdownStarted && gifDecoder.ReleaseObject() == 0)
                {
                    gifDecoder.__dtor();
                }
                gtBmpImageDecoder bmpDecoder = new gtBmpImageDecoder();
                AddDecoder(bmpDecoder);
                if (bmpDecoder != null && !System.Environment.HasShutdownStarted && bmpDecoder.ReleaseObject() == 0)
                {
                    bmpDecoder.DestroyBmpImageDecoder();
                }
                gtBmpImageEncoder bmpEncoder = new gtBmpImageEncoder();
                AddEncoder(bmpEncoder);
                if (bmpEncoder != null && !System.Environment.HasShutdownStarted && bmpEncoder.ReleaseObject() == 0)
                {
                    bmpEncoder.DestroyBmpImageEncoder();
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
        /// The list takes its own reference to the codec.
        /// </summary>
        public void AddDecoder(gtImageDecoder decoder)
        {
            // When an error number is still set from an earlier call, m_clear_err0 runs first, so
            // the error state afterwards reflects only this call. The other lookups open the same
            // way.
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            m_listDecoders.Insert(decoder);
        }

        public void AddEncoder(gtImageEncoder encoder)
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            m_listEncoders.Insert(encoder);
        }

        /// <summary>
        /// The first registered decoder whose codec info the predicate accepts, with a reference for
        /// the caller to release; null with error 10011 when none does.
        /// </summary>
        public gtImageDecoder GetDecoder(gtCodecPredicate predicate)
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            // No file is passed, so m_find tests the predicate alone.
            return (gtImageDecoder)m_find(m_listDecoders, predicate, null);
        }

        public gtImageEncoder GetEncoder(gtCodecPredicate predicate)
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            // Encoders are searched the same way, and a failed search also leaves error 10011.
            return (gtImageEncoder)m_find(m_listEncoders, predicate, null);
        }

        /// <summary>
        /// Like GetDecoder, but the decoder must also accept the file itself; the file is left
        /// where it was. A file that did not open gives its own error.
        /// </summary>
        public gtImageDecoder FindDecoder(gtFile hFile, gtCodecPredicate predicate)
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            // Stops before any search, keeping the file's error.
            if (m_copy_err(hFile) != 0)
            {
                return null;
            }
            return (gtImageDecoder)m_find(m_listDecoders, predicate, hFile);
        }

        /// <summary>
        /// Walks a codec list in registration order for the first codec the predicate accepts and,
        /// when hFile is given, that can load the file.
        /// </summary>
        private unsafe gtObject m_find(gtLinkedList list, gtCodecPredicate predicate, gtFile hFile)
        {
            gtObject codec = list.First();
            while (codec != null)
            {
                gtImageDecoder decoder = codec as gtImageDecoder;
                // Both kinds of codec sit in the list as gtObject, so the info is fetched through
                // whichever type the codec is. Anything that is not a decoder is cast to an
                // encoder.
                gtCodecInfo info = (decoder != null) ? decoder.GetCodecInfo() : ((gtImageEncoder)codec).GetCodecInfo();
                // The answer is kept before the info is released, because the info is not used
                // after this point.
                bool accepted = predicate.Apply(info);
                if (info != null && !System.Environment.HasShutdownStarted && info.ReleaseObject() == 0)
                {
                    info.DestroyCodecInfo();
                }
                // The file check runs only when a file was given and the predicate has already
                // accepted. It goes through decoder, and FindDecoder is the only caller that
                // passes a file, always with the decoder list.
                if (accepted && (hFile == null || decoder.CanLoad(hFile)))
                {
                    // The reference taken by First or Next is not released here; it passes to the
                    // caller.
                    return codec;
                }
                // A rejected codec gives back the reference the walk took on it before the walk
                // moves on.
                if (!System.Environment.HasShutdownStarted && codec.ReleaseObject() == 0)
                {
                    codec.__dtor();
                }
                codec = list.Next();
            }
            // Reached when every codec was rejected or the list is empty.
            m_set_err(10011, Module.ERRMSG_INVALID_IMAGE_FORMAT);
            return null;
        }

        /// <summary>
        /// As GetSaveFilterString for the decoders, with "All files|*.*" after them when
        /// appendAllFiles is set.
        /// </summary>
        public gtString GetLoadFilterString(bool appendAllFiles)
        {
            return m_filter_string(m_listDecoders, appendAllFiles);
        }

        public int GetNumDecoders()
        {
            // Unlike the lookups, the counts leave the error state alone.
            return m_listDecoders.Count();
        }

        public int GetNumEncoders()
        {
            return m_listEncoders.Count();
        }

        public gtLinkedList GetAllDecoders()
        {
            gtLinkedList decoders = m_listDecoders;
            if (decoders != null)
            {
                // Hands out the manager's own list object, not a copy, with an added reference for
                // the caller to release. Changes made through it reach the manager.
                decoders.AddReference();
            }
            return m_listDecoders;
        }

        public gtLinkedList GetAllEncoders()
        {
            gtLinkedList encoders = m_listEncoders;
            // Same as GetAllDecoders, for the encoder list.
            if (encoders != null)
            {
                encoders.AddReference();
            }
            return m_listEncoders;
        }

        public gtImageDecoder GetDecoderByName(gtString strName)
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            // gtMatchName borrows strName, which the caller still holds for the whole lookup.
            gtMatchName predicate = new gtMatchName(strName);
            gtImageDecoder decoder = GetDecoder(predicate);
            // Only the predicate is released here. The decoder keeps the reference GetDecoder gave
            // it, which now belongs to the caller.
            if (predicate != null && !System.Environment.HasShutdownStarted && predicate.ReleaseObject() == 0)
            {
                predicate.DestroyMatchName();
            }
            return decoder;
        }

        public gtImageDecoder GetDecoderByExtension(gtString strPathOrExtension)
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            // A path such as "photo.BMP" works here as well as "bmp", because the predicate keeps
            // only the lower-cased text after the last dot.
            gtMatchExtension predicate = new gtMatchExtension(strPathOrExtension);
            gtImageDecoder decoder = GetDecoder(predicate);
            if (predicate != null && !System.Environment.HasShutdownStarted && predicate.ReleaseObject() == 0)
            {
                predicate.DestroyMatchExtension();
            }
            return decoder;
        }

        public gtImageDecoder GetDecoderByMimeType(gtString strMimeType)
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            // The stored MIME string is tested against each codec's whole MimeTypes string through
            // gtString.Compare.
            gtMatchMimeType predicate = new gtMatchMimeType(strMimeType);
            gtImageDecoder decoder = GetDecoder(predicate);
            if (predicate != null && !System.Environment.HasShutdownStarted && predicate.ReleaseObject() == 0)
            {
                predicate.DestroyMatchMimeType();
            }
            return decoder;
        }

        /// <summary>
        /// The encoder lookups mirror the decoder ones above. A failed search leaves error 10011
        /// from m_find.
        /// </summary>
        public gtImageEncoder GetEncoderByName(gtString strName)
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            gtMatchName predicate = new gtMatchName(strName);
            gtImageEncoder encoder = GetEncoder(predicate);
            if (predicate != null && !System.Environment.HasShutdownStarted && predicate.ReleaseObject() == 0)
            {
                predicate.DestroyMatchName();
            }
            return encoder;
        }

        public gtImageEncoder GetEncoderByExtension(gtString strPathOrExtension)
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            gtMatchExtension predicate = new gtMatchExtension(strPathOrExtension);
            gtImageEncoder encoder = GetEncoder(predicate);
            if (predicate != null && !System.Environment.HasShutdownStarted && predicate.ReleaseObject() == 0)
            {
                predicate.DestroyMatchExtension();
            }
            return encoder;
        }

        public gtImageEncoder GetEncoderByMimeType(gtString strMimeType)
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            gtMatchMimeType predicate = new gtMatchMimeType(strMimeType);
            gtImageEncoder encoder = GetEncoder(predicate);
            if (predicate != null && !System.Environment.HasShutdownStarted && predicate.ReleaseObject() == 0)
            {
                predicate.DestroyMatchMimeType();
            }
            return encoder;
        }

        public unsafe gtImageDecoder FindDecoder(sbyte* szPath)
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            // The file exists only for this search and is released afterwards, so the caller gets
            // a decoder but no open file.
            gtFile file = new gtFile(szPath);
            gtImageDecoder decoder = FindDecoder(file);
            if (file != null && !System.Environment.HasShutdownStarted && file.ReleaseObject() == 0)
            {
                file.__dtor();
            }
            return decoder;
        }

        public gtImageDecoder FindDecoder(gtString strPath)
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            gtFile file = new gtFile(strPath);
            gtImageDecoder decoder = FindDecoder(file);
            if (file != null && !System.Environment.HasShutdownStarted && file.ReleaseObject() == 0)
            {
                file.__dtor();
            }
            return decoder;
        }

        public gtImageDecoder FindDecoder(gtFile hFile)
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            // gtMatchAll accepts every codec, so the decoder whose CanLoad first returns true for
            // the file is the one chosen.
            gtMatchAll predicate = new gtMatchAll();
            gtImageDecoder decoder = FindDecoder(hFile, predicate);
            if (predicate != null && !System.Environment.HasShutdownStarted && predicate.ReleaseObject() == 0)
            {
                predicate.DestroyMatchAll();
            }
            return decoder;
        }

        public gtString GetLoadFilterString()
        {
            // By default the load filter ends with the all-files pair.
            return GetLoadFilterString(true);
        }

        public gtString GetSaveFilterString()
        {
            // Save filters never get the all-files pair.
            return m_filter_string(m_listEncoders, false);
        }

        private gtString m_filter_string(gtLinkedList list, bool appendAllFiles)
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            gtStringBuffer buffer = new gtStringBuffer();
            // A counter of Count minus one puts a separator after every pair except the last. With
            // no codecs the result is empty.
            int remaining = list.Count() - 1;
            // Each pass appends "description|extensions" for one codec.
            gtObject codec = list.First();
            while (codec != null)
            {
                gtImageDecoder decoder = codec as gtImageDecoder;
                gtCodecInfo info = (decoder != null) ? decoder.GetCodecInfo() : ((gtImageEncoder)codec).GetCodecInfo();
                // Both strings come back with references, which are released after they are
                // appended.
                gtString description = info.Description();
                gtString extensions = info.Extensions();
                buffer.Append(description);
                buffer.Append((sbyte)'|');
                buffer.Append(extensions);
                // With two codecs, remaining starts at 1. The first pass sees 1, appends '|' and
                // drops to 0. The second pass sees 0 and appends nothing. With infos "D1","*.a"
                // and "D2","*.b", this gives "D1|*.a|D2|*.b".
                if (remaining-- > 0)
                {
                    buffer.Append((sbyte)'|');
                }
                if (extensions != null && !System.Environment.HasShutdownStarted && extensions.ReleaseObject() == 0)
                {
                    extensions.__dtor();
                }
                if (description != null && !System.Environment.HasShutdownStarted && description.ReleaseObject() == 0)
                {
                    description.__dtor();
                }
                if (info != null && !System.Environment.HasShutdownStarted && info.ReleaseObject() == 0)
                {
                    info.DestroyCodecInfo();
                }
                // Each codec comes back from First or Next with a reference taken, so it is
                // released on every pass.
                if (!System.Environment.HasShutdownStarted && codec.ReleaseObject() == 0)
                {
                    codec.__dtor();
                }
                codec = list.Next();
            }
            if (appendAllFiles)
            {
                // The leading '|' is added only when codec pairs come before it. An empty list
                // gives just "All files|*.*".
                gtString allFiles = new gtString(buffer.GetLength() > 0 ? "|All files|*.*" : "All files|*.*");
                buffer.Append(allFiles);
                if (!System.Environment.HasShutdownStarted && allFiles.ReleaseObject() == 0)
                {
                    allFiles.__dtor();
                }
            }
            // The string is taken from the buffer before the buffer is released.
            gtString filterString = buffer.GetString();
            if (buffer != null && !System.Environment.HasShutdownStarted && buffer.ReleaseObject() == 0)
            {
                buffer.__dtor();
            }
            return filterString;
        }

        /// <summary>
        /// This only suppresses finalization; the codec lists are not released here.
        /// </summary>
        public void DestroyCodecManager()
        {
            System.GC.SuppressFinalize(this);
        }
    }
}
