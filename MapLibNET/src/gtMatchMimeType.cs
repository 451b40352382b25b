/*
 * Accepts a codec when gtString.Compare of the stored MIME string against the codec's MimeTypes
 * string returns true.
 */
using System.Runtime.InteropServices;
using System.Security;

namespace MapLibNET
{
    internal class gtMatchMimeType : gtCodecPredicate
    {
        private gtString m_strMimeType;

        /// <summary>
        /// Borrows the caller's string: the predicate lives only through the lookup it is made for.
        /// </summary>
        public gtMatchMimeType(gtString strMimeType)
        {
            m_strMimeType = strMimeType;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        protected override bool _Apply(gtCodecInfo info)
        {
            gtString mimeTypes = info.MimeTypes();
            bool matches = m_strMimeType.Compare(mimeTypes);
            // The MimeTypes string comes back with a reference, which is released once the result
            // has been kept.
            if (mimeTypes != null && !System.Environment.HasShutdownStarted && mimeTypes.ReleaseObject() == 0)
            {
                mimeTypes.__dtor();
            }
            return matches;
        }

        public void DestroyMatchMimeType()
        {
            System.GC.SuppressFinalize(this);
        }
    }
}
