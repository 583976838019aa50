/*
 * Checks an update server for a newer version of the program, shows the release notes, downloads
 * the installer and launches it once the application exits. CheckForUpdate reads the server
 * address from the ini config and hands OnUpdateInfoReceived to UpdateChecker as its callback.
 * That callback routes its work through the main form's SafeInvoke into ApplyUpdateInfo, which
 * picks the what's-new page, the information page or no visible change. "Update Now" calls
 * BeginDownload, which either reuses an installer recorded from an earlier run or downloads a new
 * one; either path ends in PromptInstall. The ini UpdateSection keys DownloadedVersion and
 * DownloadedFile carry a finished download from one session to the next.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using GarbeMex;
using WUL.Ctrls;
using WUL.Extensions;
using WUL.Forms;
using WUL.Localization;

#endregion

namespace Syromex.LiveUpdate
{
    /// <summary>
    ///     UpdateMainForm
    /// </summary>
    public class UpdateMainForm : GHostForm
    {
        private IContainer components;
        private GWizardControl pageControl;
        private GWizardPage checkingPage;
        private GWizardPage InforPage;
        private GWizardPage whatsNewPage;
        private GPanel whatsNewPanel;
        private GButton btnClose;
        private GLabel lblInformation;
        private GButton btnBuy;
        private GButton btnClose1;
        private GLabel lblProgressMsg;
        private GButton btnSetUp;
        private GCheckBox btnVersion;
        private GButton btnCancel;
        private GProgressBar progressBar;
        private GImage ImgProgress;

        /// <summary>
        /// True from the moment DownloadUpdate is started until the completion handler runs;
        /// exposed through DownLoading.
        /// </summary>
        private bool downLoading;

        /// <summary>
        ///     <see cref="UpdateChecker" />
        /// </summary>
        internal UpdateChecker liveUpdateMgr;

        /// <summary>
        /// Set by CheckForUpdate; ApplyUpdateInfo applies the IgnoreUpdate setting and the
        /// empty-list early exit only when this is Toggle.Off.
        /// </summary>
        private Toggle checkUpdateMethod;

        /// <summary>
        /// Filled by BeginDownload before any progress is shown; the progress handlers append the
        /// formatted byte counts to this text.
        /// </summary>
        private string downloadingText;
        private string downloadingSizeFormat;
        /// <summary>
        /// Kept from CheckForUpdate so it can be written to the ini Email key only after a
        /// successful download.
        /// </summary>
        private string newEmail;
        /// <summary>
        /// Set only by CheckForUpdate, and only when the ini records a downloaded version newer
        /// than the running one whose file still exists; BeginDownload then skips the network
        /// download.
        /// </summary>
        private bool hasDownloadedFile;
        /// <summary>
        /// Set by PromptInstall when the user agrees to install, and read later by SetupUpdateFile
        /// during application exit.
        /// </summary>
        private string updateFileName;

        #region #InitializeComponent

        /// <summary>
        ///     Required method for Designer support - do not modify
        ///     the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.pageControl = new WUL.Ctrls.GWizardControl();
            this.checkingPage = new WUL.Ctrls.GWizardPage();
            this.btnClose1 = new WUL.Ctrls.GButton();
            this.progressBar = new WUL.Ctrls.GProgressBar();
            this.lblProgressMsg = new WUL.Ctrls.GLabel();
            this.ImgProgress = new WUL.Ctrls.GImage();
            this.InforPage = new WUL.Ctrls.GWizardPage();
            this.btnClose = new WUL.Ctrls.GButton();
            this.lblInformation = new WUL.Ctrls.GLabel();
            this.whatsNewPage = new WUL.Ctrls.GWizardPage();
            this.btnBuy = new WUL.Ctrls.GButton();
            this.btnSetUp = new WUL.Ctrls.GButton();
            this.btnCancel = new WUL.Ctrls.GButton();
            this.btnVersion = new WUL.Ctrls.GCheckBox();
            this.whatsNewPanel = new WUL.Ctrls.GPanel();
            this.pageControl.BeginInit();
            this.pageControl.SuspendLayout();
            this.checkingPage.SuspendLayout();
            this.ImgProgress.BeginInit();
            this.InforPage.SuspendLayout();
            this.whatsNewPage.SuspendLayout();
            this.SuspendLayout();
            // 
            // pageControl
            // 
            this.pageControl.ActivePage = this.checkingPage;
            this.pageControl.Dock = DockStyle.Fill;
            this.pageControl.Location = new System.Drawing.Point(0, 0);
            this.pageControl.Name = "pageControl";
            this.pageControl.Pages.Add(this.checkingPage);
            this.pageControl.Pages.Add(this.InforPage);
            this.pageControl.Pages.Add(this.whatsNewPage);
            // 
            // 
            // 
            this.pageControl.BarControl.Name = "";
            this.pageControl.BarControl.TabIndex = 0;
            this.pageControl.Size = new System.Drawing.Size(539, 342);
            this.pageControl.TabIndex = 0;
            this.pageControl.TabStop = true;
            // 
            // checkingPage
            // 
            this.checkingPage.GControls.Add(this.btnClose1);
            this.checkingPage.GControls.Add(this.progressBar);
            this.checkingPage.GControls.Add(this.lblProgressMsg);
            this.checkingPage.GControls.Add(this.ImgProgress);
            this.checkingPage.Location = new System.Drawing.Point(0, 0);
            this.checkingPage.Name = "checkingPage";
            this.checkingPage.Size = new System.Drawing.Size(539, 342);
            this.checkingPage.TabIndex = 0;
            this.checkingPage.TabStop = false;
            // 
            // btnClose1
            // 
            this.btnClose1.Anchor=AnchorStyles.Bottom|AnchorStyles.Right;
            this.btnClose1.Location = new System.Drawing.Point(437, 300);
            this.btnClose1.Name = "btnClose1";
            this.btnClose1.Size = new System.Drawing.Size(90, 30);
            this.btnClose1.TabIndex = 1;
            this.btnClose1.Text = "Cancel";
            this.btnClose1.Click += new System.EventHandler(this.btnClose1_Click);
            // 
            // progressBar
            // 
            this.progressBar.Anchor=(AnchorStyles)(AnchorStyles.Top|AnchorStyles.Left|AnchorStyles.Right);
            this.progressBar.ForeColor = System.Drawing.Color.Black;
            this.progressBar.Location = new System.Drawing.Point(23, 93);
            this.progressBar.Name = "progressBar";
            this.progressBar.ShowPercent = false;
            this.progressBar.Size = new System.Drawing.Size(493, 6);
            this.progressBar.TabIndex = 3;
            this.progressBar.TabStop = false;
            this.progressBar.Visible = false;
            // 
            // lblProgressMsg
            // 
            this.lblProgressMsg.AutoHeight = true;
            this.lblProgressMsg.AutoSize = true;
            this.lblProgressMsg.BackColor = System.Drawing.Color.Transparent;
            this.lblProgressMsg.Location = new System.Drawing.Point(20, 47);
            this.lblProgressMsg.Name = "lblProgressMsg";
            this.lblProgressMsg.Size = new System.Drawing.Size(476, 14);
            this.lblProgressMsg.Text = "Checking new version.";
            // 
            // ImgProgress
            // 
            this.ImgProgress.Anchor=(AnchorStyles)(AnchorStyles.Bottom|AnchorStyles.Left|AnchorStyles.Right);
            this.ImgProgress.Location = new System.Drawing.Point(23, 94);
            this.ImgProgress.Name = "ImgProgress";
            this.ImgProgress.Size = new System.Drawing.Size(493, 5);
            this.ImgProgress.SkinName = "ImgProgress";
            this.ImgProgress.TabIndex = 2;
            // 
            // InforPage
            // 
            this.InforPage.GControls.Add(this.btnClose);
            this.InforPage.GControls.Add(this.lblInformation);
            this.InforPage.Location = new System.Drawing.Point(0, 0);
            this.InforPage.Name = "InforPage";
            this.InforPage.Size = new System.Drawing.Size(539, 342);
            this.InforPage.TabIndex = 0;
            this.InforPage.TabStop = false;
            // 
            // btnClose
            // 
            this.btnClose.Anchor=AnchorStyles.Bottom|AnchorStyles.Right;
            this.btnClose.Location = new System.Drawing.Point(437, 300);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(90, 30);
            this.btnClose.TabIndex = 1;
            this.btnClose.Text = "Close";
            this.btnClose.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // lblInformation
            // 
            this.lblInformation.Anchor=(AnchorStyles) (AnchorStyles.Top|AnchorStyles.Bottom|AnchorStyles.Left|AnchorStyles.Right);
            this.lblInformation.Font = new System.Drawing.Font("Tahoma", 9F);
            this.lblInformation.Location = new System.Drawing.Point(12, 27);
            this.lblInformation.Name = "lblInformation";
            this.lblInformation.Size = new System.Drawing.Size(515, 266);
            // 
            // whatsNewPage
            // 
            this.whatsNewPage.GControls.Add(this.btnBuy);
            this.whatsNewPage.GControls.Add(this.btnSetUp);
            this.whatsNewPage.GControls.Add(this.btnCancel);
            this.whatsNewPage.GControls.Add(this.btnVersion);
            this.whatsNewPage.GControls.Add(this.whatsNewPanel);
            this.whatsNewPage.Location = new System.Drawing.Point(0, 0);
            this.whatsNewPage.Name = "whatsNewPage";
            this.whatsNewPage.Padding = new Padding(0, 0, 0, 48);
            this.whatsNewPage.Size = new System.Drawing.Size(539, 342);
            this.whatsNewPage.TabIndex = 0;
            this.whatsNewPage.TabStop = false;
            // 
            // btnBuy
            // 
            this.btnBuy.Anchor=AnchorStyles.Bottom|AnchorStyles.Right;
            this.btnBuy.BackgroundSkin = "BlueButton";
            this.btnBuy.GlyphSkin = "BuyImage";
            this.btnBuy.Location = new System.Drawing.Point(229, 300);
            this.btnBuy.Name = "btnBuy";
            this.btnBuy.Size = new System.Drawing.Size(144, 30);
            this.btnBuy.TabIndex = 3;
            this.btnBuy.Text = "Buy";
            this.btnBuy.Click += new System.EventHandler(this.btnBuy_Click);
            // 
            // btnSetUp
            // 
            this.btnSetUp.Anchor=AnchorStyles.Bottom|AnchorStyles.Right;
            this.btnSetUp.BackgroundSkin = "BlueButton";
            this.btnSetUp.Location = new System.Drawing.Point(229, 300);
            this.btnSetUp.Name = "btnSetUp";
            this.btnSetUp.Size = new System.Drawing.Size(144, 30);
            this.btnSetUp.TabIndex = 2;
            this.btnSetUp.Text = "Update Now";
            this.btnSetUp.Click += new System.EventHandler(this.btnSetUp_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor=AnchorStyles.Bottom|AnchorStyles.Right;
            this.btnCancel.Location = new System.Drawing.Point(383, 300);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(144, 30);
            this.btnCancel.TabIndex = 4;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnVersion
            // 
            this.btnVersion.Anchor=AnchorStyles.Bottom|AnchorStyles.Left;
            this.btnVersion.AutoEllipsis = true;
            this.btnVersion.Location = new System.Drawing.Point(12, 305);
            this.btnVersion.Name = "btnVersion";
            this.btnVersion.Size = new System.Drawing.Size(181, 25);
            this.btnVersion.TabIndex = 1;
            this.btnVersion.TabStop = true;
            this.btnVersion.Text = "Ignore Update";
            this.btnVersion.Visible = false;
            // 
            // whatsNewPanel
            // 
            this.whatsNewPanel.Dock = DockStyle.Fill;
            this.whatsNewPanel.Location = new System.Drawing.Point(0, 0);
            this.whatsNewPanel.Name = "whatsNewPanel";
            this.whatsNewPanel.Size = new System.Drawing.Size(539, 294);
            // 
            // UpdateMainForm
            // 
            this.AppearTransition.AnimateType = WindowAnimateType.Blend;
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(539, 342);
            this.CloseButtonSkin = "SmallClose";
            this.Font = new System.Drawing.Font("Tahoma", 9F);
            this.ForeColor = System.Drawing.Color.FromArgb(59, 59, 59);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.FullSkin = true;
            this.GControls.Add(this.pageControl);
            this.MaximizeBox = false;
            this.Name = "UpdateMainForm";
            this.ShowIcon = false;
            this.SizeGripStyle=SizeGripStyle.Hide;
            this.SkinName = "SkinForm";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Live Update";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.UpdateMainForm_FormClosed);
            this.Shown += new System.EventHandler(this.UpdateMainForm_Shown);
            this.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.UpdateMainForm_PreviewKeyDown);
            this.pageControl.EndInit();
            this.pageControl.ResumeLayout(false);
            this.checkingPage.ResumeLayout(false);
            this.checkingPage.PerformLayout();
            this.ImgProgress.EndInit();
            this.InforPage.ResumeLayout(false);
            this.whatsNewPage.ResumeLayout(false);
            this.whatsNewPage.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion InitializeComponent

        /// <summary>
        /// Holds the HTML built from the update info that is shown in the what's-new browser.
        /// </summary>
        private string whatsNewHtml = string.Empty;

        /// <summary>
        ///     Constructor
        /// </summary>
        public UpdateMainForm()
        {
            // Created before InitializeComponent so that Dispose can always call CancelDownload on
            // it.
            this.liveUpdateMgr = new UpdateChecker();

            InitializeComponent();

            this.Icon = GetAppIcon();

            // The form always starts on the checking page with an empty progress bar until update
            // info arrives.
            this.pageControl.ActivePage = checkingPage;
            this.progressBar.Value = 0;
        }

        protected override void Dispose(bool disposing)
        {
            // Stops an in-flight download before the form's controls are disposed.
            this.liveUpdateMgr.CancelDownload();

            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }


        /// <summary>
        ///     Download
        /// </summary>
        public void BeginDownload()
        {
            // Nothing happens unless the update info offers a full or trial installer URL; the
            // button that calls this is also disabled in that case.
            if (!string.IsNullOrEmpty(this.liveUpdateMgr.GetUpdateInfo().GetExeUrl()) ||
                !string.IsNullOrEmpty(this.liveUpdateMgr.GetUpdateInfo().GetExeTrialUrl()))
            {
                this.downloadingText = ML.GetText("INF_UpdateDownloading", "Downloading update, please wait...");
                this.downloadingSizeFormat = ML.GetText("INF_DownloadingPercent",
                                                         "(downloaded {0:s}, total {1:s})");
                this.lblProgressMsg.Text = this.downloadingText;
                // The progress image is swapped for the real progress bar. btnClose1_Click uses
                // that bar's visibility to decide whether to ask for confirmation before
                // cancelling.
                this.ImgProgress.Visible = false;
                this.progressBar.Visible = true;
                // Reuse rule: with a stored installer, a latest server version of "2.1" against a
                // downloaded version of "2.1" gives 0, so the stored file is offered; a server
                // version of "2.2" gives 1 and a fresh download starts.
                if (hasDownloadedFile && (CompareVersions(this.liveUpdateMgr.GetUpdateInfo().GetLatestVersion(),
                                    AppConfig.IniConfig.ReadValue(ConfigKeys.UpdateSection,
                                                                   ConfigKeys.DownloadedVersion, string.Empty)) <= 0))
                {
                    ShowAlreadyDownloaded();
                }
                else
                {
                    // Set before the asynchronous download starts;
                    // liveUpdateMgr_DownLoadFileCompleted clears it.
                    this.downLoading = true;
                    this.liveUpdateMgr.DownloadUpdate(
                        new DownloadProgressChangedEventHandler(this.liveUpdateMgr_DownLoadProgressChanged),
                        new AsyncCompletedEventHandler(
                            this.liveUpdateMgr_DownLoadFileCompleted));
                }
            }
        }

        /// <summary>
        ///     Already Download
        /// </summary>
        private void ShowAlreadyDownloaded()
        {
            // Uses the installer path saved by a previous successful download. CheckForUpdate
            // confirmed the file existed when hasDownloadedFile was set.
            string fileName = AppConfig.IniConfig.ReadValue(ConfigKeys.UpdateSection, ConfigKeys.DownloadedFile, string.Empty);
            var fileInfo = new FileInfo(fileName);

            // Steps the bar from 0 to 100 synchronously, so the user sees the same "downloaded x,
            // total y" text as a real download. At i = 50 with a 10,000,000-byte file, the shown
            // size is 5,000,000 bytes.
            for (int i = 0; i <= 100; i++)
            {
                this.progressBar.Style = ProgressBarStyle.Blocks;
                this.lblProgressMsg.Text = downloadingText +
                                           string.Format(downloadingSizeFormat,
                                                         AppHelpers.FormatFileSize(i*fileInfo.Length/100),
                                                         AppHelpers.FormatFileSize(fileInfo.Length));
                this.progressBar.Value = i;
            }

            // Both the reuse path and a completed download end in the same install prompt.
            PromptInstall(fileName);
        }

        /// <summary>
        ///     liveUpdateMgr_DownLoadProgressChanged
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void liveUpdateMgr_DownLoadProgressChanged(object sender,
                                                           DownloadProgressChangedEventArgs e)
        {
            // The block style and the byte text are applied only once some progress is reported,
            // while the bar value is updated on every event, including zero.
            if (e.ProgressPercentage > 0)
            {
                this.progressBar.Style = ProgressBarStyle.Blocks;
                this.lblProgressMsg.Text = downloadingText +
                                           string.Format(downloadingSizeFormat,
                                                         AppHelpers.FormatFileSize(e.BytesReceived),
                                                         AppHelpers.FormatFileSize(e.TotalBytesToReceive));
            }
            this.progressBar.Value = e.ProgressPercentage;
        }

        /// <summary>
        ///     liveUpdateMgr_DownLoadFileCompleted
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void liveUpdateMgr_DownLoadFileCompleted(object sender,
                                                         AsyncCompletedEventArgs e)
        {
            // Cleared first so DownLoading reads false on every outcome, including the cancelled
            // and failed ones.
            this.downLoading = false;
            try
            {
                // A cancelled download closes the form and removes the partial file, so no
                // incomplete installer is left behind.
                if (e.Cancelled)
                {
                    Close();
                    if (File.Exists(this.liveUpdateMgr.GetFileName()))
                    {
                        File.Delete(this.liveUpdateMgr.GetFileName());
                    }
                }
                else if (this.progressBar.Value == 100 && e.Error == null)
                {
                    // Records everything needed to reuse this installer later. UpdateInstalled is
                    // reset to false and DownloadedVersion is set, which is what CheckForUpdate
                    // and BeginDownload compare against.
                    AppConfig.IniConfig.WriteValue(ConfigKeys.UpdateSection, ConfigKeys.Email, this.newEmail);
                    AppConfig.IniConfig.WriteValue(ConfigKeys.UpdateSection, ConfigKeys.RegkeyCode,
                                                   this.liveUpdateMgr.GetUpdateInfo().GetRegkeyCode());
                    AppConfig.IniConfig.WriteValue(ConfigKeys.UpdateSection, ConfigKeys.ConfirmText,
                                                   this.liveUpdateMgr.GetUpdateInfo().GetConfirmText());
                    AppConfig.IniConfig.WriteValue(ConfigKeys.UpdateSection, ConfigKeys.DownloadedVersion,
                                                   this.liveUpdateMgr.GetUpdateInfo().GetLatestVersion());
                    AppConfig.IniConfig.WriteBool(ConfigKeys.UpdateSection, ConfigKeys.UpdateInstalled, false);
                    AppConfig.IniConfig.WriteValue(ConfigKeys.UpdateSection, ConfigKeys.DownloadedFile, this.liveUpdateMgr.GetFileName()
                        );
                    PromptInstall(this.liveUpdateMgr.GetFileName());
                }
                else
                {
                    // On failure the user is told, the form closes and any partial file is
                    // deleted, so no stale installer path is recorded.
                    MsgBox.ShowError(ML.GetText("INF_DownloadUpdateFileFail",
                                                "Failed to download file.Please check if the Internet connection is correct."));
                    Close();
                    if (File.Exists(this.liveUpdateMgr.GetFileName()))
                    {
                        File.Delete(this.liveUpdateMgr.GetFileName());
                    }
                }
            }
            catch (Exception exception)
            {
                // Exceptions from closing, deleting or writing the ini are only traced, never
                // shown.
                Trace.WriteLine(exception.Message);
            }
        }

        /// <summary>
        ///     Starts checking the update server for a new version
        /// </summary>
        /// <param name="checkMethod"></param>
        /// <param name="productCode"></param>
        /// <param name="currentVersion"></param>
        /// <param name="email"></param>
        public void CheckForUpdate(Toggle checkMethod, string productCode, string currentVersion, string email)
        {
            // Resets the download flag and remembers how the check was started before anything
            // else. Both values matter even if the method returns early below.
            this.downLoading = false;
            this.checkUpdateMethod = checkMethod;
            // Without an ini file there is nothing to read, so the method returns without
            // contacting the server or closing the form.
            if (string.IsNullOrEmpty(AppConfig.IniConfig.FileName))
            {
                return;
            }
            string downloadedVersion = AppConfig.IniConfig.ReadValue(ConfigKeys.UpdateSection, ConfigKeys.DownloadedVersion, string.Empty);
            // Example: a downloaded version of "3.2" against a current version of "3.1" gives 1,
            // so the stored file is checked; an empty or unparsable stored version gives -1 or 0
            // and is ignored.
            if (CompareVersions(downloadedVersion, currentVersion) > 0)
            {
                string downloadedFile = AppConfig.IniConfig.ReadValue(ConfigKeys.UpdateSection, ConfigKeys.DownloadedFile, string.Empty);
                if (!string.IsNullOrEmpty(downloadedFile) && File.Exists(downloadedFile))
                {
                    hasDownloadedFile = true;
                }
            }

            string xmlUrl = GetUpdateXmlUrl();
            if (!string.IsNullOrEmpty(xmlUrl))
            {
                newEmail = email;
                //连接升级服务器
                this.lblInformation.Text = ML.GetText("INF_UpdateConnectServer", "Checking new version.");
                // The configured URL is a format string: {0} receives the product code, {1} the
                // current version and {2} the escaped email. email must not be null, because
                // Uri.EscapeDataString throws on null.
                xmlUrl = string.Format(xmlUrl, productCode, currentVersion, Uri.EscapeDataString(email));
                this.liveUpdateMgr.CheckForUpdates(xmlUrl,
                                            new UpdateChecker.UpdateCheckCallback(
                                                this.OnUpdateInfoReceived));
            }
            else
            {
                // An empty server URL means the ini is missing both the override and the main
                // UpdateUrl entries.
                MsgBox.ShowWarning(ML.GetText("INF_LiveUpdateConfigInvalid",
                                            "The LiveUpdate.ini config file is incorrect."));
                Close();
            }
        }

        /// <summary>
        ///     GetUpdateXmlUrl
        /// </summary>
        /// <returns></returns>
        private string GetUpdateXmlUrl()
        {
            // Returns null when there is no ini file and an empty string when neither section has
            // an UpdateUrl. CheckForUpdate treats both the same.
            if (string.IsNullOrEmpty(AppConfig.IniConfig.FileName))
            {
                return null;
            }
            // 获得配置信息
            string xmlUrl = AppConfig.IniConfig.ReadValue(ConfigKeys.OverrideSection,
                                                          ConfigKeys.UpdateUrl, string.Empty);
            if (string.IsNullOrEmpty(xmlUrl))
            {
                // The override section wins; the main section is only a fallback when the override
                // entry is empty.
                xmlUrl = AppConfig.IniConfig.ReadValue(ConfigKeys.MainSection,
                                                       ConfigKeys.UpdateUrl,
                                                       string.Empty);
            }
            return xmlUrl;
        }

        /// <summary>
        ///     PromptInstall
        /// </summary>
        /// <param name="fileName"></param>
        private void PromptInstall(string fileName)
        {
            string msg = ML.GetText("INF_DownCompleted",
                                    "Download completed.However,the program is running.Please click OK to terminate the program and install the new version.Click Cancel to install it next time.");
            DialogResult dialogResult = MsgBox.Confirm(msg,
                                                         MessageBoxButtons.
                                                             OKCancel);
            // Cancel leaves DownloadedVersion and DownloadedFile in the ini, so a later check can
            // offer the same installer again without downloading.
            if (DialogResult.OK == dialogResult)
            {
                updateFileName = fileName;
                // Installation is deferred to application exit, so the installer starts only after
                // every form has been closed.
                Application.ApplicationExit += Application_ApplicationExit;
                // OpenForms is copied into an array first because closing a form removes it from
                // that collection while it is being walked.
                var list = new Form[Application.OpenForms.Count];
                ((System.Collections.ICollection) Application.OpenForms).CopyTo(list, 0);
                foreach (Form form in list)
                {
                    form.Close();
                }
            }
        }

        private void Application_ApplicationExit(object sender, EventArgs e)
        {
            SetupUpdateFile();
        }

        /// <summary>
        ///     SetupUpdateFile
        /// </summary>
        private void SetupUpdateFile()
        {
            try
            {
                if (File.Exists(updateFileName))
                {
                    // MoveFileEx with a null target and the delay-until-reboot flag schedules the
                    // installer file to be deleted at the next restart, after this launch has run.
                    Win32NativeMethods.MoveFileEx(updateFileName, null,
                                                  (uint) MoveFileFlags.MOVEFILE_DELAY_UNTIL_REBOOT);
                    const string parameters = "/SP- /SILENT /LiveUpdate /LANG={0} /DIR=\"{1:s}\" RegCode \"{2}\" \"{3}\"";
                    // The arguments fill the format above in order: the active language id, the
                    // program's own directory as the install target, then the registration code
                    // and the key id.
                    object[] args = new object[]
                        {
                            ML.ActiveLanguageId,
                            Path.GetDirectoryName
                                (Application.ExecutablePath),
                            EmailDefaults.GetRegCode(),
                            EmailDefaults.GetKeyId()
                        };
                    string arguments = string.Format(parameters, args);
                    Process.Start(updateFileName, arguments);
                    // The stored version and file are cleared only after Process.Start succeeds.
                    // If it throws, the catch skips these writes and the installer stays recorded
                    // for a later attempt.
                    AppConfig.IniConfig.WriteValue(ConfigKeys.UpdateSection, ConfigKeys.DownloadedVersion,
                                                   string.Empty);
                    AppConfig.IniConfig.WriteValue(ConfigKeys.UpdateSection, ConfigKeys.DownloadedFile,
                                                   string.Empty);
                }
            }
            catch (Exception exception)
            {
                Trace.WriteLine("SetupUpdateFile:" + exception);
            }
        }


        /// <summary>
        ///     OnUpdateInfoReceived
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="failed"></param>
        /// <param name="updateInfo"></param>
        public void OnUpdateInfoReceived(object sender, bool failed,
                                                 UpdateInfo updateInfo)
        {
            // The UI updates are routed through the active main form's SafeInvoke rather than
            // touching this form's controls directly from the callback.
            MainForm mainForm = AppStartup.GetActiveMainForm();
            if (failed)
            {
                mainForm.SafeInvoke(new MethodInvoker(() =>
                    {
                        this.lblProgressMsg.Text = ML.GetText("INF_UpdateFaildToDownloadXML",
                                                              "Update failed.Please check if the Internet connection is correct.");
                        this.progressBar.Visible = false;
                        // Hiding the progress bar makes btnClose1_Click close without the cancel
                        // confirmation; the button text changes to OK to match.
                        btnClose1.Text = "OK";
                    }));
            }
            else
            {
                mainForm.SafeInvoke(new WaitCallback(ApplyUpdateInfo), new object[] {updateInfo});
            }
        }

        /// <summary>
        ///     ApplyUpdateInfo
        /// </summary>
        /// <param name="state"></param>
        private void ApplyUpdateInfo(object state)
        {
            var updateInfo = (UpdateInfo) state;
            // The Update Now button is usable only when at least one installer URL, full or trial,
            // is present.
            this.btnSetUp.Enabled = !String.IsNullOrEmpty(updateInfo.GetExeUrl()) ||
                                    !String.IsNullOrEmpty(updateInfo.GetExeTrialUrl());
            
            // For Toggle.Off checks, a saved IgnoreUpdate setting ends processing without showing
            // anything. Otherwise the ignore checkbox is offered, and an update with no version
            // items also ends here.
            if (this.CheckUpdateMethod == Toggle.Off)
            {
                if (AppConfig.IniConfig.ReadBool(ConfigKeys.MainSection,
                                                 ConfigKeys.IgnoreUpdate, false))
                {
                    return;
                }
                btnVersion.Visible = true;
                if (updateInfo.GetVersionItems().Count == 0)
                {
                    return;
                }
            }

            // A buy URL takes priority. Without any installer only Buy and Cancel remain; with an
            // installer, Buy moves into Cancel's place and Cancel is hidden.
            if (!String.IsNullOrEmpty(updateInfo.GetBuyUrl()))
            {
                this.btnBuy.Visible = true;
                this.btnBuy.Enabled = true;
                if (string.IsNullOrEmpty(updateInfo.GetExeTrialUrl()) &&
                    string.IsNullOrEmpty(updateInfo.GetExeUrl()))
                {
                    this.btnSetUp.Visible = false;
                }
                else
                {
                    btnBuy.Bounds = btnCancel.Bounds;
                    btnCancel.Hide();
                }
                this.whatsNewHtml = updateInfo.BuildWhatsNewHtml();
                ShowWhatsNew(whatsNewHtml);
                pageControl.ActivePage = whatsNewPage;
            }
            else if (string.IsNullOrEmpty(updateInfo.GetExeUrl())
                     && string.IsNullOrEmpty(updateInfo.GetExeTrialUrl()))
            {
                try
                {
                    ShowNoUpdateAvailable();
                }
                catch (Exception exception)
                {
                    Trace.WriteLine("Live update.CheckResponse" + exception.Message);
                }
            }
            else
            {
                // An installer is available but there is no buy URL: Update Now is shown, Buy is
                // hidden and the form is made visible here.
                this.btnSetUp.Enabled = true;
                this.btnSetUp.Visible = true;
                this.btnBuy.Visible = false;
                this.whatsNewHtml = updateInfo.BuildWhatsNewHtml();
                ShowWhatsNew(whatsNewHtml);
                pageControl.ActivePage = whatsNewPage;
                Show();
            }
        }

        /// <summary>
        ///     Shows the what's new content in a browser
        /// </summary>
        /// <param name="content"></param>
        private void ShowWhatsNew(string content)
        {
            // Each call adds a new browser control to the panel, docked to fill it, and sets its
            // content from the given HTML.
            SafeInvoke(new MethodInvoker(() =>
                {
                    var browser = new GWebBrowser();
                    browser.DocumentText = content;
                    browser.Dock = DockStyle.Fill;
                    this.whatsNewPanel.Controls.Add(browser);
                }));
        }

        /// <summary>
        /// Makes the form visible and switches to the information page with the "latest version"
        /// text.
        /// </summary>
        public void ShowNoUpdateAvailable()
        {
            this.Show();
            this.lblInformation.Text =
                ML.GetText("INF_UpdateLastVersion",
                           "You have the latest version now. No update is available at this times.");
            pageControl.ActivePage = InforPage;
        }

        /// <summary>
        ///     是否正在下载
        /// </summary>
        public bool DownLoading
        {
            get { return this.downLoading; }
        }

        /// <summary>
        ///     How the update check was started
        /// </summary>
        public Toggle CheckUpdateMethod
        {
            get { return this.checkUpdateMethod; }
        }

        /// <summary>
        ///     Compares two version strings part by part ("7.10" is newer than "7.9"); one that is no version is oldest
        /// </summary>
        internal static int CompareVersions(string a, string b)
        {
            // Version.TryParse leaves the result null on failure, and it also fails on a single
            // number such as "7" because Version needs at least two parts.
            Version va, vb;
            Version.TryParse(a, out va);
            Version.TryParse(b, out vb);
            // Null sorts lowest: both unparsable gives 0 and only a unparsable gives -1. A valid a
            // against an unparsable b gives a positive result, since Version.CompareTo treats null
            // as smaller; "7.10" against "7.9" compares minor 10 with 9 and is positive.
            return va == null ? (vb == null ? 0 : -1) : va.CompareTo(vb);
        }

        private void btnSetUp_Click(object sender, System.EventArgs e)
        {
            // Switches back to the checking page first so the progress bar that BeginDownload
            // reveals is on screen.
            pageControl.ActivePage = checkingPage;
            this.BeginDownload();
        }

        private void btnBuy_Click(object sender, System.EventArgs e)
        {
            if (!String.IsNullOrEmpty(this.liveUpdateMgr.GetUpdateInfo().GetBuyUrl()))
            {
                AppHelpers.OpenUrl(this.liveUpdateMgr.GetUpdateInfo().GetBuyUrl(), false);
            }
        }

        private void btnClose1_Click(object sender, System.EventArgs e)
        {
            // A hidden progress bar means no download has been started, so the form just closes
            // without asking.
            if (!progressBar.Visible)
            {
                Close();
                return;
            }
            string msg = ML.GetText("INF_Areyousurecancel", "Are you sure to cancel?");
            DialogResult dialogResult = MsgBox.Confirm(msg,
                                                         MessageBoxButtons.
                                                             OKCancel);
            if (DialogResult.OK == dialogResult)
            {
                // The download is cancelled only after the user confirms; Close follows in either
                // case once OK is chosen.
                this.liveUpdateMgr.CancelDownload();
                Close();
            }
        }

        private void btnCancel_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }

        private void UpdateMainForm_PreviewKeyDown(object sender, System.Windows.Forms.PreviewKeyDownEventArgs e)
        {
            if (e.KeyCode == System.Windows.Forms.Keys.Escape)
            {
                this.Close();
            }
        }

        private void UpdateMainForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // A checked "Ignore Update" box is saved when the form closes, and ApplyUpdateInfo
            // reads it on later Toggle.Off checks.
            if (this.btnVersion.Checked)
            {
                AppConfig.IniConfig.WriteBool(ConfigKeys.MainSection, ConfigKeys.IgnoreUpdate, true);
            }
        }

        private void UpdateMainForm_Shown(object sender, EventArgs e)
        {
        }
    }
}
