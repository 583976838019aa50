/*
 * Runs the device-connection flow in a page control that switches between a connecting page, the
 * error page and other pages created on first need: sleep, authorization, debug-mode, password and
 * recovery. ConnectDevice stores the connection, re-subscribes to the connector's status, sleep,
 * step and success events, shows the connecting page and starts a connect task whose progress
 * feeds the connecting page. Connector callbacks reach page switches only through SafeInvoke or
 * SafeBeginInvoke, and several of them return early once the hosting form is unavailable. When the
 * device is reported ready and connected, OnConnectSuccess is raised. ResumeDeviceEvents detaches
 * again and hands control back to automatic connection.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using GarbeMex;
using ZALRELIN.Common;
using ZALRELIN.Device;
using WUL.Ctrls;
using WUL.Localization;

namespace UI.Connection
{
    public class ConnectPage : BasePage
    {
        #region private variables

        private System.ComponentModel.IContainer components;
        private GPageControl devicePages;
        /// <summary>
        /// Backing delegate for OnConnectSuccess. Only RaiseConnectSuccess invokes it, and only
        /// after its connection checks pass.
        /// </summary>
        private MethodInvoker onConnectSuccess;
        /// <summary>
        /// The connection being watched. ConnectDevice sets it, and until then it is null, which
        /// several handlers check before using it.
        /// </summary>
        private DeviceConnection device;
        /// <summary>
        /// Task from the most recent StartConnect call. It is cancelled when the user cancels or
        /// when a driver install fails, and its ProgressChanged event drives the connecting page's
        /// progress.
        /// </summary>
        private ConnectTask connectTask;
        private ConnectingPage connectingPage;
        private ConnectErrorPage connectErrorPage;
        /// <summary>
        /// This field and the four after it are null until ShowPageAction first needs their page
        /// type. ShowPageAction then builds the page, adds it to devicePages and reuses it from
        /// then on.
        /// </summary>
        private SetupSleepPage sleepPage;
        private SetupAuthPage authPage;
        private USBDebugPage usbDebugPage;
        private iOSSetupAuthPage iosAuthPage;
        private iOSNeedPasswordPage passwordPage;
        private iOSRecoveryPage recoveryPage;
        #endregion
        #region event

        public event MethodInvoker OnConnectSuccess
        {
            // Compare-and-swap loop: it rereads and recombines until no other thread has replaced
            // the delegate between the read and the exchange, so concurrent subscriptions are not
            // lost.
            add
            {
                MethodInvoker handler;
                MethodInvoker compared;

                do
                {
                    handler = this.onConnectSuccess;
                    MethodInvoker combined = (MethodInvoker)Delegate.Combine(handler, value);
                    compared = System.Threading.Interlocked.CompareExchange(ref this.onConnectSuccess, combined, handler);
                }
                while (compared != handler);
            }

            // Mirror of add. Removing a handler that is not present leaves the list as it is, and
            // removing the last one sets the field to null.
            remove
            {
                MethodInvoker handler;
                MethodInvoker compared;

                do
                {
                    handler = this.onConnectSuccess;
                    MethodInvoker remaining = (MethodInvoker)Delegate.Remove(handler, value);
                    compared = System.Threading.Interlocked.CompareExchange(ref this.onConnectSuccess, remaining, handler);
                }
                while (compared != handler);
            }
        }

        #endregion 
        #region Constructor & Destructor
        /// <summary>
        /// Initializes a new instance of the <see cref="ConnectPage"/> class.
        /// </summary>
        public ConnectPage()
        {
            this.InitializeComponent();
            // Must run after InitializeComponent, because it adds pages to devicePages, which that
            // method creates.
            this.InitPage();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.devicePages = new GPageControl();
            ((System.ComponentModel.ISupportInitialize)(this.devicePages)).BeginInit();
            this.SuspendLayout();
            // 
            // devicePages
            // 
            this.devicePages.Dock = System.Windows.Forms.DockStyle.Fill;
            this.devicePages.Location = new System.Drawing.Point(0, 0);
            this.devicePages.Name = "devicePages";
            this.devicePages.Size = new System.Drawing.Size(894, 472);
            this.devicePages.TabStop = false;
            // 
            // ConnectPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.GControls.Add(this.devicePages);
            this.Name = "ConnectPage";
            this.Size = new System.Drawing.Size(894, 472);
            ((System.ComponentModel.ISupportInitialize)(this.devicePages)).EndInit();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Inits the page.
        /// </summary>
        private void InitPage()
        {
            // BeginUpdate and EndUpdate batch the two page additions. The finally block makes sure
            // EndUpdate runs even if a page constructor throws, so the control is not left in
            // update mode.
            this.devicePages.BeginUpdate();

            try
            {
                // The connecting and error pages exist from the start; every other page is added
                // on demand.
                this.connectingPage = new ConnectingPage(this.device);
                this.connectingPage.CancelConnectEvent += this.connectingPage_CancelConnectEvent;
                this.devicePages.Pages.Add(this.connectingPage);

                this.connectErrorPage = new ConnectErrorPage(this.device);
                this.connectErrorPage.RetryConnect += this.connectErrorPage_RetryConnect;
                this.devicePages.Pages.Add(this.connectErrorPage);
            }
            finally
            {
                this.devicePages.EndUpdate();
            }
        }
        #endregion Constructor & Destructor          
        #region Event Handler
        /// <summary>
        /// Subscribes the device events, removing earlier subscriptions first.
        /// </summary>
        public void SubscribeDeviceEvents()
        {
            // Without a connection there is nothing to subscribe to.
            if (this.device == null)
            {
                return;
            }

            // Each handler is removed before it is added, which keeps a single subscription per
            // event. Without this, repeated ConnectDevice or retry calls would make every handler
            // fire several times.
            this.device.GetConnector().DeviceConnectionStatusChanged -= this.Device_DeviceConnectionStatusChanged;
            this.device.GetConnector().EnterSleepEvent -= this.Device_EnterSleepEvent;
            this.device.GetConnector().ConnectStepChanged -= this.Device_ConnectStepChanged;
            this.device.GetConnector().OnConnectSuccessfully -= this.OnDeviceReady;
            this.device.GetConnector().DeviceConnectionStatusChanged += this.Device_DeviceConnectionStatusChanged;
            this.device.GetConnector().EnterSleepEvent += this.Device_EnterSleepEvent;
            this.device.GetConnector().ConnectStepChanged += this.Device_ConnectStepChanged;
            this.device.GetConnector().OnConnectSuccessfully += this.OnDeviceReady;
        }

        /// <summary>
        /// Determines whether the hosting form is available.
        /// </summary>
        /// <returns></returns>
        private bool IsFormAvailable()
        {
            // Handlers reached from connector events call this before marshalling work. A form
            // with no handle yet, or one that is being disposed, counts as unavailable, and so
            // does this page when it is not placed on any form.
            Form form = this.FindForm();
            return form != null && form.IsHandleCreated && !form.Disposing && !form.IsDisposed;
        }

        /// <summary>
        /// Handles the DeviceConnectionStatusChanged event of the Device control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="DeviceStatusEventArgs"/> instance containing the event data.</param>
        private void Device_DeviceConnectionStatusChanged(object sender, DeviceStatusEventArgs e)
        {
            ((INativeSubscription)e.GetDevice()).AnalyseCompleted -= this.Device_AnalyseCompleted;
            ((INativeSubscription)e.GetDevice()).AnalyseCompleted += this.Device_AnalyseCompleted;
            // The AnalyseCompleted handler on the reporting device was dropped and re-added just
            // above, so it stays single. Unlike the sleep and step handlers, this one passes work
            // to SafeInvoke without checking the form first.
            this.SafeInvoke(new EventHandler(this.OnDeviceConnectionStatusChanged), sender, e);
        }

        private void OnDeviceConnectionStatusChanged(object sender, EventArgs e)
        {
            // Any status change, whatever its value, returns to the connecting page.
            this.ShowPage(DevicePageType.Connecting);
        }

        /// <summary>
        /// Handles the AnalyseCompleted event of the device.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="AnalyseEventArgs"/> instance containing the event data.</param>
        private void Device_AnalyseCompleted(object sender, AnalyseEventArgs e)
        {
            // The form is checked before queuing and again in HandleAnalyseCompleted, because it
            // may close between the queuing and the run.
            if (!this.IsFormAvailable())
            {
                return;
            }

            this.SafeBeginInvoke(new AnalyseCallback(this.HandleAnalyseCompleted), sender, e);
        }

        /// <summary>
        /// Shows the recovery page when the analysed device needs it.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="AnalyseEventArgs"/> instance containing the event data.</param>
        private void HandleAnalyseCompleted(object sender, AnalyseEventArgs e)
        {
            if (!this.IsFormAvailable())
            {
                return;
            }

            // Android analysis results are ignored; only other platforms can reach the recovery
            // page.
            if (this.device.GetInfo().GetPlatform() == MobilePlatformID.Android)
            {
                return;
            }

            // The recovery page is shown only when analysis reports Recovery while the connector
            // still reports Normal or Update working mode. Any other combination leaves the
            // current page in place.
            if (e.GetState() == PlatformState.Recovery)
            {
                if (this.device.GetConnector().GetStatus().GetWorkingMode() == DeviceWorkingMode.Normal || this.device.GetConnector().GetStatus().GetWorkingMode() == DeviceWorkingMode.Update)
                {
                    this.ShowPage(DevicePageType.Recovery);
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the device is mounted.
        /// </summary>
        public bool IsMounted
        {
            get
            {
                // True when the connector reports a drive with a non-empty letter. It reads
                // through device with no null check, so ConnectDevice must have set a connection
                // first.
                return !string.IsNullOrEmpty(this.device.GetConnector().GetStatus().GetDrive().GetLetter());
            }
        }

        /// <summary>
        /// Device_s the enter sleep event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DeviceStatusEventArgs"/> instance containing the event data.</param>
        private void Device_EnterSleepEvent(object sender, DeviceStatusEventArgs e)
        {
            if (!this.IsFormAvailable())
            {
                return;
            }

            this.SafeBeginInvoke(new DeviceStatusHandler(this.OnEnterSleep), sender, e);
        }

        /// <summary>
        /// 检测设备断开连接/是否需要安装驱动（或其他的）等其它事件后，需要调用此事件来更改导向页面
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DeviceStatusEventArgs"/> instance containing the event data.</param>
        private void OnEnterSleep(object sender, DeviceStatusEventArgs e)
        {
            // Nothing happens when there is no connection or when shutdown has been requested, so
            // pages are not switched during teardown.
            if (this.device != null && !AppStartup.GetShutdownRequested())
            {
                // Maps the status to a page. Connected leaves the current page as it is. The
                // debug-mode, auth and password statuses go to their setup pages. Waiting,
                // disconnected and any unlisted status all show the error page.
                switch (e.GetStatus())
                {
                    case DeviceConnectionStatus.WaitingForConnecting:
                        this.ShowPage(DevicePageType.ConnectFailed);
                        return;
                    case DeviceConnectionStatus.Connected:
                        break;
                    case DeviceConnectionStatus.Disconnected:
                        this.ShowPage(DevicePageType.ConnectFailed);
                        return;
                    case DeviceConnectionStatus.NeedDebugMode:
                        this.ShowPage(DevicePageType.NeedDebugMode);
                        return;
                    case DeviceConnectionStatus.NeedAuth:
                        this.ShowPage(DevicePageType.NeedAuth);
                        return;
                    case DeviceConnectionStatus.NeedPassword:
                        this.ShowPage(DevicePageType.Password);
                        return;
                    default:
                        this.ShowPage(DevicePageType.ConnectFailed);
                        return;
                }
            }
        }

        /// <summary>
        /// Device_s the connect step changed event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        private void Device_ConnectStepChanged(object sender, ConnectStepEventArgs e)
        {
            if (!this.IsFormAvailable())
            {
                return;
            }

            this.SafeBeginInvoke(new DeviceStepHandler(this.OnConnectStepChanged), sender, e);
        }

        private void OnConnectStepChanged(object sender, ConnectStepEventArgs e)
        {
            // Step updates only matter while the device is not yet connected; once the connector
            // reports connected, they are dropped.
            if (this.device != null && !this.device.GetConnector().IsConnected())
            {
                // Hands the connection to the connecting page if that page was built without one.
                if (this.connectingPage.Device == null)
                {
                    this.connectingPage.Device = this.device;
                }

                Logger.Write("......device_ConnectStepChanged Step: " + e.GetStep(), LogLevel.RunInfo);
                var displayName = this.device.GetInfo().DisplayName;

                // Progress steps only change the connecting page's text, using localized strings
                // with the device name filled in. Steps that need user action switch to the debug,
                // auth or password page instead.
                switch (e.GetStep())
                {
                    case ConnectionStep.Waitting:
                        this.connectingPage.StepInfo = ML.GetText("INF_Waitting", "Waiting");
                        break;
                    case ConnectionStep.SearchDriver:
                        this.connectingPage.StepInfo = string.Format(ML.GetText("DriverInstallStep.SearchDriver", "Searching {0} driver"), displayName);
                        break;
                    case ConnectionStep.DownloadDriver:
                        this.connectingPage.StepInfo = string.Format(ML.GetText("DriverInstallStep.DownloadDriver", "Downloading {0} driver"), displayName);
                        break;
                    case ConnectionStep.Decompress:
                        this.connectingPage.StepInfo = string.Format(ML.GetText("DriverInstallStep.Decompress", "Decompressing driver files"), displayName);
                        break;
                    case ConnectionStep.InstallDriver:
                        this.connectingPage.StepInfo = string.Format(ML.GetText("DriverInstallStep.InstallDriver", "Installing {0} driver"), displayName);
                        break;
                    case ConnectionStep.NeedDebug:
                        this.ShowPage(DevicePageType.NeedDebugMode);
                        break;
                    case ConnectionStep.NeedAuth:
                        this.ShowPage(DevicePageType.NeedAuth);
                        break;
                    case ConnectionStep.NeedPassword:
                        this.ShowPage(DevicePageType.Password);
                        break;
                    case ConnectionStep.UsbInstallFailed:
                    case ConnectionStep.UsbConnectFailed:
                        this.connectingPage.StepInfo = ML.GetText("DriverInstallStep.Replug", "Need replug");

                        // When a replug step comes during a failed driver install, automatic
                        // connection is restarted and this page's task, if there is one, is
                        // cancelled.
                        if (this.device.GetConnector().GetConnectionStatus() == DeviceConnectionStatus.InstallDriverFailed)
                        {
                            this.device.GetConnector().RestartAutoConnect();
                            this.connectTask?.Cancel();
                        }

                        break;
                    // Both steps lead into device initialization, so the connecting page is
                    // brought back in case another page was showing.
                    case ConnectionStep.DriverInstalled:
                    case ConnectionStep.StartInstallNeedIcon:
                        this.connectingPage.StepInfo = string.Format(ML.GetText("DriverInstallStep.InitializeDevice", "Initializing device"), displayName);
                        this.ShowPage(DevicePageType.Connecting);
                        break;
                    case ConnectionStep.Connected:
                        this.connectingPage.StepInfo = ML.GetText("INF_PhoneTransfer_Connecting_Hint", "Connecting...");
                        this.ShowPage(DevicePageType.Connecting);
                        break;
                    case ConnectionStep.InstallDaemonAssist:
                        this.connectingPage.StepInfo = ML.GetText("DriverInstallStep.InstallDaemon", "Installing Android driver on your device");
                        break;
                    case ConnectionStep.InstallAssist:
                        // Fills the device's display name and this computer's name into the
                        // localized format.
                        this.connectingPage.StepInfo = string.Format(ML.GetText("INF_UpdateDaemonStep"), this.device.GetInfo().DisplayName, Environment.MachineName);
                        break;
                    case ConnectionStep.NeedConfirmationForApkInstall:
                        // Asks the user to allow installs from unknown sources; the visible page
                        // is left unchanged.
                        MsgBox.ShowInformation(ML.GetText("INF_IsAllowUnMarketInstal", "To install applications directly from local computer, please enable \"Unknown sources\" on the phone by Settings > Applications > Unknown sources."));
                        break;
                    case ConnectionStep.WaitingForDeviceConnected:
                    case ConnectionStep.ConnectDeviceSuccess:
                    case ConnectionStep.ConnectDeviceFailed:
                    case ConnectionStep.ConnectDeviceTimeOut:
                    case ConnectionStep.ConnectDeviceTryAgain:
                    case ConnectionStep.StartDebugModeFailed:
                    case ConnectionStep.InstallAllDriverFailed:
                    case ConnectionStep.UsbIsWorkingFailed:
                    case ConnectionStep.ExtConnectFailed:
                    // The listed steps and any step not handled above share the generic
                    // "Connecting your {0}" text.
                    default:
                        this.connectingPage.StepInfo = string.Format(ML.GetText("INF_DeviceConnecting1", "Connecting your {0}"), displayName);
                        break;
                }
            }
        }

        /// <summary>
        /// Handles the CancelConnectEvent event of the ConnectingPage1 control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void connectingPage_CancelConnectEvent(object sender, EventArgs e)
        {
            // A user cancel stops the current task if one was started, then always lands on the
            // error page, where Retry can start over.
            if (this.connectTask != null)
            {
                this.connectTask.Cancel();
            }

            this.ShowPage(DevicePageType.ConnectFailed);
        }

        /// <summary>
        /// 设备连接成功事件，当设备已经连接时触发此事件
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        public void OnDeviceReady(object sender, EventArgs e)
        {
            if (!this.IsFormAvailable())
            {
                return;
            }

            // Android devices first run the adb authorization check. Success is then raised from
            // that check's callback instead of here.
            if (this.device.GetInfo().GetPlatform() == MobilePlatformID.Android)
            {
                this.device.GetInfo().CheckAdbAuthorsts(new AnalyseCallback(this.Device_OnCheckDeviceAdbAuthstsCompleted), null);
                return;
            }

            // Other platforms raise success at once, but only while the connector still reports
            // connected.
            if (this.device.GetConnector().IsConnected())
            {
                this.RaiseConnectSuccess();
            }
        }

        /// <summary>
        /// Shows the connect failed page when the device is no longer connected.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        public void OnDeviceDisconnected(object sender, EventArgs e)
        {
            // Switches to the error page only when the connector really reports disconnected, so a
            // late call after a reconnection is ignored.
            if (this.device != null && !this.device.GetConnector().IsConnected())
            {
                this.ShowPage(DevicePageType.ConnectFailed);
            }
        }

        /// <summary>
        /// Handles the completion of the adb authorization check of the device.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="AnalyseEventArgs"/> instance containing the event data.</param>
        private void Device_OnCheckDeviceAdbAuthstsCompleted(object sender, AnalyseEventArgs e)
        {
            // The check's result in e is not inspected. RaiseConnectSuccess still checks the
            // connection itself before notifying anyone.
            this.RaiseConnectSuccess();
        }

        /// <summary>
        /// Logs the connected device information and raises the connect success event.
        /// </summary>
        private void RaiseConnectSuccess()
        {
            // All three conditions must hold, because the log message reads several info
            // properties. If any of them fails, subscribers are not notified.
            if (this.device != null && this.device.GetConnector().IsConnected() && this.device.GetInfo() != null)
            {
                var info = this.device.GetInfo();
                var msg = $"......device [{info.DisplayName}] connected. info is... platform: {info.GetPlatform()}; version: {info.OSVersion}; model: {info.Model}; brand: {info.Brand}; manufacturer: {info.Manufacturer}";
                if (info.GetPlatform() == MobilePlatformID.Android)
                {
                    // The daemon version is added only for Android devices that have a daemon.
                    if (this.device.GetDaemon() != null)
                    {
                        msg += "; daemonManager Version: " + this.device.GetDaemon().GetLocalVersion();
                    }
                }

                Trace.WriteLine(msg);
                // Subscribers are notified after the trace line, using a single read of the
                // delegate field.
                this.onConnectSuccess?.Invoke();
            }
        }

        /// <summary>
        /// Handles the RetryConnect event of the ConnectErrorPage1 control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void connectErrorPage_RetryConnect(object sender, EventArgs e)
        {
            if (this.device != null)
            {
                // Starts a connector task with null arguments asynchronously, then runs the normal
                // ConnectDevice flow with the stored connection.
                this.device.GetConnector().AddTask(null, null).CallAsync();
                this.ConnectDevice(this.device);
            }
            else
            {
                // Without a connection, Retry just keeps the error page showing.
                this.devicePages.ActivePage = this.connectErrorPage;
            }
        }

        /// <summary>
        /// Connects the device.
        /// </summary>
        /// <param name="connection">The device connection.</param>
        public void ConnectDevice(DeviceConnection connection)
        {
            // A null connection asks for the UsbConnect page, which ShowPageAction maps to the
            // same error page.
            if (connection == null)
            {
                this.ShowPage(DevicePageType.UsbConnect);
                return;
            }

            // A different connection replaces the stored one; every later handler works on the new
            // one.
            if (this.device != connection)
            {
                this.device = connection;
            }

            // Subscribes before the task starts, so events raised by the new attempt reach this
            // page.
            this.SubscribeDeviceEvents();
            this.ShowPage(DevicePageType.Connecting);
            // The hosting form's handle is passed to the connector. FindForm must return a form
            // here, so ConnectDevice works only once this page is hosted on a form.
            this.connectTask = connection.GetConnector().StartConnect(ConnectMode.Connect, this.FindForm().Handle, ConnectFlags.None, null, null);

            // StartConnect may return null; in that case no progress is tracked.
            if (this.connectTask != null)
            {
                this.connectTask.ProgressChanged += this.connectTask_ProgressChanged;
            }
        }

        /// <summary>
        /// Removes the device event handlers and restarts the automatic connection.
        /// </summary>
        public void ResumeDeviceEvents()
        {
            // Detaches the same four handlers that SubscribeDeviceEvents adds, then lets the
            // connector reconnect on its own.
            if (this.device != null)
            {
                this.device.GetConnector().DeviceConnectionStatusChanged -= this.Device_DeviceConnectionStatusChanged;
                this.device.GetConnector().EnterSleepEvent -= this.Device_EnterSleepEvent;
                this.device.GetConnector().ConnectStepChanged -= this.Device_ConnectStepChanged;
                this.device.GetConnector().OnConnectSuccessfully -= this.OnDeviceReady;
                this.device.GetConnector().RestartAutoConnect();
            }
        }

        /// <summary>
        /// Handles the ProgressChanged event of the ConnectTask control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="ProgressChangedEventArgs"/> instance containing the event data.</param>
        private void connectTask_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Progress reports that arrive during shutdown are dropped instead of being
            // marshalled.
            if (AppStartup.GetShutdownRequested())
            {
                return;
            }

            this.SafeInvoke(new ProgressChangedEventHandler(this.UpdateProgress), sender, e);
        }

        /// <summary>
        /// Updates the progress of the connecting page.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.ComponentModel.ProgressChangedEventArgs"/> instance containing the event data.</param>
        private void UpdateProgress(object sender, ProgressChangedEventArgs e)
        {
            if (this.connectingPage != null)
            {
                this.connectingPage.Progress = e.ProgressPercentage;
            }
        }

        /// <summary>
        /// Shows a state line and its progress on the connecting page (the connected device, a transfer).
        /// </summary>
        public void ShowState(string text, int progress)
        {
            // Switches pages directly rather than through SafeInvoke, which ShowPage uses.
            this.devicePages.ActivePage = this.connectingPage;
            this.connectingPage.StepInfo = text;
            this.connectingPage.Progress = progress;
        }

        /// <summary>
        /// Shows the page.
        /// 修改界面所显示的页面的
        /// </summary>
        /// <param name="devicePageType">Type of the device page.</param>
        public void ShowPage(DevicePageType devicePageType)
        {
            // Most page switches in this class go through this method. ShowState and the Retry
            // fallback are the exceptions: they set ActivePage directly.
            this.SafeInvoke(new Action<DevicePageType>(this.ShowPageAction), devicePageType);
        }

        /// <summary>
        /// Shows the page action.
        /// </summary>
        /// <param name="devicePageType">Type of the device page.</param>
        private void ShowPageAction(DevicePageType devicePageType)
        {
            // Every page other than the connecting and error pages is built on first request with
            // the device as it is at that moment, then reused. A page built earlier keeps the
            // connection it was given, even if ConnectDevice later switches to another device.
            switch (devicePageType)
            {
                case DevicePageType.Connecting:
                    this.devicePages.ActivePage = this.connectingPage;
                    break;
                case DevicePageType.Sleep:
                    if (this.sleepPage == null)
                    {
                        this.sleepPage = new SetupSleepPage(this.device)
                            {
                                TabStop = true,
                                Visible = false
                            };
                        this.devicePages.Pages.Add(this.sleepPage);
                    }

                    this.devicePages.ActivePage = this.sleepPage;
                    break;
                case DevicePageType.NeedAuth:
                    // The auth page depends on the platform: Android and iOS each have their own
                    // page, and any other platform leaves the current page showing.
                    switch (this.device.GetInfo().GetPlatform())
                    {
                        case MobilePlatformID.Android:
                            if (this.authPage == null)
                            {
                                this.authPage = new SetupAuthPage(this.device);
                                this.devicePages.Pages.Add(this.authPage);
                            }

                            this.devicePages.ActivePage = this.authPage;
                            break;
                        case MobilePlatformID.iOS:
                            if (this.iosAuthPage == null)
                            {
                                this.iosAuthPage = new iOSSetupAuthPage(this.device);
                                // The iOS auth page and the password page both report leaving
                                // sleep through Device_Handle_ExitSleep, which reconnects.
                                this.iosAuthPage.ExitSleep += this.Device_Handle_ExitSleep;
                                this.devicePages.Pages.Add(this.iosAuthPage);
                            }

                            this.devicePages.ActivePage = this.iosAuthPage;
                            break;
                        default:
                            break;
                    }

                    break;
                case DevicePageType.NeedDebugMode:
                    if (this.usbDebugPage == null)
                    {
                        this.usbDebugPage = new USBDebugPage(this.device);
                        this.devicePages.Pages.Add(this.usbDebugPage);
                    }

                    this.devicePages.ActivePage = this.usbDebugPage;
                    break;
                case DevicePageType.Password:
                    if (this.passwordPage == null)
                    {
                        this.passwordPage = new iOSNeedPasswordPage(this.device);
                        this.passwordPage.ExitSleepEvent += this.Device_Handle_ExitSleep;
                        this.devicePages.Pages.Add(this.passwordPage);
                    }

                    this.devicePages.ActivePage = this.passwordPage;
                    break;
                case DevicePageType.Recovery:
                    if (this.recoveryPage == null)
                    {
                        this.recoveryPage = new iOSRecoveryPage(this.device);
                        this.devicePages.Pages.Add(this.recoveryPage);
                    }

                    this.devicePages.ActivePage = this.recoveryPage;
                    break;
                case DevicePageType.ConnectFailed:
                case DevicePageType.UsbConnect:
                    // A failed connection and a missing connection share the error page.
                    this.devicePages.ActivePage = this.connectErrorPage;
                    break;
                default:
                    // Any other page type, including ones not listed here, is only traced and
                    // changes nothing on screen.
                    Trace.WriteLine("[ConnectForm] show page..." + devicePageType);
                    break;
            }
        }

        /// <summary>
        /// Handles the exit sleep events of the iOS pages by reconnecting the device.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void Device_Handle_ExitSleep(object sender, EventArgs e)
        {
            // Re-runs the full connect flow with the stored connection: re-subscribe, show the
            // connecting page, start a new task.
            this.ConnectDevice(this.device);
        }
        #endregion
    }
}
