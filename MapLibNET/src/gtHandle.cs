/*
 * Issues unique int handles by atomically incrementing the shared Module.handle_counter.
 */
namespace MapLibNET
{
    internal class gtHandle
    {
        public static int CreateNewHandle()
        {
            return gtInterlocked.Increment(ref Module.handle_counter);
        }

        public gtHandle() { }
    }
}
