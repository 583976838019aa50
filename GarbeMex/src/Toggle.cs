/*
 * Off is zero and On is one, so default(Toggle) is Off.
 */
#nullable disable
public enum Toggle
{
  Off,
  On,
}
