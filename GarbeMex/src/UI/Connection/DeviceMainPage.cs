/*
 * Hosts a page control that starts on a welcome page and switches to a connect page for one
 * device, and keeps a queue of files waiting for that device. Adding a file or a successful
 * connect starts a transfer run. The device's free space is analysed, TransferNext picks the first
 * waiting file on the UI thread, TransferFile converts and copies it on a background thread, and
 * OnTransferred removes it back on the UI thread and continues. The transferring flag keeps at
 * most one run going. ShowWelcomePage forgets the device and disposes the connect page.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Threading;

using System.Windows.Forms;

using WUL.Localization;
using WUL.Core;
using ZALRELIN;
using WUL.Ctrls;
using GarbeMex;
using ZALRELIN.Common;

namespace UI.Connection
{
    public class DeviceMainPage:GarbeMex.BasePage
    {	
        private IContainer components;

        private GPageControl devicePages;
        /// <summary>
        /// Set by ShowConnectingPage and cleared by ShowWelcomePage; IsConnected and the transfer
        /// steps read it.
        /// </summary>
        private DeviceConnection device;
        private WelcomePage welcomePage;
        private ConnectPage connectPage;
        private ItemEventHandler extendedEvent;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.devicePages = new WUL.Ctrls.GPageControl();
            ((System.ComponentModel.ISupportInitialize)(this.devicePages)).BeginInit();
            this.SuspendLayout();
            // 
            // devicePages
            // 
            this.devicePages.BackColor = System.Drawing.Color.Transparent;
            this.devicePages.Dock = System.Windows.Forms.DockStyle.Fill;
            this.devicePages.Location = new System.Drawing.Point(0, 0);
            this.devicePages.Name = "devicePages";
            this.devicePages.Size = new System.Drawing.Size(976, 625);
            this.devicePages.TabStop = false;
            // 
            // DeviceMainPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.GControls.Add(this.devicePages);
            this.Name = "DeviceMainPage";
            this.Size = new System.Drawing.Size(976, 547);
            ((System.ComponentModel.ISupportInitialize)(this.devicePages)).EndInit();
            this.ResumeLayout(false);
        }

		#endregion
		public DeviceMainPage()
		{
			this.InitializeComponent();

			this.SizeChanged += new EventHandler(this.DeviceMainPage_SizeChanged);

			this.AdjustLocation();

			this.CreateWelcomePage();
		}

		private void DeviceMainPage_SizeChanged(object sender, EventArgs e)
		{
			this.AdjustLocation();
		}

		private void AdjustLocation()
		{
            this.devicePages.Location = new Point((this.Width - this.devicePages.Width) / 2, (this.Height - this.devicePages.Height) / 2);
		}		

        private void CreateWelcomePage()
        {

            welcomePage = new WelcomePage();
            welcomePage.ExtendedEvent += new ItemEventHandler(this.welcomePage_ExtendedEvent);
            this.devicePages.Pages.Add(this.welcomePage);

            this.devicePages.ActivePage = welcomePage;
        }

        public void UpdateWaitInfo(int count)
        {
            if (welcomePage != null)
            {
                welcomePage.UpdateWaitInfo(count);
            }
        }

        private void welcomePage_ExtendedEvent(object sender, PointEventArgs e)
        {
            if (this.extendedEvent != null)
            {
                this.extendedEvent(sender, e);
            }
		}

		#region ConnectPage

        /// <summary>
        /// Creates the connect page lazily and subscribes to its success event once; later
        /// ShowConnectingPage calls reuse the same page.
        /// </summary>
        private void EnsureConnectPage()
        {
            if (connectPage == null)
            {
                this.connectPage = new ConnectPage();
                this.connectPage.OnConnectSuccess += this.connectPage_OnConnectSuccess;
                devicePages.Pages.Add(this.connectPage);
            }
        }

        public void ShowConnectingPage(DeviceConnection device)
        {
            this.device = device;

            this.EnsureConnectPage();
            devicePages.ActivePage = connectPage;

            this.connectPage.ConnectDevice(device);
        }

        public void ShowWelcomePage()
        {
            this.device = null;
            devicePages.ActivePage = welcomePage;

            this.RemoveConnectPage();
        }

        private void RemoveConnectPage()
        {
            if (connectPage != null)
            {
                devicePages.Pages.Remove(connectPage);
                connectPage.ResumeDeviceEvents();
                
                connectPage.Dispose();
                // Clearing the field lets EnsureConnectPage build a fresh page on the next
                // connect.
                connectPage = null;
            }
        }

		#endregion

        #region Transfer

        /// <summary>
        /// An ordered queue without duplicate paths; the first entry is the one being copied, and
        /// it is removed only after a successful copy.
        /// </summary>
        private readonly List<string> waitingItems = new List<string>();
        /// <summary>
        /// Becomes true in TransferWaitingItems, and becomes false again when TransferNext finds
        /// nothing more to start or a copy fails.
        /// </summary>
        private bool transferring;

        /// <summary>Puts a file on the list of items waiting for the device; a connected device gets it at once.</summary>
        public void AddWaitingItem(string file)
        {
            // A path that is already queued is ignored, but the wait count is still refreshed, and
            // a transfer is attempted if the device is connected.
            if (!waitingItems.Contains(file))
            {
                waitingItems.Add(file);
            }
            UpdateWaitInfo(waitingItems.Count);
            if (IsConnected())
            {
                TransferWaitingItems();
            }
        }

        public string[] GetWaitingItems()
        {
            return waitingItems.ToArray();
        }

        private void connectPage_OnConnectSuccess()
        {
            ShowConnected();
            TransferWaitingItems();
        }

        private void ShowConnected()
        {
            ShowState(string.Format(ML.GetText("INF_DeviceConnected", "{0} is connected."), device.GetInfo().DisplayName), 100);
        }

        private void ShowState(string text, int progress)
        {
            if (connectPage != null)
            {
                connectPage.ShowState(text, progress);
            }
        }

        /// <summary>Reads the free space of the device, then copies the waiting items one by one.</summary>
        private void TransferWaitingItems()
        {
            // Prevents a second run from starting while one is already in progress, and skips the
            // storage analysis when nothing is queued.
            if (transferring || waitingItems.Count == 0)
            {
                return;
            }
            transferring = true;
            MediaHelper.RegisterSizeListener(device, OnStorageAnalysed, null);
        }

        private void OnStorageAnalysed(object sender, AnalyseEventArgs e)
        {
            // MediaHelper caches the free space after this callback
            BeginInvoke(new Action<bool>(TransferNext), true);
        }

        private bool IsConnected()
        {
            return device != null && device.GetConnector().IsConnected();
        }

        /// <summary>Starts the next item; an unregistered copy passes the trial gate first and whenever its count is used up.</summary>
        private void TransferNext(bool first)
        {
            // The gate passes if smethod_1 returns true, or, for items after the first in a run,
            // if the Transfer count from smethod_4 is positive, or else if the confirmation dialog
            // accepts. IsConnected is checked again after the gate because the device can drop
            // while the dialog is open.
            if (IsConnected() && waitingItems.Count > 0
                && (ConfirmationDialog.smethod_1() || !first && UsageCounter.smethod_4("Transfer") > 0 || ConfirmationDialog.Confirm(FindForm(), Level.Level5))
                && IsConnected())
            {
                // The device and file are captured into locals so that the worker thread keeps
                // these values even if the fields change later, for example when ShowWelcomePage
                // nulls device.
                DeviceConnection target = device;
                string file = waitingItems[0];
                new Thread(() => TransferFile(target, file)) { IsBackground = true }.Start();
                return;
            }
            // Ends the run so that the next AddWaitingItem call or connect can start a new one.
            transferring = false;
            if (IsConnected())
            {
                ShowConnected();
            }
        }

        /// <summary>Converts a file the device cannot play, then copies it to the device (worker thread).</summary>
        private void TransferFile(DeviceConnection target, string file)
        {
            string source = file;
            ConverterTaskItem task;
            // Conversion runs only when MediaHelper says the device needs it; a failed conversion
            // is reported as a failed transfer of the original path, so that file stays first in
            // the queue.
            if (MediaHelper.NeedsConversion(target, file) && !MediaHelper.TryConvertToMp3(file, out source, out task, target, (sender, e) => ShowProgress("INF_Converting", "Converting {0}", file, e.ProgressPercentage)))
            {
                SafeBeginInvoke(new AnalyseCallback(OnTransferred), this, new AnalyseEventArgs(PlatformState.Failed, null, file));
                return;
            }
            // The size of the file actually being copied picks the folder; if the source file does
            // not exist, the size is passed as 0.
            string folder = MediaHelper.SelectTargetFolder(target, File.Exists(source) ? new FileInfo(source).Length : 0, true);
            // The original path is passed as user state, so OnTransferred removes the queued entry
            // and not the converted file's path.
            target.CopyFile(source, folder, (sender, e) => ShowProgress("INF_Transferring", "Transferring {0}", file, e.ProgressPercentage), (sender, e) => SafeBeginInvoke(new AnalyseCallback(OnTransferred), sender, e), file);
        }

        private void ShowProgress(string key, string text, string file, int progress)
        {
            // Marshalled to the UI thread because the converter and copy callbacks run on worker
            // threads; only the file name is shown, not the full path.
            SafeBeginInvoke(new Action<string, int>(ShowState), string.Format(ML.GetText(key, text), Path.GetFileName(file)), progress);
        }

        private void OnTransferred(object sender, AnalyseEventArgs e)
        {
            string file = (string)e.UserState();
            if (!e.IsSuccessful())
            {
                // A failure stops the run with the file still first in the queue, so the next run
                // retries it.
                transferring = false;
                ShowState(string.Format(ML.GetText("INF_TransferFailed", "Failed to transfer {0}"), Path.GetFileName(file)), 0);
                return;
            }
            waitingItems.Remove(file);
            UpdateWaitInfo(waitingItems.Count);
            // Each successful copy counts one use; TransferNext(false) then lets later items pass
            // the gate through this count.
            UsageCounter.Increment("Transfer");
            Analytics.Track(CollectAction.Transfer_Complete, file);
            TransferNext(false);
        }

		#endregion

        public event ItemEventHandler ExtendedEvent
        {
            add { extendedEvent += value; }
            remove { extendedEvent -= value; }
        }
	}
}
