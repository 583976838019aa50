/*
 * Hidden is zero and Shown is one, so default(Visibility) is Hidden.
 */
#nullable disable
public enum Visibility
{
  Hidden,
  Shown,
}
