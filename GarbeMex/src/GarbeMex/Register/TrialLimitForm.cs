/*
 * Shows a modal dialog that explains one trial restriction, chosen by a Level value, and lists
 * trial and full-version features side by side. ShowTrialDialog builds the form, exposes it
 * through the static Instance until FormClosed clears it, and returns the dialog result. On load,
 * the title is picked per level, which also decides whether Continue stays visible. The feature
 * rows are then added, and the list and form heights are adjusted to fit them. Buy now sends an
 * analytics event with the module name before opening the purchase page. Each button carries a
 * DialogResult: Register OK, Buy Cancel, Continue Yes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using WUL.Ctrls;
using WUL.Localization;

namespace GarbeMex.Register
{
	public class TrialLimitForm : BaseForm
	{
		/// <summary>
		/// Non-null only while a dialog from ShowTrialDialog is open, so callers must check for
		/// null.
		/// </summary>
		public static TrialLimitForm Instance;

		/// <summary>
		/// Drives the title text, Continue's visibility and the module name reported on Buy now.
		/// </summary>
		private Level trailType;

		/// <summary>
		/// Static and set from outside this form. It is reported only for Level0.
		/// </summary>
		public static string BuyNowSite = string.Empty;

		private IContainer components;

		private GImage imgIcon;

		private MessageLabel lblTrialTitle;

		private GButton btnRegister;

		private GButton btnBuy;

		private GLabel lblFullVersion;

		private GCustomListView trialView;

		private WUL.Ctrls.GHeader.GHeaderItem hiFeature;

		private WUL.Ctrls.GHeader.GHeaderItem hiDesc;

		private WUL.Ctrls.GHeader.GHeaderItem hiTrial;

		private WUL.Ctrls.GHeader.GHeaderItem hiFull;

		private GButton btnContinue;

		private GImage imgListLine1;

		private GImage imgLine;

		private GImage imgListLine0;

		public static DialogResult ShowTrialDialog(Level level, IWin32Window owner)
		{
			DialogResult result;
			// ShowDialog does not dispose the form, so the using block does, after the result is
			// captured.
			using (TrialLimitForm form = new TrialLimitForm(level))
			{
				TrialLimitForm.Instance = form;
				result = form.ShowDialog(owner);
			}
			return result;
		}

		public TrialLimitForm(Level level)
		{
			this.InitializeComponent();
			// Set after InitializeComponent, but before OnLoad reads it through PopulateTrialView.
			this.trailType = level;
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			this.PopulateTrialView();
		}

		protected override void ApplyLayout()
		{
			AppHelpers.SetObjectHorizontalAlignment(this.btnRegister, HorizontalAlignment.Left, 24, false);
			AppHelpers.SetObjectHorizontalAlignment(this.btnBuy, HorizontalAlignment.Right, 24, false);
			AppHelpers.SetObjectHorizontalAlignment(this.btnContinue, HorizontalAlignment.Right, 12, false);
			// Places Continue 10 px left of Buy, so it relies on Buy having been right-aligned
			// just before.
			AppHelpers.SetObjectsHorizontalGap(this.btnContinue, this.btnBuy, 10, false);
			this.imgListLine1.Left = this.trialView.Left;
			// Puts the separator right under the header. With the designer values, 149 + 28 = 177.
			this.imgListLine1.Top = this.trialView.Top + this.trialView.HeaderHeight;
			this.imgListLine1.Width = this.trialView.Width;
		}

		private string GetTrialTitle()
		{
			string text = string.Empty;
			// There is no default case, so an unlisted level yields an empty title. Levels 3, 7,
			// 8, 9 and 10 leave Continue's visibility as designed.
			switch (this.trailType)
			{
			case Level.Level0:
			{
				int num = UsageCounter.smethod_4("Download");
				// The same count fills {0} and gates Continue. For example, 3 shows "You have 3
				// opportunities" with Continue, while 0 hides Continue.
				this.btnContinue.Visible = (num > 0);
				text = ML.GetText("INF_DownloadCountTrailTitle", "You have <b>{0}</b> opportunities to download videos or MP3. Upgrade to the full version to remove the limitations.");
				// Formats only when the localized text still holds the placeholder. A translation
				// without it is shown as is.
				if (text.Contains("{0}"))
				{
					text = string.Format(text, num);
				}
				break;
			}
			case Level.Level1:
				this.btnContinue.Visible = false;
				text = ML.GetText("INF_SingleDownloadTrailTitle", "Trial version can only download <b>one task</b> at a time. Upgrade to the full version to remove the limitations.");
				break;
			case Level.Level2:
				this.btnContinue.Visible = false;
				text = ML.GetText("INF_TurboDownloadTrailTitle", "Download acceleration is only available for registered users. Upgrade to the full version to remove the limitations.");
				break;
			case Level.Level3:
				text = ML.GetText("INF_ConvertLengthLimitTrailTitle", "The converted video output will be limited to <b>1/3</b> of the original track. Upgrade to the full version to remove the limitations.");
				break;
			case Level.Level4:
				this.btnContinue.Visible = false;
				text = ML.GetText("INF_OneKeyConvertTrailTitle", "Trial vesion does not support downloading/converting videos <b>in 1-Click</b>. Upgrade to the full version to remove all the limitations. ");
				break;
			case Level.Level5:
			{
				int num = UsageCounter.smethod_4("Transfer");
				this.btnContinue.Visible = (num > 0);
				text = ML.GetText("INF_TransferCountTrailTitle", "You can transfer <b>{0}</b> items with trial version. Upgrade to the full version to remove the limitations.");
				if (text.Contains("{0}"))
				{
					text = string.Format(text, num);
				}
				break;
			}
			case Level.Level6:
				this.btnContinue.Visible = false;
				text = ML.GetText("INF_PlaylistDownloadTrailTitle", "Trial version does not support downloading playlist videos. Upgrade to the full version to remove the limitations.");
				break;
			case Level.Level7:
				text = ML.GetText("INF_RecorderLimitTitle", "You can only record the video in <b>2 mins</b>. Upgrade to the full version to remove all the limitations.");
				break;
			case Level.Level8:
				text = ML.GetText("INF_OnlySupportYouTube", "The free version can only download video from YouTube. Upgrade to the full version ($10 off, only $19) to remove the limitations.");
				break;
			case Level.Level9:
				text = ML.GetText("INF_CantDownloadYtbHD", "The free version can only download YouTube SD video. Upgrade to the full version ($10 off, only $19) to remove the limitations.");
				break;
			case Level.Level10:
				text = ML.GetText("INF_CantDownloadMp3", "The free version doesn't support downloading song. Upgrade to the full version ($10 off, only $19) to remove the limitations.");
				break;
			}
			return text;
		}

		private void PopulateTrialView()
		{
			this.lblTrialTitle.Text = this.GetTrialTitle();
			this.trialView.BeginUpdate();
			try
			{
				// The first row is the download-specific subclass. The others are built from a
				// feature name, a description and the trial limit text.
				TrialListItem trialListItem = new TrialDownloadListItem();
				this.trialView.Items.Add(trialListItem);
				trialListItem = new TrialListItem(ML.GetText("INF_Convert", "Convert"), ML.GetText("INF_ConvertLimit", "Convert videos to MP3, MP4, iPad, iPhone, and 100+ formats and various multimedia devices."), ML.GetText("INF_ConvertLengthLimit", "length limit(1/3)"));
				this.trialView.Items.Add(trialListItem);
				trialListItem = new TrialListItem(ML.GetText("INF_Record", "Record"), ML.GetText("INF_RecordLimit", "Record video from any websites."), ML.GetText("INF_Recordlenghtlimit", "length limit"));
				this.trialView.Items.Add(trialListItem);
				trialListItem = new TrialListItem(ML.GetText("INF_Transfer", "Transfer"), ML.GetText("INF_TransferLimit", "Transfer items to android/iOS device."), ML.GetText("INF_10ItemsLimit", "10 items"));
				this.trialView.Items.Add(trialListItem);
				// An empty trial-limit text leaves that cell blank for the Support row.
				trialListItem = new TrialListItem(ML.GetText("INF_Support", "Support"), ML.GetText("INF_SupportAll", "Free technical support and upgrades."), "");
				this.trialView.Items.Add(trialListItem);
				int num = 0;
				// The list has no scroll bars, so it is sized to show every row.
				foreach (TrialListItem trialListItem2 in this.trialView.Items)
				{
					num += trialListItem2.Height;
				}
				int height = this.trialView.Height;
				this.trialView.Height = this.trialView.HeaderHeight + num;
				// The form grows or shrinks by the change in list height. For example, rows
				// totaling 250 make the list 28 + 250 = 278, so the form loses 382 − 278 = 104 px.
				base.Height = base.Height + this.trialView.Height - height;
				// Centers the dialog vertically over the active main form and leaves its
				// horizontal position unchanged.
				base.Top = AppStartup.GetActiveMainForm().Top + (AppStartup.GetActiveMainForm().Height - base.Height) / 2;
			}
			finally
			{
				// In a finally block so the list resumes drawing even if building a row throws.
				this.trialView.EndUpdate();
			}
		}

		private void btnRegister_Click(object sender, EventArgs e)
		{
		}

		private void btnBuy_Click(object sender, EventArgs e)
		{
			// Tracks the event before opening the page.
			this.ReportBuyNow();
			AppHelpers.OpenUrl(AppHelpers.GetPageUrl("db", "BuyPage"), false);
		}

		private void ReportBuyNow()
		{
			LimitationBuyNowInfo limitationBuyNowInfo = new LimitationBuyNowInfo();
			limitationBuyNowInfo.BuyNow_From_Module = this.GetModuleName();
			// The site is reported only for the download-count limit and is empty for every other
			// level.
			limitationBuyNowInfo.BuyNow_From_Site = ((this.trailType == Level.Level0) ? TrialLimitForm.BuyNowSite : string.Empty);
			Analytics.Track(CollectAction.Limitation_BuyNow, limitationBuyNowInfo);
		}

		private string GetModuleName()
		{
			// Rebuilt on every call. Levels 8, 9 and 10 have no entry, so they report an empty
			// module name.
			Hashtable hashtable = new Hashtable();
			hashtable.Add(Level.Level0, "DownloadTimes");
			hashtable.Add(Level.Level4, "OneClickConvert");
			hashtable.Add(Level.Level1, "OneTask");
			hashtable.Add(Level.Level2, "TurboMode");
			hashtable.Add(Level.Level7, "Record");
			hashtable.Add(Level.Level3, "Convert");
			hashtable.Add(Level.Level5, "Transfer");
			hashtable.Add(Level.Level6, "Playlist");
			object moduleName = hashtable[this.trailType];
			return (moduleName != null) ? moduleName.ToString() : string.Empty;
		}

		private void TrialLimitForm_FormClosed(object sender, FormClosedEventArgs e)
		{
			// Clears the static reference once the dialog closes, before ShowTrialDialog disposes
			// the form.
			TrialLimitForm.Instance = null;
		}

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
			this.btnRegister = new GButton();
			this.imgIcon = new GImage();
			this.lblTrialTitle = new MessageLabel();
			this.btnBuy = new GButton();
			this.lblFullVersion = new GLabel();
			this.trialView = new GCustomListView();
			this.hiFeature = new WUL.Ctrls.GHeader.GHeaderItem();
			this.hiDesc = new WUL.Ctrls.GHeader.GHeaderItem();
			this.hiTrial = new WUL.Ctrls.GHeader.GHeaderItem();
			this.hiFull = new WUL.Ctrls.GHeader.GHeaderItem();
			this.btnContinue = new GButton();
			this.imgListLine1 = new GImage();
			this.imgLine = new GImage();
			this.imgListLine0 = new GImage();
			((ISupportInitialize)this.imgIcon).BeginInit();
			((ISupportInitialize)this.imgListLine1).BeginInit();
			((ISupportInitialize)this.imgLine).BeginInit();
			((ISupportInitialize)this.imgListLine0).BeginInit();
			base.SuspendLayout();
			this.btnRegister.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left);
			this.btnRegister.DialogResult = DialogResult.OK;
			this.btnRegister.Font = new Font("Tahoma", 9.5f, FontStyle.Bold);
			this.btnRegister.Location = new Point(12, 543);
			this.btnRegister.Name = "btnRegister";
			this.btnRegister.Size = new Size(90, 30);
			this.btnRegister.TabIndex = 1;
			this.btnRegister.Text = "Register";
			this.btnRegister.Click += new EventHandler(this.btnRegister_Click);
			this.imgIcon.Location = new Point(24, 12);
			this.imgIcon.Name = "imgIcon";
			this.imgIcon.Size = new Size(78, 78);
			this.imgIcon.SkinName = "AppIcon";
			this.imgIcon.TabIndex = 1;
			this.lblTrialTitle.Anchor = (AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right);
			this.lblTrialTitle.BackColor = Color.Transparent;
			this.lblTrialTitle.Font = new Font("Tahoma", 11f);
			this.lblTrialTitle.Location = new Point(114, 18);
			this.lblTrialTitle.Name = "lblTrialTitle";
			this.lblTrialTitle.SetFontSize(11f);
			this.lblTrialTitle.Size = new Size(665, 66);
			this.lblTrialTitle.TabIndex = 2;
			this.lblTrialTitle.Text = "Download acceleration is available for registered users. Upgrade to the full version to remove the limitations.\r\n\r\n";
			this.btnBuy.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.btnBuy.BackgroundSkin = "BtnTryBuy";
			this.btnBuy.DialogResult = DialogResult.Cancel;
			this.btnBuy.Font = new Font("Tahoma", 9.5f, FontStyle.Bold);
			this.btnBuy.Location = new Point(701, 543);
			this.btnBuy.Name = "btnBuy";
			this.btnBuy.Size = new Size(90, 30);
			this.btnBuy.TabIndex = 3;
			this.btnBuy.Text = "Buy now";
			this.btnBuy.Click += new EventHandler(this.btnBuy_Click);
			this.lblFullVersion.AutoSize = true;
			this.lblFullVersion.Font = new Font("Tahoma", 11f, FontStyle.Bold);
			this.lblFullVersion.ForeColor = Color.FromArgb(0, 163, 195);
			this.lblFullVersion.Location = new Point(21, 119);
			this.lblFullVersion.Name = "lblFullVersion";
			this.lblFullVersion.Size = new Size(300, 18);
			this.lblFullVersion.TabIndex = 7;
			this.lblFullVersion.Text = "Benefits of full-version for you include:\r\n";
			this.lblFullVersion.TextAlign = ContentAlignment.MiddleLeft;
			this.trialView.Anchor = (AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right);
			this.trialView.BorderStyle = BorderStyle.None;
			this.trialView.Columns.AddRange(new WUL.Ctrls.GHeader.GHeaderItem[]
			{
				this.hiFeature,
				this.hiDesc,
				this.hiTrial,
				this.hiFull
			});
			this.trialView.HeaderHeight = 28;
			this.trialView.HeaderSkin = "Panel";
			this.trialView.HeaderStyle = ColumnHeaderStyle.Nonclickable;
			this.trialView.Location = new Point(24, 149);
			this.trialView.Name = "trialView";
			this.trialView.ScrollBars = GScrollBars.None;
			this.trialView.Size = new Size(755, 382);
			this.trialView.TabStop = true;
			this.hiFeature.AllowResize = false;
			this.hiFeature.Font = new Font("Tahoma", 9.5f, FontStyle.Bold);
			this.hiFeature.Name = "hiFeature";
			this.hiFeature.TextAlign = HorizontalAlignment.Center;
			this.hiFeature.Width = 100;
			this.hiDesc.AllowResize = false;
			this.hiDesc.Font = new Font("Tahoma", 9.5f, FontStyle.Bold);
			this.hiDesc.Name = "hiDesc";
			this.hiDesc.Text = "Main Feature";
			this.hiDesc.TextAlign = HorizontalAlignment.Center;
			this.hiDesc.Width = 490;
			this.hiTrial.AllowResize = false;
			this.hiTrial.Font = new Font("Tahoma", 9.5f, FontStyle.Bold);
			this.hiTrial.Name = "hiTrial";
			this.hiTrial.Text = "Trial";
			this.hiTrial.TextAlign = HorizontalAlignment.Center;
			this.hiTrial.Width = 90;
			this.hiFull.AllowResize = false;
			this.hiFull.Font = new Font("Tahoma", 9.5f, FontStyle.Bold);
			this.hiFull.Name = "hiFull";
			this.hiFull.Text = "Full";
			this.hiFull.TextAlign = HorizontalAlignment.Center;
			this.hiFull.Width = 80;
			this.btnContinue.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.btnContinue.BackgroundSkin = "BtnTryContinue";
			this.btnContinue.DialogResult = DialogResult.Yes;
			this.btnContinue.Font = new Font("Tahoma", 9.5f, FontStyle.Bold);
			this.btnContinue.Location = new Point(601, 543);
			this.btnContinue.Name = "btnContinue";
			this.btnContinue.Size = new Size(90, 30);
			this.btnContinue.TabIndex = 2;
			this.btnContinue.Text = "Continue";
			this.imgListLine1.Anchor = (AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right);
			this.imgListLine1.Location = new Point(24, 176);
			this.imgListLine1.Name = "imgListLine1";
			this.imgListLine1.Size = new Size(757, 1);
			this.imgListLine1.SkinName = "ImgLine";
			this.imgListLine1.TabIndex = 8;
			this.imgLine.Anchor = (AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right);
			this.imgLine.Location = new Point(-21, 102);
			this.imgLine.Name = "imgLine";
			this.imgLine.Size = new Size(848, 17);
			this.imgLine.SkinName = "ImgLine(Trial)";
			this.imgLine.TabIndex = 9;
			this.imgListLine0.Anchor = (AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right);
			this.imgListLine0.Location = new Point(23, 149);
			this.imgListLine0.Name = "imgListLine0";
			this.imgListLine0.Size = new Size(757, 1);
			this.imgListLine0.SkinName = "ImgLine";
			this.imgListLine0.TabIndex = 10;
			base.AcceptButton = this.btnRegister;
			base.AutoScaleDimensions = new SizeF(96f, 96f);
			base.ClientSize = new Size(803, 581);
			base.GControls.Add(this.imgIcon);
			base.GControls.Add(this.lblTrialTitle);
			base.GControls.Add(this.btnRegister);
			base.GControls.Add(this.btnBuy);
			base.GControls.Add(this.lblFullVersion);
			base.GControls.Add(this.trialView);
			base.GControls.Add(this.btnContinue);
			base.GControls.Add(this.imgLine);
			base.GControls.Add(this.imgListLine1);
			base.GControls.Add(this.imgListLine0);
			base.Name = "TrialLimitForm";
			this.Text = "Trial Limit";
			base.FormClosed += new FormClosedEventHandler(this.TrialLimitForm_FormClosed);
			((ISupportInitialize)this.imgIcon).EndInit();
			((ISupportInitialize)this.imgListLine1).EndInit();
			((ISupportInitialize)this.imgLine).EndInit();
			((ISupportInitialize)this.imgListLine0).EndInit();
			base.ResumeLayout(false);
		}
	}
}
