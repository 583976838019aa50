/*
 * Default shares 0 with Idle, and Alternate shares 4 with Stopped.
 */
#nullable disable
public enum ProcessState
{
  Idle = 0,
  Starting = 1,
  Running = 2,
  Pausing = 3,
  Stopped = 4,
  Default = 0,
  Alternate = 4,
}
