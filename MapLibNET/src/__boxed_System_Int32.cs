/// <summary>
/// Reference type holding an int value in its js field.
/// </summary>
internal class __boxed_System_Int32
{
    public int js;

    public __boxed_System_Int32()
    {
    }
}
