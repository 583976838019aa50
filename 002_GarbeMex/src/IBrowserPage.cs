using System.Runtime.CompilerServices;

#nullable disable
public interface IBrowserPage : IPageContent
{
  [SpecialName]
  ITaskItem GetTaskItem();

  void Open();

  void Close();

  void Navigate();

  void Reload();

  void GoBack();

  void GoForward();

  void Stop();

  void ClearHistory();
}
