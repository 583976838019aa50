/*
 * COM interface without PreserveSig, so the runtime turns any failing HRESULT into an exception.
 * OpenTarget gives native code an IComTargetSink callback, a handle, DisplayFlags and a context
 * pointer. Method order fixes vtable slots.
 */
using System;
using System.Runtime.InteropServices;

#nullable disable
[ComImport]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
[Guid("79EAC9E3-BAF9-11CE-8C82-00AA004BA90B")]
public interface IComCopyOperation
{
  void OpenTarget([MarshalAs(UnmanagedType.LPWStr)] string path, [MarshalAs(UnmanagedType.Interface)] IComTargetSink sink, IntPtr handle, DisplayFlags flags, IntPtr context);

  void CloseTarget(IntPtr handle);

  void SetSize(int width, int height);

  void SetState(int state);

  void Begin();

  void End();
}
