/*
 * Get/set pairs for a media item's name, title, duration, size, format, resolution, thumbnail
 * path, creation time and video flag, plus a read of its LocalMediaInfo group.
 */
using System;

#nullable disable
public interface ISettingsStore
{
  LocalMediaInfo GetGroup();

  string GetName();

  void SetName(string name);

  string GetTitle();

  void SetTitle(string value);

  double GetDuration();

  void SetDuration(double scale);

  long GetSize();

  void SetSize(long count);

  string GetFormat();

  void SetFormat(string title);

  string GetResolution();

  void SetResolution(string author);

  string GetThumbnailPath();

  void SetThumbnailPath(string path);

  DateTime GetCreated();

  void SetCreated(DateTime created);

  bool HasVideo();

  void SetHasVideo(bool enabled);
}
