/*
 * Int error codes with gaps: the values 1, 2 and 6 have no member.
 */
#nullable disable
public enum ErrorCode : int
{
  Cancelled = 3,
  Busy = 4,
  Denied = 5,
  Missing = 7,
  Timeout = 8,
  Invalid = 9,
  Overflow = 10,
  Unknown = 11,
}
