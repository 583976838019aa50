/*
 * Playback control over a media source: SetSource supplies an IMediaSource with an index,
 * alongside play, pause, stop, navigation, mute, volume and index accessors.
 */
using System;

#nullable disable
public interface IDownloadTask
{
  void OpenFile(string name);

  void SetSource(IMediaSource source, int index);

  void Play();

  void PlayFirst();

  void PlayPrevious();

  void PlayNext();

  void Pause();

  void Resume();

  void Stop();

  void Refresh();

  void Validate();

  bool IsMuted();

  void SetMuted(bool enabled);

  int Volume();

  void SetVolume(int progress);

  int Index();

  void SetIndex(int index);
}
