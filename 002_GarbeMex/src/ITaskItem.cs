using GarbeMex;
using System;

#nullable disable
public interface ITaskItem
{
  event EventHandler<EventArgs> NotifyEvent;

  ItemState GetTitle();

  void SetState(ItemState state);

  TaskFrom IsPlayable();

  void SetFrom(TaskFrom from);

  ISettingsStore GetSettings();

  void Start();

  void Pause2();

  void Resume2();

  void Cancel2();

  void Remove();
}
