/*
 * Combines two codec predicates into one that accepts a codec only when both accept it. The
 * constructor takes a reference on each predicate, _Apply asks them in order and stops at the
 * first refusal, and Close releases both, destroying any whose count drops to zero, before
 * clearing the fields.
 */
using System.Security;

namespace MapLibNET
{
    internal partial class gtCombinePredicateAND : gtCodecPredicate
    {
        /// <summary>
        /// The two predicates combined by this AND.
        /// </summary>
        private gtCodecPredicate m_pred0;
        private gtCodecPredicate m_pred1;

        public gtCombinePredicateAND(gtCodecPredicate pred0, gtCodecPredicate pred1)
        {
            // Both arguments must be non-null, since each is referenced before it is stored.
            pred0.AddReference();
            pred1.AddReference();
            m_pred0 = pred0;
            m_pred1 = pred1;
        }

        /// <summary>
        /// Matches when both predicates match; the second is not asked when the first says no.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        protected override bool _Apply(gtCodecInfo info)
        {
            return m_pred0.Apply(info) && m_pred1.Apply(info);
        }

        public override void Close()
        {
            if (m_pred0 != null && !System.Environment.HasShutdownStarted && m_pred0.ReleaseObject() == 0)
            {
                m_pred0.DestroyPredicate();
            }
            if (m_pred1 != null && !System.Environment.HasShutdownStarted && m_pred1.ReleaseObject() == 0)
            {
                m_pred1.DestroyPredicate();
            }
            // Clearing the fields makes a second Close do nothing.
            m_pred0 = null;
            m_pred1 = null;
        }

        public void DestroyCombinePredicate()
        {
            System.GC.SuppressFinalize(this);
        }
    }
}
