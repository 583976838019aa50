/*
 * Waits for the user to accept the trust prompt on an iOS device and signals the owner once the
 * connection succeeds. On load, the page starts a scan-mode connect task on the device's
 * connector. When that task or a Retry click completes with success while the page is not
 * disposed, ExitSleep is raised through SafeInvoke. The pending task is kept in a field so that
 * disposing the page cancels it. The panel is centered again on resize and after each connect
 * completes.
 */
using System;
using System.Windows.Forms;

namespace UI.Connection
{
    using System.Drawing;
    using GarbeMex;
    using WUL.Ctrls;
    using ZALRELIN.Device;

    public class iOSSetupAuthPage : BasePage
    {
        private System.ComponentModel.IContainer components = null;
        private WUL.Ctrls.GImage gimgTip;
        private WUL.Ctrls.GButton btnRetry;
        private WUL.Ctrls.GLabel glblTip;
        private WUL.Ctrls.GPanel pnlbk;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.gimgTip = new WUL.Ctrls.GImage();
            this.btnRetry = new WUL.Ctrls.GButton();
            this.glblTip = new WUL.Ctrls.GLabel();
            this.pnlbk = new WUL.Ctrls.GPanel();
            ((System.ComponentModel.ISupportInitialize)(this.gimgTip)).BeginInit();
            this.pnlbk.SuspendLayout();
            this.SuspendLayout();
            // 
            // gimgTip
            // 
            this.gimgTip.Location = new Point(200, 60);
            this.gimgTip.Name = "gimgTip";
            this.gimgTip.Size = new Size(330, 320);
            this.gimgTip.SizeMode = PictureBoxSizeMode.AutoSize;
            this.gimgTip.SkinName = "IOSAuthImage";
            // 
            // btnRetry
            // 
            this.btnRetry.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.btnRetry.AutoEllipsis = true;
            this.btnRetry.BackgroundSkin = "blueButton";
            this.btnRetry.Location = new Point(308, 407);
            this.btnRetry.Name = "btnRetry";
            this.btnRetry.Size = new Size(124, 30);
            this.btnRetry.Spacing = 2;
            this.btnRetry.TabIndex = 72;
            this.btnRetry.Text = "Retry";
            this.btnRetry.Click += new EventHandler(this.btnRetry_Click);
            // 
            // glblTip
            // 
            this.glblTip.AutoHeight = true;
            this.glblTip.Font = new Font("Tahoma", 15F);
            this.glblTip.ForeColor = Color.Black;
            this.glblTip.Location = new Point(26, 20);
            this.glblTip.Name = "glblTip";
            this.glblTip.Size = new Size(688, 24);
            this.glblTip.TabIndex = 73;
            this.glblTip.Text = "Please tap the \"Trust\" pop-up on {0}";
            this.glblTip.TextAlign = ContentAlignment.TopCenter;
            // 
            // pnlbk
            // 
            this.pnlbk.BackColor = Color.Transparent;
            this.pnlbk.GControls.Add(this.gimgTip);
            this.pnlbk.GControls.Add(this.btnRetry);
            this.pnlbk.GControls.Add(this.glblTip);
            this.pnlbk.Location = new Point(86, 16);
            this.pnlbk.Name = "pnlbk";
            this.pnlbk.Size = new Size(741, 453);
            // 
            // iOSSetupAuthPage
            // 
            this.AutoScaleDimensions = new SizeF(0F, 0F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.GControls.Add(this.pnlbk);
            this.Name = "iOSSetupAuthPage";
            this.Size = new Size(913, 485);
            this.SizeChanged += new EventHandler(this.iOSSetupAuthPage_SizeChanged);
            ((System.ComponentModel.ISupportInitialize)(this.gimgTip)).EndInit();
            this.pnlbk.ResumeLayout(false);
            this.pnlbk.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion 为设计器支持所需的方法 (Windows Form Designer generated code)

        #region Embedded classes
        #endregion

        #region Embedded delegates
        #endregion

        #region Fields, Events
        private ConnectTask task;
        private DeviceConnection device;
        /// <summary>
        /// Raised only when a connect or retry completes with Success and the page is not disposed.
        /// </summary>
        public event EventHandler ExitSleep;
        #endregion

        #region Constructors, Destructor and Cleaners
        /// <summary>
        /// 构造函数
        /// </summary>
        public iOSSetupAuthPage(DeviceConnection device)
        {
            this.InitializeComponent();
            this.device = device;
            // Disposal hook that cancels a connect task that is still pending.
            this.Disposed+=new EventHandler(iOSSetupAuthPage_Disposed);
        }
        #endregion

        #region Properties
        #endregion

        #region Public methods
        #endregion

        #region Private methods
        //连接
        private void SetDevice(DeviceConnection connection)
        {
            // Replaces the stored connection and, when it has a connector, starts a scan-mode
            // connect; the task is kept so disposal can cancel it.
            device = connection;
            if (connection != null && connection.GetConnector() != null)
            {
                task = connection.GetConnector().Start(ConnectMode.Connect, ConnectFlags.DeviceScan, new AnalyseCallback(OnConnectCompleted), null);
            }
        }
        private void iOSSetupAuthPage_Disposed(object sender, EventArgs e)
        {
            if (task != null)
            {
                // The field is cleared after cancelling so the task is cancelled only once.
                task.Cancel();
                task = null;
            }
        }
        #endregion

        #region Protected methods
        /// <summary>
        /// 打开页面
        /// </summary>
        /// <param name="e"></param>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Without a connection or connector no task starts, so ExitSleep can then only come
            // from Retry.
            if (device != null && device.GetConnector() != null)
            {
                task = device.GetConnector().Start(ConnectMode.Connect, ConnectFlags.DeviceScan, new AnalyseCallback(OnConnectCompleted), null);
            }
        }
        //核心任务完成回调
        private void OnConnectCompleted(object sender, AnalyseEventArgs args)
        {
            // The task has finished, so it is dropped and disposal has nothing left to cancel.
            task = null;
            if (args.GetResult() == SyncResult.Success)
            {
                if (!IsDisposed)
                {
                    EventHandler eventHandler = this.ExitSleep;
                    if (eventHandler != null)
                    {
                        // Copying the handler into a local before the null check keeps an
                        // unsubscribe between the check and the call from causing a null call.
                        base.SafeInvoke(eventHandler, this, EventArgs.Empty);
                    }
                }
            }
            // Runs for every result, not only on success.
            CenterPanel();
        }

        /// <summary>
        /// 语言变化
        /// </summary>
        /// <param name="args"></param>
        protected override void OnLanguageChanged(EventArgs args)
        {
            base.OnLanguageChanged(args);
            // Puts the device's display name in place of {0} in the tip; the label text itself is
            // the format, so once replaced the placeholder is gone.
            this.glblTip.Text = string.Format(this.glblTip.Text, this.device.GetConnector().GetInfo().DisplayName);
        }

        private void btnRetry_Click(object sender, EventArgs e)
        {
            // Retry completion goes to OnRetryCompleted, which neither clears task nor centers the
            // panel again.
            this.device.GetConnector().Retry(new AnalyseCallback(this.OnRetryCompleted), null);
        }
        #endregion

        private void iOSSetupAuthPage_SizeChanged(object sender, EventArgs e)
        {
            this.CenterPanel();
        }
        private void CenterPanel()
        {
            // Integer centering; at the designed 913x485 page size the 741x453 panel lands at (86,
            // 16), the designer's location.
            this.pnlbk.Location = new Point((this.Width - this.pnlbk.Width) / 2, (this.Height - this.pnlbk.Height) / 2);
        }

        private void OnRetryCompleted(object sender, AnalyseEventArgs args)
        {
            EventHandler eventHandler = this.ExitSleep;
            // All three conditions must hold; a failed retry leaves the page showing and raises no
            // event.
            if (eventHandler != null && args.GetResult() == SyncResult.Success && !IsDisposed)
            {
                base.SafeInvoke(eventHandler, this, EventArgs.Empty);
            }
        }
    }
}
