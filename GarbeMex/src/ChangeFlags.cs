/*
 * Distinct single-bit values for visibility, focus, position and size, passed to
 * INativeViewHost.SetFlags.
 */
#nullable disable
internal enum ChangeFlags
{
  None = 0,
  Position = 4,
  Size = 8,
  Visible = 1,
  Focus = 2,
}
