/*
 * Enumerable collection of ITrackInfo, looked up by name or index and replaced by index.
 */
using System.Collections;

#nullable disable
public interface IItemCollection : IEnumerable
{
  ITrackInfo GetItemByName(string name);

  ITrackInfo GetItemByIndex(int index);

  int Count();

  void SetItem(int index, ITrackInfo item);
}
