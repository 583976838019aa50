
/*
 * Media source exposing its total duration and an IItemCollection of tracks.
 */
#nullable disable
public interface IMediaSource
{
  double GetTotalDuration();

  IItemCollection GetItems();
}
