/*
 * Six item operations numbered 0 to 5; Remove is zero and the default.
 */
#nullable disable
namespace GarbeMex;

public enum OperationType
{
  Remove,
  ToConvert,
  ToTransfer,
  Play,
  Delete,
  OpenLocation,
}
