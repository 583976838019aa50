/*
 * Delegate that receives a native handle and a HandleInfo passed by reference, and returns bool.
 */
using System;

#nullable disable
public delegate bool EnumerationCallback(IntPtr handle, ref HandleInfo info);
