using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

using System.Windows.Forms;

using WUL.Localization;
using WUL.Core;
using ZALRELIN;
using WUL.Ctrls;

namespace UI.Connection
{
    public class DeviceMainPage:GarbeMex.BasePage
    {	
        private IContainer components;

        private GPageControl devicePages;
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
            welcomePage.ExtendedEvent += new ItemEventHandler(this._ExtendedEvent);
            this.devicePages.Pages.Add(this.welcomePage);

            this.devicePages.ActivePage = welcomePage;
        }

        public void SetWelcomeStep(int bPlatform)
        {
            if (welcomePage != null)
            {
                welcomePage.UpdateWaitInfo(bPlatform);
            }
        }

        private void _ExtendedEvent(object sender, PointEventArgs e)
        {
            if (this.extendedEvent != null)
            {
                this.extendedEvent(sender, e);
            }
		}

		#region ConnectPage

        private void ShowConnectPage()
        {
            if (connectPage == null)
            {
                this.connectPage = new ConnectPage();
                devicePages.Pages.Add(this.connectPage);
            }
        }

        public void ShowConnectingPage(DeviceConnection device)
        {
            this.device = device;

            this.ShowConnectPage();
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
                
                connectPage.Dispose();
                connectPage = null;
            }
        }

		#endregion

        public event ItemEventHandler ExtendedEvent
        {
            add { extendedEvent += value; }
            remove { extendedEvent -= value; }
        }
	}
}
