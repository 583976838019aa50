#nullable disable
/// <summary>
/// Values run from 1 to 19 with no gaps; zero has no name.
/// </summary>
public enum ResultCode : int
{
  Result1 = 1,
  Result2 = 2,
  Result3 = 3,
  Result4 = 4,
  Result5 = 5,
  Result6 = 6,
  Result7 = 7,
  Result8 = 8,
  Result9 = 9,
  Result10 = 10, // 0x0000000A
  Result11 = 11, // 0x0000000B
  Result12 = 12, // 0x0000000C
  Result13 = 13, // 0x0000000D
  Result14 = 14, // 0x0000000E
  Result15 = 15, // 0x0000000F
  Result16 = 16, // 0x00000010
  Result17 = 17, // 0x00000011
  Result18 = 18, // 0x00000012
  Result19 = 19, // 0x00000013
}
