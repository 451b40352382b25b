using System.Security;

namespace MapLibNET
{
    internal partial class gtMatchByFunctionPtr : gtCodecPredicate
    {
        /// <summary>
        /// Releases this predicate without waiting for the garbage collector.
        /// </summary>
        public void DestroyMatchByFunctionPtr()
        {
            System.GC.SuppressFinalize((object)this);
            ((gtObject)this).Finalize();
        }
    }
}
