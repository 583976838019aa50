/*
 * COM callback interface handed to IComCopyOperation.OpenTarget, whose methods throw on failing
 * HRESULTs. SetTargetMode uses this program's uint-based SeekOrigin, not System.IO.SeekOrigin.
 */
using System;
using System.Runtime.InteropServices;

#nullable disable
[ComImport]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
[Guid("79EAC9E5-BAF9-11CE-8C82-00AA004BA90B")]
public interface IComTargetSink
{
  void Attach(IntPtr handle);

  void SetTargetName(int index, [MarshalAs(UnmanagedType.LPWStr)] string name);

  void SetTargetMode(SeekOrigin origin, int offset, int length);

  void SetTargetPath(int index, int flags, [MarshalAs(UnmanagedType.LPWStr)] string path);
}
