/*
 * Shows the progress of connecting one device: a status label, a progress bar and, for Android
 * devices, a link that adds the device's serial to a stored list of non-phone devices. The device
 * comes from the constructor or the Device property, and each time it is set or the page becomes
 * visible, the label and link are refreshed from the connector's info. btnCancel_Click stops the
 * connector before raising CancelConnectEvent to subscribers. The background panel is recentred
 * horizontally whenever the page is resized.
 */
using System;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using WUL.Ctrls;
using WUL.Localization;
using WUL.Core;
using ZALRELIN;
using ZALRELIN.Device;
using GarbeMex;

namespace UI.Connection
{
	public partial class ConnectingPage : BasePage
	{
		private EventHandler CancelConnect;
		/// <summary>
		/// May be null; every method that reads it except the link handler checks for null first.
		/// </summary>
		private DeviceConnection device;
		
		private IContainer components;

		#region Controls
		protected GImage imgConnecting;
		protected GLabel lblState;
		protected GImage imgScan;
		protected GProgressBar pbProgress;
		protected GLinkLabel lklabNotPhone;
		private GPanel pnlBk;
		protected GImage gImage1;
		protected GImage gImage2;
		protected GButton btnCancel;
		#endregion

		public event EventHandler CancelConnectEvent
		{
			add { CancelConnect += value; }
			remove { CancelConnect -= value; }
		}

		public ConnectingPage(DeviceConnection connection)
		{
			InitializeComponent();

			device = connection;

			pbProgress.Visible = true;
			// The progress bar and the scan image share the same bounds in the designer, so only
			// one of them is shown.
			imgScan.Visible = false;

			pbProgress.ShowPercent = false;
			
			this.AdjustLocation();
		}

		public string StepInfo
		{
			set
			{
				lblState.Text = value;
			}
		}

		public int Progress
		{
			set
			{
                // Values outside the bar's Minimum to Maximum range are dropped, and the bar keeps
                // its previous value.
                if (value >= pbProgress.Minimum && value <= pbProgress.Maximum)
                {
                    pbProgress.Value = value;
                }
			}
		}

		protected override void OnLoad(EventArgs eventArgs)
		{
			base.OnLoad(eventArgs);
		}

		private void UpdateDeviceInfo()
		{
			if (device != null)
			{
                lblState.Text = String.Format(ML.GetText("INF_DeviceConnecting1", "Connecting your {0} "), device.GetConnector().GetInfo().DisplayName);

                // The link is shown only when the connector reports the Android platform and is
                // hidden for every other platform.
                lklabNotPhone.Visible = device.GetConnector().GetInfo().GetPlatform() == MobilePlatformID.Android;
                if (lklabNotPhone.Visible)
                {
                    // Moves the cancel button below the shown link so that they do not overlap;
                    // with the designer bounds, the link's bottom is 367 + 16 = 383, so the button
                    // moves from 375 to 388.
                    this.btnCancel.Top = this.lklabNotPhone.Bottom + 5;
                }
			}
		}

		private void btnCancel_Click(object sender, EventArgs e)
		{
			if (device != null)
			{
				device.GetConnector().StopConnect();
			}

			// Copying the delegate first means that a handler removed between the check and the
			// call cannot leave a null delegate to invoke.
			EventHandler handler = CancelConnect;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		private void lklabNotPhone_LinkClicked(object sender, GLinkLabelLinkClickedEventArgs e)
		{
			if (MsgBox.ShowYesNo(ML.GetText("INF_NotPhoneDeviceConfirm", "I have no this Android device, never to connect it again.")) != DialogResult.Yes)
			{
				return;
			}

            // The stored value is a semicolon-separated list of serials; a stored "A" plus serial
            // "B" becomes "A;B", and an empty value becomes just "B".
            string deviceIds = AppSettings.Instance.GetGeneralSettings().GetNonPhoneDeviceId();

            if (!String.IsNullOrEmpty(deviceIds))
            {
                deviceIds += ";" + device.GetConnector().GetInfo().GetSerial();
            }
            else
            {
                deviceIds = device.GetConnector().GetInfo().GetSerial();
            }
            AppSettings.Instance.GetGeneralSettings().SetNonPhoneDeviceId(deviceIds);
		}

		protected override void OnLanguageChanged(EventArgs args)
		{
			base.OnLanguageChanged(args);

			this.lklabNotPhone.Text = ML.GetText("INF_NotThisDevice", "Report wrong devices");
		}		

		private void ConnectingPage_SizeChanged(object sender, EventArgs e)
		{
			this.AdjustLocation();
		}

		private void AdjustLocation()
		{
			// Only the horizontal position changes; a 976-wide page and a 961-wide panel give Left
			// = 7.
			this.pnlBk.Left = (this.Width - this.pnlBk.Width) / 2;
		}		

		private void ConnectingPage_VisibleChanged(object sender, EventArgs e)
		{
			if (this.Visible)
				this.UpdateDeviceInfo();
		}

		public DeviceConnection Device
		{
			get
			{
				return this.device;
			}
			set
			{
				this.device = value;
				this.UpdateDeviceInfo();
			}
		}
	}
}
