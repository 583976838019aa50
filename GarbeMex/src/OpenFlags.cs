/*
 * Single-bit open modes with None as zero, but the enum has no [Flags] attribute.
 */
#nullable disable
public enum OpenFlags
{
  Create = 4,
  Read = 1,
  None = 0,
  Write = 2,
  Append = 8,
}
