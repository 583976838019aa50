/*
 * Sequential view record with 4-byte enum fields and an inline path of 260 characters.
 */
using System;
using System.Runtime.InteropServices;

#nullable disable
[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
internal struct NativeViewData
{
  /// <summary>
  /// A const is not an instance field, so it adds nothing to the marshaled layout.
  /// </summary>
  internal const int DataSize = 6144;
  [MarshalAs(UnmanagedType.U4)]
  internal SeekMode Mode;
  internal uint Attributes;
  internal uint Reserved;
  internal IntPtr Handle;
  [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
  internal string Path;
  [MarshalAs(UnmanagedType.U4)]
  internal AudioVideoFlags Flags;
}
