/*
 * Static wrappers over Interlocked that atomically increment or decrement a referenced int and
 * return the new value.
 */
using System.Threading;

namespace MapLibNET
{
    internal class gtInterlocked
    {
        public static int Increment(ref int v)
        {
            return Interlocked.Increment(ref v);
        }

        public static int Decrement(ref int v)
        {
            return Interlocked.Decrement(ref v);
        }
        
        public gtInterlocked() { }
    }
}
