/*
 * Unsafe callback signature passing an untyped parent pointer and the maximum progress value.
 */
using System.Runtime.CompilerServices;

namespace MapLibNET
{
    internal unsafe delegate void fpOnProgressBegin(void* parent, int progress_max);
}
