/*
 * Shows the connection-failed screen: one wizard page with a failure image, numbered
 * troubleshooting hints, FAQ and support links, and a Retry button. The constructor builds the
 * controls, stores the device and centres the wizard horizontally, and it centres it again on
 * every later size change. Clicking Retry raises RetryConnect through a delegate field that is
 * updated without locks. The page does no reconnecting itself; that is left to whatever handler
 * subscribes. Each link opens a stored address or, when none is stored, one built from the company
 * name and the product id.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using GarbeMex;
using WUL.Ctrls;
using WUL.Localization;

namespace UI.Connection
{
    /// <summary>
    ///  handle device connect error UI and logic
    /// </summary>
    public class ConnectErrorPage : BasePage
    {
        #region private variables

        private System.ComponentModel.IContainer components;
        private GWizardControl guidePages;
        private GWizardPage failedPage;
        private GImage imgConnectFailed;
        private GLabel lblNotice;
        private GButton btnUSBTry;
        private GLabel lblNotice1;
        private GLabel lblNotice2;
        private GLabel lblNotice3;
        private GLinkLabel labSupportCt;
        private GLinkLabel labFAQ;
        private GImage imgHline;
        private DeviceConnection device;

        #endregion

        #region event

        /// <summary>
        /// Backing delegate for RetryConnect. It is null while no handler is attached, and
        /// OnRetryConnect allows for that.
        /// </summary>
        private EventHandler retryConnect;

        /// <summary>
        /// Occurs when retry connecting device.
        /// </summary>
        public event EventHandler RetryConnect
        {
            // Adds the handler in a compare-and-swap loop. If another thread replaced the field
            // between the read and the exchange, CompareExchange returns the newer value and the
            // combine is redone, so a concurrent subscription is not lost.
            add
            {
                EventHandler handler;
                EventHandler compared;

                do
                {
                    handler = this.retryConnect;
                    EventHandler combined = (EventHandler)Delegate.Combine(handler, value);
                    compared = Interlocked.CompareExchange(ref this.retryConnect, combined, handler);
                }
                while (compared != handler);
            }

            // Removes the handler with the same retry loop. Delegate.Remove leaves the list
            // unchanged if the handler was never added, and it yields null once the last handler
            // is removed.
            remove
            {
                EventHandler handler;
                EventHandler compared;

                do
                {
                    handler = this.retryConnect;
                    EventHandler remaining = (EventHandler)Delegate.Remove(handler, value);
                    compared = Interlocked.CompareExchange(ref this.retryConnect, remaining, handler);
                }
                while (compared != handler);
            }
        }

        #endregion 

        #region Constructor & Destructor

        /// <summary>
        /// Initializes a new instance of the <see cref="ConnectErrorPage"/> class.
        /// </summary>
        /// <param name="device">The device.</param>
        public ConnectErrorPage(DeviceConnection device)
        {
            this.InitializeComponent();
            this.device = device;
            // Centre once right away, because SizeChanged only fires on later resizes.
            this.AdjustLocation();
            this.SizeChanged += this.ConnectErrorPage_SizeChanged;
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
        /// Handles the SizeChanged event of the ConnectErrorPage control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void ConnectErrorPage_SizeChanged(object sender, EventArgs e)
        {
            this.AdjustLocation();
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Forms.Form.Load" /> event.
        /// </summary>
        /// <param name="eventArgs">An <see cref="T:System.EventArgs" /> that contains the event data.</param>
        protected override void OnLoad(EventArgs eventArgs)
        {
            base.OnLoad(eventArgs);
        }

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.guidePages = new GWizardControl();
            this.failedPage = new GWizardPage();
            this.imgConnectFailed = new GImage();
            this.lblNotice = new GLabel();
            this.btnUSBTry = new GButton();
            this.lblNotice1 = new GLabel();
            this.lblNotice2 = new GLabel();
            this.lblNotice3 = new GLabel();
            this.labSupportCt = new GLinkLabel();
            this.labFAQ = new GLinkLabel();
            this.imgHline = new GImage();
            ((System.ComponentModel.ISupportInitialize)(this.guidePages)).BeginInit();
            this.guidePages.SuspendLayout();
            this.failedPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imgConnectFailed)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.imgHline)).BeginInit();
            this.SuspendLayout();
            // 
            // guidePages
            // 
            this.guidePages.ActivePage = this.failedPage;
            this.guidePages.Location = new System.Drawing.Point(0, 0);
            this.guidePages.Name = "guidePages";
            this.guidePages.Pages.Add(this.failedPage);
            this.guidePages.Size = new System.Drawing.Size(882, 513);
            this.guidePages.TabStop = true;
            // 
            // failedPage
            // 
            this.failedPage.GControls.Add(this.imgConnectFailed);
            this.failedPage.GControls.Add(this.lblNotice);
            this.failedPage.GControls.Add(this.btnUSBTry);
            this.failedPage.GControls.Add(this.lblNotice1);
            this.failedPage.GControls.Add(this.lblNotice2);
            this.failedPage.GControls.Add(this.lblNotice3);
            this.failedPage.GControls.Add(this.labSupportCt);
            this.failedPage.GControls.Add(this.labFAQ);
            this.failedPage.GControls.Add(this.imgHline);
            this.failedPage.Location = new System.Drawing.Point(0, 0);
            this.failedPage.Name = "failedPage";
            this.failedPage.Size = new System.Drawing.Size(882, 513);
            this.failedPage.TabStop = false;
            // 
            // imgConnectFailed
            // 
            this.imgConnectFailed.Location = new System.Drawing.Point(52, 75);
            this.imgConnectFailed.Name = "imgConnectFailed";
            this.imgConnectFailed.Size = new System.Drawing.Size(148, 372);
            this.imgConnectFailed.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.imgConnectFailed.SkinName = "imgConnectFail";
            // 
            // lblNotice
            // 
            this.lblNotice.AutoHeight = true;
            this.lblNotice.Font = new System.Drawing.Font("Tahoma", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblNotice.Location = new System.Drawing.Point(286, 120);
            this.lblNotice.Name = "lblNotice";
            this.lblNotice.Size = new System.Drawing.Size(545, 23);
            this.lblNotice.Text = "Connect failed, please follow the tutorial below to fix:";
            // 
            // btnUSBTry
            // 
            this.btnUSBTry.BackgroundSkin = "blueButton";
            this.btnUSBTry.Font = new System.Drawing.Font("Tahoma", 10F);
            this.btnUSBTry.Location = new System.Drawing.Point(707, 416);
            this.btnUSBTry.Name = "btnUSBTry";
            this.btnUSBTry.Size = new System.Drawing.Size(124, 30);
            this.btnUSBTry.Text = "Retry";
            this.btnUSBTry.Click += new System.EventHandler(this.btnUSBTry_Click);
            // 
            // lblNotice1
            // 
            this.lblNotice1.AutoSize = true;
            this.lblNotice1.Font = new System.Drawing.Font("Tahoma", 9.5F);
            this.lblNotice1.Location = new System.Drawing.Point(287, 195);
            this.lblNotice1.Name = "lblNotice1";
            this.lblNotice1.Size = new System.Drawing.Size(179, 16);
            this.lblNotice1.TabIndex = 2;
            this.lblNotice1.Text = "1、Click \"Retry\" to reconnect.";
            // 
            // lblNotice2
            // 
            this.lblNotice2.AutoSize = true;
            this.lblNotice2.Font = new System.Drawing.Font("Tahoma", 9.5F);
            this.lblNotice2.Location = new System.Drawing.Point(287, 226);
            this.lblNotice2.Name = "lblNotice2";
            this.lblNotice2.Size = new System.Drawing.Size(214, 16);
            this.lblNotice2.TabIndex = 3;
            this.lblNotice2.Text = "2、Un-plug and plug the USB cable.";
            // 
            // lblNotice3
            // 
            this.lblNotice3.AutoSize = true;
            this.lblNotice3.Font = new System.Drawing.Font("Tahoma", 9.5F);
            this.lblNotice3.Location = new System.Drawing.Point(287, 257);
            this.lblNotice3.Name = "lblNotice3";
            this.lblNotice3.Size = new System.Drawing.Size(180, 16);
            this.lblNotice3.TabIndex = 4;
            this.lblNotice3.Text = "3、Change another USB port.";
            // 
            // labSupportCt
            // 
            this.labSupportCt.AutoSize = true;
            this.labSupportCt.Font = new System.Drawing.Font("Tahoma", 9.5F);
            this.labSupportCt.Location = new System.Drawing.Point(287, 319);
            this.labSupportCt.Name = "labSupportCt";
            this.labSupportCt.Size = new System.Drawing.Size(184, 16);
            this.labSupportCt.TabStop = true;
            this.labSupportCt.Text = "5. Contact our Support Center.";
            this.labSupportCt.LinkClicked += new GLinkLabelLinkClickedEventHandler(this.labSupportCt_LinkClicked);
            // 
            // labFAQ
            // 
            this.labFAQ.AutoSize = true;
            this.labFAQ.Font = new System.Drawing.Font("Tahoma", 9.5F);
            this.labFAQ.Location = new System.Drawing.Point(287, 288);
            this.labFAQ.Name = "labFAQ";
            this.labFAQ.Size = new System.Drawing.Size(57, 16);
            this.labFAQ.TabIndex = 7;
            this.labFAQ.TabStop = true;
            this.labFAQ.Text = "4. FAQs.";
            this.labFAQ.LinkClicked += new GLinkLabelLinkClickedEventHandler(this.labFAQ_LinkClicked);
            // 
            // imgHline
            // 
            this.imgHline.Location = new System.Drawing.Point(286, 170);
            this.imgHline.Name = "imgHline";
            this.imgHline.Size = new System.Drawing.Size(545, 1);
            this.imgHline.SkinName = "imgLine";
            this.imgHline.TabIndex = 8;
            // 
            // ConnectErrorPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.GControls.Add(this.guidePages);
            this.Name = "ConnectErrorPage";
            this.Size = new System.Drawing.Size(891, 513);
            ((System.ComponentModel.ISupportInitialize)(this.guidePages)).EndInit();
            this.guidePages.ResumeLayout(false);
            this.failedPage.ResumeLayout(false);
            this.failedPage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imgConnectFailed)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.imgHline)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        #region Event Handlers
        /// <summary>
        /// Handles the Click event of the BtnUSBTry control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void btnUSBTry_Click(object sender, EventArgs e)
        {
            this.OnRetryConnect(EventArgs.Empty);
        }

        /// <summary>
        /// Handles the LinkClicked event of the labSupportCt control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="GLinkLabelLinkClickedEventArgs"/> instance containing the event data.</param>
        private void labSupportCt_LinkClicked(object sender, GLinkLabelLinkClickedEventArgs e)
        {
            // Uses the stored support address when there is one. A null or empty value falls back
            // to an address built from Application.CompanyName and the product id.
            var url = ActivationStore.GetValue("C6");
            if (string.IsNullOrEmpty(url))
            {
                url = $"http://cbs.{Application.CompanyName}.com/go.php?pid={ActivationStore.GetProductId()}&m=c6";
            }

            AppHelpers.OpenUrl(url, false);
        }

        /// <summary>
        /// Handles the LinkClicked event of the labFAQ control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="GLinkLabelLinkClickedEventArgs"/> instance containing the event data.</param>
        private void labFAQ_LinkClicked(object sender, GLinkLabelLinkClickedEventArgs e)
        {
            // Same pattern as the support link, but it reads the FAQ address, and its fallback
            // uses a different query value.
            var url = ActivationStore.GetFaqUrl();
            if (string.IsNullOrEmpty(url))
            {
                url = $"http://cbs.{Application.CompanyName}.com/go.php?pid={ActivationStore.GetProductId()}&m=ds";
            }

            AppHelpers.OpenUrl(url, false);
        }
        #endregion

        #region UI
        /// <summary>
        /// Called when [retry connect].
        /// </summary>
        /// <param name="eventArgs">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void OnRetryConnect(EventArgs eventArgs)
        {
            // The null-conditional call makes Retry do nothing when nobody has subscribed. The
            // field is read only once, so a concurrent unsubscribe cannot clear it between the
            // check and the call.
            this.retryConnect?.Invoke(this, eventArgs);
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        private void AdjustLocation()
        {
            // Centres the wizard horizontally. For example, a page width of 891 and a wizard width
            // of 882 give Left = (891 - 882) / 2 = 4 with integer division. A page narrower than
            // the wizard gives a negative Left, which pushes the wizard past the left edge.
            this.guidePages.Left = (this.Width - this.guidePages.Width) / 2;
        }
        #endregion       
    }
}
