/*
 * Counts down before the shutdown, sleep or exit step picked by a Stage value, and closes itself
 * with OK when the count runs out. A WinForms timer calls timer_Tick once a second; each call
 * rewrites the message and, at the limit, sets DialogResult. ShowModal wraps the form and turns an
 * OK result into true.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using WUL.Ctrls;
using WUL.Localization;

namespace GarbeMex.Dialogs
{
    public class TaskExecuteForm : BaseForm
    {
        private Stage taskOption;
        /// <summary>
        /// Countdown length in seconds; the message always shows MaxSeconds minus the seconds
        /// counted so far.
        /// </summary>
        private int MaxSeconds = 30;

        private int seconds = 0;

        private System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();

        private System.ComponentModel.IContainer components;
        private GImage imgIcon;
        private MessageLabel lblMessage;
        private GButton btnOk;
        private GButton btnCancel;

        public TaskExecuteForm(Stage stage)
        {
            InitializeComponent();
            taskOption = stage;
            // Shows the full 30 here because seconds is still 0; OnLoad repeats this through
            // timer_Tick.
            lblMessage.Text = string.Format(ML.GetText("INF_TaskExecuteInfo", "{0} in {1} seconds"), this.GetTaskText(), this.MaxSeconds - this.seconds);
            this.StartTimer();
        }

        void StartTimer()
        {
            this.timer.Interval = 1000;
            this.timer.Tick += new EventHandler(this.timer_Tick);
            this.timer.Start();
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            lblMessage.Text = string.Format(ML.GetText("INF_TaskExecuteInfo", "{0} in {1} seconds"), this.GetTaskText(), this.MaxSeconds - this.seconds);
            // OnLoad's direct call shows 30 and moves seconds to 1. The timer tick where seconds
            // has reached 30 shows 0 and sets OK, about 30 timer ticks later. Setting DialogResult
            // on a modal form closes it.
            if (this.seconds >= this.MaxSeconds)
            {
                this.timer.Tick -= new EventHandler(this.timer_Tick);
                base.DialogResult = System.Windows.Forms.DialogResult.OK;
            }
            this.seconds++;
        }

        private string GetTaskText()
        {
            switch (this.taskOption)
            {
                case Stage.Process:
                    return ML.GetText("INF_Shutdown", "Shutdown");

                case Stage.Finish:
                    return ML.GetText("INF_Sleep", "Sleep");

                case Stage.Cleanup:
                    return ML.GetText("INF_QuitGarbemexPro", "Exit Program");
            }
            // Any other Stage gets empty text, which leaves the message and the OK button without
            // a task name.
            return string.Empty;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            this.timer_Tick(this.timer, e);
            // The OK button shows the task name instead of its designer caption, and AppHelpers
            // then aligns it to the right.
            btnOk.Text = this.GetTaskText();
            AppHelpers.SetObjectHorizontalAlignment(btnOk, System.Windows.Forms.HorizontalAlignment.Right, 24, false);
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            this.timer.Tick -= new EventHandler(this.timer_Tick);
        }

        public static bool ShowModal(IWin32Window owner, Stage stage)
        {
            using (TaskExecuteForm form = new TaskExecuteForm(stage))
            {
                // True both when the user clicks OK and when the countdown ends. Cancel or closing
                // the window gives false. The using block disposes the form, and with it the
                // timer.
                return (form.ShowDialog(owner) == System.Windows.Forms.DialogResult.OK);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            if (disposing)
            {
                this.timer.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.imgIcon = new GImage();
            this.lblMessage = new MessageLabel();
            this.btnOk = new GButton();
            this.btnCancel = new GButton();
            ((System.ComponentModel.ISupportInitialize)this.imgIcon).BeginInit();
            this.SuspendLayout();
            // imgIcon
            this.imgIcon.ErrorImage = null;
            this.imgIcon.InitialImage = null;
            this.imgIcon.Location = new Point(12, 12);
            this.imgIcon.Name = "imgIcon";
            this.imgIcon.Size = new Size(42, 42);
            this.imgIcon.SizeMode = PictureBoxSizeMode.AutoSize;
            this.imgIcon.SkinName = "InformationIcon";
            this.imgIcon.TabIndex = 1;
            // lblMessage
            this.lblMessage.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.lblMessage.AutoHeight = true;
            this.lblMessage.Location = new Point(66, 15);
            this.lblMessage.Name = "lblMessage";
            this.lblMessage.SetFontSize(9.5f);
            this.lblMessage.Size = new Size(273, 16);
            this.lblMessage.TabIndex = 5;
            this.lblMessage.Text = "Exit Program in 15 seconds.";
            this.lblMessage.TextAlign = ContentAlignment.MiddleLeft;
            // btnOk
            this.btnOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnOk.BackColor = Color.Transparent;
            this.btnOk.BackgroundSkin = "BlueButton";
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.Location = new Point(149, 64);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new Size(90, 30);
            this.btnOk.Text = "OK";
            // btnCancel
            this.btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnCancel.BackColor = Color.Transparent;
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new Point(249, 64);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(90, 30);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "Cancel";
            // TaskExecuteForm
            this.AutoScaleDimensions = new SizeF(96f, 96f);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.ClientSize = new Size(351, 106);
            this.GControls.Add(this.imgIcon);
            this.GControls.Add(this.lblMessage);
            this.GControls.Add(this.btnOk);
            this.GControls.Add(this.btnCancel);
            this.Name = "TaskExecuteForm";
            this.Text = "Information";
            ((System.ComponentModel.ISupportInitialize)this.imgIcon).EndInit();
            this.ResumeLayout(false);
        }
    }
}
