using System.Runtime.InteropServices;
using System.Security;

namespace MapLibNET
{
    /// <summary>
    /// Matches against the codec's extensions string, which may list more than one extension, using
    /// the stored path or extension.
    /// </summary>
    internal class gtMatchExtension : gtCodecPredicate
    {
        private gtString m_strExtension;

        [return: MarshalAs(UnmanagedType.U1)]
        protected override bool _Apply(gtCodecInfo info)
        {
            gtString extensions = info.Extensions();
            // How a full path is reduced to its extension is left to Compare.
            bool matches = m_strExtension.Compare(extensions);
            if (extensions != null && !System.Environment.HasShutdownStarted && extensions.ReleaseObject() == 0)
            {
                extensions.ow();
            }
            return matches;
        }

        public void DestroyMatchExtension()
        {
            System.GC.SuppressFinalize((object)this);
            Finalize();
        }
    }
}
