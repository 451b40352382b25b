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

        public void DestroyCombinePredicate()
        {
            System.GC.SuppressFinalize((object)this);
            Finalize();
        }
    }
}
