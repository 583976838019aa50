/*
 * Three priorities numbered 0 to 2; Low is zero and the default.
 */
#nullable disable
public enum Priority
{
  Low,
  Normal,
  High,
}
