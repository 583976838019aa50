
#nullable disable
public interface IBrowserPage : IPageContent
{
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
