/*
 * COM interface that adds stream reading, positioning, seeking and flushing to IComCopyOperation.
 * Only ReadStream keeps PreserveSig, so it alone returns its HRESULT as an int. The other stream
 * calls throw on failure.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

#nullable disable
[Guid("79EAC9E4-BAF9-11CE-8C82-00AA004BA90B")]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
[ComImport]
public interface IComStreamSource : IComCopyOperation
{
  /// <summary>
  /// Base methods are declared again first, in base order, because COM interop does not carry
  /// inherited methods into this interface's vtable.
  /// </summary>
  new void OpenTarget([MarshalAs(UnmanagedType.LPWStr)] string path, [MarshalAs(UnmanagedType.Interface)] IComTargetSink sink, IntPtr handle, DisplayFlags flags, IntPtr context);

  new void CloseTarget(IntPtr handle);

  new void SetSize(int width, int height);

  new void SetState(int state);

  new void Begin();

  new void End();

  [MethodImpl(MethodImplOptions.PreserveSig)]
  int ReadStream(IntPtr buffer, uint count, out uint read);

  void ReadStreamPosition(long offset, int origin, out ulong position);

  void SeekStream(int offset);

  void FlushStream();
}
