/*
 * A popup control where the user picks what happens when a task completes: do nothing, shutdown,
 * sleep or exit the program. Clicking an item or pressing Enter on it saves the list index as a
 * Stage in the general settings, changes the close button's glyph to match, and hides the popup.
 * Escape, the close button or image, or a mouse press on any hooked control of the host form also
 * hides it. HookFormMouseDown hooks those controls and can only run once the control sits on a
 * GHostForm. On load the control widens itself so the title and every item fit.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using WUL.Core;
using WUL.Configuration;
using System.Windows.Forms;
using WUL.Ctrls;
using ZALRELIN.Common;
using WUL.Localization;

namespace GarbeMex.Controls
{
    [ToolboxItem(true)]
    public class TaskControl : BasePage
    {
        private IContainer components;
        private GCustomListBox lbTask;
        private GLabel lblTitle;
        private GImage imgLine;
        private GButton btnClose;
        private GImage imgClose;

        /// <summary>
        /// Highlight color applied to the list in OnLoad, after the base load has run.
        /// </summary>
        private Color HighlightBackColor = Color.FromArgb(0, 70, 133);

        public TaskControl()
        {
            InitializeComponent();

            InitializeTaskList();
        }

        /// <summary>
        /// Text of the chosen item, or empty when the first item is selected, so "do nothing" has
        /// no description.
        /// </summary>
        public string TaskDescription
        {
            get
            {
                if (lbTask.SelectedIndex != 0)
                {
                    return lbTask.SelectedItem.ToString();
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Skin name for the chosen index, e.g. index 2 gives "TaskIcon(2)"; index 0 gives the
        /// plain "BtnTask" skin instead.
        /// </summary>
        public string TaskIcon
        {
            get
            {
                if (lbTask.SelectedIndex != 0)
                {
                    return string.Format("TaskIcon({0})", lbTask.SelectedIndex);
                }
                return "BtnTask";
            }
        }

        /// <summary>
        /// Sets the selection back to the first item; this only changes the list and does not touch
        /// the saved setting.
        /// </summary>
        public void ResetSelection()
        {
            lbTask.SelectedIndex = 0;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Applies the field color to both the focused and unfocused highlight, after
            // base.OnLoad has applied the child-form colors.
            lbTask.HighlightBackColor = lbTask.HighlightNoFocusBackColor = HighlightBackColor;

            // Measuring is skipped in the designer, so the designed size stays fixed there.
            if (!DesignMode)
            {
                ResetDimension();
            }
        }

        //根据内容自动调整大小
        private void ResetDimension()
        {
            // Starts with the title width and grows it to the widest item text measured in the
            // list font.
            int maxWidth = AppHelpers.CalculateTextWidth(lblTitle, false);
            foreach (var task in lbTask.Items)
            {
                var taskSize = TextRenderer.MeasureText(task.ToString(), lbTask.Font);
                int curWidth = taskSize.Width;
                if (curWidth > maxWidth)
                {
                    maxWidth = curWidth;
                }
            }

            // The extra width is everything in the control that is not the list, plus a DPI-scaled
            // margin of 24. Example: Width 180 and list width 160 give 20; if DPI(24) returns 24,
            // the offset is 44.
            int widthOffset = Width - lbTask.Width + AppHelpers.DPI(24);
            // The control only grows and never shrinks. With an offset of 44, a widest text of 150
            // needs 194, so a width of 180 becomes 194.
            if (Width < maxWidth + widthOffset)
            {
                this.Width = maxWidth + widthOffset;
            }
        }

        /// <summary>
        /// Needs the control to be on its form already, since it walks the GHostForm's top-level
        /// GControls.
        /// </summary>
        public void HookFormMouseDown()
        {
            var form = FindForm() as GHostForm;
            foreach (var control in form.GControls)
            {
                HookMouseDown(control as GControl);
            }
        }

        /// <summary>
        /// Item order matters: lbTask_Click casts the selected index straight to Stage. Moving an
        /// item changes which Stage gets saved.
        /// </summary>
        private void InitializeTaskList()
        {
            this.lbTask.Items.Add(new TaskItem("TaskGlyph(0)", ML.GetText("INF_DoNothing", "Do Nothing")));
            this.lbTask.Items.Add(new TaskItem("TaskGlyph(1)", ML.GetText("INF_Shutdown", "Shutdown")));
            this.lbTask.Items.Add(new TaskItem("TaskGlyph(2)", ML.GetText("INF_Sleep", "Sleep")));
            this.lbTask.Items.Add(new TaskItem("TaskGlyph(3)", ML.GetText("INF_QuitGarbemexPro", "Exit Program")));


            // Starts on the first item, which TaskDescription and TaskIcon treat as "nothing
            // chosen".
            this.lbTask.SelectedIndex = 0;
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);

            if (this.Visible)
            {
                // Gives the list focus on show, so Enter and Escape work without a click first.
                this.lbTask.Focus();
            }
        }

        private void HookMouseDown(GControl control)
        {
            // The popup itself is skipped, so presses inside it do not close it.
            if (control == this) return;

            // Removing the handler before adding it keeps one subscription per control when
            // HookFormMouseDown runs more than once.
            control.MouseDown -= new MouseEventHandler(GlobalMouseDown);
            control.MouseDown += new MouseEventHandler(GlobalMouseDown);
            // Scrollable containers are walked recursively, so nested controls also close the
            // popup.
            if (control is GScrollableControl)
            {
                var ctrls = (control as GScrollableControl).GControls;
                foreach (var ctrl in ctrls)
                {
                    HookMouseDown(ctrl as GControl);
                }
            }
        }

        /// <summary>
        /// Any mouse press on a hooked control outside this popup hides it.
        /// </summary>
        private void GlobalMouseDown(object sender, MouseEventArgs e)
        {
            this.Hide();
        }

        protected override void OnPreviewKeyDown(PreviewKeyDownEventArgs e)
        {
            base.OnPreviewKeyDown(e);

            // Escape hides the popup only while it is showing.
            if (e.KeyCode == Keys.Escape)
            {
                if (this.Visible)
                {
                    this.Hide();
                }
            }
        }

        private void lbTask_Click(object sender, EventArgs e)
        {
            // The zero-based index becomes the stored close behavior, e.g. index 1 (Shutdown) is
            // stored as (Stage)1.
            AppSettings.Instance.GetGeneralSettings().SetCloseBehavior((Stage)lbTask.SelectedIndex);

            // The glyph shown on the button uses the same "TaskGlyph(n)" names as the list items,
            // so it mirrors the choice.
            btnClose.BackgroundSkin = string.Format("TaskGlyph({0})", lbTask.SelectedIndex);
            Hide();
        }

        private void lbTask_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                // Enter reuses the click path, so keyboard and mouse save the choice the same way.
                lbTask_Click(sender, e);
            }
        }

        private void imgClose_Click(object sender, EventArgs e)
        {
            Hide();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout for a 180×192 popup. btnClose's Click is wired to imgClose_Click, so the
        /// glyph button only hides the popup; the list's Click and KeyDown go to the selection
        /// handlers.
        /// </summary>
        private void InitializeComponent()
        {
            this.lbTask = new GCustomListBox();
            this.lblTitle = new GLabel();
            this.imgLine = new GImage();
            this.btnClose = new GButton();
            this.imgClose = new GImage();
            ((ISupportInitialize)(this.imgLine)).BeginInit();
            ((ISupportInitialize)(this.imgClose)).BeginInit();
            this.SuspendLayout();
            // 
            // lbTask
            // 
            this.lbTask.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.lbTask.BorderStyle = BorderStyle.None;
            this.lbTask.HighlightBackColor = Color.FromArgb(0, 70, 133);
            this.lbTask.HighlightNoFocusBackColor = Color.FromArgb(0, 70, 133);
            this.lbTask.Location = new Point(8, 42);
            this.lbTask.Name = "lbTask";
            this.lbTask.ScrollBars = GScrollBars.None;
            this.lbTask.Size = new Size(160, 108);
            this.lbTask.TabStop = true;
            this.lbTask.Click += new EventHandler(this.lbTask_Click);
            this.lbTask.KeyDown += new KeyEventHandler(this.lbTask_KeyDown);
            // 
            // lblTitle
            // 
            this.lblTitle.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.lblTitle.AutoHeight = true;
            this.lblTitle.Font = new Font("Tahoma", 9.5f);
            this.lblTitle.Location = new Point(3, 16);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new Size(174, 16);
            this.lblTitle.TabIndex = 2;
            this.lblTitle.Text = "When task is complete";
            this.lblTitle.TextAlign = ContentAlignment.TopCenter;
            // 
            // imgLine
            // 
            this.imgLine.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.imgLine.Location = new Point(8, 39);
            this.imgLine.Name = "imgLine";
            this.imgLine.Size = new Size(161, 1);
            this.imgLine.SkinName = "ImgLine";
            this.imgLine.TabIndex = 3;
            // 
            // btnClose
            // 
            this.btnClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.btnClose.BackgroundSkin = "TaskGlyph(0)";
            this.btnClose.Cursor = Cursors.Hand;
            this.btnClose.Font = new Font("Tahoma", 9f);
            this.btnClose.GroupIndex = 1;
            this.btnClose.Location = new Point(12, 157);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new Size(22, 23);
            this.btnClose.TabIndex = 1;
            this.btnClose.TabStop = false;
            this.btnClose.Tag = "4";
            this.btnClose.Click += new EventHandler(this.imgClose_Click);
            // 
            // imgClose
            // 
            this.imgClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.imgClose.Location = new Point(40, 156);
            this.imgClose.Name = "imgClose";
            this.imgClose.Size = new Size(137, 33);
            this.imgClose.Click += new EventHandler(this.imgClose_Click);
            // 
            // TaskControl
            // 
            this.AutoScaleMode = AutoScaleMode.None;
            this.BackgroundSkin = "TaskBG";
            this.GControls.Add(this.lbTask);
            this.GControls.Add(this.lblTitle);
            this.GControls.Add(this.imgLine);
            this.GControls.Add(this.btnClose);
            this.GControls.Add(this.imgClose);
            this.Name = "TaskControl";
            this.Size = new Size(180, 192);
            ((ISupportInitialize)(this.imgLine)).EndInit();
            ((ISupportInitialize)(this.imgClose)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
