using GarbeMex;
using System;
using System.Runtime.CompilerServices;

#nullable disable
public interface ITaskItem
{
  event EventHandler<EventArgs> NotifyEvent;

  [SpecialName]
  ItemState GetTitle();

  [SpecialName]
  void SetState(ItemState state);

  [SpecialName]
  TaskFrom IsPlayable();

  [SpecialName]
  void SetFrom(TaskFrom from);

  [SpecialName]
  ISettingsStore GetSettings();

  void Start();

  void Pause2();

  void Resume2();

  void Cancel2();

  void Remove();
}
