/*
 * Managed callback signature reporting the current progress value as an int.
 */
using System.Runtime.CompilerServices;

namespace MapLibNET
{
    public delegate void OnProgressEventHandler(int Value);
}
