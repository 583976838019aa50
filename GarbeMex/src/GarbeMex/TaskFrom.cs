/*
 * Origin of a task item, read and set through ITaskItem.GetFrom and SetFrom.
 */
using System;

#nullable disable
namespace GarbeMex;

public enum TaskFrom
{
  Add,
  Downloaded,
  OneClickConvert,
  Record,
  Convert,
}
