
#nullable disable
public interface IMediaSource
{
  double GetSpeed();

  IItemCollection GetInfo();
}
