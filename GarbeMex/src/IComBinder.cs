/*
 * COM interface whose two methods return HRESULTs unchanged. Bind asks for the interface named by
 * a Guid and hands back a raw interface pointer in result. LPStruct passes that Guid by pointer.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

#nullable disable
[ComVisible(false)]
[ComImport]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
[Guid("00000001-0000-0000-C000-000000000046")]
public interface IComBinder
{
  [MethodImpl(MethodImplOptions.PreserveSig)]
  int Bind([MarshalAs(UnmanagedType.Interface)] object target, [MarshalAs(UnmanagedType.LPStruct)] Guid interfaceId, out IntPtr result);

  [MethodImpl(MethodImplOptions.PreserveSig)]
  int SetBusy(bool busy);
}
