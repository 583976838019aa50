// Stand-in for the phone library's enums, event arguments and small info types (ZALRELIN.Device).
// Replacement written from the callers; the members are the ones the pages and MediaHelper use.
using System;
using System.IO;

namespace ZALRELIN.Device
{
    public enum MobilePlatformID
    {
        Android,
        iOS,
        AndroidCompatible
    }

    public enum ConnectMode
    {
        Connect
    }

    public enum ConnectFlags
    {
        None,
        DeviceScan
    }

    public enum DeviceConnectionStatus
    {
        WaitingForConnecting,
        Connected,
        Disconnected,
        NeedDebugMode,
        NeedAuth,
        NeedPassword,
        InstallDriverFailed
    }

    public enum DeviceWorkingMode
    {
        Normal,
        Update
    }

    public enum ConnectionStep
    {
        Waitting,
        SearchDriver,
        DownloadDriver,
        Decompress,
        InstallDriver,
        NeedDebug,
        NeedAuth,
        NeedPassword,
        UsbInstallFailed,
        UsbConnectFailed,
        DriverInstalled,
        StartInstallNeedIcon,
        Connected,
        InstallDaemonAssist,
        InstallAssist,
        NeedConfirmationForApkInstall,
        WaitingForDeviceConnected,
        ConnectDeviceSuccess,
        ConnectDeviceFailed,
        ConnectDeviceTimeOut,
        ConnectDeviceTryAgain,
        StartDebugModeFailed,
        InstallAllDriverFailed,
        UsbIsWorkingFailed,
        ExtConnectFailed
    }

    public enum MediaType
    {
        Video,
        Audio
    }

    public enum MediaKind
    {
        Video,
        Audio
    }

    public delegate void DeviceStatusHandler(object sender, DeviceStatusEventArgs e);

    public delegate void DeviceStepHandler(object sender, ConnectStepEventArgs e);

    public class DeviceStatusEventArgs : EventArgs
    {
        private readonly DeviceConnectionStatus status;
        private readonly Connector device;

        public DeviceStatusEventArgs(DeviceConnectionStatus status, Connector device)
        {
            this.status = status;
            this.device = device;
        }

        public DeviceConnectionStatus GetStatus() => status;

        public object GetDevice() => device;
    }

    public class ConnectStepEventArgs : EventArgs
    {
        private readonly ConnectionStep step;

        public ConnectStepEventArgs(ConnectionStep step)
        {
            this.step = step;
        }

        public ConnectionStep GetStep() => step;
    }

    /// <summary>Where the phone storage is reachable on this machine: the phone folder.</summary>
    public class MountedDrive
    {
        private readonly string letter;

        public MountedDrive(string letter)
        {
            this.letter = letter;
        }

        public string GetLetter() => letter;
    }

    public class DeviceStatus
    {
        private readonly string folder;

        public DeviceStatus(string folder)
        {
            this.folder = folder;
        }

        public DeviceWorkingMode GetWorkingMode() => DeviceWorkingMode.Normal;

        public MountedDrive GetDrive() => new MountedDrive(Directory.Exists(folder) ? folder : string.Empty);
    }

    /// <summary>The helper app on an Android phone; a folder has none, so GetDaemon() returns null.</summary>
    public class DaemonInfo
    {
        public string GetLocalVersion() => string.Empty;
    }

    public class DeviceInfo
    {
        private readonly MobilePlatformID platform;
        private readonly string serial;

        public DeviceInfo(string folder, MobilePlatformID platform)
        {
            this.platform = platform;
            serial = folder;
            DisplayName = Path.GetFileName(folder.TrimEnd(Path.DirectorySeparatorChar));
        }

        public string DisplayName { get; }

        public string OSVersion => Environment.OSVersion.VersionString;

        public string Model => DisplayName;

        public string Brand => "Local folder";

        public string Manufacturer => Environment.MachineName;

        public MobilePlatformID GetPlatform() => platform;

        public string GetSerial() => serial;

        /// <summary>Succeeds when the phone reports it is connected (debugging authorised).</summary>
        public ConnectTask CheckAdbAuthorsts(AnalyseCallback completed, object userState)
        {
            return ConnectTask.Run(task => DeviceSupport.ReadState() == DeviceSupport.StateConnected, completed, userState);
        }

        public ConnectTask Analyse(AnalyseCallback completed, object userState) => CheckAdbAuthorsts(completed, userState);
    }
}
