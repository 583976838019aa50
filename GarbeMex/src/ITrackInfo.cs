
/*
 * Track that gives its file path, its duration and whether it has video.
 */
#nullable disable
public interface ITrackInfo
{
  string GetFilePath();

  double GetDuration();

  bool HasVideo();
}
