// Stand-in for the phone library's connector: walks the connection steps and states the connect pages react to,
// driven by the state the phone folder reports (DeviceSupport.ReadState). Replacement written from the callers.
using System;
using System.ComponentModel;
using System.Threading;

namespace ZALRELIN.Device
{
    public class Connector : INativeSubscription
    {
        private static readonly ConnectionStep[] DriverSteps =
        {
            ConnectionStep.Waitting, ConnectionStep.SearchDriver, ConnectionStep.InstallDriver, ConnectionStep.DriverInstalled
        };

        private readonly DeviceInfo info;
        private readonly DeviceStatus status;
        private volatile bool connected;
        private volatile bool removed;
        private DeviceConnectionStatus connectionStatus = DeviceConnectionStatus.WaitingForConnecting;
        private ConnectTask connectTask;

        public Connector(string folder, MobilePlatformID platform)
        {
            info = new DeviceInfo(folder, platform);
            status = new DeviceStatus(folder);
        }

        public event DeviceStatusHandler DeviceConnectionStatusChanged;

        public event DeviceStatusHandler EnterSleepEvent;

        public event DeviceStepHandler ConnectStepChanged;

        public event EventHandler OnConnectSuccessfully;

        public event ProgressChangedEventHandler ProgressChanged;

        public event AnalyseCallback AnalyseCompleted;

        public bool IsRemoved => removed;

        public bool IsConnected() => connected;

        public DeviceConnectionStatus GetConnectionStatus() => connectionStatus;

        public DeviceStatus GetStatus() => status;

        public DeviceInfo GetInfo() => info;

        public void AddCompletedHandler(AnalyseCallback handler)
        {
            AnalyseCompleted += handler;
        }

        /// <summary>Connects from the start: driver steps with progress, then the state the phone reports.</summary>
        public ConnectTask StartConnect(ConnectMode mode, IntPtr ownerHandle, ConnectFlags flags, AnalyseCallback completed, object userState)
        {
            StopConnect();
            connected = false;
            connectTask = ConnectTask.Run(RunConnect, completed, userState);
            return connectTask;
        }

        /// <summary>Waits until the phone no longer asks for trust or its passcode; succeeds then.</summary>
        public ConnectTask Start(ConnectMode mode, ConnectFlags flags, AnalyseCallback completed, object userState)
        {
            return ConnectTask.Run(task =>
            {
                while (!task.IsCanceled && !removed && NeedsUser(DeviceSupport.ReadState()))
                {
                    Thread.Sleep(500);
                }
                return !task.IsCanceled && !removed;
            }, completed, userState);
        }

        /// <summary>Checks once whether the phone still asks for trust or its passcode.</summary>
        public ConnectTask Retry(AnalyseCallback completed, object userState)
        {
            return ConnectTask.Run(task => !removed && !NeedsUser(DeviceSupport.ReadState()), completed, userState);
        }

        /// <summary>A queued task started by CallAsync; the connect that follows it resets the state itself.</summary>
        public ConnectTask AddTask(AnalyseCallback completed, object userState)
        {
            return new ConnectTask(task => true, completed, userState);
        }

        public void RestartAutoConnect()
        {
            StopConnect();
            connected = false;
            connectionStatus = DeviceConnectionStatus.WaitingForConnecting;
        }

        /// <summary>Stops connecting (cancels the running connect task).</summary>
        public void StopConnect()
        {
            connectTask?.Cancel();
        }

        internal void Unplug()
        {
            removed = true;
            RestartAutoConnect();
            connectionStatus = DeviceConnectionStatus.Disconnected;
        }

        private static bool NeedsUser(string state) => state == "auth" || state == "locked";

        private bool RunConnect(ConnectTask task)
        {
            for (int i = 0; i < DriverSteps.Length; i++)
            {
                if (task.IsCanceled || removed)
                {
                    return false;
                }
                RaiseStep(DriverSteps[i]);
                Report(task, (i + 1) * 20);
                Thread.Sleep(300);
            }
            string last = null;
            while (!task.IsCanceled && !removed)
            {
                string state = DeviceSupport.ReadState();
                if (state != last)
                {
                    last = state;
                    switch (state)
                    {
                        case DeviceSupport.StateConnected:
                            RaiseStep(ConnectionStep.Connected);
                            Report(task, 100);
                            connected = true;
                            SetStatus(DeviceConnectionStatus.Connected);
                            RaiseAnalysed(PlatformState.Succeeded);
                            DeviceSupport.Post(() => OnConnectSuccessfully?.Invoke(this, EventArgs.Empty));
                            return true;
                        case "debug":
                            RaiseStep(ConnectionStep.NeedDebug);
                            SetStatus(DeviceConnectionStatus.NeedDebugMode);
                            break;
                        case "auth":
                        case "locked":
                            RaiseStep(state == "auth" ? ConnectionStep.NeedAuth : ConnectionStep.NeedPassword);
                            SetStatus(state == "auth" ? DeviceConnectionStatus.NeedAuth : DeviceConnectionStatus.NeedPassword);
                            if (info.GetPlatform() == MobilePlatformID.iOS)
                            {
                                // the iOS page waits with Start() and reconnects when the phone is trusted/unlocked
                                return false;
                            }
                            break;
                        case "recovery":
                            SetStatus(DeviceConnectionStatus.WaitingForConnecting);
                            RaiseAnalysed(PlatformState.Recovery);
                            break;
                        case DeviceSupport.StateUnplugged:
                            break;
                        default:
                            RaiseStep(ConnectionStep.ConnectDeviceFailed);
                            SetStatus(DeviceConnectionStatus.Disconnected);
                            RaiseAnalysed(PlatformState.Failed);
                            return false;
                    }
                }
                Thread.Sleep(500);
            }
            return false;
        }

        private void Report(ConnectTask task, int percent)
        {
            task.Report(percent);
            ProgressChangedEventArgs e = new ProgressChangedEventArgs(percent, null);
            DeviceSupport.Post(() => ProgressChanged?.Invoke(this, e));
        }

        private void RaiseStep(ConnectionStep step)
        {
            ConnectStepEventArgs e = new ConnectStepEventArgs(step);
            DeviceSupport.Post(() => ConnectStepChanged?.Invoke(this, e));
        }

        /// <summary>States that need the user (debugging, trust, passcode) or a failure go out as EnterSleepEvent.</summary>
        private void SetStatus(DeviceConnectionStatus value)
        {
            connectionStatus = value;
            DeviceStatusEventArgs e = new DeviceStatusEventArgs(value, this);
            if (value == DeviceConnectionStatus.Connected || value == DeviceConnectionStatus.WaitingForConnecting)
            {
                DeviceSupport.Post(() => DeviceConnectionStatusChanged?.Invoke(this, e));
            }
            else
            {
                DeviceSupport.Post(() => EnterSleepEvent?.Invoke(this, e));
            }
        }

        private void RaiseAnalysed(PlatformState state)
        {
            AnalyseEventArgs e = new AnalyseEventArgs(state, null, null);
            DeviceSupport.Post(() => AnalyseCompleted?.Invoke(this, e));
        }
    }
}
