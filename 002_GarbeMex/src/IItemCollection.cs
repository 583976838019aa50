using System.Collections;
using System.Reflection;
using System.Runtime.CompilerServices;

#nullable disable
[DefaultMember("Item")]
public interface IItemCollection : IEnumerable
{
  ITrackInfo GetItemByName(string name);

  ITrackInfo GetItemByIndex(int index);

  [SpecialName]
  int Count();

  [SpecialName]
  void SetItem(int index, ITrackInfo item);
}
