/// <summary>
/// Reference type holding an int value in its boxed_value field.
/// </summary>
internal class __boxed_System_Int32
{
    public int boxed_value;

    public __boxed_System_Int32()
    {
    }
}
