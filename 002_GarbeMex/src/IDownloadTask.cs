using System;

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

  bool IsEnabled();

  void SetEnabled(bool enabled);

  int Progress();

  void SetProgress(int progress);

  int Index();

  void SetIndex(int index);
}
