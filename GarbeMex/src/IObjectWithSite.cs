/*
 * Managed, COM-visible interface whose two methods return HRESULT ints. SetSite takes any
 * IUnknown. GetSite returns a raw interface pointer for the requested Guid.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

#nullable disable
[Guid("FC4801A3-2BA9-11CF-A229-00AA003D7352")]
[ComVisible(true)]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
public interface IObjectWithSite
{
  [MethodImpl(MethodImplOptions.PreserveSig)]
  int SetSite([MarshalAs(UnmanagedType.IUnknown)] object site);

  [MethodImpl(MethodImplOptions.PreserveSig)]
  int GetSite(ref Guid interfaceId, out IntPtr result);
}
