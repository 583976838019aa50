/*
 * List entry with a name, visibility, selection, check and first-item state, group membership and
 * a link back to its IGroupItem. Change handlers are added and removed through explicit methods.
 */
using System;

#nullable disable
public interface IListItem
{
  string Name { get; set; }

  bool Visible { get; set; }

  void Select();

  void Deselect();

  bool Toggle();

  bool IsFirstItem();

  void SetFirstItem(bool isFirst);

  bool IsChecked();

  bool IsFirstGroupItem { set; }

  ItemGroup GetGroup();

  ItemGroup Group { set; }

  IGroupItem GetTaskItem();

  void AddChanged(EventHandler<ItemChangedEventArgs> handler);

  void RemoveChanged(EventHandler<ItemChangedEventArgs> handler);
}
