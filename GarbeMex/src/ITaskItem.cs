/*
 * Task whose state and origin can be read and set, with start, pause, resume, cancel and remove
 * calls and a NotifyEvent.
 */
using GarbeMex;
using System;

#nullable disable
public interface ITaskItem
{
  event EventHandler<EventArgs> NotifyEvent;

  ItemState GetState();

  void SetState(ItemState state);

  TaskFrom GetFrom();

  void SetFrom(TaskFrom from);

  ISettingsStore GetMediaInfo();

  void Start();

  void PauseTask();

  void ResumeTask();

  void CancelTask();

  void Remove();
}
