/*
 * Int codes 1 to 14 passed to IComBinaryResource.Query. No member is zero, so default(StatusCode)
 * names no member.
 */
#nullable disable
public enum StatusCode : int
{
  Code1 = 1,
  Code2 = 2,
  Code3 = 3,
  Code4 = 4,
  Code5 = 5,
  Code6 = 6,
  Code7 = 7,
  Code8 = 8,
  Code9 = 9,
  Code10 = 10, // 0x0000000A
  Code11 = 11, // 0x0000000B
  Code12 = 12, // 0x0000000C
  Code13 = 13, // 0x0000000D
  Code14 = 14, // 0x0000000E
}
