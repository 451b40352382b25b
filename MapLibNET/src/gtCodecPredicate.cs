/*
 * Base for codec filters: Apply forwards to the subclass's _Apply, which receives a codec's info
 * and returns true to accept that codec in the manager's searches.
 */
using System.Runtime.InteropServices;
using System.Security;

namespace MapLibNET
{
    internal abstract class gtCodecPredicate : gtObject
    {
        [return: MarshalAs(UnmanagedType.U1)]
        protected abstract bool _Apply(gtCodecInfo info);

        public gtCodecPredicate()
        {
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool Apply(gtCodecInfo info)
        {
            return _Apply(info);
        }

        public void DestroyPredicate()
        {
            System.GC.SuppressFinalize(this);
        }
    }
}
