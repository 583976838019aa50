/*
 * Task item states read and set through ITaskItem; None is zero and the default.
 */
#nullable disable
namespace GarbeMex;

public enum ItemState
{
  None,
  Working,
  Waiting,
  Success,
  Failed,
  Paused,
  PreUpload,
  Uploading,
  Converting,
}
