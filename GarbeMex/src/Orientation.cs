/*
 * Horizontal is zero, so default(Orientation) is Horizontal.
 */
#nullable disable
public enum Orientation
{
  Horizontal,
  Vertical,
}
