using System.Runtime.CompilerServices;

#nullable disable
public interface IMediaSource
{
  [SpecialName]
  double GetSpeed();

  [SpecialName]
  IItemCollection GetInfo();
}
