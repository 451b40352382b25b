/*
 * Accepts every codec, so a search returns the first codec listed, or the first that can load the
 * given file.
 */
using System.Runtime.InteropServices;
using System.Security;

namespace MapLibNET
{
    internal class gtMatchAll : gtCodecPredicate
    {
        [return: MarshalAs(UnmanagedType.U1)]
        protected override bool _Apply(gtCodecInfo info)
        {
            return true;
        }

        public void DestroyMatchAll()
        {
            System.GC.SuppressFinalize(this);
        }
    }
}
