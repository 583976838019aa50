/*
 * Shows a page of step images, three at a time, that walk the user through turning on USB
 * debugging on an Android device. Four version buttons each pick an image count and a skin-name
 * format. ChangeUSBDebugVersion then resets the view to images 0, 1 and 2. The previous and next
 * buttons slide the view one image through ShowPages, with index holding the center image. Two
 * links either open a help address or add the connected device's serial to the non-phone device
 * list in the app settings.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using GarbeMex;
using ZALRELIN.Device;
using WUL.Ctrls;

namespace UI.Connection
{
    public class USBDebugPage : BasePage
    {
        //USB调试演示图个数
        private const int PageCountV2 = 4;//2.0 ~ 2.3
        private const int PageCountV3 = 3;//3.0 ~4.1
        private const int PageCountV4 = 5;//4.2 ~5.1
        private const int PageCountV6 = 5;//6.0

        /// <summary>
        /// Each format takes the image index, so image n of a set is the format with n substituted;
        /// n runs from 0 to that set's page count minus one.
        /// </summary>
        private const string SkinFormatV2 = "imgDebugVersion{0}";
        private const string SkinFormatV3 = "imgDebugVersion_3_{0}";
        private const string SkinFormatV4 = "imgDebugVersion_4_{0}";
        private const string SkinFormatV6 = "imgDebugVersion_6_{0}";
        private System.ComponentModel.IContainer components = null;
        private WUL.Ctrls.GLabel labSetTitle;
        private WUL.Ctrls.GLabel labUSBmodeHint;
        private WUL.Ctrls.GButton btnPrev;
        private WUL.Ctrls.GButton btnNext;
        private WUL.Ctrls.GImage imgleft;
        private WUL.Ctrls.GImage imgCenter;
        private WUL.Ctrls.GImage imgRight;
        private WUL.Ctrls.GButton btnVersion;
        private WUL.Ctrls.GButton btnVersion1;
        private WUL.Ctrls.GButton btnVersion2;
        private WUL.Ctrls.GButton btnVersion3;
        private WUL.Ctrls.GPanel pnlBak;
        private WUL.Ctrls.GLinkLabel likLabel;
        private WUL.Ctrls.GLabel labSetTitleEx;
        protected WUL.Ctrls.GLinkLabel lklabNotPhone;
        /// <summary>
        /// Connection whose serial is stored when the user reports the device as not a phone.
        /// </summary>
        private DeviceConnection device;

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
            this.labSetTitle = new WUL.Ctrls.GLabel();
            this.labUSBmodeHint = new WUL.Ctrls.GLabel();
            this.btnPrev = new WUL.Ctrls.GButton();
            this.btnNext = new WUL.Ctrls.GButton();
            this.imgleft = new WUL.Ctrls.GImage();
            this.imgCenter = new WUL.Ctrls.GImage();
            this.imgRight = new WUL.Ctrls.GImage();
            this.btnVersion = new WUL.Ctrls.GButton();
            this.btnVersion1 = new WUL.Ctrls.GButton();
            this.btnVersion2 = new WUL.Ctrls.GButton();
            this.btnVersion3 = new WUL.Ctrls.GButton();
            this.pnlBak = new WUL.Ctrls.GPanel();
            this.likLabel = new WUL.Ctrls.GLinkLabel();
            this.labSetTitleEx = new WUL.Ctrls.GLabel();
            this.lklabNotPhone = new WUL.Ctrls.GLinkLabel();
            ((System.ComponentModel.ISupportInitialize)(this.imgleft)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.imgCenter)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.imgRight)).BeginInit();
            this.pnlBak.SuspendLayout();
            this.SuspendLayout();
            // 
            // labSetTitle
            // 
            this.labSetTitle.AutoHeight = true;
            this.labSetTitle.Font = new System.Drawing.Font("Tahoma", 9.5F);
            this.labSetTitle.ForeColor = System.Drawing.Color.Black;
            this.labSetTitle.Location = new System.Drawing.Point(36, 37);
            this.labSetTitle.Name = "labSetTitle";
            this.labSetTitle.Size = new System.Drawing.Size(692, 16);
            this.labSetTitle.Text = "1. Check Android version in your device (Setting > About device > Android version" +
                ")";
            // 
            // labUSBmodeHint
            // 
            this.labUSBmodeHint.AutoSize = true;
            this.labUSBmodeHint.Font = new System.Drawing.Font("Tahoma", 10.5F);
            this.labUSBmodeHint.ForeColor = System.Drawing.Color.Black;
            this.labUSBmodeHint.Location = new System.Drawing.Point(36, 16);
            this.labUSBmodeHint.Name = "labUSBmodeHint";
            this.labUSBmodeHint.Size = new System.Drawing.Size(270, 17);
            this.labUSBmodeHint.Text = "Follow the steps to enable USB Debugging:";
            // 
            // btnPrev
            // 
            this.btnPrev.BackgroundSkin = "btnpre2";
            this.btnPrev.Cursor = Cursors.Hand;
            this.btnPrev.Enabled = false;
            this.btnPrev.Location = new System.Drawing.Point(30, 243);
            this.btnPrev.Name = "btnPrev";
            this.btnPrev.Size = new System.Drawing.Size(50, 50);
            this.btnPrev.Click += new EventHandler(this.btnPrev_Click);
            // 
            // btnNext
            // 
            this.btnNext.BackgroundSkin = "btnNext2";
            this.btnNext.Cursor = Cursors.Hand;
            this.btnNext.Location = new System.Drawing.Point(690, 243);
            this.btnNext.Name = "btnNext";
            this.btnNext.Size = new System.Drawing.Size(50, 50);
            this.btnNext.TabIndex = 2;
            this.btnNext.Click += new EventHandler(this.btnNext_Click);
            // 
            // imgleft
            // 
            this.imgleft.Location = new System.Drawing.Point(99, 116);
            this.imgleft.Name = "imgleft";
            this.imgleft.Size = new System.Drawing.Size(190, 338);
            this.imgleft.SizeMode = PictureBoxSizeMode.Zoom;
            this.imgleft.SkinName = "imgDebugversion_6_0";
            // 
            // imgCenter
            // 
            this.imgCenter.Location = new System.Drawing.Point(292, 116);
            this.imgCenter.Name = "imgCenter";
            this.imgCenter.Size = new System.Drawing.Size(190, 338);
            this.imgCenter.SizeMode =PictureBoxSizeMode.CenterImage;
            this.imgCenter.SkinName = "imgDebugversion_6_1";
            this.imgCenter.TabIndex = 3;
            // 
            // imgRight
            // 
            this.imgRight.Location = new System.Drawing.Point(483, 116);
            this.imgRight.Name = "imgRight";
            this.imgRight.Size = new System.Drawing.Size(190, 338);
            this.imgRight.SizeMode = PictureBoxSizeMode.Zoom;
            this.imgRight.SkinName = "imgDebugversion_6_2";
            this.imgRight.TabIndex = 4;
            // 
            // btnVersion
            // 
            this.btnVersion.AutoCheck = true;
            this.btnVersion.GroupIndex = 1;
            this.btnVersion.Location = new System.Drawing.Point(506, 88);
            this.btnVersion.Name = "btnVersion";
            this.btnVersion.Size = new System.Drawing.Size(91, 23);
            this.btnVersion.TabIndex = 5;
            this.btnVersion.TabStop = false;
            this.btnVersion.Text = "2.0~2.3";
            this.btnVersion.Click += new EventHandler(this.btnVersion_Click);
            // 
            // btnVersion1
            // 
            this.btnVersion1.AutoCheck = true;
            this.btnVersion1.GroupIndex = 1;
            this.btnVersion1.Location = new System.Drawing.Point(403, 88);
            this.btnVersion1.Name = "btnVersion1";
            this.btnVersion1.Size = new System.Drawing.Size(91, 23);
            this.btnVersion1.TabIndex = 6;
            this.btnVersion1.TabStop = false;
            this.btnVersion1.Text = "3.0~4.1";
            this.btnVersion1.Click += new EventHandler(this.btnVersion1_Click);
            // 
            // btnVersion2
            // 
            this.btnVersion2.AutoCheck = true;
            this.btnVersion2.GroupIndex = 1;
            this.btnVersion2.Location = new System.Drawing.Point(300, 88);
            this.btnVersion2.Name = "btnVersion2";
            this.btnVersion2.Size = new System.Drawing.Size(91, 23);
            this.btnVersion2.TabIndex = 7;
            this.btnVersion2.TabStop = false;
            this.btnVersion2.Text = "4.2~5.1";
            this.btnVersion2.Click += new EventHandler(this.btnVersion2_Click);
            // 
            // btnVersion3
            // 
            this.btnVersion3.AutoCheck = true;
            this.btnVersion3.Checked = true;
            this.btnVersion3.GroupIndex = 1;
            this.btnVersion3.Location = new System.Drawing.Point(197, 88);
            this.btnVersion3.Name = "btnVersion3";
            this.btnVersion3.Size = new System.Drawing.Size(91, 23);
            this.btnVersion3.TabIndex = 8;
            this.btnVersion3.TabStop = false;
            this.btnVersion3.Text = "6.0+";
            this.btnVersion3.Click += new EventHandler(this.btnVersion3_Click);
            // 
            // pnlBak
            // 
            this.pnlBak.Anchor = AnchorStyles.None;
            this.pnlBak.GControls.Add(this.labUSBmodeHint);
            this.pnlBak.GControls.Add(this.labSetTitle);
            this.pnlBak.GControls.Add(this.btnVersion3);
            this.pnlBak.GControls.Add(this.btnPrev);
            this.pnlBak.GControls.Add(this.imgCenter);
            this.pnlBak.GControls.Add(this.btnNext);
            this.pnlBak.GControls.Add(this.btnVersion2);
            this.pnlBak.GControls.Add(this.imgleft);
            this.pnlBak.GControls.Add(this.btnVersion1);
            this.pnlBak.GControls.Add(this.imgRight);
            this.pnlBak.GControls.Add(this.btnVersion);
            this.pnlBak.GControls.Add(this.likLabel);
            this.pnlBak.GControls.Add(this.labSetTitleEx);
            this.pnlBak.GControls.Add(this.lklabNotPhone);
            this.pnlBak.Location = new System.Drawing.Point(103, 2);
            this.pnlBak.Name = "pnlBak";
            this.pnlBak.Size = new System.Drawing.Size(777, 524);
            // 
            // likLabel
            // 
            this.likLabel.AutoHeight = true;
            this.likLabel.Font = new Font("Tahoma", 9f); 
            this.likLabel.Location = new System.Drawing.Point(36, 470);
            this.likLabel.Name = "likLabel";
            this.likLabel.Size = new System.Drawing.Size(704, 14);
            this.likLabel.TabStop = true;
            this.likLabel.Text = "What to do if my device can't be connected with GarbeMex Pro";
            this.likLabel.LinkClicked += new WUL.Ctrls.GLinkLabelLinkClickedEventHandler(this.likLabel_LinkClicked);
            // 
            // labSetTitleEx
            // 
            this.labSetTitleEx.AutoSize = true;
            this.labSetTitleEx.Font = new System.Drawing.Font("Tahoma", 9.5F);
            this.labSetTitleEx.ForeColor = System.Drawing.Color.Black;
            this.labSetTitleEx.Location = new System.Drawing.Point(36, 64);
            this.labSetTitleEx.Name = "labSetTitleEx";
            this.labSetTitleEx.Size = new System.Drawing.Size(144, 16);
            this.labSetTitleEx.TabIndex = 9;
            this.labSetTitleEx.Text = "2. Open USB Debugging";
            // 
            // lklabNotPhone
            // 
            this.lklabNotPhone.AutoHeight = true;
            this.lklabNotPhone.Font = new System.Drawing.Font("Tahoma", 9f);
            this.lklabNotPhone.LinkColor = System.Drawing.Color.Blue;
            this.lklabNotPhone.Location = new System.Drawing.Point(36, 490);
            this.lklabNotPhone.Name = "lklabNotPhone";
            this.lklabNotPhone.Size = new System.Drawing.Size(704, 14);
            this.lklabNotPhone.TabIndex = 18;
            this.lklabNotPhone.TabStop = true;
            this.lklabNotPhone.Text = "Report wrong devices";
            this.lklabNotPhone.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lklabNotPhone.LinkClicked += new WUL.Ctrls.GLinkLabelLinkClickedEventHandler(this.lklabNotPhone_LinkClicked);
            // 
            // USBDebugPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.GControls.Add(this.pnlBak);
            this.Name = "USBDebugPage";
            this.Size = new System.Drawing.Size(982, 528);
            this.SizeChanged += new EventHandler(this.USBDebugPage_SizeChanged);
            ((System.ComponentModel.ISupportInitialize)(this.imgleft)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.imgCenter)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.imgRight)).EndInit();
            this.pnlBak.ResumeLayout(false);
            this.pnlBak.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion 为设计器支持所需的方法 (Windows Form Designer generated code)

        #region Embedded classes
        #endregion

        #region Embedded delegates
        #endregion

		#region Fields, Events
        /// <summary>
        /// Position of the center image; starting at 1 shows images 0, 1 and 2, which matches the
        /// designer's initial skins and the checked 6.0+ button.
        /// </summary>
        private int index = 1;
        /// <summary>
        /// Image count and skin format of the selected version; ChangeUSBDebugVersion always
        /// replaces them together.
        /// </summary>
        private int totalPage = PageCountV6;
        private string skinName = SkinFormatV6;
        #endregion

        #region Constructors, Destructor and Cleaners
        /// <summary>
        /// 构造函数
        /// </summary>
        public USBDebugPage(DeviceConnection device)
        {
            this.InitializeComponent();
            this.device = device;
        }
        #endregion

        #region Properties
        #endregion

        #region Public methods
        #endregion

        #region Private methods
        /// <summary>
        /// Checks the clicked version button and restarts at the first three images of the chosen
        /// set; Next is enabled only when the set has more than three images, so for the 3.0~4.1
        /// set of 3 both arrows stay disabled.
        /// </summary>
        private void ChangeUSBDebugVersion(object sender, int totalPage, string skinName)
        {
            (sender as GButton).Checked = true;

            index = 1;
            this.totalPage = totalPage;
            this.skinName = skinName;

            ShowPages(index - 1, index, index + 1);
            btnPrev.Enabled = false;
            btnNext.Enabled = totalPage > 3;
        }

        private void ShowPages(int left, int center, int right)
        {
            // Each caller sets both buttons again right after this call, so these states do not
            // last.
            btnPrev.Enabled = center > 0;
            btnNext.Enabled = center < totalPage - 1;
            imgleft.SkinName = string.Format(this.skinName, left);
            imgCenter.SkinName = string.Format(this.skinName, center);
            imgRight.SkinName = string.Format(this.skinName, right);
        }

        private void btnVersion_Click(object sender, EventArgs e)
        {
            ChangeUSBDebugVersion(sender, PageCountV2, SkinFormatV2);
        }

        private void btnVersion1_Click(object sender, EventArgs e)
        {
            ChangeUSBDebugVersion(sender, PageCountV3, SkinFormatV3);
        }

        private void btnVersion2_Click(object sender, EventArgs e)
        {
            ChangeUSBDebugVersion(sender, PageCountV4, SkinFormatV4);
        }

        private void btnVersion3_Click(object sender, EventArgs e)
        {
            ChangeUSBDebugVersion(sender, PageCountV6, SkinFormatV6);
        }

        /// <summary>
        /// Slides the view one image right: with 5 images and index 2, the click shows 2, 3 and 4,
        /// index becomes 3, and Next turns off because 3 + 3 &gt; 5, while Prev stays on.
        /// </summary>
        private void btnNext_Click(object sender, EventArgs e)
        {
            index++;
            ShowPages(index - 1, index, index + 1);
            // Clamps index to the last image position, totalPage - 1, before the button states are
            // worked out from it.
            index = Math.Min(index, totalPage - 1);
            btnNext.Enabled = (index + 3) <= totalPage;
            btnPrev.Enabled = (index - 1) >= 1;
        }

        /// <summary>
        /// Mirror of btnNext_Click: with 5 images and index 2, the click shows 0, 1 and 2, index
        /// becomes 1, Prev turns off because 0 &lt; 1 and Next turns on because 4 &lt;= 5.
        /// </summary>
        private void btnPrev_Click(object sender, EventArgs e)
        {
            index--;
            ShowPages(index - 1, index, index + 1);
            index = Math.Max(0, index);
            btnNext.Enabled = (index + 3) <= totalPage;
            btnPrev.Enabled = (index - 1) >= 1;
        }
        #endregion

        #region Protected methods
        /// <summary>
        /// 语言变化
        /// </summary>
        /// <param name="args"></param>
        protected override void OnLanguageChanged(EventArgs args)
        {
            base.OnLanguageChanged(args);
            // Reloads the report link text from the localization table, with the English text as
            // the fallback.
            lklabNotPhone.Text = WUL.Localization.ML.GetText("INF_NotThisDevice", "Report wrong devices");
        }

        private void USBDebugPage_SizeChanged(object sender, EventArgs e)
        {
            // Centers the panel using integer division; at the designed 982x528 page size the
            // 777x524 panel lands at (102, 2).
            this.pnlBak.Location = new Point((this.Width - this.pnlBak.Width) / 2, (this.Height - this.pnlBak.Height) / 2);
        }

        private void likLabel_LinkClicked(object sender, WUL.Ctrls.GLinkLabelLinkClickedEventArgs e)
        {
            // A stored help address takes priority; otherwise an address is built from the
            // application's company name and product id.
            string url = ActivationStore.GetValue("DeviceConnectFailPage");
            if (string.IsNullOrEmpty(url))
            {
                url = string.Format("http://cbs.{0}.com/go.php?pid={1}&m=c7", Application.CompanyName, ActivationStore.GetProductId());
            }
            AppHelpers.OpenUrl(url, false);
        }

        #endregion
        private void lklabNotPhone_LinkClicked(object sender, WUL.Ctrls.GLinkLabelLinkClickedEventArgs e)
        {
            // Only a Yes answer records the device; the serial is added to the semicolon-separated
            // id list, or becomes the whole list when none is stored, with no check for an entry
            // already present.
            if (MsgBox.ShowYesNo(WUL.Localization.ML.GetText("INF_NotPhoneDeviceConfirm", "I have no this Android device, never to connect it again.")) == System.Windows.Forms.DialogResult.Yes)
            {
                string currentSetting = AppSettings.Instance.GetGeneralSettings().GetNonPhoneDeviceId();
                if (!string.IsNullOrEmpty(currentSetting))
                {
                    currentSetting = currentSetting + ";" + this.device.GetConnector().GetInfo().GetSerial();
                }
                else
                {
                    currentSetting = this.device.GetConnector().GetInfo().GetSerial();
                }
                AppSettings.Instance.GetGeneralSettings().SetNonPhoneDeviceId(currentSetting);
            }
        }
    }
}
