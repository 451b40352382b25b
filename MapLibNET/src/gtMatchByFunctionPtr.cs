using System.Security;

namespace MapLibNET
{
    internal partial class gtMatchByFunctionPtr : gtCodecPredicate
    {
        private System.Func<gtCodecInfo, bool> m_function;

        public gtMatchByFunctionPtr(System.Func<gtCodecInfo, bool> function)
        {
            m_function = function;
        }

        /// <summary>
        /// The given function decides the match.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        protected override bool _Apply(gtCodecInfo info)
        {
            return m_function(info);
        }

        /// <summary>
        /// Keeps the garbage collector from running the finalizer.
        /// </summary>
        public void DestroyMatchByFunctionPtr()
        {
            System.GC.SuppressFinalize(this);
        }
    }
}
