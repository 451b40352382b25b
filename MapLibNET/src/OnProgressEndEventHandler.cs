/*
 * Managed callback signature signalling that a progress run has finished; it takes no arguments.
 */
using System.Runtime.CompilerServices;

namespace MapLibNET
{
    public delegate void OnProgressEndEventHandler();
}
