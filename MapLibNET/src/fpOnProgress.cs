using System.Runtime.CompilerServices;

namespace MapLibNET
{
    /// <summary>
    /// A native callback signature whose first argument is an untyped pointer passed through as is.
    /// </summary>
    internal unsafe delegate void fpOnProgress(void* __unnamed000, int __unnamed001);
}
