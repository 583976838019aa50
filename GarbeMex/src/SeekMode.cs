/// <summary>
/// Integer enumeration of four members valued 1, 2, 4 and 8, with no member for 0.
/// </summary>
internal enum SeekMode : int
{
    Step1 = 1,
    Step8 = 8,
    Step2 = 2,
    Step4 = 4
}
