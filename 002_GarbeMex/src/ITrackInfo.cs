
#nullable disable
public interface ITrackInfo
{
  string GetTitle();

  double GetDuration();

  bool IsPlayable();
}
