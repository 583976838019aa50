/*
 * COM interface whose four methods return raw HRESULT ints, because PreserveSig stops failures
 * from becoming exceptions, so callers must check each result. Read and ReadPath fill a
 * caller-supplied char buffer, and written reports how much was filled. Query takes a raw IntPtr
 * buffer, so the caller allocates that memory, owns it and passes its size. Declaration order
 * fixes the vtable slots, so reordering methods would make calls reach the wrong native function.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

#nullable disable
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
[ComImport]
[Guid("79eac9ec-baf9-11ce-8c82-00aa004ba90b")]
public interface IComBinaryResource
{
  /// <summary>
  /// SizeParamIndex = 4 tells the marshaler that bufferSize, the fifth argument, gives the buffer's
  /// element count.
  /// </summary>
  [MethodImpl(MethodImplOptions.PreserveSig)]
  int Read([MarshalAs(UnmanagedType.LPWStr)] string name, ResultCode code, int flags, [Out] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr, SizeParamIndex = 4)] char[] buffer, int bufferSize, out int written, int options);

  [MethodImpl(MethodImplOptions.PreserveSig)]
  int ReadPath([MarshalAs(UnmanagedType.LPWStr)] string name, [MarshalAs(UnmanagedType.LPWStr)] string path, int flags, [Out] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr, SizeParamIndex = 4)] char[] buffer, int bufferSize, out int written, int options);

  [MethodImpl(MethodImplOptions.PreserveSig)]
  int Remove([MarshalAs(UnmanagedType.LPWStr)] string name, [MarshalAs(UnmanagedType.LPWStr)] string path, int flags);

  [MethodImpl(MethodImplOptions.PreserveSig)]
  int Query([MarshalAs(UnmanagedType.LPWStr)] string name, StatusCode code, int flags, IntPtr buffer, int bufferSize, out int written, int options);
}
