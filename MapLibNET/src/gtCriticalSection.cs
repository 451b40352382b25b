/*
 * Provides the lock object built on Monitor; Unlock releases a Monitor lock the calling thread
 * must already hold on this instance.
 */
using System.Threading;

namespace MapLibNET
{
    internal partial class gtCriticalSection
    {
        public gtCriticalSection()
        {
        }

        public void Unlock()
        {
            Monitor.Exit(this);
        }

        public void __dtor()
        {
            System.GC.SuppressFinalize(this);
        }
    }
}
