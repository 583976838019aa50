using GarbeMex;
using System.Runtime.CompilerServices;

#nullable disable
public interface IPageView
{
  [SpecialName]
  PageType PageType();

  bool IsLoaded();

  void Load();

  void Unload();

  void Refresh();
}
