/*
 * Eleven levels, Level0 through Level10, valued 0 to 10 in order.
 */
#nullable disable
public enum Level
{
  Level0,
  Level1,
  Level2,
  Level3,
  Level4,
  Level5,
  Level6,
  Level7,
  Level8,
  Level9,
  Level10,
}
