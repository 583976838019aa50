/*
 * Welcome page that centres a content panel in the page and shows a bottom bar with a count of
 * items waiting to be transferred. UpdateWaitInfo sets the link text and shows or hides the bar.
 * Because the link auto-sizes, new text triggers lkWaitInfo_SizeChanged, which calls
 * ResizepnlWaitInfo to resize and re-centre the bar. Clicking the link raises ExtendedEvent with a
 * screen point at the top centre of the bar.
 */
using System;
using WUL.DynamicHtml;
using WUL.Ctrls;
using System.Windows.Forms;
using System.ComponentModel;
using WUL.Utils;
using WUL.Localization;
using WUL.Configuration;
using System.Drawing;
using GarbeMex;
using WUL.AppCommon;

namespace UI.Connection
{
    public class WelcomePage : GarbeMex.BasePage
    {


        /// <summary>
        /// Backing delegate for ExtendedEvent. It is raised directly in lkWaitInfo_LinkClicked and
        /// is null when there are no subscribers.
        /// </summary>
        private ItemEventHandler extendedEvent;

        public event ItemEventHandler ExtendedEvent
        {
            add
            {
                extendedEvent += value;
            }
            remove
            {
                extendedEvent -= value;
            }
        }




        #region UI

        private System.ComponentModel.IContainer components;
        private GImage imgwelCome;
        private GLabel labwelcomeTips1;
        private GLabel labSupportDevice;
        private GLabel labAndroidDevice;
        private GLabel labIosDevice;
        private GImage imgIOSLogo;
        private GImage imgAndroidLogo;
        private GLabel lbinfo;
        private GImage imgHline;
        private GPanel pnlBk;
        private GPanel pnlBotton;
        private GPanel pnlWaitInfo;
        private GLinkLabel lkWaitInfo;
        private GImage imgMedia;
        #endregion


        public WelcomePage()
        {
            InitializeComponent();

            UpdateComponentPosition();

            SizeChanged += new EventHandler(WelcomePage_SizeChanged);
        }


        private void WelcomePage_SizeChanged(object sender, EventArgs e)
        {
            UpdateComponentPosition();

        }




        private void WelcomePage_Load(object sender, EventArgs e)
        {

        }

        protected override void OnLanguageChanged(EventArgs args)
        {
            base.OnLanguageChanged(args);

        }

        private void UpdateComponentPosition()
        {
            // Centres pnlBk using integer division. At the designer sizes, ((976-961)/2,
            // (545-408)/2) gives (7, 68). If the page is smaller than the panel, the offsets go
            // negative.
            pnlBk.Location = new Point((Width - pnlBk.Width) / 2, (Height - pnlBk.Height) / 2);
        }


        private void lkWaitInfo_LinkClicked(object sender, GLinkLabelLinkClickedEventArgs e)
        {
            if (extendedEvent != null)
            {
                // pnlWaitInfo lies inside pnlBotton, so its coordinates are converted through
                // pnlBotton to get a screen point.
                Point menuPoint = pnlBotton.PointToScreen(new Point(pnlWaitInfo.Left + pnlWaitInfo.Width / 2, pnlWaitInfo.Top));
                extendedEvent(sender, new PointEventArgs(menuPoint));

            }


        }

        public void UpdateWaitInfo(int count)
        {
            lkWaitInfo.Text = string.Format(ML.GetText("INF_WaitTransferItems", "{0} item(s) are waiting to be transferred to your device."),
                count);
            // Zero or a negative count hides the bar.
            pnlWaitInfo.Visible = count > 0;
        }

        private void lkWaitInfo_TextChanged(object sender, EventArgs e)
        {
        }

        private void ResizepnlWaitInfo()
        {
            // Leaves one icon width of space between the icon and the link. With the designer
            // sizes this is 17*2 + 346 + 10 + 10 = 400. The icon goes to x = 10 and the link to x
            // = 27 + 17 = 44.
            int panelWidth = imgMedia.Width * 2 + lkWaitInfo.Width + pnlWaitInfo.Padding.Left + pnlWaitInfo.Padding.Right;
            imgMedia.Left = pnlWaitInfo.Padding.Left;
            lkWaitInfo.Left = imgMedia.Right + imgMedia.Width;

            pnlWaitInfo.Width = panelWidth;
            // Centres the bar against the page width, (976 - 400) / 2 = 288. pnlBotton_SizeChanged
            // centres it against pnlBotton's width instead.
            pnlWaitInfo.Left = (Width - panelWidth) / 2;

        }

        private void pnlBotton_SizeChanged(object sender, EventArgs e)
        {
            pnlWaitInfo.Left = (pnlBotton.Width - pnlWaitInfo.Width) / 2;
        }

        private void lkWaitInfo_SizeChanged(object sender, EventArgs e)
        {
            ResizepnlWaitInfo();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.imgwelCome = new WUL.Ctrls.GImage();
            this.labwelcomeTips1 = new WUL.Ctrls.GLabel();
            this.labSupportDevice = new WUL.Ctrls.GLabel();
            this.labAndroidDevice = new WUL.Ctrls.GLabel();
            this.labIosDevice = new WUL.Ctrls.GLabel();
            this.imgIOSLogo = new WUL.Ctrls.GImage();
            this.imgAndroidLogo = new WUL.Ctrls.GImage();
            this.lbinfo = new WUL.Ctrls.GLabel();
            this.imgHline = new WUL.Ctrls.GImage();
            this.pnlBk = new WUL.Ctrls.GPanel();
            this.pnlBotton = new WUL.Ctrls.GPanel();
            this.pnlWaitInfo = new WUL.Ctrls.GPanel();
            this.lkWaitInfo = new WUL.Ctrls.GLinkLabel();
            this.imgMedia = new WUL.Ctrls.GImage();
            ((System.ComponentModel.ISupportInitialize)(this.imgwelCome)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.imgIOSLogo)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.imgAndroidLogo)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.imgHline)).BeginInit();
            this.pnlBk.SuspendLayout();
            this.pnlBotton.SuspendLayout();
            this.pnlWaitInfo.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imgMedia)).BeginInit();
            this.SuspendLayout();
            // 
            // imgwelCome
            // 
            this.imgwelCome.Location = new System.Drawing.Point(118, 18);
            this.imgwelCome.Name = "imgwelCome";
            this.imgwelCome.Size = new System.Drawing.Size(148, 372);
            this.imgwelCome.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.imgwelCome.SkinName = "imgDevice(BigDevice)";
            this.imgwelCome.TabIndex = 14;
            // 
            // labwelcomeTips1
            // 
            this.labwelcomeTips1.AutoHeight = true;
            this.labwelcomeTips1.Font = new System.Drawing.Font("Tahoma", 21F);
            this.labwelcomeTips1.ForeColor = System.Drawing.Color.Black;
            this.labwelcomeTips1.Location = new System.Drawing.Point(352, 66);
            this.labwelcomeTips1.Name = "labwelcomeTips1";
            this.labwelcomeTips1.Size = new System.Drawing.Size(485, 34);
            this.labwelcomeTips1.TabIndex = 13;
            this.labwelcomeTips1.Text = "Use USB to connect your device";
            this.labwelcomeTips1.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // labSupportDevice
            // 
            this.labSupportDevice.AutoHeight = true;
            this.labSupportDevice.Font = new System.Drawing.Font("Tahoma", 10.5F, System.Drawing.FontStyle.Bold);
            this.labSupportDevice.ForeColor = System.Drawing.Color.Black;
            this.labSupportDevice.Location = new System.Drawing.Point(357, 181);
            this.labSupportDevice.Name = "labSupportDevice";
            this.labSupportDevice.Size = new System.Drawing.Size(297, 17);
            this.labSupportDevice.TabIndex = 15;
            this.labSupportDevice.Text = "Devices supported";
            this.labSupportDevice.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labAndroidDevice
            // 
            this.labAndroidDevice.Font = new System.Drawing.Font("Tahoma", 9F);
            this.labAndroidDevice.ForeColor = System.Drawing.Color.Black;
            this.labAndroidDevice.Location = new System.Drawing.Point(388, 247);
            this.labAndroidDevice.Name = "labAndroidDevice";
            this.labAndroidDevice.Size = new System.Drawing.Size(452, 32);
            this.labAndroidDevice.TabIndex = 16;
            this.labAndroidDevice.Text = "Devices with Android 2.1 or later";
            this.labAndroidDevice.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labIosDevice
            // 
            this.labIosDevice.Font = new System.Drawing.Font("Tahoma", 9F);
            this.labIosDevice.ForeColor = System.Drawing.Color.Black;
            this.labIosDevice.Location = new System.Drawing.Point(388, 210);
            this.labIosDevice.Name = "labIosDevice";
            this.labIosDevice.Size = new System.Drawing.Size(452, 32);
            this.labIosDevice.TabIndex = 17;
            this.labIosDevice.Text = "iPhone, iPad, iPod touch with iOS 5 or later";
            this.labIosDevice.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // imgIOSLogo
            // 
            this.imgIOSLogo.Location = new System.Drawing.Point(357, 219);
            this.imgIOSLogo.Name = "imgIOSLogo";
            this.imgIOSLogo.Size = new System.Drawing.Size(14, 16);
            this.imgIOSLogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.imgIOSLogo.SkinName = "imgDevice(IOSDeviceICON)";
            this.imgIOSLogo.TabIndex = 12;
            // 
            // imgAndroidLogo
            // 
            this.imgAndroidLogo.Location = new System.Drawing.Point(357, 254);
            this.imgAndroidLogo.Name = "imgAndroidLogo";
            this.imgAndroidLogo.Size = new System.Drawing.Size(15, 16);
            this.imgAndroidLogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.imgAndroidLogo.SkinName = "imgDevice(AndroidDeviceICON)";
            this.imgAndroidLogo.TabIndex = 18;
            // 
            // lbinfo
            // 
            this.lbinfo.AutoHeight = true;
            this.lbinfo.Font = new System.Drawing.Font("Tahoma", 10.5F);
            this.lbinfo.ForeColor = System.Drawing.Color.Black;
            this.lbinfo.Location = new System.Drawing.Point(357, 108);
            this.lbinfo.Name = "lbinfo";
            this.lbinfo.Size = new System.Drawing.Size(485, 17);
            this.lbinfo.TabIndex = 22;
            this.lbinfo.Text = "After the device is connected, you can directly transfer files to the device.";
            // 
            // imgHline
            // 
            this.imgHline.Location = new System.Drawing.Point(357, 154);
            this.imgHline.Name = "imgHline";
            this.imgHline.Size = new System.Drawing.Size(485, 1);
            this.imgHline.SkinName = "imgLine";
            // 
            // pnlBk
            // 
            this.pnlBk.BackColor = System.Drawing.Color.Transparent;
            this.pnlBk.GControls.Add(this.labwelcomeTips1);
            this.pnlBk.GControls.Add(this.imgAndroidLogo);
            this.pnlBk.GControls.Add(this.imgIOSLogo);
            this.pnlBk.GControls.Add(this.imgHline);
            this.pnlBk.GControls.Add(this.labIosDevice);
            this.pnlBk.GControls.Add(this.lbinfo);
            this.pnlBk.GControls.Add(this.labAndroidDevice);
            this.pnlBk.GControls.Add(this.imgwelCome);
            this.pnlBk.GControls.Add(this.labSupportDevice);
            this.pnlBk.Location = new System.Drawing.Point(8, 69);
            this.pnlBk.Name = "pnlBk";
            this.pnlBk.Size = new System.Drawing.Size(961, 408);
            // 
            // pnlBotton
            // 
            this.pnlBotton.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlBotton.GControls.Add(this.pnlWaitInfo);
            this.pnlBotton.Location = new System.Drawing.Point(0, 476);
            this.pnlBotton.Name = "pnlBotton";
            this.pnlBotton.Size = new System.Drawing.Size(976, 30);
            this.pnlBotton.TabIndex = 2;
            this.pnlBotton.SizeChanged += new System.EventHandler(this.pnlBotton_SizeChanged);
            // 
            // pnlWaitInfo
            // 
            this.pnlWaitInfo.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(219)))), ((int)(((byte)(238)))), ((int)(((byte)(255)))));
            this.pnlWaitInfo.GControls.Add(this.lkWaitInfo);
            this.pnlWaitInfo.GControls.Add(this.imgMedia);
            this.pnlWaitInfo.Location = new System.Drawing.Point(282, 2);
            this.pnlWaitInfo.Name = "pnlWaitInfo";
            this.pnlWaitInfo.Padding = new System.Windows.Forms.Padding(10, 0, 10, 0);
            this.pnlWaitInfo.Size = new System.Drawing.Size(413, 26);
            this.pnlWaitInfo.TabIndex = 1;
            this.pnlWaitInfo.Visible = false;
            // 
            // lkWaitInfo
            // 
            this.lkWaitInfo.ActiveLinkColor = System.Drawing.Color.Black;
            this.lkWaitInfo.AutoSize = true;
            this.lkWaitInfo.Font = new System.Drawing.Font("Tahoma", 10.5F);
            this.lkWaitInfo.ForeColor = System.Drawing.Color.Black;
            this.lkWaitInfo.LinkColor = System.Drawing.Color.Black;
            this.lkWaitInfo.Location = new System.Drawing.Point(55, 5);
            this.lkWaitInfo.Name = "lkWaitInfo";
            this.lkWaitInfo.Size = new System.Drawing.Size(346, 17);
            this.lkWaitInfo.TabStop = true;
            this.lkWaitInfo.Text = "{0} videos are waiting to be transferred to your device.";
            this.lkWaitInfo.LinkClicked += new WUL.Ctrls.GLinkLabelLinkClickedEventHandler(this.lkWaitInfo_LinkClicked);
            this.lkWaitInfo.TextChanged += new System.EventHandler(this.lkWaitInfo_TextChanged);
            this.lkWaitInfo.SizeChanged += new System.EventHandler(this.lkWaitInfo_SizeChanged);
            // 
            // imgMedia
            // 
            this.imgMedia.Location = new System.Drawing.Point(12, 5);
            this.imgMedia.Name = "imgMedia";
            this.imgMedia.Size = new System.Drawing.Size(17, 17);
            this.imgMedia.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.imgMedia.SkinName = "imgMedia";
            this.imgMedia.TabIndex = 13;
            // 
            // WelcomePage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackgroundSkin = "DeviceInfoBkg";
            this.GControls.Add(this.pnlBk);
            this.GControls.Add(this.pnlBotton);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "WelcomePage";
            this.Size = new System.Drawing.Size(976, 545);
            this.Load += new System.EventHandler(this.WelcomePage_Load);
            ((System.ComponentModel.ISupportInitialize)(this.imgwelCome)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.imgIOSLogo)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.imgAndroidLogo)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.imgHline)).EndInit();
            this.pnlBk.ResumeLayout(false);
            this.pnlBk.PerformLayout();
            this.pnlBotton.ResumeLayout(false);
            this.pnlWaitInfo.ResumeLayout(false);
            this.pnlWaitInfo.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imgMedia)).EndInit();
            this.ResumeLayout(false);

        }

    }
}
