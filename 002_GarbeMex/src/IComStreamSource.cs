using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

#nullable disable
[Guid("79EAC9E4-BAF9-11CE-8C82-00AA004BA90B")]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
[ComImport]
public interface IComStreamSource : IComCopyOperation
{
  [MethodImpl(MethodImplOptions.PreserveSig)]
  int ReadStream(IntPtr buffer, uint count, out uint read);

  void ReadStreamPosition(long offset, int origin, out ulong position);

  void SeekStream(int offset);

  void FlushStream();
}
