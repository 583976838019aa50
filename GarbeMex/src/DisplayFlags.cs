using System;

#nullable disable
/// <summary>
/// Each member is one bit; combine with OR and test with HasFlag.
/// </summary>
[Flags]
public enum DisplayFlags : uint
{
  Flag1 = 1,
  Flag2 = 2,
  Flag4 = 4,
  Flag8 = 8,
  Flag16 = 16, // 0x00000010
  Flag32 = 32, // 0x00000020
  Flag64 = 64, // 0x00000040
  Flag128 = 128, // 0x00000080
  Flag256 = 256, // 0x00000100
  Flag512 = 512, // 0x00000200
  Flag8192 = 8192, // 0x00002000
  Flag32768 = 32768, // 0x00008000
  Flag16384 = 16384, // 0x00004000
  Flag65536 = 65536, // 0x00010000
  Flag131072 = 131072, // 0x00020000
}
