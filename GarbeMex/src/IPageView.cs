/*
 * Page with a PageType, a loaded state and load, unload and refresh calls.
 */
using GarbeMex;

#nullable disable
public interface IPageView
{
  PageType PageType();

  bool IsLoaded();

  void Load();

  void Unload();

  void Refresh();
}
