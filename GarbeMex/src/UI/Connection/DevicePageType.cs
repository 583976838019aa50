/*
 * Nine device connection page kinds; Connecting is zero and the default.
 */
#nullable disable
namespace UI.Connection;

public enum DevicePageType
{
  Connecting,
  Info,
  Sleep,
  NeedAuth,
  NeedDebugMode,
  Password,
  Recovery,
  ConnectFailed,
  UsbConnect,
}
