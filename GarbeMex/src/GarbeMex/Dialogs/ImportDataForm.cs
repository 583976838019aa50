/*
 * Shows a loading dialog with no cancel button, where a skinned image stands in for the progress
 * bar. From the ExecuteLoad override it runs the caller-supplied LoadData delegate. When the
 * process finishes, it passes CompleteTask through SafeInvoke and then raises TaskCompleted.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using WUL.Localization;
using WUL.Ctrls;

namespace GarbeMex.Dialogs
{
    public class ImportDataForm : ProgressForm
   {
        EventHandler taskCompleted;
        private System.ComponentModel.IContainer components;
        private GImage ImgProgress;

        public ImportDataForm()
        {
            InitializeComponent();
            btnCancel.Visible = false;
            cancelAsking = false;
            quitAskCancel = false;
            autoClose = true;
            // The bar and the image swap roles: pbProgress is hidden, and ImgProgress, which
            // InitializeComponent creates hidden, is shown.
            pbProgress.Visible = false;
            ImgProgress.Visible = true;
            lblTitle.Text = ML.GetText("INF_Load_Data", "Loading data!");
        }

        public BoolAction<bool> LoadData { get; set; }

        protected override void ExecuteLoad()
        {
            // With no LoadData assigned, the load step does nothing.
            if (LoadData != null)
                LoadData();
        }

       protected override void OnProcessFinished(object sender, AnalyseEventArgs e)
       {

            base.SafeInvoke(new MethodInvoker(this.CompleteTask));

            // Raised with a null sender and null args after the SafeInvoke call, so handlers get
            // no data from these parameters.
            if (this.taskCompleted != null)
                this.taskCompleted(null, null);
       }

        public event EventHandler TaskCompleted
        {
            add { this.taskCompleted += value; }
            remove { this.taskCompleted -= value; }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.ImgProgress = new GImage();
            ((System.ComponentModel.ISupportInitialize)this.ImgProgress).BeginInit();
            this.SuspendLayout();
            // lblProgress
            this.lblProgress.Visible = false;
            // ImgProgress
            this.ImgProgress.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.ImgProgress.Location = new Point(12, 34);
            this.ImgProgress.Name = "ImgProgress";
            this.ImgProgress.Size = new Size(395, 5);
            this.ImgProgress.SkinName = "ImgProgress";
            this.ImgProgress.TabIndex = 2;
            this.ImgProgress.Visible = false;
            // ImportDataForm
            this.AutoScaleDimensions = new SizeF(96f, 96f);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.ClientSize = new Size(419, 96);
            this.CloseBox = false;
            this.GControls.Add(this.ImgProgress);
            this.Name = "ImportDataForm";
            this.Text = "";
            ((System.ComponentModel.ISupportInitialize)this.ImgProgress).EndInit();
            this.ResumeLayout(false);
        }
    }
}
