
/*
 * Page content that exposes its ITaskItem and lets callers start, pause, resume, cancel, remove
 * it, or request convert, transfer and open location.
 */
#nullable disable
public interface IBrowserPage : IPageContent
{
  ITaskItem GetTaskItem();

  void StartTask();

  void PauseTask();

  void ResumeTask();

  void CancelTask();

  void Remove();

  void RequestConvert();

  void RequestTransfer();

  void RequestOpenLocation();
}
