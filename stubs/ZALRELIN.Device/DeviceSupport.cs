// Stand-in for the maker's phone library (ZALRELIN.Device): no phone is driven. A folder on this machine plays the
// phone's storage and a setting names the connection state the phone reports. Written from the callers.
//   GARBEMEX_PHONE_DIR       folder playing the phone storage (its "sdcard" subfolder, if present, is the SD card);
//                            unset or missing folder = no phone; deleting the folder unplugs the phone.
//   GARBEMEX_PHONE_STATE     connected (default) | debug | auth | locked | recovery | fail | unplugged;
//                            or the path of a file holding one of these words, re-read every poll (change it live;
//                            a missing file reads as connected).
//   GARBEMEX_PHONE_PLATFORM  android | ios (default: the platform given to DeviceSupport.Initialize).
// Events are raised on the UI thread: the thread that subscribes or starts a task last (through a window made on it;
// Mono's WindowsFormsSynchronizationContext would post to the first UI thread of the process).
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using Control = System.Windows.Forms.Control;
using MethodInvoker = System.Windows.Forms.MethodInvoker;

namespace ZALRELIN.Device
{
    public class DeviceEventArgs : EventArgs
    {
        public DeviceEventArgs(DeviceConnection device)
        {
            Device = device;
        }

        public DeviceConnection Device { get; }
    }

    /// <summary>Finds the phone folder by polling and announces its arrival and removal.</summary>
    public static class DeviceSupport
    {
        public const string StateConnected = "connected";
        public const string StateUnplugged = "unplugged";

        private static readonly ConcurrentQueue<Action> pending = new ConcurrentQueue<Action>();
        private static Control uiWindow;
        private static Timer pollTimer;
        private static string phoneFolder;
        private static MobilePlatformID platform;
        private static EventHandler<DeviceEventArgs> deviceArrived;
        private static EventHandler<DeviceEventArgs> deviceRemoved;

        public static event EventHandler<DeviceEventArgs> DeviceArrived
        {
            add
            {
                Capture();
                deviceArrived += value;
            }
            remove { deviceArrived -= value; }
        }

        public static event EventHandler<DeviceEventArgs> DeviceRemoved
        {
            add
            {
                Capture();
                deviceRemoved += value;
            }
            remove { deviceRemoved -= value; }
        }

        /// <summary>The phone present now, or null.</summary>
        public static DeviceConnection Current { get; private set; }

        public static void Initialize(MobilePlatformID platforms)
        {
            if (pollTimer != null)
            {
                return;
            }
            phoneFolder = Environment.GetEnvironmentVariable("GARBEMEX_PHONE_DIR");
            string name = Environment.GetEnvironmentVariable("GARBEMEX_PHONE_PLATFORM");
            platform = string.Equals(name, "ios", StringComparison.OrdinalIgnoreCase) ? MobilePlatformID.iOS
                : string.Equals(name, "android", StringComparison.OrdinalIgnoreCase) ? MobilePlatformID.Android : platforms;
            pollTimer = new Timer(state => Poll(), null, 0, 1000);
        }

        /// <summary>The state word the phone reports now (see the file header).</summary>
        public static string ReadState()
        {
            string value = Environment.GetEnvironmentVariable("GARBEMEX_PHONE_STATE");
            if (string.IsNullOrWhiteSpace(value))
            {
                return StateConnected;
            }
            try
            {
                if (value.IndexOfAny(new[] { '/', '\\' }) >= 0)
                {
                    value = File.Exists(value) ? File.ReadAllText(value) : StateConnected;
                }
            }
            catch (IOException)
            {
                return StateConnected;
            }
            return value.Trim().ToLowerInvariant();
        }

        internal static void Capture()
        {
            if (SynchronizationContext.Current != null && (uiWindow == null || uiWindow.InvokeRequired))
            {
                Control window = new Control();
                window.CreateControl();
                uiWindow = window;
            }
        }

        /// <summary>Runs the action on the captured UI thread, or at once if there is none. Actions run in the order
        /// they were posted (Mono's BeginInvoke may deliver posts out of order, so each post drains one queue).</summary>
        internal static void Post(Action action)
        {
            Control window = uiWindow;
            if (window == null)
            {
                action();
                return;
            }
            pending.Enqueue(action);
            window.BeginInvoke(new MethodInvoker(() =>
            {
                Action next;
                while (pending.TryDequeue(out next))
                {
                    next();
                }
            }));
        }

        private static void Poll()
        {
            bool present = !string.IsNullOrEmpty(phoneFolder) && Directory.Exists(phoneFolder) && ReadState() != StateUnplugged;
            DeviceConnection device = Current;
            if (present && device == null)
            {
                device = new DeviceConnection(Path.GetFullPath(phoneFolder), platform);
                Current = device;
                Post(() => deviceArrived?.Invoke(null, new DeviceEventArgs(device)));
            }
            else if (!present && device != null)
            {
                Current = null;
                device.GetConnector().Unplug();
                Post(() => deviceRemoved?.Invoke(null, new DeviceEventArgs(device)));
            }
        }
    }
}
