/*
 * Displays one task as a list row, with its media details, a thumbnail, and either a details page
 * or a progress page depending on the task's state. The constructor subscribes to the task's
 * NotifyEvent and fills the labels from the task's media info. HandleTaskNotified maps the current
 * ItemState onto the pages, the work button and the state texts, for subclasses that override
 * OnTaskNotified. Start, pause, resume and cancel go straight to the task. Delete, play, convert,
 * transfer, open-location and the remove button are raised as OperaterNotifyEvent for the owner to
 * act on.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using WUL.Ctrls;
using WUL.Localization;

namespace GarbeMex
{
	#region ImageTextListItem
	[Serializable]
	public partial class BaseItem : GCustomListItem, ITrackInfo, IBrowserPage
	{
		public BaseItem()
		{
			// Set before InitializeComponent; only HandleTaskNotified reads them, for the success
			// label and the failure text.
			TaskSuccessColor = Color.FromArgb(0, 192, 0);
			TaskFailureColor = Color.FromArgb(255, 100, 0);

			InitializeComponent();
			// The play overlay sits at the same position and size as the thumbnail, so it is
			// raised to cover it.
			pnlPlayMedia.BringToFront();
			statePages.ActivePage = normalPage;
			imgTaskState.Visible = false;
			lblTaskState.Visible = false;
		}

		/// <summary>
		/// Chaining to the parameterless constructor makes the controls exist before UpdateFromTask
		/// writes to them. With a null task nothing is subscribed, and UpdateFromTask only zeroes
		/// the progress bar.
		/// </summary>
		public BaseItem(ITaskItem taskItem) : this()
		{
			this.taskItem = taskItem;
			if (this.taskItem != null)
				this.taskItem.NotifyEvent += new EventHandler<EventArgs>(OnTaskNotified);
			UpdateFromTask();
		}

		#region IBrowserPage 成员
		ITaskItem IBrowserPage.GetTaskItem()
		{
			return taskItem;
		}
		void IBrowserPage.StartTask()
		{
			if (taskItem != null)
				taskItem.Start();
		}
		void IBrowserPage.PauseTask()
		{
			if (taskItem != null)
				taskItem.PauseTask();
		}
		void IBrowserPage.ResumeTask()
		{
			if (taskItem != null)
				taskItem.ResumeTask();
		}
		void IBrowserPage.CancelTask()
		{
			if (taskItem != null)
				taskItem.CancelTask();
		}
		/// <summary>
		/// The row leaves its list before its task is cancelled and removed.
		/// </summary>
		public virtual void Remove()
		{
			RemoveFromListBox();
			DiscardTask();
		}

		/// <summary>
		/// Index and Selected are read before Items.Remove, because the new selection is based on
		/// where the row used to be.
		/// </summary>
		protected void RemoveFromListBox()
		{
			GCustomListBox listBox = this.Parent as GCustomListBox;
			if (listBox == null)
				return;

			int itemIndex = Index;
			bool itemSelected = this.Selected;

			listBox.Items.Remove(this);
			if (itemSelected == true)	//若删除的项被选中
				if (listBox.SelectedIndex == -1 && listBox.Items.Count != 0)	// 将指示符移动至后一项或者最后一项
				{
					// With three rows and index 2 selected, removal leaves two rows, so 2 is
					// clamped to 1 and the new last row is selected. Removing index 0 selects the
					// row that moved into index 0.
					if (itemIndex > listBox.Items.Count - 1)
						itemIndex = listBox.Items.Count - 1;
					listBox.SelectedIndex = itemIndex;
				}
		}
		#endregion

		public virtual void OnSelected()
		{
		}
		public void RequestDelete()
		{
			FireOperatoreEvent(OperationType.Delete);
		}

		#region ListItemAddEvent Notice
		/// <summary>
		/// The row itself is the sender. With no subscribers the request is dropped.
		/// </summary>
		private void FireOperatoreEvent(OperationType operationType)
		{
			if (OperaterNotifyEvent != null)
				OperaterNotifyEvent(this, new ItemChangedEventArgs(operationType));
		}
		public event EventHandler<ItemChangedEventArgs> OperaterNotifyEvent;

		void IBrowserPage.RequestConvert()
		{
			FireOperatoreEvent(OperationType.ToConvert);
		}

		void IBrowserPage.RequestTransfer()
		{
			FireOperatoreEvent(OperationType.ToTransfer);
		}
		#endregion

		public void RequestPlay()
		{
			FireOperatoreEvent(OperationType.Play);
		}

		void IBrowserPage.RequestOpenLocation()
		{
			FireOperatoreEvent(OperationType.OpenLocation);
		}

		protected virtual void UpdateFromTask()
		{
			// Zeroed first, so even a row without a task or media info starts at 0. The labels
			// keep their old text in those cases.
			progress.Value = 0;

			if (taskItem == null)
				return;

			ISettingsStore mediaInfo = taskItem.GetMediaInfo();
			if (mediaInfo == null)
				return;

			lblTitle.Text = mediaInfo.GetTitle();
			lblDuration.Text = AppHelpers.FormatDuration(mediaInfo.GetDuration());
			lblSize.Text = AppHelpers.FormatFileSize(mediaInfo.GetSize());
			lblFormat.Text = mediaInfo.GetFormat();
			imgResolution.Visible = !string.IsNullOrEmpty(mediaInfo.GetResolution());
			lblResolution.Text = mediaInfo.GetResolution();
			// The remove button stays hidden until the mouse enters the row.
			btnRemove.Visible = false;

			SetThumbnail(mediaInfo.GetThumbnailPath());
		}
		/// <summary>
		/// Tries the in-memory source first and then a FileSource for the same path. The play
		/// position passed by ref starts at 0 and is ignored. Any exception is logged and yields
		/// null, the same result as finding no thumbnail.
		/// </summary>
		public static Thumbnail CreateThumbnail(ThumbnailProvider thumbnailProvider, string thumbURL)
		{
			try
			{
				double playSeconds = 0;
				Thumbnail thumb = thumbnailProvider.GetThumbnailImageFromMemory(thumbURL, AppHelpers.ThumbnailSize.Width, AppHelpers.ThumbnailSize.Height, InputFlags.Thumbnail, ref playSeconds);
				if (thumb == null)
					thumb = thumbnailProvider.GetThumbnailImageFromExtend(thumbURL, new FileSource(thumbURL), AppHelpers.ThumbnailSize.Width, AppHelpers.ThumbnailSize.Height, InputFlags.Thumbnail, ref playSeconds);
				return thumb;
			}
			catch (Exception ex)
			{
				Trace.WriteLine("[BaseItem] - GetThumbnail fail, ex: " + ex.Message);
				return null;
			}
		}
		/// <summary>
		/// A null bitmap falls back to the audio or video placeholder skin, chosen by whether the
		/// media has video.
		/// </summary>
		public void SetThumbnail(Bitmap thumb)
		{
			try
			{
				imgThumb.Image = thumb;
				if (thumb == null)
					imgThumb.SkinName = taskItem.GetMediaInfo().HasVideo() ? ThumbVideoSkinName : ThumbAudioSkinName;
			}
			catch (Exception ex)
			{
				Trace.WriteLine("[BaseItem] - SetThumbnail fail, ex=" + ex.Message);
				imgThumb.SkinName = taskItem.GetMediaInfo().HasVideo() ? ThumbVideoSkinName : ThumbAudioSkinName;
			}
		}
		/// <summary>
		/// The file is copied into a new Bitmap and the loaded Image is disposed, so the file is
		/// not kept open. The previous image is disposed only after the new one is shown. A missing
		/// file gets the placeholder skin.
		/// </summary>
		public void SetThumbnail(string thumbPath)
		{
			try
			{
				if (File.Exists(thumbPath))
				{
					Image old = imgThumb.Image;
					using (Image image = Image.FromFile(thumbPath))
						imgThumb.Image = new Bitmap(image);
					if (old != null)
						old.Dispose();
				}
				else
					imgThumb.SkinName = taskItem.GetMediaInfo().HasVideo() ? ThumbVideoSkinName : ThumbAudioSkinName;
			}
			catch (Exception ex)
			{
				Trace.WriteLine("[BaseItem] - SetThumbnail fail, ex=" + ex.Message);
				imgThumb.SkinName = taskItem.GetMediaInfo().HasVideo() ? ThumbVideoSkinName : ThumbAudioSkinName;
			}
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// Run once by hand, because VisibleChanged fires only on a change and the info icons
			// need placing for the initial state.
			imgTaskState_VisibleChanged(imgTaskState, e);
			if (DesignMode == false)
			{
				pnlPlayMedia.Visible = false;
				// Shows the task's state once the row loads. Later changes arrive through the
				// NotifyEvent subscription.
				OnTaskNotified(this, e);
			}
		}

		protected override void OnMouseEnter(EventArgs e)
		{
			base.OnMouseEnter(e);
			// The play overlay appears only for rows that have a task.
			pnlPlayMedia.Visible = taskItem != null;
			btnRemove.Visible = true;
			BackColor = AppHelpers.HoverColor;
		}
		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			if (ClientRectangle.Contains(PointToClient(Control.MousePosition)))
				return;	// the mouse went onto one of the row's own controls
			pnlPlayMedia.Visible = false;
			btnRemove.Visible = false;
			BackColor = Color.Transparent;
		}
		protected override void OnDragOver(DragEventArgs drgevent)
		{
			base.OnDragOver(drgevent);
			drgevent.Effect = DragDropEffects.Move;
		}
		protected override void OnClick(EventArgs e)
		{
			base.OnClick(e);
			IGControlContainer parent = this.Parent;
			// Clicking a row moves focus to its container if the container does not already have
			// it.
			if (parent != null && parent.Focused == false)
				parent.Focus();
		}

		private void imgTaskState_VisibleChanged(object sender, EventArgs e)
		{
			// With the state marker shown, the info line moves to the top (DPI(6)). Otherwise it
			// sits DPI(6) above the marker's position.
			imgDuration.Top = imgTaskState.Visible ? AppHelpers.DPI(6) : imgTaskState.Top - AppHelpers.DPI(6);
			imgSize.Top = imgFormat.Top = imgResolution.Top = imgDuration.Top;
			// Centres the labels on the icons; an 18-high icon with a 14-high label puts the label
			// 2 pixels lower.
			lblDuration.Top = imgDuration.Top + (imgDuration.Height - lblDuration.Height) / 2;
			lblSize.Top = lblFormat.Top = lblResolution.Top = lblDuration.Top;
		}

		private void btnPlay_Click(object sender, EventArgs e)
		{
			RequestPlay();
		}
		private void btnRemove_Click(object sender, EventArgs e)
		{
			FireOperatoreEvent(OperationType.Remove);
		}
		private void btnStart_Click(object sender, EventArgs e)
		{
			OnStartClicked();
		}
		private void btnWork_Click(object sender, EventArgs e)
		{
			OnWorkClicked();
		}

		#region Virtual Func
		public virtual void OnStartClicked()
		{
		}
		protected virtual void OnWorkClicked()
		{
			this.HandleWorkButton();
		}
		/// <summary>
		/// Called from the task's NotifyEvent and once from OnLoad; empty here.
		/// </summary>
		protected virtual void OnTaskNotified(object sender, EventArgs e)
		{
		}
		#endregion
		#region ITrackInfo 成员
		/// <summary>
		/// These members assume the row has a task; unlike the IBrowserPage task calls, they do not
		/// check taskItem for null.
		/// </summary>
		string ITrackInfo.GetFilePath()
		{
			return taskItem.GetMediaInfo().GetName();
		}
		double ITrackInfo.GetDuration()
		{
			return taskItem.GetMediaInfo().GetDuration();
		}
		bool ITrackInfo.HasVideo()
		{
			return taskItem.GetMediaInfo().HasVideo();
		}
		#endregion
		ISettingsStore IPageContent.GetMediaInfo()
		{
			return taskItem.GetMediaInfo();
		}

		#region Row state and actions
		/// <summary>
		/// Set only by the constructor, and may be null.
		/// </summary>
		protected ITaskItem taskItem;

		public Color TaskSuccessColor { get; set; }

		public Color TaskFailureColor { get; set; }

		protected string ThumbAudioSkinName
		{
			get { return TaskViewResources.AudioThumbnailKey; }
		}

		protected string ThumbVideoSkinName
		{
			get { return TaskViewResources.VideoThumbnailKey; }
		}

		protected string TaskStateSkinName
		{
			get { return TaskViewResources.SuccessStateKey; }
		}

		protected string WorkButtonSkinName
		{
			get { return TaskViewResources.CancelButtonKey; }
		}

		/// <summary>Shows the task's state in the row: progress while it works, the result when it has ended.</summary>
		protected void HandleTaskNotified(object sender, EventArgs e)
		{
			if (taskItem == null)
				return;
			ItemState state = taskItem.GetState();
			// Each case picks a page and the button skin and text, which HandleWorkButton's choice
			// of action matches.
			switch (state)
			{
				case ItemState.Waiting:
				case ItemState.Working:
					statePages.ActivePage = processPage;
					SetWorkButton(TaskViewResources.CancelButtonKey, ML.GetText("INF_Cancel", "Cancel"));
					lblProcessDesc.Text = string.Empty;
					break;
				case ItemState.Paused:
					statePages.ActivePage = processPage;
					SetWorkButton(TaskViewResources.ToolStartButtonKey, ML.GetText("INF_Resume", "Resume"));
					lblProcessDesc.Text = ML.GetText("INF_Paused", "Paused");
					break;
				case ItemState.Failed:
					statePages.ActivePage = processPage;
					SetWorkButton(TaskViewResources.RetryButtonKey, ML.GetText("INF_Retry", "Retry"));
					lblProcessDesc.Text = ML.GetText("INF_TaskFailed", "Task Failed!");
					// Must follow SetWorkButton, which resets this colour to the row's ForeColor.
					lblProcessDesc.ForeColor = TaskFailureColor;
					break;
				case ItemState.Success:
					statePages.ActivePage = normalPage;
					// Reloads the media info, since the task may have changed it, then shows the
					// completion marker.
					UpdateFromTask();
					imgTaskState.SkinName = TaskViewResources.SuccessStateKey;
					lblTaskState.Text = ML.GetText("INF_TaskComplete", "Task Complete!");
					lblTaskState.ForeColor = TaskSuccessColor;
					imgTaskState.Visible = lblTaskState.Visible = true;
					break;
				default:
					statePages.ActivePage = normalPage;
					// Any other state shows the details page without the state marker.
					ResetState();
					break;
			}
		}

		private void SetWorkButton(string skinName, string text)
		{
			btnWork.BackgroundSkin = skinName;
			btnWork.Text = text;
			// Resetting here clears a failure colour left from a previous run.
			lblProcessDesc.ForeColor = ForeColor;
		}

		/// <summary>Cancels the task and shows the row as before it started.</summary>
		protected void Stop()
		{
			// No null check; HandleWorkButton checks before calling.
			taskItem.CancelTask();
			statePages.ActivePage = normalPage;
			progress.Value = 0;
		}

		/// <summary>Starts the task again from the beginning.</summary>
		protected void Restart()
		{
			// The task is cancelled and the row reset to an empty progress page before it starts
			// again.
			taskItem.CancelTask();
			ResetState();
			progress.Value = 0;
			statePages.ActivePage = processPage;
			taskItem.Start();
		}

		/// <summary>Pauses a working task and resumes a paused one.</summary>
		protected void TogglePause()
		{
			if (taskItem.GetState() == ItemState.Paused)
				taskItem.ResumeTask();
			else
				taskItem.PauseTask();
		}

		protected void ResetState()
		{
			imgTaskState.Visible = lblTaskState.Visible = false;
		}

		protected void TransferFile()
		{
			FireOperatoreEvent(OperationType.ToTransfer);
		}

		/// <summary>A row taken off its list stops its task for good.</summary>
		protected void DiscardTask()
		{
			if (taskItem == null)
				return;
			// Cancelled before it is removed.
			taskItem.CancelTask();
			taskItem.Remove();
		}

		/// <summary>The work button of a row: cancel a working task, resume a paused one, retry a failed one.</summary>
		protected void HandleWorkButton()
		{
			if (taskItem == null)
				return;
			// Failed retries, Paused resumes through TogglePause, and any other state cancels,
			// matching the Retry, Resume and Cancel labels.
			if (taskItem.GetState() == ItemState.Failed)
				Restart();
			else if (taskItem.GetState() == ItemState.Paused)
				TogglePause();
			else
				Stop();
		}
		#endregion

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Both state pages share statePages at one size, and only the active page shows.
		/// normalPage is active at first, with the state marker hidden.
		/// </summary>
		private void InitializeComponent()
		{
			this.imgThumb = new WUL.Ctrls.GImage();
			this.lblTitle = new WUL.Ctrls.GLabel();
			this.statePages = new WUL.Ctrls.GWizardControl();
			this.normalPage = new WUL.Ctrls.GWizardPage();
			this.imgDuration = new WUL.Ctrls.GImage();
			this.imgSize = new WUL.Ctrls.GImage();
			this.imgFormat = new WUL.Ctrls.GImage();
			this.imgResolution = new WUL.Ctrls.GImage();
			this.lblDuration = new WUL.Ctrls.GLabel();
			this.lblSize = new WUL.Ctrls.GLabel();
			this.lblFormat = new WUL.Ctrls.GLabel();
			this.lblResolution = new WUL.Ctrls.GLabel();
			this.btnStart = new WUL.Ctrls.GButton();
			this.imgTaskState = new WUL.Ctrls.GImage();
			this.lblTaskState = new WUL.Ctrls.GLabel();
			this.processPage = new WUL.Ctrls.GWizardPage();
			this.progress = new WUL.Ctrls.GProgressBar();
			this.lblProcessDesc = new WUL.Ctrls.GLabel();
			this.btnWork = new WUL.Ctrls.GButton();
			this.btnRemove = new WUL.Ctrls.GButton();
			this.imgLine = new WUL.Ctrls.GImage();
			this.pnlThumbFrame = new WUL.Ctrls.GPanel();
			this.pnlPlayMedia = new WUL.Ctrls.GPanel();
			this.btnPlay = new WUL.Ctrls.GButton();
			((System.ComponentModel.ISupportInitialize)(this.imgThumb)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.statePages)).BeginInit();
			this.statePages.SuspendLayout();
			this.normalPage.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.imgDuration)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.imgSize)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.imgFormat)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.imgResolution)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.imgTaskState)).BeginInit();
			this.processPage.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.imgLine)).BeginInit();
			this.pnlPlayMedia.SuspendLayout();
			this.SuspendLayout();
			// 
			// imgThumb
			// 
			this.imgThumb.ImageLocation = "";
			this.imgThumb.Location = new System.Drawing.Point(24, 6);
			this.imgThumb.Name = "imgThumb";
			this.imgThumb.Size = new System.Drawing.Size(126, 70);
			this.imgThumb.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			// 
			// lblTitle
			// 
			this.lblTitle.AutoEllipsis = true;
			this.lblTitle.AutoSize = true;
			this.lblTitle.Font = new System.Drawing.Font("Tahoma", 10F);
			this.lblTitle.Location = new System.Drawing.Point(172, 9);
			this.lblTitle.MaximumSize = new System.Drawing.Size(500, 0);
			this.lblTitle.Name = "lblTitle";
			this.lblTitle.Size = new System.Drawing.Size(69, 17);
			this.lblTitle.Text = "Video Title";
			// 
			// statePages
			// 
			this.statePages.ActivePage = this.normalPage;
			this.statePages.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
			this.statePages.Location = new System.Drawing.Point(172, 27);
			this.statePages.Name = "statePages";
			this.statePages.Pages.Add(this.normalPage);
			this.statePages.Pages.Add(this.processPage);
			this.statePages.Size = new System.Drawing.Size(684, 47);
			this.statePages.TabStop = true;
			// 
			// normalPage
			// 
			this.normalPage.Font = new System.Drawing.Font("Tahoma", 9F);
			this.normalPage.GControls.Add(this.imgDuration);
			this.normalPage.GControls.Add(this.imgSize);
			this.normalPage.GControls.Add(this.imgFormat);
			this.normalPage.GControls.Add(this.imgResolution);
			this.normalPage.GControls.Add(this.lblDuration);
			this.normalPage.GControls.Add(this.lblSize);
			this.normalPage.GControls.Add(this.lblFormat);
			this.normalPage.GControls.Add(this.lblResolution);
			this.normalPage.GControls.Add(this.btnStart);
			this.normalPage.GControls.Add(this.imgTaskState);
			this.normalPage.GControls.Add(this.lblTaskState);
			this.normalPage.Location = new System.Drawing.Point(0, 0);
			this.normalPage.Name = "normalPage";
			this.normalPage.Size = new System.Drawing.Size(684, 47);
			this.normalPage.TabStop = false;
			// 
			// imgDuration
			// 
			this.imgDuration.Location = new System.Drawing.Point(3, 13);
			this.imgDuration.Name = "imgDuration";
			this.imgDuration.Size = new System.Drawing.Size(18, 18);
			this.imgDuration.SkinName = "MediaInfo(Duration)";
			this.imgDuration.TabIndex = 3;
			// 
			// imgSize
			// 
			this.imgSize.Location = new System.Drawing.Point(125, 13);
			this.imgSize.Name = "imgSize";
			this.imgSize.Size = new System.Drawing.Size(18, 18);
			this.imgSize.SkinName = "MediaInfo(Size)";
			this.imgSize.TabIndex = 4;
			// 
			// imgFormat
			// 
			this.imgFormat.Location = new System.Drawing.Point(258, 13);
			this.imgFormat.Name = "imgFormat";
			this.imgFormat.Size = new System.Drawing.Size(18, 18);
			this.imgFormat.SkinName = "MediaInfo(Format)";
			this.imgFormat.TabIndex = 5;
			// 
			// imgResolution
			// 
			this.imgResolution.Location = new System.Drawing.Point(388, 13);
			this.imgResolution.Name = "imgResolution";
			this.imgResolution.Size = new System.Drawing.Size(18, 18);
			this.imgResolution.SkinName = "MediaInfo(Resolution)";
			this.imgResolution.TabIndex = 6;
			// 
			// lblDuration
			// 
			this.lblDuration.AutoSize = true;
			this.lblDuration.ForeColor = System.Drawing.Color.FromArgb(160, 181, 198);
			this.lblDuration.Location = new System.Drawing.Point(23, 15);
			this.lblDuration.Name = "lblDuration";
			this.lblDuration.Size = new System.Drawing.Size(57, 14);
			this.lblDuration.TabIndex = 7;
			this.lblDuration.Text = "00:21:00";
			// 
			// lblSize
			// 
			this.lblSize.AutoSize = true;
			this.lblSize.ForeColor = System.Drawing.Color.FromArgb(164, 164, 164);
			this.lblSize.Location = new System.Drawing.Point(145, 15);
			this.lblSize.Name = "lblSize";
			this.lblSize.Size = new System.Drawing.Size(52, 14);
			this.lblSize.TabIndex = 8;
			this.lblSize.Text = "71.2 MB";
			// 
			// lblFormat
			// 
			this.lblFormat.AutoEllipsis = true;
			this.lblFormat.AutoSize = true;
			this.lblFormat.ForeColor = System.Drawing.Color.FromArgb(164, 164, 164);
			this.lblFormat.Location = new System.Drawing.Point(278, 15);
			this.lblFormat.MaximumSize = new System.Drawing.Size(104, 0);
			this.lblFormat.Name = "lblFormat";
			this.lblFormat.Size = new System.Drawing.Size(30, 14);
			this.lblFormat.TabIndex = 9;
			this.lblFormat.Text = "MP4";
			// 
			// lblResolution
			// 
			this.lblResolution.AutoSize = true;
			this.lblResolution.ForeColor = System.Drawing.Color.FromArgb(164, 164, 164);
			this.lblResolution.Location = new System.Drawing.Point(408, 15);
			this.lblResolution.Name = "lblResolution";
			this.lblResolution.Size = new System.Drawing.Size(35, 14);
			this.lblResolution.TabIndex = 10;
			this.lblResolution.Text = "720P";
			// 
			// btnStart
			// 
			this.btnStart.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnStart.Location = new System.Drawing.Point(529, 4);
			this.btnStart.Name = "btnStart";
			this.btnStart.Size = new System.Drawing.Size(90, 27);
			this.btnStart.Text = "Start";
			this.btnStart.Click += new System.EventHandler(this.btnStart_Click);
			// 
			// imgTaskState
			// 
			this.imgTaskState.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.imgTaskState.Location = new System.Drawing.Point(3, 28);
			this.imgTaskState.Name = "imgTaskState";
			this.imgTaskState.Size = new System.Drawing.Size(19, 19);
			this.imgTaskState.SkinName = TaskStateSkinName;
			this.imgTaskState.TabIndex = 12;
			this.imgTaskState.Visible = false;
			this.imgTaskState.VisibleChanged += new System.EventHandler(this.imgTaskState_VisibleChanged);
			// 
			// lblTaskState
			// 
			this.lblTaskState.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.lblTaskState.AutoSize = true;
			this.lblTaskState.ForeColor = System.Drawing.Color.FromArgb(0, 192, 0);
			this.lblTaskState.Location = new System.Drawing.Point(23, 30);
			this.lblTaskState.Name = "lblTaskState";
			this.lblTaskState.Size = new System.Drawing.Size(92, 14);
			this.lblTaskState.Text = "Task Complete!";
			this.lblTaskState.Visible = false;
			// 
			// processPage
			// 
			this.processPage.Font = new System.Drawing.Font("Tahoma", 9F);
			this.processPage.GControls.Add(this.progress);
			this.processPage.GControls.Add(this.lblProcessDesc);
			this.processPage.GControls.Add(this.btnWork);
			this.processPage.Location = new System.Drawing.Point(0, 0);
			this.processPage.Name = "processPage";
			this.processPage.Size = new System.Drawing.Size(684, 47);
			this.processPage.TabStop = false;
			// 
			// progress
			// 
			this.progress.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
			this.progress.Location = new System.Drawing.Point(4, 41);
			this.progress.Name = "progress";
			this.progress.ShowPercent = false;
			this.progress.Size = new System.Drawing.Size(490, 5);
			this.progress.TabStop = false;
			// 
			// lblProcessDesc
			// 
			this.lblProcessDesc.AutoSize = true;
			this.lblProcessDesc.ForeColor = System.Drawing.Color.FromArgb(164, 164, 164);
			this.lblProcessDesc.Location = new System.Drawing.Point(3, 12);
			this.lblProcessDesc.Name = "lblProcessDesc";
			this.lblProcessDesc.Size = new System.Drawing.Size(78, 14);
			this.lblProcessDesc.TabIndex = 1;
			this.lblProcessDesc.Text = "Converting...";
			// 
			// btnWork
			// 
			this.btnWork.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnWork.BackgroundSkin = WorkButtonSkinName;
			this.btnWork.Location = new System.Drawing.Point(529, 4);
			this.btnWork.Name = "btnWork";
			this.btnWork.Size = new System.Drawing.Size(28, 28);
			this.btnWork.Click += new System.EventHandler(this.btnWork_Click);
			// 
			// btnRemove
			// 
			this.btnRemove.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnRemove.BackgroundSkin = "BtnRemoveTask";
			this.btnRemove.Location = new System.Drawing.Point(841, 1);
			this.btnRemove.Name = "btnRemove";
			this.btnRemove.Size = new System.Drawing.Size(18, 18);
			this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
			// 
			// imgLine
			// 
			this.imgLine.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.imgLine.Location = new System.Drawing.Point(0, 82);
			this.imgLine.Name = "imgLine";
			this.imgLine.Size = new System.Drawing.Size(860, 1);
			this.imgLine.SkinName = "ImgLine";
			this.imgLine.TabIndex = 5;
			// 
			// pnlThumbFrame
			// 
			this.pnlThumbFrame.BackgroundSkin = "imgThumbFrame";
			this.pnlThumbFrame.Location = new System.Drawing.Point(23, 5);
			this.pnlThumbFrame.Name = "pnlThumbFrame";
			this.pnlThumbFrame.Size = new System.Drawing.Size(128, 72);
			// 
			// pnlPlayMedia
			// 
			this.pnlPlayMedia.BackColor = System.Drawing.Color.Transparent;
			this.pnlPlayMedia.BackgroundSkin = "imgThumbCov";
			this.pnlPlayMedia.GControls.Add(this.btnPlay);
			this.pnlPlayMedia.Location = new System.Drawing.Point(24, 6);
			this.pnlPlayMedia.Name = "pnlPlayMedia";
			this.pnlPlayMedia.Opacity = 0.5D;
			this.pnlPlayMedia.Size = new System.Drawing.Size(126, 70);
			// 
			// btnPlay
			// 
			this.btnPlay.BackgroundSkin = "BtnMediaPlay";
			this.btnPlay.Location = new System.Drawing.Point(45, 18);
			this.btnPlay.Name = "btnPlay";
			this.btnPlay.Size = new System.Drawing.Size(36, 35);
			this.btnPlay.TabIndex = 1;
			this.btnPlay.Click += new System.EventHandler(this.btnPlay_Click);
			// 
			// BaseItem
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.BorderColor = System.Drawing.Color.FromArgb(219, 224, 228);
			this.Font = new System.Drawing.Font("Tahoma", 9.5F);
			this.GControls.Add(this.imgThumb);
			this.GControls.Add(this.lblTitle);
			this.GControls.Add(this.statePages);
			this.GControls.Add(this.btnRemove);
			this.GControls.Add(this.imgLine);
			this.GControls.Add(this.pnlThumbFrame);
			this.GControls.Add(this.pnlPlayMedia);
			this.Name = "BaseItem";
			this.Size = new System.Drawing.Size(860, 83);
			((System.ComponentModel.ISupportInitialize)(this.imgThumb)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.statePages)).EndInit();
			this.statePages.ResumeLayout(false);
			this.normalPage.ResumeLayout(false);
			this.normalPage.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.imgDuration)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.imgSize)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.imgFormat)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.imgResolution)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.imgTaskState)).EndInit();
			this.processPage.ResumeLayout(false);
			this.processPage.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.imgLine)).EndInit();
			this.pnlPlayMedia.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
	}
	#endregion
}
