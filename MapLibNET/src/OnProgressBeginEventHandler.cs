/*
 * Managed callback signature announcing that progress starts, with its maximum and source zMapLib.
 */
using System.Runtime.CompilerServices;

namespace MapLibNET
{
    public delegate void OnProgressBeginEventHandler(int Max, zMapLib MapLib);
}
