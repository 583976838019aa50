/*
 * Sequential process-entry record with counts, ids, four FILETIME times and a handle. Its three
 * strings marshal as pointers in the platform character set, not as inline buffers.
 */
using System;
using System.Runtime.InteropServices;

#nullable disable
[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
public struct ProcessEntryInfo
{
  public int Size;
  [MarshalAs(UnmanagedType.LPTStr)]
  public string ExeName;
  [MarshalAs(UnmanagedType.LPTStr)]
  public string Description;
  public int UsageCount;
  public int ProcessId;
  public int ParentId;
  public int PriorityClass;
  public int Flags;
  /// <summary>
  /// Each FILETIME holds a 64-bit count split into low and high 32-bit halves.
  /// </summary>
  public FILETIME CreatedAt;
  public FILETIME ExitedAt;
  public FILETIME KernelTime;
  public FILETIME UserTime;
  public IntPtr ProcessHandle;
  public int Reserved;
  [MarshalAs(UnmanagedType.LPTStr)]
  public string ModuleName;
  public int ThreadCount;
}
