/*
 * Five quality steps in ascending order, Lowest 0 through Highest 4.
 */
#nullable disable
public enum Quality
{
  Lowest = 0,
  Low = 1,
  Medium = 2,
  High = 3,
  Highest = 4,
}
