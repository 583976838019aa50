/*
 * Collects an email address and a description from the user, then sends them as feedback on a
 * background thread while a wizard control moves through edit, sending, success and error pages.
 * Submit and Retry share one click handler: it checks the input, packs a FeedbackPayload and hands
 * it to a BackgroundWorker. The worker can zip the log folder, then queues the mail through
 * FeedbackMailer. The result comes back through OnSendResult, which may run off the UI thread, so
 * the page switches marshal back with Invoke.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Net;
using System.IO;
using System.Text.RegularExpressions;

using WUL.Ctrls;
using WUL.Forms;

using GarbeMex.Download;
using ZALRELIN.Common;

namespace ZALRELIN.UI.Main
{
    public class FeedBackForm : GHostForm
    {
        private IContainer components;
        private GButton btnSend;
        private GLabel labEmail;
        private GLabel labContent;
        private GEdit txtEmail;
        private GTextBox txtContent;
        private GLabel labAsk1;
        private GWizardControl sendWizard;
        private GWizardPage editPage;
        private GWizardPage sendingPage;
        private GWizardPage succeedPage;
        private GWizardPage errorPage;
        private GButton btnOK;
        private GLabel labSucceed;
        private GLabel labMessageSend;
        private GButton btnExit;
        private GButton btnRetry;
        private GLabel labFail;
        private GCheckBox chkLogSend;
        private GLabel lblFeedBackInfo;
        private GLabel gLabel1;
        private GImage ImgProgress;
        /// <summary>
        /// Mail category passed to the mailer on each send; changed through FeedbackState.
        /// </summary>
        private FeedbackMailer.MailCategory feedbackState;

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.btnSend = new GButton();
            this.labEmail = new GLabel();
            this.labContent = new GLabel();
            this.labAsk1 = new GLabel();
            this.sendWizard = new GWizardControl();
            this.sendingPage = new GWizardPage();
            this.labMessageSend = new GLabel();
            this.editPage = new GWizardPage();
            this.txtContent = new GTextBox();
            this.txtEmail = new GEdit();
            this.chkLogSend = new GCheckBox();
            this.lblFeedBackInfo = new GLabel();
            this.gLabel1 = new GLabel();
            this.succeedPage = new GWizardPage();
            this.btnOK = new GButton();
            this.labSucceed = new GLabel();
            this.errorPage = new GWizardPage();
            this.btnExit = new GButton();
            this.btnRetry = new GButton();
            this.labFail = new GLabel();
            this.ImgProgress = new GImage();
            ((ISupportInitialize)this.sendWizard).BeginInit();
            this.sendWizard.SuspendLayout();
            this.sendingPage.SuspendLayout();
            this.editPage.SuspendLayout();
            this.succeedPage.SuspendLayout();
            this.errorPage.SuspendLayout();
            ((ISupportInitialize)this.ImgProgress).BeginInit();
            this.SuspendLayout();
            // 
            // btnSend
            // 
            this.btnSend.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnSend.Font = new Font("Segoe UI", 14f, FontStyle.Bold, GraphicsUnit.Pixel);
            this.btnSend.Location = new Point(459, 394);
            this.btnSend.Name = "btnSend";
            this.btnSend.Size = new Size(133, 28);
            this.btnSend.TabIndex = 3;
            this.btnSend.Text = "Submit";
            this.btnSend.Click += new EventHandler(this.btnSend_Click);
            // 
            // labEmail
            // 
            this.labEmail.AutoSize = true;
            this.labEmail.Location = new Point(41, 72);
            this.labEmail.Name = "labEmail";
            this.labEmail.Size = new Size(35, 13);
            this.labEmail.Text = "Email:";
            // 
            // labContent
            // 
            this.labContent.AutoSize = true;
            this.labContent.Location = new Point(41, 117);
            this.labContent.Name = "labContent";
            this.labContent.Size = new Size(64, 13);
            this.labContent.Text = "Description:";
            // 
            // labAsk1
            // 
            this.labAsk1.AutoSize = true;
            this.labAsk1.ForeColor = Color.Red;
            this.labAsk1.Location = new Point(581, 91);
            this.labAsk1.Name = "labAsk1";
            this.labAsk1.Size = new Size(13, 13);
            this.labAsk1.Text = "*";
            // 
            // sendWizard
            // 
            this.sendWizard.ActivePage = this.succeedPage;
            this.sendWizard.Dock = DockStyle.Fill;
            this.sendWizard.Location = new Point(0, 0);
            this.sendWizard.Name = "sendWizard";
            this.sendWizard.Pages.Add(this.editPage);
            this.sendWizard.Pages.Add(this.sendingPage);
            this.sendWizard.Pages.Add(this.succeedPage);
            this.sendWizard.Pages.Add(this.errorPage);
            this.sendWizard.Size = new Size(616, 434);
            this.sendWizard.TabStop = true;
            // 
            // sendingPage
            // 
            this.sendingPage.GControls.Add(this.labMessageSend);
            this.sendingPage.GControls.Add(this.ImgProgress);
            this.sendingPage.Location = new Point(0, 0);
            this.sendingPage.Name = "sendingPage";
            this.sendingPage.Size = new Size(616, 434);
            this.sendingPage.TabStop = false;
            // 
            // labMessageSend
            // 
            this.labMessageSend.AutoHeight = true;
            this.labMessageSend.Font = new Font("Tahoma", 10.5f);
            this.labMessageSend.Location = new Point(33, 162);
            this.labMessageSend.Name = "labMessageSend";
            this.labMessageSend.Size = new Size(523, 17);
            this.labMessageSend.Text = "Message Sending...";
            this.labMessageSend.TextAlign = ContentAlignment.TopCenter;
            // 
            // editPage
            // 
            this.editPage.GControls.Add(this.labContent);
            this.editPage.GControls.Add(this.txtContent);
            this.editPage.GControls.Add(this.btnSend);
            this.editPage.GControls.Add(this.labEmail);
            this.editPage.GControls.Add(this.labAsk1);
            this.editPage.GControls.Add(this.txtEmail);
            this.editPage.GControls.Add(this.chkLogSend);
            this.editPage.GControls.Add(this.lblFeedBackInfo);
            this.editPage.GControls.Add(this.gLabel1);
            this.editPage.Location = new Point(0, 0);
            this.editPage.Name = "editPage";
            this.editPage.Size = new Size(616, 434);
            this.editPage.TabStop = false;
            // 
            // txtContent
            // 
            this.txtContent.AutoSize = false;
            this.txtContent.Location = new Point(41, 135);
            this.txtContent.Multiline = true;
            this.txtContent.Name = "txtContent";
            this.txtContent.PlaceHolderText = "Type your questions and suggestions here";
            this.txtContent.ScrollBars = RichTextBoxScrollBars.Both;
            this.txtContent.Size = new Size(535, 189);
            this.txtContent.TabIndex = 1;
            this.txtContent.TabStop = true;
            // 
            // txtEmail
            // 
            this.txtEmail.Location = new Point(41, 88);
            this.txtEmail.MaxLength = 100;
            this.txtEmail.Name = "txtEmail";
            this.txtEmail.PlaceHolderText = "Please enter your email address, we will contact you via email.";
            this.txtEmail.Size = new Size(535, 24);
            this.txtEmail.TabStop = true;
            this.txtEmail.TextChanged += new EventHandler(this.txtEmail_TextChanged);
            // 
            // chkLogSend
            // 
            this.chkLogSend.Checked = true;
            this.chkLogSend.CheckState = CheckState.Checked;
            this.chkLogSend.Location = new Point(41, 346);
            this.chkLogSend.Name = "chkLogSend";
            this.chkLogSend.Size = new Size(531, 34);
            this.chkLogSend.TabIndex = 2;
            this.chkLogSend.TabStop = true;
            this.chkLogSend.Text = "Send the log file to help us better analyze your question ";
            this.chkLogSend.WordWrap = true;
            // 
            // lblFeedBackInfo
            // 
            this.lblFeedBackInfo.Font = new Font("Tahoma", 8f, FontStyle.Bold);
            this.lblFeedBackInfo.Location = new Point(41, 19);
            this.lblFeedBackInfo.Name = "lblFeedBackInfo";
            this.lblFeedBackInfo.Size = new Size(535, 42);
            this.lblFeedBackInfo.Text = "Give us your comment about the program, or contact us for technical support.  ";
            this.lblFeedBackInfo.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // gLabel1
            // 
            this.gLabel1.AutoSize = true;
            this.gLabel1.ForeColor = Color.Red;
            this.gLabel1.Location = new Point(581, 138);
            this.gLabel1.Name = "gLabel1";
            this.gLabel1.Size = new Size(13, 13);
            this.gLabel1.TabIndex = 4;
            this.gLabel1.Text = "*";
            // 
            // succeedPage
            // 
            this.succeedPage.GControls.Add(this.btnOK);
            this.succeedPage.GControls.Add(this.labSucceed);
            this.succeedPage.Location = new Point(0, 0);
            this.succeedPage.Name = "succeedPage";
            this.succeedPage.Size = new Size(616, 434);
            this.succeedPage.TabStop = false;
            // 
            // btnOK
            // 
            this.btnOK.Font = new Font("Segoe UI", 14f, FontStyle.Bold, GraphicsUnit.Pixel);
            this.btnOK.Location = new Point(242, 317);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(133, 28);
            this.btnOK.TabIndex = 1;
            this.btnOK.Text = "OK";
            this.btnOK.Click += new EventHandler(this.btnExit_Click);
            // 
            // labSucceed
            // 
            this.labSucceed.AutoHeight = true;
            this.labSucceed.Font = new Font("Tahoma", 10.5f);
            this.labSucceed.Location = new Point(27, 126);
            this.labSucceed.Name = "labSucceed";
            this.labSucceed.Size = new Size(563, 17);
            this.labSucceed.Text = "Sending Succeed! Thanks for your support!";
            this.labSucceed.TextAlign = ContentAlignment.TopCenter;
            // 
            // errorPage
            // 
            this.errorPage.GControls.Add(this.btnExit);
            this.errorPage.GControls.Add(this.btnRetry);
            this.errorPage.GControls.Add(this.labFail);
            this.errorPage.Location = new Point(0, 0);
            this.errorPage.Name = "errorPage";
            this.errorPage.Size = new Size(616, 434);
            this.errorPage.TabStop = false;
            // 
            // btnExit
            // 
            this.btnExit.BackgroundSkin = "BtnRound_v80";
            this.btnExit.Font = new Font("Segoe UI", 14f, FontStyle.Bold, GraphicsUnit.Pixel);
            this.btnExit.Location = new Point(311, 317);
            this.btnExit.Name = "btnExit";
            this.btnExit.Size = new Size(133, 28);
            this.btnExit.TabIndex = 1;
            this.btnExit.Text = "Exit";
            this.btnExit.Click += new EventHandler(this.btnExit_Click);
            // 
            // btnRetry
            // 
            this.btnRetry.Font = new Font("Segoe UI", 14f, FontStyle.Bold, GraphicsUnit.Pixel);
            this.btnRetry.Location = new Point(172, 317);
            this.btnRetry.Name = "btnRetry";
            this.btnRetry.Size = new Size(133, 28);
            this.btnRetry.Text = "Retry";
            this.btnRetry.Click += new EventHandler(this.btnSend_Click);
            // 
            // labFail
            // 
            this.labFail.AutoHeight = true;
            this.labFail.Font = new Font("Tahoma", 10.5f);
            this.labFail.Location = new Point(12, 157);
            this.labFail.Name = "labFail";
            this.labFail.Size = new Size(577, 17);
            this.labFail.Text = "Sending Failed!";
            this.labFail.TextAlign = ContentAlignment.TopCenter;
            // 
            // ImgProgress
            // 
            this.ImgProgress.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.ImgProgress.Location = new Point(37, 215);
            this.ImgProgress.Name = "ImgProgress";
            this.ImgProgress.Size = new Size(543, 5);
            this.ImgProgress.SkinName = "ImgProgress";
            this.ImgProgress.TabIndex = 1;
            // 
            // FeedBackForm
            // 
            this.AllowTransparency = true;
            this.AppearTransition.AnimateType = WindowAnimateType.None;
            this.AutoScaleDimensions = new SizeF(96f, 96f);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.ClientSize = new Size(616, 434);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.FullSkin = true;
            this.GControls.Add(this.sendWizard);
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FeedBackForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SkinName = "SkinForm";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Feedback";
            this.Load += new EventHandler(this.FeedBackForm_Load);
            this.KeyDown += new KeyEventHandler(this.FeedBackForm_KeyDown);
            ((ISupportInitialize)this.sendWizard).EndInit();
            this.sendWizard.ResumeLayout(false);
            this.sendingPage.ResumeLayout(false);
            this.editPage.ResumeLayout(false);
            this.editPage.PerformLayout();
            this.succeedPage.ResumeLayout(false);
            this.errorPage.ResumeLayout(false);
            ((ISupportInitialize)this.ImgProgress).EndInit();
            this.ResumeLayout(false);
        }

        private WebClient webClient = new WebClient();
        public FeedBackForm()
        {
            InitializeComponent();
            // The designer leaves the success page active, so the form is switched here; without
            // this it would open on the success message.
            this.sendWizard.ActivePage = this.editPage;
            this.Icon = GetAppIcon();
            // Prefills the address so most users can submit without typing it.
            this.txtEmail.Text = EmailDefaults.GetCurrentUserEmail();
        }
        public FeedbackMailer.MailCategory FeedbackState
        {
            get
            {
                return this.feedbackState;
            }
            set
            {
                // Assigning the current value again does nothing, so setting Error twice does not
                // re-check the log box after the user unchecked it.
                if (value != this.feedbackState)
                {
                    this.feedbackState = value;
                    // Error reports turn log sending on by default; the user can still uncheck it
                    // before submitting.
                    if (this.feedbackState == FeedbackMailer.MailCategory.Error)
                    {
                        this.chkLogSend.Checked = true;
                    }
                }
            }
        }
        public string Email
        {
            get
            {
                return this.txtEmail.Text;
            }
        }
        /// <summary>
        /// Also wired to Retry, so a retry validates again and builds a new worker and payload from
        /// the current field values.
        /// </summary>
        private void btnSend_Click(object sender, EventArgs e)
        {
            if (this.txtEmail.Text.Trim().Length == 0)
            {
                txtEmail.Focus();
                return;
            }
            if (this.txtEmail.Text.Trim().Length > 0 && !Regex.IsMatch(this.txtEmail.Text.Trim(), @"^\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*$"))
            {
                this.txtEmail.Focus();
                txtEmail.SelectAll();
                txtEmail.BackColor = Color.FromArgb(255, 182, 193);
                return;
            }
            if (this.txtContent.Text.Trim().Length == 0)
            {
                txtContent.Focus();
                return;
            }
            this.sendWizard.ActivePage = this.sendingPage;
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += new DoWorkEventHandler(this.SendFeedback);
            // Only a thrown exception is handled here, by showing the error page; a normal outcome
            // arrives through the mailer's result callback.
            worker.RunWorkerCompleted += (s, args) =>
            {
                if (args.Error != null)
                {
                    this.OnSendResult(false);
                }
            };

            FeedbackPayload payload = default(FeedbackPayload);
            payload.Email = this.txtEmail.Text.Trim();
            string failedUrls = string.Empty;
            if (DownloadingPage.Instance != null)
            {
                failedUrls = DownloadingPage.Instance.GetFailedUrlInfo();
            }
            // Bundles the description, product version and any failed download URLs; with no
            // DownloadingPage instance the URL section is empty.
            payload.Content = string.Format("Content:{0}; Product Version:{1};\nFail URls:\n{2} ", new object[]
			{
				this.txtContent.Text.Trim(),
				Application.ProductVersion,
				failedUrls
			});
            Logger.Write(payload.Content, LogLevel.Info);
            if (this.chkLogSend.Checked)
            {
                payload.LogFilePath = FeedBackForm.LogFile;
            }
            else
            {
                // An empty path makes SendFeedback skip zipping and send no attachment.
                payload.LogFilePath = string.Empty;
            }
            worker.RunWorkerAsync(payload);

        }

        /// <summary>
        /// Runs on the worker thread and reads only the payload and feedbackState, not the
        /// controls.
        /// </summary>
        private void SendFeedback(object sender, DoWorkEventArgs e)
        {
            FeedbackMailer mailer = new FeedbackMailer();
            mailer.AddResultHandler(new FeedbackMailer.SendResultHandler(this.OnSendResult));
            if (e.Argument is FeedbackPayload)
            {
                FeedbackPayload payload = (FeedbackPayload)e.Argument;
                if (!string.IsNullOrEmpty(payload.LogFilePath))
                {
                    // Any old Logs.zip is deleted before the folder is listed. The new archive
                    // then holds every file under the log folder, subfolders included.
                    string zipPath = Path.Combine(FeedBackForm.LogFolder, "Logs.zip");
                    if (File.Exists(zipPath))
                    {
                        AppHelpers.DeleteFile(zipPath, false);
                    }
                    string[] files = Directory.GetFiles(FeedBackForm.LogFolder, "*.*", System.IO.SearchOption.AllDirectories);
                    ZipArchiver.CreateZip(files, zipPath);
                    // If no zip was produced, LogFilePath keeps the raw log file path set in
                    // btnSend_Click.
                    if (File.Exists(zipPath))
                    {
                        payload.LogFilePath = zipPath;
                    }
                }
                mailer.QueueMailWithAttachment(payload.Email, FeedBackForm.SupportEmail, AppSettings.Instance.GetGeneralSettings().GetProductId(), payload.Content, payload.LogFilePath, this.feedbackState);
            }
        }

        /// <summary>
        /// Called by the mailer, and with false by the worker's completion handler when
        /// SendFeedback throws; a failure also reports an exception.
        /// </summary>
        private void OnSendResult(bool succeeded)
        {
            if (succeeded)
            {
                ShowSucceedPage(null, null);
                return;
            }
            ShowErrorPage(null, null);
            ErrorReporter.ReportException(new Exception("feedback send fail!"));
        }

        private void PostMessage(object message)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(message.ToString());
            string url = "http://messages.example/Message.php";
            string response = HttpClientHelper.Instance().Post(url, bytes);
            
            if (response == "1")
            {
                this.ShowSucceedPage(this, null);
                return;
            }
            this.ShowErrorPage(this, null);
        }

        private void btnExit_Click(object sender, EventArgs e)
        {
            // Setting DialogResult ends a modal dialog; both OK and Exit use this handler.
            this.DialogResult = DialogResult.OK;
        }

        private void ShowSucceedPage(object sender, EventArgs e)
        {
            // This may be reached from the worker thread; Invoke runs this method again on the UI
            // thread with null arguments.
            if (base.InvokeRequired)
            {
                base.Invoke(new EventHandler(this.ShowSucceedPage));
                return;
            }
            this.sendWizard.ActivePage = this.succeedPage;

        }

        private void ShowErrorPage(object sender, EventArgs e)
        {
            // Same marshalling as ShowSucceedPage, so the error page is only set on the UI thread.
            if (base.InvokeRequired)
            {
                base.Invoke(new EventHandler(this.ShowErrorPage));
                return;
            }
            this.sendWizard.ActivePage = this.errorPage;
        }

        private void FeedBackForm_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                this.Close();
            }
        }

        private void FeedBackForm_Load(object sender, EventArgs e)
        {
            // With no owner, CenterParent has nothing to center on, so the form is centered on the
            // screen instead.
            if (this.Owner == null)
            {
                this.CenterToScreen();
            }
        }

        private void txtEmail_TextChanged(object sender, EventArgs e)
        {
            // Clears the pink highlight left by a failed email check.
            this.txtEmail.BackColor = Color.White;
        }


        private static string SupportEmail = "support@mail.example";
        private static string LogFile = Path.Combine(AppHelpers.GetUserDataFolder(), "logs", "GarbeMexPro.log");
        private static string DumpFile = Path.Combine(AppHelpers.GetUserDataFolder(), "logs", "GarbeMexPro.dmp");
        private static string LogFolder = Path.Combine(AppHelpers.GetUserDataFolder(), "logs");

        /// <summary>
        /// Passed as the worker argument so SendFeedback works on values captured on the UI thread.
        /// </summary>
        private struct FeedbackPayload
		{
			public string Email;
			public string Content;
			public string LogFilePath;
		}
	}
}
