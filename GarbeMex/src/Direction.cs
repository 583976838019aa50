/*
 * Forward is zero, so default(Direction) is Forward; Backward is one.
 */
#nullable disable
public enum Direction
{
  Forward,
  Backward,
}
