/*
 * Waits on a passcode-locked iOS device. When the page loads it starts a connect scan, and the
 * Retry button starts a connector retry; either one can end the page by raising ExitSleepEvent.
 * The scan raises the event only on success, while a retry raises it whatever its result. The
 * scan's task is kept in a field until it completes, so disposing the page before then cancels it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using WUL.Ctrls;
using WUL.Localization;
using ZALRELIN.Device;

namespace UI.Connection
{
    /// <summary>
    /// Shown while the iOS device is locked with a passcode: waits for the unlock (or Retry) and raises ExitSleepEvent.
    /// </summary>
    public class iOSNeedPasswordPage : GarbeMex.BasePage
    {
        private GLabel labTip;
        private GButton btnRetry;
        private DeviceConnection device;
        /// <summary>
        /// Non-null only while the load's connect scan runs; it is cleared on completion and on
        /// disposal.
        /// </summary>
        private ConnectTask task;

        public event EventHandler ExitSleepEvent;

        public iOSNeedPasswordPage(DeviceConnection device)
        {
            this.InitializeComponent();
            this.device = device;
            this.Disposed += new EventHandler(this.iOSNeedPasswordPage_Disposed);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            this.task = this.device.GetConnector().Start(ConnectMode.Connect, ConnectFlags.DeviceScan, new AnalyseCallback(this.OnConnectCompleted), null);
        }

        protected override void OnLanguageChanged(EventArgs args)
        {
            base.OnLanguageChanged(args);
            this.labTip.Text = string.Format(ML.GetText("INF_iOSNeedPassword", "{0} is locked with a passcode. Enter the passcode on the device, then click \"Retry\"."), this.device.GetInfo().DisplayName);
            this.btnRetry.Text = ML.GetText("INF_Retry", "Retry");
        }

        private void OnConnectCompleted(object sender, AnalyseEventArgs args)
        {
            // Cleared before the result is checked, so disposal after completion does not cancel a
            // finished task.
            this.task = null;
            if (args.GetResult() == SyncResult.Success)
            {
                this.RaiseExitSleep();
            }
        }

        private void btnRetry_Click(object sender, EventArgs e)
        {
            this.device.GetConnector().Retry(new AnalyseCallback(this.OnRetryCompleted), null);
        }

        private void OnRetryCompleted(object sender, AnalyseEventArgs args)
        {
            // Raised whatever the retry's result, unlike OnConnectCompleted, which needs
            // SyncResult.Success.
            this.RaiseExitSleep();
        }

        private void RaiseExitSleep()
        {
            // A completion that arrives after disposal raises nothing, and neither does one with
            // no subscriber.
            if (!this.IsDisposed && this.ExitSleepEvent != null)
            {
                this.SafeInvoke(this.ExitSleepEvent, this, EventArgs.Empty);
            }
        }

        private void iOSNeedPasswordPage_Disposed(object sender, EventArgs e)
        {
            if (this.task != null)
            {
                this.task.Cancel();
                this.task = null;
            }
        }

        private void InitializeComponent()
        {
            this.labTip = new GLabel();
            this.btnRetry = new GButton();
            this.SuspendLayout();
            this.labTip.Font = new Font("Tahoma", 15F);
            this.labTip.ForeColor = Color.Black;
            this.labTip.Location = new Point(100, 160);
            this.labTip.Size = new Size(700, 60);
            this.labTip.TextAlign = ContentAlignment.TopCenter;
            this.btnRetry.BackgroundSkin = "blueButton";
            this.btnRetry.Location = new Point(388, 240);
            this.btnRetry.Size = new Size(124, 30);
            this.btnRetry.Click += new EventHandler(this.btnRetry_Click);
            this.GControls.Add(this.labTip);
            this.GControls.Add(this.btnRetry);
            this.Name = "iOSNeedPasswordPage";
            this.Size = new Size(913, 485);
            this.ResumeLayout(false);
        }
    }
}
