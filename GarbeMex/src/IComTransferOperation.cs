/*
 * COM interface for copying, renaming, moving, deleting and creating items, each tied to an
 * IComBinder or a native handle. No method uses PreserveSig, so a failing HRESULT becomes an
 * exception. Out values are not usable after such a throw. CopyItem's out LPWStr target is copied
 * into a managed string, and the marshaler frees the native string with the COM task allocator.
 * Declaration order fixes the vtable slots.
 */
using System;
using System.Runtime.InteropServices;

#nullable disable
[ComImport]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
[Guid("79eac9e7-baf9-11ce-8c82-00aa004ba90b")]
public interface IComTransferOperation
{
  void CopyItem([MarshalAs(UnmanagedType.Interface)] IComBinder binder, [MarshalAs(UnmanagedType.LPStruct)] Guid classId, [MarshalAs(UnmanagedType.LPWStr)] string source, int flags, [MarshalAs(UnmanagedType.LPWStr)] out string target, int options);

  void RenameItem(IComBinder binder, [MarshalAs(UnmanagedType.LPWStr)] string name);

  void MoveItem([MarshalAs(UnmanagedType.Interface)] IComBinder binder, [MarshalAs(UnmanagedType.LPStruct)] Guid classId, [MarshalAs(UnmanagedType.LPWStr)] string target);

  void DeleteItem(IComBinder binder, [MarshalAs(UnmanagedType.LPWStr)] string name);

  /// <summary>
  /// Returns an item object and an IComStreamSource together, linking this interface to the
  /// stream-reading calls.
  /// </summary>
  void CreateItem(IntPtr handle, [MarshalAs(UnmanagedType.LPWStr)] string name, [MarshalAs(UnmanagedType.Interface)] object context, [MarshalAs(UnmanagedType.Interface)] out object item, [MarshalAs(UnmanagedType.Interface)] out IComStreamSource stream, int flags);

  void ReportProgress(int step, IntPtr handle, int current, int total);

  void ReportStatus(int code, IntPtr handle, out int status, int flags);
}
