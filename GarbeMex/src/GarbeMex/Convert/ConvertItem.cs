/*
 * Row control for one conversion task in a list. It takes progress and elapsed-time callbacks from
 * a ConvertTaskItem and passes them through the base class's SafeBeginInvoke/SafeInvoke before it
 * updates the progress bar and the remaining-time label. Picking a new output format stores it on
 * the task, restarts the task and switches the row to its process page. A transfer button appears
 * only while the mouse is over a row whose task succeeded.
 */
using System;
using System.Windows.Forms;
using GarbeMex.Format;
using System.Drawing;
using System.ComponentModel;
using WUL.Ctrls;
using WUL.Localization;
using Multimedia;
using Multimedia.AVProp;
using GarbeMex;

namespace GarbeMex.Convert
{
	[Serializable]
	public partial class ConvertItem : BaseItem
	{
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
			this.lblFormat2 = new GLabel();
			this.btnToTransfer = new GButton();
			((global::System.ComponentModel.ISupportInitialize)this.imgThumb).BeginInit();
			((global::System.ComponentModel.ISupportInitialize)this.statePages).BeginInit();
			this.statePages.SuspendLayout();
			this.normalPage.SuspendLayout();
			((global::System.ComponentModel.ISupportInitialize)this.imgDuration).BeginInit();
			((global::System.ComponentModel.ISupportInitialize)this.imgSize).BeginInit();
			((global::System.ComponentModel.ISupportInitialize)this.imgFormat).BeginInit();
			((global::System.ComponentModel.ISupportInitialize)this.imgResolution).BeginInit();
			this.processPage.SuspendLayout();
			((global::System.ComponentModel.ISupportInitialize)this.imgTaskState).BeginInit();
			((global::System.ComponentModel.ISupportInitialize)this.imgLine).BeginInit();
			base.SuspendLayout();
			this.normalPage.GControls.Add(this.btnToTransfer);
			this.imgDuration.Location = new Point(3, 6);
			this.imgSize.Location = new Point(125, 6);
			this.imgFormat.Location = new Point(258, 6);
			this.imgResolution.Location = new Point(388, 6);
			this.lblDuration.Location = new Point(23, 8);
			this.lblSize.Location = new Point(145, 8);
			this.lblFormat.Location = new Point(278, 8);
			this.lblResolution.Location = new Point(408, 8);
			this.processPage.GControls.Add(this.lblFormat2);
			this.btnWork.Location = new Point(567, 3);
			this.btnWork.TabIndex = 1;
			this.btnStart.BackgroundSkin = "BtnConvert(Tool)";
			this.btnStart.Location = new Point(567, 3);
			this.btnStart.Size = new Size(28, 28);
			this.btnStart.Text = "";
			this.lblFormat2.AutoSize = true;
			this.lblFormat2.ForeColor = Color.FromArgb(164, 164, 164);
			this.lblFormat2.Location = new Point(247, 12);
			this.lblFormat2.Name = "lblFormat2";
			this.lblFormat2.Size = new Size(81, 14);
			this.lblFormat2.Text = "MP4 --> MOV";
			this.btnToTransfer.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
			this.btnToTransfer.BackgroundSkin = "BtnTransfer(Tool)";
			this.btnToTransfer.Location = new Point(567, 3);
			this.btnToTransfer.Name = "btnToTransfer";
			this.btnToTransfer.Size = new Size(28, 28);
			this.btnToTransfer.TabIndex = 2;
			this.btnToTransfer.Click += new EventHandler(this.btnToTransfer_Click);
			base.AutoScaleDimensions = new SizeF(96f, 96f);
			base.AutoScaleMode = AutoScaleMode.Dpi;
			base.Name = "ConvertItem";
			((global::System.ComponentModel.ISupportInitialize)this.imgThumb).EndInit();
			((global::System.ComponentModel.ISupportInitialize)this.statePages).EndInit();
			this.statePages.ResumeLayout(false);
			this.statePages.PerformLayout();
			this.normalPage.ResumeLayout(false);
			this.normalPage.PerformLayout();
			((global::System.ComponentModel.ISupportInitialize)this.imgDuration).EndInit();
			((global::System.ComponentModel.ISupportInitialize)this.imgSize).EndInit();
			((global::System.ComponentModel.ISupportInitialize)this.imgFormat).EndInit();
			((global::System.ComponentModel.ISupportInitialize)this.imgResolution).EndInit();
			this.processPage.ResumeLayout(false);
			this.processPage.PerformLayout();
			((global::System.ComponentModel.ISupportInitialize)this.imgTaskState).EndInit();
			((global::System.ComponentModel.ISupportInitialize)this.imgLine).EndInit();
			base.ResumeLayout(false);
			base.PerformLayout();
		}

		public ConvertItem(ITaskItem cTask) : base(cTask)
		{
			this.InitializeComponent();
			// The transfer button stays hidden until OnMouseEnter finds the task in the Success
			// state.
			this.btnToTransfer.Visible = false;
			if (cTask is ConvertTaskItem)
			{
				ConvertTaskItem convertTaskItem = cTask as ConvertTaskItem;
				// These are plain assignments, not +=, so each task reports to just one row: the
				// one built last for it.
				convertTaskItem.OnProgressChanged = new ProgressChangedEventHandler(this.HandleProgressChanged);
				convertTaskItem.OnConvertTimeEllapsed = new Action<int>(this.HandleConvertTimeElapsed);
			}
		}

		protected override void OnMouseEnter(EventArgs e)
		{
			base.OnMouseEnter(e);
			if (this.taskItem.GetState() == ItemState.Success)
			{
				this.btnToTransfer.Visible = true;
			}
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			if (this.taskItem.GetState() == ItemState.Success)
			{
				this.btnToTransfer.Visible = false;
			}
		}

		private void HandleProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			base.SafeBeginInvoke(new ProgressChangedEventHandler(this.UpdateProgress), new object[]
			{
				sender,
				e
			});
		}

		private void UpdateProgress(object sender, ProgressChangedEventArgs e)
		{
			// Progress is ignored while another page is active, so the bar only moves when it is
			// visible.
			if (this.statePages.ActivePage != this.processPage)
			{
				return;
			}
			this.progress.Value = e.ProgressPercentage;
		}

		private void HandleConvertTimeElapsed(int elapsed)
		{
			base.SafeInvoke(new Action<int>(this.UpdateRemainingTime), new object[]
			{
				elapsed
			});
		}

		private void UpdateRemainingTime(int elapsed)
		{
			// A zero progress value is skipped, since the estimate divides by it.
			if (this.statePages.ActivePage == this.processPage && this.progress.Value != 0)
			{
				// The product and quotient are int arithmetic, converted to double afterwards. For
				// example, with elapsed 30, Maximum 100 and Value 25, the result is 30*75/25 = 90
				// seconds.
				double remainingSeconds = elapsed * (this.progress.Maximum - this.progress.Value) / this.progress.Value;
				this.lblProcessDesc.Text = string.Format(ML.GetText("INF_Remaining", "{0} Remaining"), AppHelpers.FormatDuration(remainingSeconds));
			}
		}

		protected override void OnTaskNotified(object sender, EventArgs e)
		{
			base.SafeInvoke(new EventHandler<EventArgs>(this.HandleTaskNotified), new object[]
			{
				sender,
				e
			});
		}

		protected override void UpdateFromTask()
		{
			base.UpdateFromTask();
			if (!string.IsNullOrEmpty(this.formatName))
			{
				this.lblFormat.Text = this.formatName;
			}
		}

		/// <summary>
		/// The start button opens format selection rather than starting work directly.
		/// </summary>
		public override void OnStartClicked()
		{
			this.SelectFormat();
		}

		protected override void OnWorkClicked()
		{
			// Working or Waiting stops the task, Failed restarts it, Paused toggles it, and
			// Success or any other state does nothing.
			switch (this.taskItem.GetState())
			{
			case ItemState.Working:
			case ItemState.Waiting:
				this.Stop();
				return;
			case ItemState.Failed:
				this.Restart();
				return;
			case ItemState.Success:
				return;
			case ItemState.Paused:
				this.TogglePause();
				return;
			default:
				return;
			}
		}

		public void SelectFormat()
		{
			int formatId;
			bool mergerSubtitle;
			if (FormatPanelForm.SelectFormatDialog(out formatId, (this.taskItem as ConvertTaskItem).FormatID, out mergerSubtitle))
			{
				// If the user declines, the task keeps its old format and state.
				if (!ConfirmationDialog.Confirm(this, Level.Level3))
				{
					return;
				}
				(this.taskItem as ConvertTaskItem).FormatID = formatId;
				(this.taskItem as ConvertTaskItem).MergerSubtitle = mergerSubtitle;
				TFormatItem formatItem = FormatCatalog.Instance.FindFormat(formatId);
				// An unknown format id leaves the labels unchanged, but the task is still
				// restarted below.
				if (formatItem != null)
				{
					this.lblFormat2.Text = string.Format("{0} --> {1}", this.taskItem.GetMediaInfo().GetFormat(), formatItem.Name);
					this.lblFormat.Text = formatItem.Name;
				}
				this.Restart();
				this.statePages.ActivePage = this.processPage;
				this.ReselectInList();
			}
		}

		public void ResetToNormalPage()
		{
			this.ResetState();
			this.statePages.ActivePage = this.normalPage;
			this.progress.Value = 0;
			this.ReselectInList();
		}

		private void ReselectInList()
		{
			GCustomListBox listBox = base.Parent as GCustomListBox;
			if (listBox != null)
			{
				// Clearing the selection first makes setting this row's index a real change, even
				// when the row was already selected.
				listBox.SelectedIndex = -1;
				listBox.SelectedIndex = base.Index;
			}
		}

		private void btnToTransfer_Click(object sender, EventArgs e)
		{
			this.TransferFile();
		}

		private void OnLinkClicked(object sender, GLinkLabelLinkClickedEventArgs e)
		{
		}

		private GLabel lblFormat2;

		private GButton btnToTransfer;

		private string formatName;
	}
}
