using System.Runtime.InteropServices;
using System.Security;

namespace MapLibNET
{
    /// <summary>
    /// Matches against the codec's extensions string, which may list more than one extension, using
    /// the stored extension.
    /// </summary>
    internal class gtMatchExtension : gtCodecPredicate
    {
        private gtString m_strExtension;

        /// <summary>
        /// Keeps the extension as the codecs list it, "*.bmp": a path gives the text after its last
        /// dot, and "C:\MAP.BMP", "bmp" and ".bmp" all give "*.bmp".
        /// </summary>
        public gtMatchExtension(gtString strPathOrExtension)
        {
            string path = strPathOrExtension.NETGetString();
            m_strExtension = new gtString("*." + path.Substring(path.LastIndexOf('.') + 1).ToLowerInvariant());
        }

        public override void Close()
        {
            if (m_strExtension != null && !System.Environment.HasShutdownStarted && m_strExtension.ReleaseObject() == 0)
            {
                m_strExtension.__dtor();
            }
            m_strExtension = null;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        protected override bool _Apply(gtCodecInfo info)
        {
            gtString extensions = info.Extensions();
            // The constructor has reduced a full path to its extension.
            bool matches = m_strExtension.Compare(extensions);
            if (extensions != null && !System.Environment.HasShutdownStarted && extensions.ReleaseObject() == 0)
            {
                extensions.__dtor();
            }
            return matches;
        }

        public void DestroyMatchExtension()
        {
            System.GC.SuppressFinalize(this);
        }
    }
}
