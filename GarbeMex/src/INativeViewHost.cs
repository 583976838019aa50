/*
 * COM interface that drives natively hosted views by handle: initialize, activate, show, hide,
 * position, reparent, focus, titles, text and destroy. Every method except SetFlags carries
 * PreserveSig. Most of those return void, so no HRESULT from them reaches the caller. Declaration
 * order fixes the vtable slots, so methods must not be reordered or removed.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using WUL.Forms;

#nullable disable
[Guid("c43dc798-95d1-4bea-9030-bb99e2983a1a")]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
[ComImport]
internal interface INativeViewHost
{
  [MethodImpl(MethodImplOptions.PreserveSig)]
  void Initialize();

  [MethodImpl(MethodImplOptions.PreserveSig)]
  void Release(IntPtr handle);

  [MethodImpl(MethodImplOptions.PreserveSig)]
  void Activate(IntPtr handle);

  [MethodImpl(MethodImplOptions.PreserveSig)]
  void Deactivate(IntPtr handle);

  [MethodImpl(MethodImplOptions.PreserveSig)]
  void Show(IntPtr handle);

  [MethodImpl(MethodImplOptions.PreserveSig)]
  void Hide(IntPtr handle, [MarshalAs(UnmanagedType.Bool)] bool hide);

  /// <summary>
  /// Position and size each travel as one 64-bit ulong rather than as separate coordinates.
  /// </summary>
  [MethodImpl(MethodImplOptions.PreserveSig)]
  void SetBounds(IntPtr handle, ulong position, ulong size);

  [MethodImpl(MethodImplOptions.PreserveSig)]
  void SetMode(IntPtr handle, LoadMode mode);

  [MethodImpl(MethodImplOptions.PreserveSig)]
  void SetParent(IntPtr handle, IntPtr parent);

  [MethodImpl(MethodImplOptions.PreserveSig)]
  void Destroy(IntPtr handle);

  [MethodImpl(MethodImplOptions.PreserveSig)]
  void SetOwner(IntPtr handle, IntPtr owner);

  [MethodImpl(MethodImplOptions.PreserveSig)]
  void SetLayout(IntPtr handle, IntPtr layout, uint flags);

  /// <summary>
  /// count is passed apart from the array; the marshaler sizes the native copy from the managed
  /// array's length, so the two should agree.
  /// </summary>
  [MethodImpl(MethodImplOptions.PreserveSig)]
  int ReadItems(IntPtr handle, uint count, [MarshalAs(UnmanagedType.LPArray)] NativeViewData[] items);

  /// <summary>
  /// Same signature and marshaling as ReadItems, returning an int status.
  /// </summary>
  [MethodImpl(MethodImplOptions.PreserveSig)]
  int ReadItemsRange(IntPtr handle, uint count, [MarshalAs(UnmanagedType.LPArray)] NativeViewData[] items);

  [MethodImpl(MethodImplOptions.PreserveSig)]
  void SetFocus(IntPtr handle, IntPtr target);

  [MethodImpl(MethodImplOptions.PreserveSig)]
  void SetTitle(IntPtr handle, IntPtr target, [MarshalAs(UnmanagedType.LPWStr)] string title);

  [MethodImpl(MethodImplOptions.PreserveSig)]
  void SetText(IntPtr handle, [MarshalAs(UnmanagedType.LPWStr)] string text);

  /// <summary>
  /// GetRect fills a Win32NativeMethods.RECT that the caller passes by reference.
  /// </summary>
  [MethodImpl(MethodImplOptions.PreserveSig)]
  void GetRect(IntPtr handle, ref Win32NativeMethods.RECT rect);

  /// <summary>
  /// Without PreserveSig, a failing HRESULT here throws, unlike every other method of this
  /// interface.
  /// </summary>
  void SetFlags(IntPtr handle, ChangeFlags flags);
}
