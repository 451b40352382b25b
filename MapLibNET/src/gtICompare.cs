/*
 * Interface for ordering two gtObject instances through one Compare method.
 */
namespace MapLibNET
{
    internal interface gtICompare
    {
        int Compare(gtObject obj1, gtObject obj2);
    }
}
