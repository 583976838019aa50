/*
 * Range callback with start and end; when callers omit notify, it defaults to true.
 */
#nullable disable
public delegate void RangeChangedHandler(long start, long end, bool notify = true);
