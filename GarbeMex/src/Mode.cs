/*
 * Four modes numbered 0 to 3; Off is zero and the default.
 */
using System;

#nullable disable
public enum Mode
{
  Off,
  Single,
  Repeat,
  Shuffle,
}
