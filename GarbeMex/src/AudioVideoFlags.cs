/*
 * Flag enumeration whose named bits 1, 2, 4, 8 and 16 can be combined, with None as 0.
 */
using System;

[Flags]
internal enum AudioVideoFlags : int
{
    Option1 = 1,
    Option2 = 2,
    None = 0,
    Option8 = 8,
    Option4 = 4,
    Option16 = 0x10
}
