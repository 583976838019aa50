using System;
using System.Runtime.CompilerServices;

#nullable disable
public interface IListItem
{
  string Name { get; set; }

  bool Visible { get; set; }

  void Select();

  void Deselect();

  bool Toggle();

  [SpecialName]
  bool IsFirstItem();

  [SpecialName]
  void SetFirstItem(bool isFirst);

  [SpecialName]
  bool IsChecked();

  bool IsFirstGroupItem { set; }

  [SpecialName]
  ItemGroup GetGroup();

  ItemGroup Group { set; }

  [SpecialName]
  IGroupItem GetTaskItem();

  [SpecialName]
  void AddChanged(EventHandler<ItemChangedEventArgs> handler);

  [SpecialName]
  void RemoveChanged(EventHandler<ItemChangedEventArgs> handler);
}
