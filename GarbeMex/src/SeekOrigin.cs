/*
 * uint-based seek origins 0 to 4, used by IComTargetSink.SetTargetMode.
 */
#nullable disable
public enum SeekOrigin : uint
{
  Begin = 0,
  Current = 1,
  End = 2,
  Relative = 3,
  Absolute = 4,
}
