
/*
 * Task item that groups list items under a name and key, and tracks a count and a first IListItem.
 */
#nullable disable
public interface IGroupItem : ITaskItem
{
  bool IsSelected();

  string GroupName();

  void SetGroupName(string groupName);

  int Count();

  void SetCount(int count);

  string Key();

  void SetKey(string key);

  string Title { get; }

  IListItem GetFirstItem();

  void SetFirstItem(IListItem item);
}
