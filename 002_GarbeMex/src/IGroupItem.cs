using System.Runtime.CompilerServices;

#nullable disable
public interface IGroupItem : ITaskItem
{
  [SpecialName]
  bool IsSelected();

  [SpecialName]
  string GroupName();

  [SpecialName]
  void SetGroupName(string groupName);

  [SpecialName]
  int Count();

  [SpecialName]
  void SetCount(int count);

  [SpecialName]
  string Key();

  [SpecialName]
  void SetKey(string key);

  string Title { get; }

  [SpecialName]
  IListItem GetFirstItem();

  [SpecialName]
  void SetFirstItem(IListItem item);
}
