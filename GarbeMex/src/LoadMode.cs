/// <summary>
/// Integer enumeration of five members valued 0, 1, 2, 4 and 8, declared out of numeric order.
/// </summary>
internal enum LoadMode : int
{
    Value4 = 4,
    Value1 = 1,
    Value0 = 0,
    Value2 = 2,
    Value8 = 8
}
