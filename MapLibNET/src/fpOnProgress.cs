/*
 * Unsafe callback signature passing an untyped parent pointer and the current progress value.
 */
using System.Runtime.CompilerServices;

namespace MapLibNET
{
    internal unsafe delegate void fpOnProgress(void* parent, int progress_value);
}
