/*
 * Accepts only codecs whose info's CanLoadPartial returns true. It is used with the manager's
 * GetDecoder or GetEncoder like the other predicates.
 */
using System.Runtime.InteropServices;
using System.Security;

namespace MapLibNET
{
    internal class gtMatchPartial : gtCodecPredicate
    {
        [return: MarshalAs(UnmanagedType.U1)]
        protected override bool _Apply(gtCodecInfo info)
        {
            return info.CanLoadPartial();
        }

        public void DestroyMatchPartial()
        {
            System.GC.SuppressFinalize(this);
        }
    }
}
