/*
 * Handle, id and text, where Text marshals as a pointer to a wide string.
 */
using System;
using System.Runtime.InteropServices;

#nullable disable
public struct NativeItemInfo
{
  public IntPtr Handle;
  public int Id;
  [MarshalAs(UnmanagedType.LPWStr)]
  public string Text;
}
