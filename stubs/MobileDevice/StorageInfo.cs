// Stand-in for the phone library's storage part (namespace MobileDevice, imported by ConverterTaskItem): the phone
// folder is the primary storage and its "sdcard" subfolder, if present, the SD card. Free space is that of the
// file system holding the folder. Replacement written from the callers (MediaHelper).
using System;
using System.IO;
using System.Linq;
using ZALRELIN.Device;

namespace MobileDevice
{
    public class DeviceStorage
    {
        private readonly string path;

        public DeviceStorage(string path)
        {
            this.path = path;
        }

        public string Path() => path;

        /// <summary>Free bytes for the user on the file system that holds the folder (longest matching mount point).</summary>
        public long FreeSpace()
        {
            string full = System.IO.Path.GetFullPath(path);
            DriveInfo drive = DriveInfo.GetDrives()
                .Where(d => d.IsReady && full.StartsWith(d.RootDirectory.FullName, StringComparison.OrdinalIgnoreCase))
                .OrderByDescending(d => d.RootDirectory.FullName.Length)
                .FirstOrDefault();
            return drive == null ? 0 : drive.AvailableFreeSpace;
        }
    }

    public class StorageInfo
    {
        private readonly string folder;

        public StorageInfo(string folder)
        {
            this.folder = folder;
        }

        public DeviceStorage PrimaryStorage() => Directory.Exists(folder) ? new DeviceStorage(folder) : null;

        public DeviceStorage SecondaryStorage()
        {
            string card = System.IO.Path.Combine(folder, "sdcard");
            return Directory.Exists(card) ? new DeviceStorage(card) : null;
        }

        /// <summary>Reads the storage again; succeeds while the phone folder is there.</summary>
        public ConnectTask Analyse(AnalyseCallback completed, object userState)
        {
            return ConnectTask.Run(task => Directory.Exists(folder), completed, userState);
        }

        public ConnectTask CheckAdbAuthorsts(AnalyseCallback completed, object userState) => Analyse(completed, userState);
    }
}
