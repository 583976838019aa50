/*
 * Four stages numbered 0 to 3 in declared order; Prepare is the default.
 */
#nullable disable
public enum Stage
{
  Prepare,
  Process,
  Finish,
  Cleanup,
}
