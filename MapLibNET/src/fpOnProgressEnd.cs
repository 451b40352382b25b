/*
 * Unsafe callback signature passing only an untyped parent pointer when progress ends.
 */
using System.Runtime.CompilerServices;

namespace MapLibNET
{
    internal unsafe delegate void fpOnProgressEnd(void* parent);
}
