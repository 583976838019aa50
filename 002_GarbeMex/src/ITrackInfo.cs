using System.Runtime.CompilerServices;

#nullable disable
public interface ITrackInfo
{
  [SpecialName]
  string GetTitle();

  [SpecialName]
  double GetDuration();

  [SpecialName]
  bool IsPlayable();
}
