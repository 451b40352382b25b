using System.Runtime.InteropServices;
using System.Security;

namespace MapLibNET
{
    /// <summary>
    /// Matches a codec when its name compares equal to the stored name.
    /// </summary>
    internal class gtMatchName : gtCodecPredicate
    {
        private gtString m_strName;

        /// <summary>
        /// Borrows the caller's string: the predicate lives only through the lookup it is made for.
        /// </summary>
        public gtMatchName(gtString strName)
        {
            m_strName = strName;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        protected override bool _Apply(gtCodecInfo info)
        {
            gtString name = info.Name();
            // The name string from the codec is released below whatever the result, so it does not
            // leak.
            bool matches = m_strName.Compare(name);
            if (name != null && !System.Environment.HasShutdownStarted && name.ReleaseObject() == 0)
            {
                name.__dtor();
            }
            return matches;
        }

        public void DestroyMatchName()
        {
            System.GC.SuppressFinalize(this);
        }
    }
}
