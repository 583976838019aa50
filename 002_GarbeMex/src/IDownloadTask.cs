using System;
using System.Runtime.CompilerServices;

#nullable disable
public interface IDownloadTask
{
  void SetName(string name);

  void SetSource(IMediaSource source, int index);

  void Start();

  void Pause();

  void Resume();

  void Cancel();

  void Retry();

  void Complete();

  void Reset();

  void Refresh();

  void Validate();

  [SpecialName]
  bool IsEnabled();

  [SpecialName]
  void SetEnabled(bool enabled);

  [SpecialName]
  int Progress();

  [SpecialName]
  void SetProgress(int progress);

  [SpecialName]
  int Index();

  [SpecialName]
  void SetIndex(int index);
}
